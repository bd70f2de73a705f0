/*
 * Empty dialog that SpiderMode shows when a template sets CallPreLoadForm.
 */
using System.Windows.Forms;

namespace Obremex.Download.PlugIn
{
    public partial class PreLoadForm : Form
    {
        public PreLoadForm()
        {
            InitializeComponent();
        }
    }
}
