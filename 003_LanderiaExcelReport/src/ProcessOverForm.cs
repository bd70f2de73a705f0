/*
 * A fixed-size dialog shown after a report file is written: it shows the file's path and lets the
 * user open it with its associated program, or close. Callers must set _filename before the form
 * is shown, because the label text is built in the Load handler, not in the constructor.
 */
using System;
using System.Windows.Forms;

namespace Landeria.ExcelReport
{
    /// <summary>
    /// 报表生成完毕：让用户选择打开报表文件
    /// </summary>
    public class ProcessOverForm : Form
    {
        public string _filename = "";

        public ProcessOverForm()
        {
            Text = "报表生成完毕";
            ClientSize = new System.Drawing.Size(360, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Label label = new Label { Left = 12, Top = 15, Width = 336, Height = 40 };
            Button buttonOpen = new Button { Text = "打开", Left = 180, Top = 70 };
            Button buttonClose = new Button { Text = "关闭", Left = 265, Top = 70, DialogResult = DialogResult.Cancel };
            buttonOpen.Click += delegate
            {
                // An empty or nonexistent path makes Process.Start throw, so Close is not reached
                // and the form stays open.
                System.Diagnostics.Process.Start(_filename);
                Close();
            };
            Load += delegate { label.Text = "报表已生成：" + _filename; };
            Controls.AddRange(new Control[] { label, buttonOpen, buttonClose });
            AcceptButton = buttonOpen;
            CancelButton = buttonClose;
        }
    }
}
