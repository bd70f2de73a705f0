using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Obremex.Download.PlugIn.Obremex.Album
{
    public partial class QQQuestionForm : Form
    {
        public QQQuestionForm()
        {
            InitializeComponent();
        }

        public string QQ
        {
            get;
            set;
        }

        public string Question
        {
            get;
            set;
        }

        public string Answer
        {
            get;
            set;
        }

        /// <summary>
        /// The question and the answer must both be filled in. The dialog stays open unless the
        /// server reply contains the success text.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if( string.IsNullOrEmpty( cbxQuestion.Text ) )
            {
                MessageBox.Show( "请输入问题" );
                return;
            }
            if( string.IsNullOrEmpty( tbxAnswer.Text ) )
            {
                MessageBox.Show( "请输入答案" );
                return;
            }

            Question = cbxQuestion.Text;
            Answer = tbxAnswer.Text;

            string url = "http://base.qzone.qq.com/cgi-bin/user/cgi_auth?g_tk=5381";
            // QQ fills both the referrer path and uin, so it must be set before the dialog is
            // shown. Question and answer are URL-encoded in the GBK the body is sent in.
            string postdata = string.Format( "qzreferrer=http%3A%2F%2Fuser.qzone.qq.com%2F{0}%2Fphoto%2F&question={1}&answer={2}&uin={0}&mode=2&fupdate=1" , QQ , System.Web.HttpUtility.UrlEncode( Question , Encoding.GetEncoding( "GBK" ) ) , System.Web.HttpUtility.UrlEncode( Answer , Encoding.GetEncoding( "GBK" ) ) );
            string refurl = string.Format( "http://user.qzone.qq.com/{0}/photo/" , QQ );
            // The reply is decoded as GBK with a 30000 ms timeout; the result checks below match
            // Chinese text in that decoded page.
            string html = Landeria.CommonLib.Net.Download.Instance.postToUrl( url , postdata , refurl , "" , Encoding.GetEncoding( "GBK" ) , 30000 );
            if (html.Contains("鉴权成功"))
            {
                this.DialogResult = DialogResult.OK;
            }
            else if( html.Contains( "答案输入错误" ) )
            {
                MessageBox.Show("密码或答案不相符，请重新输入");
            }
            else
            {
                MessageBox.Show( "未知错误，请稍后再试，如问题依旧，请联系星辰软件客服" );
            }
        }

        private void btnClose_Click( object sender , EventArgs e )
        {
            // Setting DialogResult closes a modal dialog, so no explicit Close call is needed.
            this.DialogResult = DialogResult.Cancel;
        }

        private void QQQuestionForm_Load( object sender , EventArgs e )
        {

        }
    }
}
