/*
 * Lets the user edit four numeric settings, the file naming mode and the debug-output flag, taking
 * each starting value from Global.config. The constructor lays out one row per setting, 30 pixels
 * apart, driven by the table of config keys and labels. btnOK_Click checks every numeric box
 * before it writes anything, so a bad entry leaves the config untouched. It then writes all the
 * values and saves once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Landeria.CommonLib.App;

namespace Obremex.Download
{
  /// <summary>
  /// Advanced settings: the config keys the run reads, saved through Global.config. Thread sleeps
  /// take effect at the next start of the program.
  /// </summary>
  public class SettingForm : Form
  {
    /// <summary>
    /// Each entry pairs a config key (index 0) with its label text (index 1). _textBoxes uses the
    /// same indexes, so adding an entry here adds a box and includes it in the load, the check and
    /// the save.
    /// </summary>
    private static readonly string[][] _textKeys = new string[][] {
      new string[] { "startDrillLine_num", "页面采集线程数" },
      new string[] { "startGatherLine_num", "文件下载线程数" },
      new string[] { "SpiderThreadSleepTimeout", "页面线程间隔(毫秒)" },
      new string[] { "GatherThreadSleepTimeout", "下载线程间隔(毫秒)" },
    };
    private TextBox[] _textBoxes = new TextBox[_textKeys.Length];
    private ComboBox cbxRenameMode = new ComboBox();
    private CheckBox chkDebugInfo = new CheckBox();

    public SettingForm()
    {
      this.Text = "高级设置";
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ClientSize = new Size(320, 230);

      int top = 12;
      // top grows by 30 per row, so the four rows sit at 12, 42, 72 and 102, and the naming-mode
      // row lands at 132.
      for (int i = 0; i < _textKeys.Length; i++, top += 30)
      {
        AddLabel(_textKeys[i][1], top);
        _textBoxes[i] = new TextBox();
        _textBoxes[i].SetBounds(150, top, 150, 20);
        _textBoxes[i].Text = Global.config.getValue(_textKeys[i][0]);
        this.Controls.Add(_textBoxes[i]);
      }

      AddLabel("文件命名方式", top);
      cbxRenameMode.DropDownStyle = ComboBoxStyle.DropDownList;
      cbxRenameMode.Items.AddRange(new object[] { "ResourceFileURL", "ResourceFileFolder", "NumberAsFolder" });
      cbxRenameMode.SetBounds(150, top, 150, 20);
      // A stored value that matches none of the three items leaves the list with no selection, and
      // btnOK_Click then leaves that key unchanged.
      cbxRenameMode.SelectedItem = Global.config.getValue("ResourceSaveRenameMode");
      this.Controls.Add(cbxRenameMode);
      top += 30;

      chkDebugInfo.Text = "输出调试信息";
      chkDebugInfo.SetBounds(12, top, 200, 20);
      // Only the exact string "1" counts as on; saving writes back "1" or "0".
      chkDebugInfo.Checked = Global.config.getValue("OutputDebugInfo") == "1";
      this.Controls.Add(chkDebugInfo);
      top += 30;

      Button btnOK = new Button();
      btnOK.Text = "保存";
      btnOK.SetBounds(144, top, 75, 25);
      btnOK.Click += btnOK_Click;
      Button btnCancel = new Button();
      btnCancel.Text = "取消";
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.SetBounds(225, top, 75, 25);
      this.Controls.Add(btnOK);
      this.Controls.Add(btnCancel);
      this.AcceptButton = btnOK;
      this.CancelButton = btnCancel;
    }

    private void AddLabel(string text, int top)
    {
      Label label = new Label();
      label.Text = text;
      label.SetBounds(12, top + 3, 135, 20);
      this.Controls.Add(label);
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      for (int i = 0; i < _textKeys.Length; i++)
      {
        int value;
        // TryParse rejects blank or non-numeric text, and negative numbers are refused too. For
        // example, "-5" fails, while " 20 " parses because surrounding white space is allowed.
        if (!int.TryParse(_textBoxes[i].Text, out value) || value < 0)
        {
          MessageBox.Show(_textKeys[i][1] + "必须是数字。");
          _textBoxes[i].Focus();
          return;
        }
      }
      for (int i = 0; i < _textKeys.Length; i++)
      {
        // Values are stored trimmed, so " 20 " is saved as "20".
        Global.config.setValue(_textKeys[i][0], _textBoxes[i].Text.Trim(), false);
      }
      if (cbxRenameMode.SelectedItem != null)
      {
        Global.config.setValue("ResourceSaveRenameMode", cbxRenameMode.SelectedItem.ToString(), false);
      }
      Global.config.setValue("OutputDebugInfo", chkDebugInfo.Checked ? "1" : "0", false);
      // One save after all the setValue calls writes the settings together. Setting DialogResult
      // then closes the modal dialog with OK.
      Global.config.save(true);
      this.DialogResult = DialogResult.OK;
    }
  }
}
