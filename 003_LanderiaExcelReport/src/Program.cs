/*
 * Entry point of the report tool: it loads the shared configuration before MainForm is built, then
 * runs MainForm's message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Landeria.ExcelReport
{
    static class Program
    {
        /// <summary>
        /// 读取程序目录下的 config.xml，然后打开主窗口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Landeria.CommonLib.App.Global.config.loadConfig();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
