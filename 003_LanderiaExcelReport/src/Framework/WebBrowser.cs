/*
 * A UserControl that fills itself with a WinForms WebBrowser; setURL only forwards the address to
 * Navigate.
 */
using System.Windows.Forms;

namespace Landeria.Framework.UI.Winform
{
    /// <summary>
    /// 显示网页的控件（系统主页）
    /// </summary>
    public class WebBrowser : UserControl
    {
        /// <summary>
        /// Fully qualified because this class's own name hides the WinForms WebBrowser inside this
        /// namespace.
        /// </summary>
        private System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser();

        public WebBrowser()
        {
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
        }

        public void setURL(string url)
        {
            browser.Navigate(url);
        }
    }
}
