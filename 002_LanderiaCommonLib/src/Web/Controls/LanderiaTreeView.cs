/*
 * ASP.NET TreeView and TreeNode subclasses in which each node carries a custom_data object that
 * survives postbacks through view state. The tree creates these nodes itself, so rebuilt nodes
 * keep that data. It adds a depth-first search by node Value, a helper that checks or unchecks the
 * node found, and helpers over CheckedNodes. Lookups signal not found with a new, detached
 * TreeNode whose Value is tested with String.isEmpty, not with null.
 */
using System.Web.UI.WebControls;
using System.Drawing;
using System.Web.UI;
using Landeria.CommonLib.Common;

namespace Landeria.CommonLib.Web.Controls
{
    /***********TreeNode***********/
    public class LanderiaTreeNodeWeb : TreeNode
    {
        public LanderiaTreeNodeWeb() : base()
        {

        }

        public LanderiaTreeNodeWeb(string strName, string strValue, string strImgURL, string strURL, string strTarget, object data) : base(strName, strValue, strImgURL, strURL, strTarget)
        {
            custom_data = data;
	    }

        /// <summary>
        /// 用户自定义数据
        /// </summary>
        public object custom_data { get; set; }

        protected override object SaveViewState()
        {
            // View state is a two-element array with the base state first and custom data second.
            // LoadViewState must read the same positions, and custom_data must be a type view
            // state can serialize.
            object[] state = new object[2];
            state[0] = base.SaveViewState();
            state[1] = this.custom_data;
            return state;
        }
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = savedState as object[];
                // custom_data is restored before the base state, mirroring SaveViewState's layout.
                this.custom_data = state[1];
                base.LoadViewState(state[0]);
            }
        }
    }


    /***********TreeView***********/
    [ParseChildren(true)]
    [ToolboxBitmap(typeof(LanderiaTreeView), "LanderiaTreeView.bmp")]
    [ToolboxData("<{0}:LanderiaTreeView runat=server></{0}:LanderiaTreeView>")]
    public class LanderiaTreeView : TreeView
    {

        /// <summary>
        /// The tree calls CreateNode when it rebuilds nodes from view state, so returning the
        /// subclass here lets custom_data be restored on postback.
        /// </summary>
        protected override System.Web.UI.WebControls.TreeNode CreateNode()
        {
            //create my own TreeNode object instead of the standard ASP.NET TreeNode
            return new LanderiaTreeNodeWeb();
        }

        /// <summary>
        /// 查找节点
        /// </summary>
        public TreeNode findNode(string id)
        {
            TreeNode retNode = new TreeNode();
            TreeNode tmpNode = new TreeNode();
            // Top-level nodes are tried in order, each matched directly and then searched
            // recursively; the first result with a non-empty Value stops the loop.
            for (int i = 0; i < Nodes.Count; ++i)
            {
                if (Nodes[i].Value == id)
                {
                    tmpNode = Nodes[i];
                }
                else
                {
                    tmpNode = findNode(Nodes[i], id);
                }

                if (!String.isEmpty(tmpNode.Value))
                {
                    retNode = tmpNode;
                    break;
                }
            }
            return retNode;
        }

        public TreeNode findNode(TreeNode nodeParent, string id)
        {
            TreeNode retNode = new TreeNode();

            //自己是否是寻找的节点
            if (nodeParent.Value == id)
            {
                return nodeParent;
            }

            TreeNode childNode = new TreeNode();
            // Children are searched depth-first in order, and the first subtree that returns a
            // node with the wanted Value wins; a fresh TreeNode comes back when none match.
            for (int i = 0; i < nodeParent.ChildNodes.Count; i++)
            {
                childNode = nodeParent.ChildNodes[i];
                TreeNode tmpNode = findNode(childNode, id);

                //是否是子节点
                if (tmpNode.Value == id)
                {
                    retNode = tmpNode;
                    break;
                }
            }

            return retNode;
        }

        public bool checkNode(string id, bool bChecked)
        {
            TreeNode node = findNode(id);
            // An empty Value on the search result means no node was found, so nothing changes and
            // false is returned.
            if (String.isEmpty(node.Value))
            {
                return false;
            }
            node.Checked = bChecked;
            return true;
        }

        /// <summary>
        /// 获取单选框选择的节点
        /// </summary>
        public TreeNode getFirstCheckedNode()
        {
            // CheckedNodes lists nodes whose check boxes are ticked. With none, null is returned,
            // which getFirstCheckedNodeID turns into an empty string.
            if (CheckedNodes.Count == 0)
            {
                return null;
            }
            return CheckedNodes[0];
        }

        /// <summary>
        /// 获取单选框选择的节点ID
        /// </summary>
        public string getFirstCheckedNodeID()
        {
            TreeNode node = getFirstCheckedNode();
            if (node == null)
            {
                return "";
            }
            return node.Value;
        }

        /// <summary>
        /// 是否选择了单选框
        /// </summary>
        public bool existCheckedNode()
        {
            if (CheckedNodes.Count == 0)
            {
                return false;
            }
            return true;
        }
    }

}
