/*
 * ASP.NET TreeView whose Init handler turns on connecting lines, sets ExpandDepth to 1 and gives
 * every node the folder image held in Image_url.
 */
using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Landeria.CommonLib.UI.WebForm
{
    [ToolboxBitmap(typeof(TreeView), "TreeView.bmp")]
    [ParseChildren(true)]
    [ToolboxData("<{0}:TreeView runat=server></{0}:TreeView>")]
    public class TreeViewWithFolder : System.Web.UI.WebControls.TreeView
    {
        /// <summary>
        /// The Init handler copies this path into NodeStyle, so a different image must be assigned
        /// before Init fires.
        /// </summary>
        public string Image_url = "~/Images/TreeView/folder.png";

        public TreeViewWithFolder()
        {
            Init += new EventHandler(TreeViewWithFolder_Init);
        }        

        void TreeViewWithFolder_Init(object sender, EventArgs e)
        {
            ShowLines = true;
            ExpandDepth = 1;
            NodeStyle.ImageUrl = Image_url;
        }    
    }
}
