/*
 * Drives a two-stage collection job. A start click checks the selected template's plug-in, license
 * and user input, then asks the plug-in for start URLs. It hands those URLs to DrillManager and
 * starts GatherManager with its own thread count. Three timers poll on the UI thread: timerMonitor
 * and timerCheckStatus every second, and timerCheckOther every minute. The status timer moves
 * TaskRunStatusManager from Searching to Downloading to Over and draws progress. Template updates
 * run through _stTemplate, which only raises _IsNeedReloadTemplate, so the monitor tick reloads
 * the template list on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

using Landeria.CommonLib.App;
using Landeria.CommonLib.Net;
using Landeria.CommonLib.IO;
using Landeria.CommonLib.Hardware;

using Obremex.Download.BLL;
using Obremex.Download.Gather;
using Obremex.Download.Drill;
using Obremex.Download.Template;
using Landeria.CommonLib.UI.WinForm;
using Landeria.ThirdPart.WinForm.Control;

namespace Obremex.Download
{
  public class MainForm : Form
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button buttonStart;
    private System.Windows.Forms.Button buttonPause;
    private System.Windows.Forms.Timer timerMonitor;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
    private System.Windows.Forms.Timer timerCheckStatus;
    private System.Windows.Forms.ComboBox cbxTemplate;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.TextBox tbxSaveFolder;
    private System.Windows.Forms.Button btnOpenFolder;
    private System.Windows.Forms.Panel panelFile;
    private System.Windows.Forms.Button btnSelectSaveFolder;
    private System.Windows.Forms.Label lblUserInputTip;
    private System.Windows.Forms.TextBox tbxUserInput;
    private System.Windows.Forms.LinkLabel llAdvanceSetting;
    private System.Windows.Forms.LinkLabel llAllUpdate;
    private System.Windows.Forms.Label lblFreeDiskSpace;
    private System.Windows.Forms.LinkLabel llLinkUs;
    private System.Windows.Forms.LinkLabel llTaobao;
    private System.Windows.Forms.LinkLabel llWebSite;
    private System.Windows.Forms.LinkLabel llSoftwareUpdate;
    private System.Windows.Forms.LinkLabel llFeedback;
    private System.Windows.Forms.Label lblProgressInfo;
    private System.Windows.Forms.LinkLabel llAllTemplate;
    private Landeria.ThirdPart.WinForm.Control.TSmartProgressBar tSmartProgressBar1;
    private System.Windows.Forms.ListView lvBuyTemplate;
    private System.Windows.Forms.ColumnHeader chName;
    private System.Windows.Forms.ColumnHeader chExpireDate;
    private System.Windows.Forms.ColumnHeader chLocalVersion;
    private System.Windows.Forms.ColumnHeader chRemainDays;
    private System.Windows.Forms.LinkLabel llMachineCode;
    private System.Windows.Forms.Timer timerCheckOther;
    private System.Windows.Forms.LinkLabel llBuyNow;
    private System.Windows.Forms.WebBrowser wbAD;

    /// <summary>
    /// Runs the template download started by llAllUpdate_LinkClicked. Its message queue carries
    /// status text that timerMonitor_Tick passes to _showForm.
    /// </summary>
    private SingleThreadManager _stTemplate = new SingleThreadManager();
    protected object eventLock = new object();

    protected int _countDeal = 0;
    /// <summary>
    /// Set by TemplateExecuteFunction after a successful template download. timerMonitor_Tick
    /// clears it once the reload is done.
    /// </summary>
    protected bool _IsNeedReloadTemplate = false;

    int lastDownloadCount = 0;
    int lastDealCount = 0;
    /// <summary>
    /// The {0} placeholder is filled with the code passed to getURL.
    /// </summary>
    string urlFormat = "http://item.taobao.com/item.htm?id={0}";
    string deal_type = "";

    private object _spiderRegexLock = new object();
    /// <summary>
    /// Made a child of this form in MainForm_Load, so template update messages appear inside the
    /// main window instead of a separate one.
    /// </summary>
    private ShowForm _showForm = new ShowForm();

    /// <summary>
    /// Set by LoadLocalTemplate and by cbxTemplate_SelectedIndexChanged. The parameterless IsReg
    /// reads it and returns false while it is null.
    /// </summary>
    protected Template.TemplateObject _objCurrentTemplate;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.label1 = new System.Windows.Forms.Label();
      this.buttonStart = new System.Windows.Forms.Button();
      this.buttonPause = new System.Windows.Forms.Button();
      this.timerMonitor = new System.Windows.Forms.Timer(this.components);
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.timerCheckStatus = new System.Windows.Forms.Timer(this.components);
      this.cbxTemplate = new System.Windows.Forms.ComboBox();
      this.label7 = new System.Windows.Forms.Label();
      this.tbxSaveFolder = new System.Windows.Forms.TextBox();
      this.btnOpenFolder = new System.Windows.Forms.Button();
      this.panelFile = new System.Windows.Forms.Panel();
      this.btnSelectSaveFolder = new System.Windows.Forms.Button();
      this.lblUserInputTip = new System.Windows.Forms.Label();
      this.tbxUserInput = new System.Windows.Forms.TextBox();
      this.llAllUpdate = new System.Windows.Forms.LinkLabel();
      this.llAdvanceSetting = new System.Windows.Forms.LinkLabel();
      this.lblFreeDiskSpace = new System.Windows.Forms.Label();
      this.llLinkUs = new System.Windows.Forms.LinkLabel();
      this.llTaobao = new System.Windows.Forms.LinkLabel();
      this.llWebSite = new System.Windows.Forms.LinkLabel();
      this.llSoftwareUpdate = new System.Windows.Forms.LinkLabel();
      this.llFeedback = new System.Windows.Forms.LinkLabel();
      this.lblProgressInfo = new System.Windows.Forms.Label();
      this.llAllTemplate = new System.Windows.Forms.LinkLabel();
      this.tSmartProgressBar1 = new Landeria.ThirdPart.WinForm.Control.TSmartProgressBar();
      this.lvBuyTemplate = new System.Windows.Forms.ListView();
      this.chName = new System.Windows.Forms.ColumnHeader();
      this.chExpireDate = new System.Windows.Forms.ColumnHeader();
      this.chLocalVersion = new System.Windows.Forms.ColumnHeader();
      this.chRemainDays = new System.Windows.Forms.ColumnHeader();
      this.llMachineCode = new System.Windows.Forms.LinkLabel();
      this.timerCheckOther = new System.Windows.Forms.Timer(this.components);
      this.llBuyNow = new System.Windows.Forms.LinkLabel();
      this.wbAD = new System.Windows.Forms.WebBrowser();
      this.panelFile.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(41, 10);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(53, 12);
      this.label1.TabIndex = 0;
      this.label1.Text = "选择模板：";
      // 
      // buttonStart
      // 
      this.buttonStart.Location = new System.Drawing.Point(302, 106);
      this.buttonStart.Name = "buttonStart";
      this.buttonStart.Size = new System.Drawing.Size(70, 23);
      this.buttonStart.TabIndex = 3;
      this.buttonStart.Text = "开始";
      this.buttonStart.UseVisualStyleBackColor = true;
      this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
      // 
      // buttonPause
      // 
      this.buttonPause.Enabled = false;
      this.buttonPause.Location = new System.Drawing.Point(378, 106);
      this.buttonPause.Name = "buttonPause";
      this.buttonPause.Size = new System.Drawing.Size(70, 23);
      this.buttonPause.TabIndex = 4;
      this.buttonPause.Text = "暂停";
      this.buttonPause.UseVisualStyleBackColor = true;
      this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click_1);
      // 
      // timerMonitor
      // 
      this.timerMonitor.Interval = 1000;
      this.timerMonitor.Tick += new System.EventHandler(this.timerMonitor_Tick);
      // 
      // timerCheckStatus
      // 
      this.timerCheckStatus.Interval = 1000;
      this.timerCheckStatus.Tick += new System.EventHandler(this.timerCheck_Tick);
      // 
      // cbxTemplate
      // 
      this.cbxTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbxTemplate.FormattingEnabled = true;
      this.cbxTemplate.Location = new System.Drawing.Point(100, 7);
      this.cbxTemplate.Name = "cbxTemplate";
      this.cbxTemplate.Size = new System.Drawing.Size(193, 20);
      this.cbxTemplate.TabIndex = 1;
      this.cbxTemplate.SelectedIndexChanged += new System.EventHandler(this.cbxTemplate_SelectedIndexChanged);
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(4, 6);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(53, 12);
      this.label7.TabIndex = 18;
      this.label7.Text = "保存目录";
      // 
      // tbxSaveFolder
      // 
      this.tbxSaveFolder.BackColor = System.Drawing.Color.FromArgb(236, 233, 216);
      this.tbxSaveFolder.Location = new System.Drawing.Point(63, 3);
      this.tbxSaveFolder.Name = "tbxSaveFolder";
      this.tbxSaveFolder.ReadOnly = true;
      this.tbxSaveFolder.Size = new System.Drawing.Size(348, 21);
      this.tbxSaveFolder.TabIndex = 19;
      this.tbxSaveFolder.TextChanged += new System.EventHandler(this.tbxSaveFolder_TextChanged);
      // 
      // btnOpenFolder
      // 
      this.btnOpenFolder.Location = new System.Drawing.Point(454, 106);
      this.btnOpenFolder.Name = "btnOpenFolder";
      this.btnOpenFolder.Size = new System.Drawing.Size(70, 23);
      this.btnOpenFolder.TabIndex = 5;
      this.btnOpenFolder.Text = "打开目录";
      this.btnOpenFolder.UseVisualStyleBackColor = true;
      this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
      // 
      // panelFile
      // 
      this.panelFile.Controls.Add(this.tbxSaveFolder);
      this.panelFile.Controls.Add(this.label7);
      this.panelFile.Controls.Add(this.btnSelectSaveFolder);
      this.panelFile.Location = new System.Drawing.Point(37, 57);
      this.panelFile.Name = "panelFile";
      this.panelFile.Size = new System.Drawing.Size(493, 29);
      this.panelFile.TabIndex = 20;
      // 
      // btnSelectSaveFolder
      // 
      this.btnSelectSaveFolder.Location = new System.Drawing.Point(417, 1);
      this.btnSelectSaveFolder.Name = "btnSelectSaveFolder";
      this.btnSelectSaveFolder.Size = new System.Drawing.Size(70, 23);
      this.btnSelectSaveFolder.TabIndex = 2;
      this.btnSelectSaveFolder.Text = "浏览";
      this.btnSelectSaveFolder.UseVisualStyleBackColor = true;
      this.btnSelectSaveFolder.Click += new System.EventHandler(this.btnSelectSaveFolder_Click);
      // 
      // lblUserInputTip
      // 
      this.lblUserInputTip.AutoSize = true;
      this.lblUserInputTip.Location = new System.Drawing.Point(41, 36);
      this.lblUserInputTip.Name = "lblUserInputTip";
      this.lblUserInputTip.Size = new System.Drawing.Size(53, 12);
      this.lblUserInputTip.TabIndex = 18;
      this.lblUserInputTip.Text = "用户输入：";
      // 
      // tbxUserInput
      // 
      this.tbxUserInput.Location = new System.Drawing.Point(100, 33);
      this.tbxUserInput.Name = "tbxUserInput";
      this.tbxUserInput.Size = new System.Drawing.Size(424, 21);
      this.tbxUserInput.TabIndex = 0;
      this.tbxUserInput.MouseEnter += new System.EventHandler(this.tbxUserInput_MouseEnter);
      // 
      // llAllUpdate
      // 
      this.llAllUpdate.BackColor = System.Drawing.Color.FromArgb(123, 158, 189);
      this.llAllUpdate.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
      this.llAllUpdate.LinkColor = System.Drawing.Color.White;
      this.llAllUpdate.Location = new System.Drawing.Point(523, 218);
      this.llAllUpdate.Name = "llAllUpdate";
      this.llAllUpdate.Padding = new System.Windows.Forms.Padding(0, 3, 1, 1);
      this.llAllUpdate.Size = new System.Drawing.Size(16, 56);
      this.llAllUpdate.TabIndex = 23;
      this.llAllUpdate.TabStop = true;
      this.llAllUpdate.Text = "全部更新";
      this.llAllUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llAllUpdate_LinkClicked);
      // 
      // llAdvanceSetting
      // 
      this.llAdvanceSetting.AutoSize = true;
      this.llAdvanceSetting.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llAdvanceSetting.LinkColor = System.Drawing.SystemColors.Desktop;
      this.llAdvanceSetting.Location = new System.Drawing.Point(341, 10);
      this.llAdvanceSetting.Name = "llAdvanceSetting";
      this.llAdvanceSetting.Size = new System.Drawing.Size(53, 12);
      this.llAdvanceSetting.TabIndex = 24;
      this.llAdvanceSetting.TabStop = true;
      this.llAdvanceSetting.Text = "高级设置";
      this.llAdvanceSetting.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llAdvanceSetting_LinkClicked);
      // 
      // lblFreeDiskSpace
      // 
      this.lblFreeDiskSpace.ForeColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.lblFreeDiskSpace.Location = new System.Drawing.Point(37, 84);
      this.lblFreeDiskSpace.Name = "lblFreeDiskSpace";
      this.lblFreeDiskSpace.Size = new System.Drawing.Size(487, 21);
      this.lblFreeDiskSpace.TabIndex = 6;
      this.lblFreeDiskSpace.Text = "磁盘空间：";
      this.lblFreeDiskSpace.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // llLinkUs
      // 
      this.llLinkUs.AutoSize = true;
      this.llLinkUs.ForeColor = System.Drawing.SystemColors.GrayText;
      this.llLinkUs.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llLinkUs.LinkColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.llLinkUs.Location = new System.Drawing.Point(43, 288);
      this.llLinkUs.Name = "llLinkUs";
      this.llLinkUs.Size = new System.Drawing.Size(53, 12);
      this.llLinkUs.TabIndex = 25;
      this.llLinkUs.TabStop = true;
      this.llLinkUs.Text = "联系我们";
      this.llLinkUs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llLinkUs_LinkClicked);
      // 
      // llTaobao
      // 
      this.llTaobao.AutoSize = true;
      this.llTaobao.ForeColor = System.Drawing.SystemColors.GrayText;
      this.llTaobao.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llTaobao.LinkColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.llTaobao.Location = new System.Drawing.Point(102, 288);
      this.llTaobao.Name = "llTaobao";
      this.llTaobao.Size = new System.Drawing.Size(41, 12);
      this.llTaobao.TabIndex = 25;
      this.llTaobao.TabStop = true;
      this.llTaobao.Text = "淘宝店";
      this.llTaobao.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llTaobao_LinkClicked_1);
      // 
      // llWebSite
      // 
      this.llWebSite.AutoSize = true;
      this.llWebSite.ForeColor = System.Drawing.SystemColors.GrayText;
      this.llWebSite.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llWebSite.LinkColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.llWebSite.Location = new System.Drawing.Point(148, 288);
      this.llWebSite.Name = "llWebSite";
      this.llWebSite.Size = new System.Drawing.Size(53, 12);
      this.llWebSite.TabIndex = 25;
      this.llWebSite.TabStop = true;
      this.llWebSite.Text = "官方网站";
      this.llWebSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llWebSite_LinkClicked);
      // 
      // llSoftwareUpdate
      // 
      this.llSoftwareUpdate.AutoSize = true;
      this.llSoftwareUpdate.ForeColor = System.Drawing.SystemColors.GrayText;
      this.llSoftwareUpdate.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llSoftwareUpdate.LinkColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.llSoftwareUpdate.Location = new System.Drawing.Point(206, 288);
      this.llSoftwareUpdate.Name = "llSoftwareUpdate";
      this.llSoftwareUpdate.Size = new System.Drawing.Size(53, 12);
      this.llSoftwareUpdate.TabIndex = 25;
      this.llSoftwareUpdate.TabStop = true;
      this.llSoftwareUpdate.Text = "软件更新";
      this.llSoftwareUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llSoftwareUpdate_LinkClicked);
      // 
      // llFeedback
      // 
      this.llFeedback.AutoSize = true;
      this.llFeedback.ForeColor = System.Drawing.SystemColors.GrayText;
      this.llFeedback.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llFeedback.LinkColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.llFeedback.Location = new System.Drawing.Point(265, 288);
      this.llFeedback.Name = "llFeedback";
      this.llFeedback.Size = new System.Drawing.Size(53, 12);
      this.llFeedback.TabIndex = 25;
      this.llFeedback.TabStop = true;
      this.llFeedback.Text = "意见反馈";
      this.llFeedback.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llFeedback_LinkClicked);
      // 
      // lblProgressInfo
      // 
      this.lblProgressInfo.AutoSize = true;
      this.lblProgressInfo.ForeColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.lblProgressInfo.Location = new System.Drawing.Point(43, 98);
      this.lblProgressInfo.Name = "lblProgressInfo";
      this.lblProgressInfo.Size = new System.Drawing.Size(53, 12);
      this.lblProgressInfo.TabIndex = 14;
      this.lblProgressInfo.Text = "等待开始";
      // 
      // llAllTemplate
      // 
      this.llAllTemplate.AutoSize = true;
      this.llAllTemplate.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llAllTemplate.LinkColor = System.Drawing.SystemColors.Desktop;
      this.llAllTemplate.Location = new System.Drawing.Point(411, 10);
      this.llAllTemplate.Name = "llAllTemplate";
      this.llAllTemplate.Size = new System.Drawing.Size(53, 12);
      this.llAllTemplate.TabIndex = 24;
      this.llAllTemplate.TabStop = true;
      this.llAllTemplate.Text = "所有模板";
      this.llAllTemplate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llAllTemplate_LinkClicked);
      // 
      // tSmartProgressBar1
      // 
      this.tSmartProgressBar1.Location = new System.Drawing.Point(43, 115);
      this.tSmartProgressBar1.Name = "tSmartProgressBar1";
      this.tSmartProgressBar1.ProgressBarBoderStyle = Landeria.ThirdPart.WinForm.Control.TProgressBarBorderStyle.None;
      this.tSmartProgressBar1.ProgressBarFillColor = System.Drawing.Color.FromArgb(49, 105, 198);
      this.tSmartProgressBar1.ProgressBarPercent = false;
      this.tSmartProgressBar1.Size = new System.Drawing.Size(250, 10);
      this.tSmartProgressBar1.TabIndex = 29;
      // 
      // lvBuyTemplate
      // 
      this.lvBuyTemplate.BackColor = System.Drawing.SystemColors.Window;
      this.lvBuyTemplate.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chExpireDate,
            this.chLocalVersion,
            this.chRemainDays});
      this.lvBuyTemplate.Font = new System.Drawing.Font("宋体", 9F);
      this.lvBuyTemplate.FullRowSelect = true;
      this.lvBuyTemplate.GridLines = true;
      this.lvBuyTemplate.Location = new System.Drawing.Point(43, 135);
      this.lvBuyTemplate.Name = "lvBuyTemplate";
      this.lvBuyTemplate.Size = new System.Drawing.Size(481, 146);
      this.lvBuyTemplate.TabIndex = 22;
      this.lvBuyTemplate.UseCompatibleStateImageBehavior = false;
      this.lvBuyTemplate.View = System.Windows.Forms.View.Details;
      this.lvBuyTemplate.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvBuyTemplate_DrawColumnHeader);
      this.lvBuyTemplate.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.lvBuyTemplate_DrawItem);
      this.lvBuyTemplate.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvBuyTemplate_DrawSubItem);
      // 
      // chName
      // 
      this.chName.Text = "模板名称";
      this.chName.Width = 200;
      // 
      // chExpireDate
      // 
      this.chExpireDate.Text = "到期日";
      this.chExpireDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // chLocalVersion
      // 
      this.chLocalVersion.Text = "本地版本";
      this.chLocalVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.chLocalVersion.Width = 100;
      // 
      // chRemainDays
      // 
      this.chRemainDays.Text = "剩余天数";
      this.chRemainDays.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.chRemainDays.Width = 100;
      // 
      // llMachineCode
      // 
      this.llMachineCode.AutoSize = true;
      this.llMachineCode.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llMachineCode.LinkColor = System.Drawing.SystemColors.Desktop;
      this.llMachineCode.Location = new System.Drawing.Point(477, 10);
      this.llMachineCode.Name = "llMachineCode";
      this.llMachineCode.Size = new System.Drawing.Size(53, 12);
      this.llMachineCode.TabIndex = 24;
      this.llMachineCode.TabStop = true;
      this.llMachineCode.Text = "机器代码";
      this.llMachineCode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llMachineCode_LinkClicked);
      // 
      // timerCheckOther
      // 
      this.timerCheckOther.Interval = 60000;
      this.timerCheckOther.Tick += new System.EventHandler(this.timerCheckOther_Tick);
      // 
      // llBuyNow
      // 
      this.llBuyNow.AutoSize = true;
      this.llBuyNow.ForeColor = System.Drawing.SystemColors.GrayText;
      this.llBuyNow.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llBuyNow.LinkColor = System.Drawing.Color.FromArgb(98, 98, 98);
      this.llBuyNow.Location = new System.Drawing.Point(324, 288);
      this.llBuyNow.Name = "llBuyNow";
      this.llBuyNow.Size = new System.Drawing.Size(53, 12);
      this.llBuyNow.TabIndex = 25;
      this.llBuyNow.TabStop = true;
      this.llBuyNow.Text = "立即购买";
      this.llBuyNow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llBuyNow_LinkClicked);
      // 
      // wbAD
      // 
      this.wbAD.IsWebBrowserContextMenuEnabled = false;
      this.wbAD.Location = new System.Drawing.Point(392, 285);
      this.wbAD.Margin = new System.Windows.Forms.Padding(0);
      this.wbAD.MinimumSize = new System.Drawing.Size(20, 20);
      this.wbAD.Name = "wbAD";
      this.wbAD.ScrollBarsEnabled = false;
      this.wbAD.Size = new System.Drawing.Size(132, 20);
      this.wbAD.TabIndex = 30;
      this.wbAD.TabStop = false;
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(236, 233, 216);
      this.ClientSize = new System.Drawing.Size(577, 307);
      this.Controls.Add(this.wbAD);
      this.Controls.Add(this.lvBuyTemplate);
      this.Controls.Add(this.llAllUpdate);
      this.Controls.Add(this.tSmartProgressBar1);
      this.Controls.Add(this.llBuyNow);
      this.Controls.Add(this.llFeedback);
      this.Controls.Add(this.llSoftwareUpdate);
      this.Controls.Add(this.llWebSite);
      this.Controls.Add(this.llTaobao);
      this.Controls.Add(this.llLinkUs);
      this.Controls.Add(this.llAllTemplate);
      this.Controls.Add(this.llMachineCode);
      this.Controls.Add(this.llAdvanceSetting);
      this.Controls.Add(this.tbxUserInput);
      this.Controls.Add(this.btnOpenFolder);
      this.Controls.Add(this.lblUserInputTip);
      this.Controls.Add(this.cbxTemplate);
      this.Controls.Add(this.lblProgressInfo);
      this.Controls.Add(this.lblFreeDiskSpace);
      this.Controls.Add(this.buttonPause);
      this.Controls.Add(this.buttonStart);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.panelFile);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.Name = "MainForm";
      this.Text = "数据采集器";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.panelFile.ResumeLayout(false);
      this.panelFile.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    public MainForm()
    {
      InitializeComponent();
    }

    string getURL(string code)
    {
      return string.Format(urlFormat, code);
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
      // Configuration loads first because LoadLocalTemplate and the input box read values from
      // Global.config. A failed load only shows a warning, and startup continues.
      Global.config.appType = AppType.WinForm;
      if (!Global.config.loadConfig())
      {
        MessageBox.Show("加载本地配置信息失败！");
      }

      DrillManager.Instance.Init();

      // WinForms refuses a Parent for a top-level form, so TopLevel must be cleared before the
      // Parent assignment.
      _showForm.TopLevel = false;
      _showForm.Parent = this;

      List<ComboBoxItem> newItems = new List<ComboBoxItem>();

      timerMonitor.Start();
      timerCheckStatus.Start();

      this.Text = Application.ProductName + " " + Application.ProductVersion;

      string dealType = Global.config.getValue("DealType");
      LoadLocalTemplate();

      // Restored after LoadLocalTemplate, because binding and selecting a template fires
      // cbxTemplate_SelectedIndexChanged, which empties this box.
      this.tbxUserInput.Text = Global.config.getValue("UserInput");
 
      // Order information is only requested when the AutoOrderInfo setting is exactly "1".
      if (Global.config.getValue("AutoOrderInfo") == "1")
      {
        GetOrderInfoFromWebSite();
      }

      timerCheckOther.Start();

      //导入广告数据
      wbAD.Navigate("http://www.vendor-site.example/softwareAD.php?softwareName=" + ProductInfo.Name);
    }
    /// <summary>
    /// 加载本地模板。
    /// </summary>
    void LoadLocalTemplate()
    {
      // When no usable template is found, the method warns and returns, leaving the combo box,
      // panel and list view untouched.
      List<TemplateObject> tempList = TemplateManager.getLocalUsableTemplate(false);
      if (tempList.Count == 0)
      {
        MessageBox.Show("没有找到可用的模板。");
        return;
      }

      cbxTemplate.DataSource = tempList;
      cbxTemplate.DisplayMember = "Name";
      cbxTemplate.ValueMember = "MaterialNumber";
      // Reselects the template whose MaterialNumber buttonStart_Click last saved, matched through
      // ValueMember.
      cbxTemplate.SelectedValue = Global.config.getValue("MaterialNumber");

      // The save-folder panel starts hidden, and the switch below decides whether to show it.
      panelFile.Visible = false;
      //根据当前模板来决定界面上的提示信息。
      if (cbxTemplate.SelectedItem != null)
      {
        _objCurrentTemplate = cbxTemplate.SelectedItem as TemplateObject;
        string saveType = _objCurrentTemplate.ResourceSaveType;
        // Null, empty and any unrecognised save type all reach the default branch and show the
        // folder panel. "DataFile" only warns and keeps the panel hidden.
        switch (saveType)
        {
          case null:
          case "":
          default:
            panelFile.Visible = true;
           

            // Assigning the text fires tbxSaveFolder_TextChanged, which refreshes the free-space
            // label.
            this.tbxSaveFolder.Text = Global.config.getValue("SaveFolder");
            break;
          case "DataFile":
            MessageBox.Show("模板保存类型参数值不可用");
            break;
        }

        checkReg();
      

        // Lists every usable template with its expiry date, installed version and remaining days.
        // "未购买" is shown when createInstanceByMaterailName returns null.
        this.lvBuyTemplate.Items.Clear();
        foreach (TemplateObject tl in tempList)
        {
          ListViewItem lvi = this.lvBuyTemplate.Items.Add(tl.Name);
          DateTime expireTime = tl.GetExpireDate();
          lvi.SubItems.Add(expireTime.ToString("yyyy-MM-dd"));
          TemplateObject objLocal = TemplateObject.createInstanceByMaterailName(tl.MaterialNumber, false);
          string localVersion = (objLocal == null) ? "未购买" : objLocal.Version;
          // TimeSpan.Days truncates toward zero. An expiry 10 days 5 hours ahead gives 10. An
          // expiry 3 hours ago gives 0 and shows "0天". Only a full day or more past gives a
          // negative value and shows "已到期".
          int days = (expireTime - DateTime.Now).Days;
          string strDays = (days < 0) ? "已到期" : days.ToString() + "天";
          lvi.SubItems.Add(localVersion);
          lvi.SubItems.Add(strDays);
        }

      }
    }

    void GetOrderInfoFromWebSite()
    {
    }

   public bool IsReg()
   {
     if (_objCurrentTemplate == null)
     {
       return false;
     }
     // Checks the template's stored RegCode against the product code, this machine's disk id and
     // the template name.
     return IsReg(_objCurrentTemplate.Name, _objCurrentTemplate.RegCode);
   }

    public bool IsReg(string templateName, string regCode)
    {
     return Landeria.CommonLib.App.Cryptography.RSA.IsRegister(ProductInfo.ProductCode, MachineCode.GetHDID(), templateName, regCode);
    }

    /// <summary>
    /// 检查注册状态
    /// </summary>
   public void checkReg()
   {
     IsReg();
   }

    #region buttonStart_Click
    private void buttonStart_Click(object sender, EventArgs e)
   {
     // The start button doubles as the stop button. The text "停止" marks a running job, and
     // stopping only happens after a Yes confirmation.
     if (buttonStart.Text == "停止")
     {
       if (MessageBox.Show("确定要取消？", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
       {
         Stop(true);
       }

       return;
     }
     
     TemplateObject objTemplate = cbxTemplate.SelectedItem as TemplateObject;
     if (objTemplate == null)
     {
       MessageBox.Show("没有选中数据采集模板。");
       return;
     }

     if (objTemplate.getPlugIn() == null)
     {
       MessageBox.Show(
           "创建插件实例失败！\r\n" +
           "出现这一问题的可能性如下：\r\n" +
           "1、你一般按照本软件的打算方式\r\n" +
           "  第一种：解压后放在桌面运行\r\n" +
           "  第二种：解压后放到\"我的文档\"下，例如 c:\\Documents and Settings\\Administrator\\我的文档\\{0}，然后保持文件位置不变，直接双击该文件打开运行\r\n" +
           "  这两种运行方式最简单，不会遇到找不到插件的情况。\r\n" +
           "\r\n" +
           "2、你自定义模板要求保存在制定目录，所以你的目录问题可能有如下情况。\r\n" +
           "1)\"我的文档\"下，名字设置为中文，如果你的路径是 c:\\中文路径\\{0}，核心dll无法加载下级目录Template；\r\n" +
           "2)使用了双核或者是i7以上cpu的用户，请在有道热线(400-000-0001)获取远程帮助\r\n" +
           "3)如果以上都不是问题，那么请将产品名{0}里面的所有文件打成压缩包发送到service@vendor-site.example并备注错误信息，我们会尽快给你回复和解决。");
          
         return;
     }

     if (objTemplate.getLicense() == null)
     {
       MessageBox.Show(
        "创建模板授权实例失败！\r\n" +
        "出现这一问题的可能性如下：\r\n" +
        "1、你一般按照本软件的打算方式\r\n" +
        "  第一种：解压后放在桌面运行\r\n" +
        "  第二种：解压后放到\"我的文档\"下，例如 c:\\Documents and Settings\\Administrator\\我的文档\\{0}，然后保持文件位置不变，直接双击该文件打开运行\r\n" +
        "  这两种运行方式最简单，不会遇到找不到插件的情况。\r\n" +
        "\r\n" +
        "2、你自定义模板要求保存在制定目录，所以你的目录问题可能有如下情况。\r\n" +
        "1)\"我的文档\"下，名字设置为中文，如果你的路径是 c:\\中文路径\\{0}，核心dll无法加载下级目录Template；\r\n" +
        "2)使用了双核或者是i7以上cpu的用户，请在有道热线(400-000-0002)获取远程帮助\r\n" +
        "3)如果以上都不是问题，那么请将产品名{0}里面的所有文件打成压缩包发送到service@vendor-site.example并备注错误信息，我们会尽快给你回复和解决。");
      return;
     }

     // A missing license only warns. The job still starts, and CheckLicense stops it after five
     // finished items.
     if (!objTemplate.hasLicense())
     {
       MessageBox.Show("没有加载有效授权，只能采集10天内的数据");
     }
     // Saved before the input check, so the next launch reselects this template even if the input
     // is then rejected.
     Global.config.setValue("MaterialNumber", objTemplate.MaterialNumber, true);

     if (!objTemplate.getPlugIn().CheckUserInput(tbxUserInput.Text))
     {
       MessageBox.Show("请输入正确的用户输入内容。");
       tbxUserInput.Focus();
       return;
     }
  
     // The plug-in turns the user input into start URLs. An empty list aborts before either
     // manager starts.
     List<string> urlList = objTemplate.getPlugIn().getStartURL(tbxUserInput.Text);
     if (urlList.Count==0)
     {
       MessageBox.Show("没有启动地址可以采集，请更换关键字或者更换网络试试。");
       return;
     }

     // A new CookieContainer replaces the shared one on each start.
     Landeria.CommonLib.Net.Download.Instance.mCC = new CookieContainer();
     // Set before the managers start, because CheckLicense reads CurrentTemplate during the run.
     TemplateManager.CurrentTemplate = objTemplate;

     string startDrillLine_num = Global.config.getValue("startDrillLine_num");
     // An empty setting defaults to 20 drill threads, and below to 5 gather threads. A non-numeric
     // value makes int.Parse throw FormatException.
     int iStartDrillLine_num = string.IsNullOrEmpty(startDrillLine_num) ? 20 : int.Parse(startDrillLine_num);


     DrillManager.Instance.Start(urlList, iStartDrillLine_num);

     string startGatherLine_num = Global.config.getValue("startGatherLine_num");
     int iStartGatherLine_num = string.IsNullOrEmpty(startGatherLine_num) ? 5 : int.Parse(startGatherLine_num);
     GatherManager.Instance.Start(iStartGatherLine_num);

     this.SaveConfig();

     this.buttonPause.Enabled = true;
     this.buttonStart.Text = "停止";

     // Searching hands progress tracking to timerCheck_Tick, which advances the status on later
     // ticks.
     TaskRunStatusManager.Instance.Status = TaskRunStatus.Searching;
   }
    #endregion

   /// <summary>
   /// Stops both managers and sets the status to Planing, which timerCheck_Tick ignores. The flag
   /// only chooses the label text: CheckLicense passes false, and the start button passes true.
   /// </summary>
   private void Stop(bool isManualStop)
   {
     DrillManager.Instance.Stop();
     GatherManager.Instance.Stop();
     TaskRunStatusManager.Instance.Status = TaskRunStatus.Planing;
     this.buttonStart.Text = "开始";
     this.buttonPause.Enabled = false;
     if (isManualStop)
     {
       this.lblProgressInfo.Text = "您手动停止了采集";
     }
     else
     {
       this.lblProgressInfo.Text = "程序出错，停止采集";
     }
   }


    private void buttonPause_Click(object sender, EventArgs e)
    {
      DrillManager.Instance.PauseOrResume();
      GatherManager.Instance.PauseOrResume();
    }


    /// <summary>
    /// Each manager's Monitor call only runs while that manager's EnableRun is set.
    /// </summary>
    private void timerMonitor_Tick(object sender, EventArgs e)
    {

      if (DrillManager.Instance.EnableRun)
      {
        DrillManager.Instance.Monitor();

        // Takes at most 100 drill messages per tick and passes each to AddMessage.
        List<string> messages = DrillManager.Instance.GetMessage(100);
        foreach (string msg in messages)
        {
          AddMessage(msg);
        }
      }


      if (GatherManager.Instance.EnableRun)
      {
        GatherManager.Instance.Monitor();
      }


      //Template Monitor
      {
        if (_stTemplate.EnableRun)
        {
          // Shows one template message per tick, so the 1000 ms interval shows about one message a
          // second.
          List<string> msg = _stTemplate.GetMessage(1);
          if (msg.Count > 0)
          {
            _showForm.ShowMessage(msg[0]);
          }
        }

        // The flag comes from the template download run. Reloading here keeps the combo box and
        // list view updates on the UI thread.
        if (_IsNeedReloadTemplate)
        {
          _stTemplate.AddMessage("开始刷新模板");
          LoadLocalTemplate();
          GetOrderInfoFromWebSite();
          _showForm.Hide();
          _IsNeedReloadTemplate = false;
        }
      }
    }

    private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
    {
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Config is saved before the confirmation, so the user input is kept even when closing is
      // cancelled.
      SaveConfig();

      if( MessageBox.Show("确定要退出？", "", MessageBoxButtons.YesNo) == DialogResult.No)
      {
        e.Cancel = true;
        return;
      }

      // Worker threads are removed only after the user confirms the exit.
      DrillManager.Instance.RemoveAllThread();
      GatherManager.Instance.RemoveAllThread();
    }

    protected void AddMessage(string msg)
    {
    }

    private void llPowerby_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.powered-site.example/");
    }

    private void cbxDealType_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    private void cbxPlugIn_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    
    #region SaveConfig
    void SaveConfig()
    {
      // Only the user input is set here; SaveFolder and MaterialNumber are set by their own
      // handlers.
      Global.config.setValue("UserInput", tbxUserInput.Text, false);

      Global.config.save(false);
    }
    #endregion

    private void llTaoBao_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://vendor-shop.example/");
    }
    private void btnRegister_Click(object sender, EventArgs e)
    {

    }

    private void btnCallSetting_Click(object sender, EventArgs e)
    {
    }

    private void cbxPlugIn_SelectedIndexChanged_1(object sender, EventArgs e)
    {

    }

    private void btnPreDownload_Click(object sender, EventArgs e)
    {
      
    }

    private void cbxTemplate_SelectedIndexChanged(object sender, EventArgs e)
    {
      // A null selection, for example while the list is being rebound, leaves _objCurrentTemplate
      // unchanged.
      TemplateObject template = cbxTemplate.SelectedItem as TemplateObject;
      if (template == null)
      {
        return;
      }
      _objCurrentTemplate = template;
      // The tip label is only replaced when the plug-in supplies a non-empty tip, so otherwise the
      // previous text stays.
      string tip = (template.getPlugIn() == null) ? "" : template.getPlugIn().UserInputTip;
      if (!string.IsNullOrEmpty(tip))
      {
        this.lblUserInputTip.Text = tip;
      }
      // Clears the input on every template change, since each plug-in's CheckUserInput expects its
      // own format.
      this.tbxUserInput.Text = "";
    }

    private void btnSetting_Click(object sender, EventArgs e)
    {

    }


    /// <summary>
    /// 打开保存目录。
    /// </summary>
    private void btnOpenFolder_Click(object sender, EventArgs e)
    {
      // A "~" path is resolved to a physical folder first. An empty result opens nothing.
      string folder = "";
      if (this.tbxSaveFolder.Text.StartsWith("~"))
      {
        folder = Landeria.CommonLib.IO.Path.getPhysicalPath(this.tbxSaveFolder.Text);
      }
      else
      {
        folder = this.tbxSaveFolder.Text;
      }

      if (string.IsNullOrEmpty(folder))
      {
        return;
      }
     

      System.Diagnostics.Process.Start(folder);
    }

    private void btnSelectSaveFolder_Click(object sender, EventArgs e)
    {
      FolderBrowserDialog folderDlg = new FolderBrowserDialog();

      string defaultSaveFolder = Global.config.getValue("SaveFolder");
      // A "~" path is resolved under the startup path so the dialog opens near the stored folder.
      folderDlg.SelectedPath = Landeria.CommonLib.IO.Path.getPhysicalPath(defaultSaveFolder);


      if (folderDlg.ShowDialog() == DialogResult.OK)
      {
        // Folders under the program folder are stored with the "~" prefix. For example, with a
        // startup path of C:\App, the path C:\App\Data is stored as ~\Data.
        tbxSaveFolder.Text = folderDlg.SelectedPath.StartsWith(Application.StartupPath)
          ? "~" + folderDlg.SelectedPath.Substring(Application.StartupPath.Length)
          : folderDlg.SelectedPath;
        Global.config.setValue("SaveFolder", tbxSaveFolder.Text, false);
      }
    }

    private void tbxUserInput_MouseDown(object sender, MouseEventArgs e)
    {

    }

    private void llAdvanceSetting_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      new SettingForm().ShowDialog();
    }

    private void llRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
     

    }

    /// <summary>
    /// Pauses or resumes both managers together. The button text toggles between "暂停" and "继续", and
    /// timerCheck_Tick reads "继续" as the paused state.
    /// </summary>
    private void buttonPause_Click_1(object sender, EventArgs e)
    {
      DrillManager.Instance.PauseOrResume();
      GatherManager.Instance.PauseOrResume();
      this.buttonPause.Text = this.buttonPause.Text == "暂停" ? "继续" : "暂停";
    }

    private void llAllUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      MessageBox.Show("开始更新模板，请稍后...");
      // The thread is created, then SleepTimeout and EnableRun are set before Start. EnableRun
      // also lets timerMonitor_Tick read this thread's messages.
      this._stTemplate.CreateThread(new EventCallbackFunction(TemplateEventCallbackFunction), new ExecuteCallbackFunction(TemplateExecuteFunction), this);

      this._stTemplate.SleepTimeout = 100;
      this._stTemplate.EnableRun = true;

      this._stTemplate.Start();
      // Queued after Start; the monitor tick shows it in _showForm.
      this._stTemplate.AddMessage("即将下载模板列表");
    }

    private void TemplateEventCallbackFunction(ThreadEvent threadEvent, object param)
    {
      // Create places _showForm 50 pixels right of and below the list view's top-left corner and
      // shows it. Over sets IsOver; other events are ignored.
      switch (threadEvent)
      {
        case ThreadEvent.Create:
          this._showForm.StartPosition = FormStartPosition.CenterScreen;
          this._showForm.Left = lvBuyTemplate.Left + 50;
          this._showForm.Top = lvBuyTemplate.Top + 50;
          this._showForm.BringToFront();
          this._showForm.Show();

          break;
        case ThreadEvent.Over:
          this._showForm.IsOver = true;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Returns false in every case. A failed download queues "下载失败" for display, and exceptions are
    /// logged and not rethrown.
    /// </summary>
    public bool TemplateExecuteFunction(object param)
    {
      try
      {
        if (TemplateManager.downloadBuyTemplate())
        {
          // Only a flag is set here; timerMonitor_Tick does the reload.
          this._IsNeedReloadTemplate = true;
        }
        else
        {
          this._stTemplate.AddMessage("下载失败");
        }
      }
      catch (Exception err)
      {
        Log.OutputException(err);
      }
      return false;
    }

    private void btnBuy_Click(object sender, EventArgs e)
    {

    }

    private void tbxSaveFolder_TextChanged(object sender, EventArgs e)
    {
      // The free-space label follows the chosen save folder's drive.
      CheckDiskFreeSpace();
    }

    private void lvBuyTemplate_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
      e.DrawText();
    }

    private void lvBuyTemplate_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
      e.DrawDefault = true;
    }

    private void lvBuyTemplate_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
      e.DrawDefault = true;
    }

    private void llLinkUs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.vendor-site.example/aboutus.php");
    }

    private void llTaobao_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://vendor-shop.example/");
    }

    private void llWebSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.vendor-site.example/");
    }

    private void llSoftwareUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.vendor-site.example/updatedetail.php");
    }

    private void llFeedback_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.vendor-site.example/feedback.php");
    }

    /// <summary>
    /// 点击版权链接。
    /// </summary>
    private void llCopyright_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
    }

    private void llAllTemplate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.vendor-site.example/templatelist.php");
    }

    private void llMachineCode_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      new MachineCodeForm().ShowDialog();
    }

    
    #region CheckLicense
    void CheckLicense()
    {
      // With an unlicensed current template, the job is stopped once FinishedCount reaches 5. For
      // example, a tick that sees 5 finished items calls Stop(false), and the label shows the
      // error text.
      int finishedCount = GatherManager.Instance.FinishedCount;
      if (!TemplateManager.CurrentTemplate.hasLicense() && finishedCount >= 5)
      {
        Stop(false);
      }
    }
    #endregion
    private void timerCheck_Tick(object sender, EventArgs e)
    {
      // A polled state machine: Searching becomes Downloading when drilling is over, Downloading
      // becomes Over when gathering is over, and Planing does nothing.
      switch (TaskRunStatusManager.Instance.Status)
      {
        case TaskRunStatus.Searching:
          {
            if (DrillManager.Instance.IsOver())
            {
              TaskRunStatusManager.Instance.Status = TaskRunStatus.Downloading;
            }

            // Once the gather queue holds any item, progress comes from gather counts. With 30
            // finished, 5 failed, 50 planned and 15 working, the total is 100, the bar shows 35
            // and the label shows 30% (30/100).
            if (GatherManager.Instance.PlanCount > 0 || GatherManager.Instance.WorkingCount > 0 || GatherManager.Instance.FinishedCount > 0 || GatherManager.Instance.FailedCount > 0)
            {
              int finishCount = GatherManager.Instance.FinishedCount;
              int planCount = GatherManager.Instance.PlanCount;
              int failedCount = GatherManager.Instance.FailedCount;
              int workingCount = GatherManager.Instance.WorkingCount;
              int totalCount = finishCount + planCount + failedCount + workingCount;
              // The guard keeps the percentage division from using a zero total.
              if (totalCount > 0)
              {
                this.tSmartProgressBar1.Maximum = totalCount;
                this.tSmartProgressBar1.Value = finishCount + failedCount;
                this.lblProgressInfo.Text = string.Format("已经完成{0}%（{1}/{2}）\r\n",
                  Math.Round(finishCount * 1.0 / totalCount * 100, 2), 
                  finishCount, 
                  totalCount);
              }
            }
            else
            {
              string warn = "";
              // Before any gather item exists, a paused job ("继续") steps the bar by 10 each tick
              // and wraps it back to 0 past 100. A running job adds a warning line instead.
              if (this.buttonPause.Text == "继续")
              {
                this.tSmartProgressBar1.Value += 10;
                if (this.tSmartProgressBar1.Value > 100) this.tSmartProgressBar1.Value = 0;
              }
              else
              {
                warn = "\r\n采集正在处理中！";
              }
              this.tSmartProgressBar1.Maximum = 100;
              // The label shows drill progress as finished over finished plus unfinished.
              this.lblProgressInfo.Text = string.Format("已经完成（{0}/{1}）{2}",
                DrillManager.Instance.GetFinishedCount(),
                DrillManager.Instance.GetFinishedCount() + DrillManager.Instance.GetUnfinishedCount(),
                warn);
            }


            // The license check runs on every tick in both active states.
            CheckLicense();
          }
          break;
        case TaskRunStatus.Downloading:
          {
            int finishCount = GatherManager.Instance.FinishedCount;
            int planCount = GatherManager.Instance.PlanCount;
            int failedCount = GatherManager.Instance.FailedCount;
            int workingCount = GatherManager.Instance.WorkingCount;
            int totalCount = finishCount + planCount + failedCount + workingCount;
            if (totalCount > 0)
            {
              this.tSmartProgressBar1.Maximum = totalCount;
              this.tSmartProgressBar1.Value = finishCount + failedCount;
              this.lblProgressInfo.Text = string.Format("已经完成{0}%（{1}/{2}）\r\n",
                Math.Round(finishCount * 1.0 / totalCount * 100, 2),
                finishCount,
                totalCount);
            }
            // Over is only reached after GatherManager reports it is over. The Over case then runs
            // on every later tick until the next start.
            if (GatherManager.Instance.IsOver())
            {
              TaskRunStatusManager.Instance.Status = TaskRunStatus.Over;
            }

            CheckLicense();
            break;
          }
        case TaskRunStatus.Over:
          {
            int finishCount = GatherManager.Instance.FinishedCount;
            int failedCount = GatherManager.Instance.FailedCount;
            // Fills the bar, shows success and failure counts, and resets the buttons so the next
            // click starts a new run.
            this.tSmartProgressBar1.Maximum = 100;
            this.tSmartProgressBar1.Value = 100;
            this.lblProgressInfo.Text = string.Format("成功{0}条，失败{1}条",
              finishCount, failedCount);
            this.buttonPause.Enabled = false;
            this.buttonStart.Text = "开始";
            break;
          }
        case TaskRunStatus.Planing:
          break;
        default:
          break;
      }
    }


    void CheckDiskFreeSpace()
    {
      // An empty save folder, or one with no drive, leaves the label unchanged.
      if (string.IsNullOrEmpty(tbxSaveFolder.Text))
      {
        return;
      }

      // A leading "~" path is resolved under Application.StartupPath before the drive is read.
      string folder = Landeria.CommonLib.IO.Path.getPhysicalPath(tbxSaveFolder.Text);

      string driver = Landeria.CommonLib.IO.Path.getDriver(folder);
      if (string.IsNullOrEmpty(driver))
      {
        return;
      }

      string message = driver.ToUpper() + "盘剩余空间";
      // Values above 1073741824 bytes show in GB to two decimals. For example, 5368709120 bytes
      // shows 5GB, 524288000 bytes shows 500MB, and anything up to 1048576 bytes shows whole KB.
      ulong freeSpace = AtapiDevice.GetFreeSpace(driver);
      if (freeSpace > (ulong)1073741824)
      {
        message += Math.Round((freeSpace * 1.0 / 1073741824), 2).ToString() + "GB";
      }
      else if (freeSpace > (ulong)1048576)
      {
        message += Math.Round((freeSpace * 1.0 / 1048576)).ToString() + "MB";
      }
      else
      {
        message += Math.Round((freeSpace * 1.0 / 1024)).ToString() + "KB";
      }

      this.lblFreeDiskSpace.Text = message;
    }

    private void timerCheckOther_Tick(object sender, EventArgs e)
    {
      // Refreshes the label each minute, since downloads keep using disk space while the folder
      // text stays the same.
      CheckDiskFreeSpace();
    }

    private void tbxUserInput_MouseEnter(object sender, EventArgs e)
    {
      // Focusing and selecting on mouse entry lets new input replace the old text directly.
      this.tbxUserInput.Focus();
      this.tbxUserInput.SelectAll();
    }

    private void tbxUserInput_MouseHover(object sender, EventArgs e)
    {
      this.tbxUserInput.SelectAll();
    }

    private void llBuyNow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // The product name is appended as a query parameter.
      System.Diagnostics.Process.Start("http://www.vendor-site.example/templatelist.aspx?softwarename="+Obremex.Download.BLL.ProductInfo.Name);
    }
  }
}
