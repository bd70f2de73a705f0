/*
 * Builds a fixed-size dialog that shows the machine code from MachineCode.GetHDID in a read-only
 * box. It has one button that copies the code to the clipboard and one that closes the dialog. All
 * controls are built in the constructor, so the code is read once, when the form is created.
 */
using System.Drawing;
using System.Windows.Forms;
using Landeria.CommonLib.App;

namespace Obremex.Download
{
  /// <summary>
  /// Shows this machine's code (MachineCode.GetHDID) so it can be copied for registration.
  /// </summary>
  public class MachineCodeForm : Form
  {
    public MachineCodeForm()
    {
      this.Text = "机器码";
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ClientSize = new Size(320, 80);

      TextBox tbxCode = new TextBox();
      tbxCode.ReadOnly = true;
      tbxCode.Text = MachineCode.GetHDID();
      tbxCode.SetBounds(12, 12, 296, 20);
      Button btnCopy = new Button();
      btnCopy.Text = "复制";
      btnCopy.SetBounds(152, 44, 75, 25);
      // The lambda captures tbxCode, so it copies whatever the box holds at the moment of the
      // click.
      btnCopy.Click += (s, e) => Clipboard.SetText(tbxCode.Text);
      Button btnClose = new Button();
      btnClose.Text = "关闭";
      btnClose.DialogResult = DialogResult.Cancel;
      btnClose.SetBounds(233, 44, 75, 25);
      this.Controls.Add(tbxCode);
      this.Controls.Add(btnCopy);
      this.Controls.Add(btnClose);
      // With the close button's DialogResult set and the button also made the CancelButton, both a
      // click and the Esc key close a dialog opened with ShowDialog.
      this.CancelButton = btnClose;
    }
  }
}
