using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obremex.Download
{
  /// <summary>
  /// Shows the template update's progress messages; IsOver is set (from the update thread) when
  /// the update has ended, and then the close button is enabled.
  /// </summary>
  public class ShowForm : Form
  {
    private TextBox tbxMessage = new TextBox();
    private Button btnClose = new Button();
    private Timer timerOver = new Timer();

    public bool IsOver { get; set; }

    public ShowForm()
    {
      this.Text = "模板更新";
      this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      this.ClientSize = new Size(300, 100);
      this.ShowInTaskbar = false;
      tbxMessage.Multiline = true;
      tbxMessage.ReadOnly = true;
      tbxMessage.ScrollBars = ScrollBars.Vertical;
      tbxMessage.SetBounds(5, 5, 290, 60);
      btnClose.Text = "关闭";
      btnClose.SetBounds(220, 70, 75, 25);
      btnClose.Click += (s, e) => this.Hide();
      this.Controls.Add(tbxMessage);
      this.Controls.Add(btnClose);
      timerOver.Interval = 500;
      timerOver.Tick += (s, e) => btnClose.Enabled = IsOver;
      timerOver.Start();
    }

    /// <summary>
    /// Embedded in the main window (TopLevel false), the form stays where the caller put it
    /// whatever StartPosition says.
    /// </summary>
    protected override void SetVisibleCore(bool value)
    {
      Point location = this.Location;
      base.SetVisibleCore(value);
      if (value && !this.TopLevel)
      {
        this.Location = location;
      }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (this.Visible)
      {
        tbxMessage.Text = "";
        IsOver = false;
      }
    }

    public void ShowMessage(string message)
    {
      tbxMessage.AppendText(message + "\r\n");
    }
  }
}
