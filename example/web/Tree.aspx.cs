/*
 * Example page, shown only through AuthenticationPage, with a user grid and a menu tree. Like
 * Default.aspx, the grid gets its bind method on every request, while the tree is built only on
 * first load and relies on keeping its nodes across postbacks. btnShow reports the first checked
 * node and its stored URL through doSetTip.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Landeria.CommonLib.Web.Controls;
using Landeria.Framework.BLL.Common;

namespace Landeria.WebExample
{
    public class TreePage : AuthenticationPage
    {
        protected Landeria.CommonLib.UI.WebForm.GridView users;
        protected LanderiaTreeView tree;

        protected void Page_Load(object sender, EventArgs e)
        {
            users.AutoDataBind = bindUsers;
            if (!IsPostBack)
            {
                bindUsers();
                bindTree();
            }
        }

        private void bindUsers()
        {
            // Only three columns are requested, ordered by fID.
            users.DataSource = new Landeria.Framework.BLL.Admin.User().getDS("fID,fLoginName,fNickName", "", "fID");
            users.DataBind();
        }

        // The menu tree from tMenu; each node keeps its URL as custom_data, a menu with children
        // shows the library's folder image (TreeViewWithFolder's Image_url).
        private void bindTree()
        {
            string folder = ResolveUrl("~/Images/TreeView/folder.png");
            // Rows come ordered by fLevel, then fParentID, then fOrder; a node is attached to its
            // parent only if that parent was added earlier in this loop.
            DataTable menus = new Landeria.Framework.BLL.Admin.Menu().getDT("", "", "fLevel,fParentID,fOrder");
            foreach (DataRow dr in menus.Rows)
            {
                // fID becomes the node value matched against fParentID below, and fURL becomes the
                // custom data read back in btnShow_Click.
                LanderiaTreeNodeWeb node = new LanderiaTreeNodeWeb(dr["fName"].ToString(), dr["fID"].ToString(),
                    dr["fHasChild"].ToString() == "1" ? folder : "", "", "", dr["fURL"].ToString());
                TreeNode parent = tree.findNode(dr["fParentID"].ToString());
                // The parent counts as found only when the returned node's Value equals fParentID;
                // any other result puts the node at the top level.
                if (parent.Value == dr["fParentID"].ToString())
                    parent.ChildNodes.Add(node);
                else
                    tree.Nodes.Add(node);
            }
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            // If getFirstCheckedNode gives null or a node of another type, node is null and the
            // no-selection text is shown.
            LanderiaTreeNodeWeb node = tree.getFirstCheckedNode() as LanderiaTreeNodeWeb;
            doSetTip(node == null ? "没有选中" : node.Text + " → " + node.custom_data);
        }
    }
}
