using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace Obremex.Download.PlugIn.Obremex.Album
{
    /// <summary>
    /// Asks for a QQ number and password and signs in over HTTP through Download, so the qq.com
    /// cookies (skey among them) land in Download.Instance.mCC. OK only after a successful sign-in.
    /// </summary>
    public class QQLoginForm : Form
    {
        private TextBox tbxQQ = new TextBox();
        private TextBox tbxPassword = new TextBox();
        private Label lblInfo = new Label();

        public QQLoginForm()
        {
            Text = "QQ登录";
            ClientSize = new Size(300, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            lblInfo.SetBounds(12, 10, 276, 30);
            Label lblQQ = new Label { Text = "QQ号码：" };
            lblQQ.SetBounds(12, 48, 70, 20);
            tbxQQ.SetBounds(85, 45, 200, 20);
            Label lblPassword = new Label { Text = "密  码：" };
            lblPassword.SetBounds(12, 78, 70, 20);
            tbxPassword.SetBounds(85, 75, 200, 20);
            tbxPassword.UseSystemPasswordChar = true;
            Button btnOK = new Button { Text = "登录" };
            btnOK.SetBounds(129, 105, 75, 25);
            btnOK.Click += btnOK_Click;
            Button btnClose = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            btnClose.SetBounds(210, 105, 75, 25);
            Controls.AddRange(new Control[] { lblInfo, lblQQ, tbxQQ, lblPassword, tbxPassword, btnOK, btnClose });
            AcceptButton = btnOK;
            CancelButton = btnClose;
        }

        /// <summary>
        /// The plug-ins open this form from a crawl thread; it is shown on the thread of the
        /// program's window, as under Mono a modal form on another thread stops that window's timers.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (main != null && main.InvokeRequired)
            {
                return (DialogResult)main.Invoke(new Func<DialogResult>(() => base.ShowDialog(main)));
            }
            return base.ShowDialog();
        }

        /// <summary>The QQ whose space or group is to be read.</summary>
        public string HostQQ
        {
            set { lblInfo.Text = "请登录QQ以访问 " + value + " 的相册"; }
        }

        /// <summary>The page the sign-in returns to.</summary>
        public string ReturnUrl { get; set; }

        public string LoginedQQ { get; private set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(tbxQQ.Text) || string.IsNullOrEmpty(tbxPassword.Text))
            {
                MessageBox.Show("请输入QQ号码和密码");
                return;
            }
            string postdata = string.Format("u={0}&p={1}&u1={2}", HttpUtility.UrlEncode(tbxQQ.Text),
                HttpUtility.UrlEncode(tbxPassword.Text), HttpUtility.UrlEncode(ReturnUrl ?? ""));
            string reply = Landeria.CommonLib.Net.Download.Instance.postToUrl("http://ptlogin2.qq.com/login", postdata, ReturnUrl, "", Encoding.UTF8, 20000);
            // ptuiCB('code','…','returnUrl','…','message','nick'): code 0 is success.
            Match m = Regex.Match(reply, @"ptuiCB\('(\d+)','[^']*','[^']*','[^']*','([^']*)'");
            if (m.Success && m.Groups[1].Value == "0")
            {
                LoginedQQ = tbxQQ.Text;
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(m.Success ? m.Groups[2].Value : "登录失败，请检查网络后再试");
            }
        }
    }
}
