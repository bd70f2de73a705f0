using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obremex.Download
{
  /// <summary>
  /// Shows the template update's progress messages; IsOver is set (from the update thread) when
  /// the update has ended.
  /// </summary>
  public class ShowForm : Form
  {
    private TextBox tbxMessage = new TextBox();
    private Button btnClose = new Button();
    private Timer timerOver = new Timer();
    private bool _reportedOver = false;

    public bool IsOver { get; set; }

    public ShowForm()
    {
      this.Text = "模板更新";
      this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      this.ClientSize = new Size(300, 150);
      this.ShowInTaskbar = false;
      tbxMessage.Multiline = true;
      tbxMessage.ReadOnly = true;
      tbxMessage.ScrollBars = ScrollBars.Vertical;
      tbxMessage.SetBounds(5, 5, 290, 110);
      btnClose.Text = "关闭";
      btnClose.SetBounds(220, 120, 75, 25);
      btnClose.Click += (s, e) => this.Hide();
      this.Controls.Add(tbxMessage);
      this.Controls.Add(btnClose);
      timerOver.Interval = 500;
      timerOver.Tick += (s, e) =>
      {
        if (IsOver && !_reportedOver)
        {
          _reportedOver = true;
          ShowMessage("更新结束");
        }
      };
      timerOver.Start();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (this.Visible)
      {
        tbxMessage.Text = "";
        IsOver = false;
        _reportedOver = false;
      }
    }

    public void ShowMessage(string message)
    {
      tbxMessage.AppendText(message + "\r\n");
    }
  }
}
