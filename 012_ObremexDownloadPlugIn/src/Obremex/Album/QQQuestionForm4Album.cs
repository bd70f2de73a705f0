using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obremex.Download.PlugIn.Obremex.Album
{
    /// <summary>
    /// Shows the owner's question of a guarded album and takes the answer.
    /// </summary>
    public class QQQuestionForm4Album : Form
    {
        private Label lblAlbum = new Label();
        private Label lblQuestion = new Label();
        private TextBox tbxAnswer = new TextBox();

        public QQQuestionForm4Album()
        {
            Text = "QQ相册问题回答";
            ClientSize = new Size(360, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            lblAlbum.SetBounds(12, 10, 336, 20);
            lblQuestion.SetBounds(12, 38, 336, 20);
            Label lblAnswer = new Label { Text = "回答：" };
            lblAnswer.SetBounds(12, 68, 50, 20);
            tbxAnswer.SetBounds(65, 65, 283, 20);
            Button btnOK = new Button { Text = "确定" };
            btnOK.SetBounds(192, 96, 75, 25);
            btnOK.Click += delegate { Answer = tbxAnswer.Text; DialogResult = DialogResult.OK; };
            Button btnClose = new Button { Text = "跳过", DialogResult = DialogResult.Cancel };
            btnClose.SetBounds(273, 96, 75, 25);
            Controls.AddRange(new Control[] { lblAlbum, lblQuestion, lblAnswer, tbxAnswer, btnOK, btnClose });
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

        public string AlbumName
        {
            set { lblAlbum.Text = "相册“" + value + "”设置了权限，需要回答主人的问题。"; }
        }

        public string Question
        {
            set { lblQuestion.Text = "问题：" + value; }
        }

        public string Answer { get; private set; }
    }
}
