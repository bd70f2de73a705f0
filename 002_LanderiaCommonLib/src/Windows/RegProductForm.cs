/*
 * A fixed-size dialog that checks a user name and registration code with an RSA object whose key
 * is loaded from under _rootpath. Enter or the register button runs verify and writes the outcome
 * into labelResult, while the close button or Esc closes the dialog. RegAdminForm is the same
 * dialog with another title.
 */
using System;
using System.Windows.Forms;
using Landeria.CommonLib.Common;

namespace Landeria.CommonLib.Windows
{
    /// <summary>
    /// 产品注册：用 _rootpath 下的密钥验证用户名与注册码
    /// </summary>
    public class RegProductForm : Form
    {
        public string _rootpath = "";

        public TextBox textBoxUsername = new TextBox();
        public TextBox textBoxRegCode = new TextBox();
        protected Label labelResult = new Label();

        public RegProductForm()
        {
            Text = "产品注册";
            ClientSize = new System.Drawing.Size(380, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "用户名", Left = 12, Top = 15, Width = 70 });
            Controls.Add(new Label { Text = "注册码", Left = 12, Top = 48, Width = 70 });
            textBoxUsername.SetBounds(90, 12, 270, 22);
            textBoxRegCode.SetBounds(90, 45, 270, 22);
            labelResult.SetBounds(12, 80, 350, 40);
            Button buttonOK = new Button { Text = "注册", Left = 200, Top = 130 };
            Button buttonCancel = new Button { Text = "关闭", Left = 285, Top = 130, DialogResult = DialogResult.Cancel };
            buttonOK.Click += buttonOK_Click;
            buttonCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { textBoxUsername, textBoxRegCode, labelResult, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// 验证注册码
        /// </summary>
        public bool verify()
        {
            RSA rsa = new RSA();
            // Trailing slashes or backslashes are removed before the path is handed over, so
            // "D:\app\" and "D:\app" give the same root.
            rsa.rootPath = _rootpath.TrimEnd('\\', '/');
            try
            {
                // A key that cannot be loaded is logged and reported as an invalid code instead of
                // raising out of the click handler.
                rsa.loadPrivateKey();
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
            return rsa.verify(textBoxUsername.Text, textBoxRegCode.Text);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // verify runs again on each click; nothing is stored, and only the label changes.
            labelResult.Text = verify() ? "注册码有效。" : "注册码无效。";
        }
    }

    /// <summary>
    /// 管理员注册
    /// </summary>
    public class RegAdminForm : RegProductForm
    {
        public RegAdminForm()
        {
            Text = "管理员注册";
        }
    }
}
