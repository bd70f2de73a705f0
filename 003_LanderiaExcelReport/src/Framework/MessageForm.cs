/*
 * Static wrappers over MessageBox.Show; the one-argument overload fixes the caption to 系统提示, shows
 * only an OK button and returns the button pressed.
 */
using System.Windows.Forms;

namespace Landeria.Framework.UI.Winform
{
    /// <summary>
    /// 消息框
    /// </summary>
    public class MessageForm
    {
        public static DialogResult showMessage(string text)
        {
            return showMessage(text, "系统提示", MessageBoxButtons.OK);
        }

        public static DialogResult showMessage(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }
    }
}
