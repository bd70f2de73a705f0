/*
 * Thin wrappers over MessageBox.Show that fix a caption and icon per message kind. tip, warning
 * and abort offer only an OK button, while confirm offers Yes and No, and its DialogResult tells
 * which one was pressed.
 */
using System.Windows.Forms;

namespace Landeria.CommonLib.Common
{
    public class ShowMessage
    {
        /// <summary>
        /// "提示"对话框
        /// </summary>
        public DialogResult tip(string strMessage)
        {
            return MessageBox.Show(strMessage, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// "警告"对话框
        /// </summary>
        public DialogResult warning(string strMessage)
        {
            return MessageBox.Show(strMessage, "系统警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// "异常"对话框
        /// </summary>
        public DialogResult abort(string strMessage)
        {
            return MessageBox.Show(strMessage, "系统异常", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// "请确认"对话框
        /// </summary>
        public DialogResult confirm(string strMessage)
        {
            return MessageBox.Show(strMessage, "请确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
