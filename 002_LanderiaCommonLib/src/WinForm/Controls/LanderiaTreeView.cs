/*
 * A WinForms tree whose nodes carry a string Value used as an id, with depth-first lookups by that
 * id and by check state. Nodes are expected to be LanderiaTreeNode, since the loops cast every
 * node to that type. Inside the recursive search, a node with an empty Value marks "not found", so
 * nodes with an empty Value cannot be found by id.
 */
using System;
using System.Windows.Forms;

namespace Landeria.CommonLib.WinForm.Controls
{
    public class LanderiaTreeView : TreeView
    {
        public LanderiaTreeNode findNode(string id)
        {
            LanderiaTreeNode retNode = null;
            LanderiaTreeNode tmpNode = new LanderiaTreeNode();
            foreach (LanderiaTreeNode item in Nodes)
            {
                if (item.Value == id)
                {
                    tmpNode = item;
                }
                else
                {
                    tmpNode = findNode(item, id);
                }

                // Take tree A (Value 1) with child B (Value 2). findNode("2") misses on A,
                // recurses into A, gets B back and stops. A miss comes back as an empty node, and
                // the loop goes on.
                if (!string.IsNullOrEmpty(tmpNode.Value))
                {
                    retNode = tmpNode;
                    break;
                }

            }
            return retNode;
        }


        public LanderiaTreeNode findNode(LanderiaTreeNode nodeParent, string id)
        {
            // This empty node is what the overload returns when nothing under nodeParent matches.
            LanderiaTreeNode retNode = new LanderiaTreeNode();
            //自己是否是寻找的节点
            if (nodeParent.Value == id)
            {
                return nodeParent;
            }

            LanderiaTreeNode childNode = new LanderiaTreeNode();
            for (int i = 0; i < nodeParent.Nodes.Count; i++)
            {
                childNode = nodeParent.Nodes[i]as LanderiaTreeNode;
                LanderiaTreeNode tmpNode = findNode(childNode, id);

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
            LanderiaTreeNode node = findNode(id);
            if (node == null || string.IsNullOrEmpty(node.Value))
            {
                return false;
            }
            node.Checked = bChecked;
            return true;
        }

        /// <summary>
        /// 获取单选框选择的节点
        /// </summary>
        public LanderiaTreeNode getFirstCheckedNode()
        {
            return getFirstCheckedNode(Nodes);
        }

        private LanderiaTreeNode getFirstCheckedNode(TreeNodeCollection nodes)
        {
            foreach (LanderiaTreeNode item in nodes)
            {
                // A checked node is returned before its children are searched, so the order is
                // pre-order, top to bottom.
                LanderiaTreeNode node = item.Checked ? item : getFirstCheckedNode(item.Nodes);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取单选框选择的节点ID
        /// </summary>
        public string getFirstCheckedNodeID()
        {
            LanderiaTreeNode node = getFirstCheckedNode();
            if (node == null)
            {
                // No checked node gives an empty string, not null.
                return "";
            }
            return node.Value;
        }

        /// <summary>
        /// 是否选择了单选框
        /// </summary>
        public bool existCheckedNode()
        {
            if (getFirstCheckedNode() != null)
            {
                return true;
            }
            return false;
        }
    }

    public class LanderiaTreeNode : TreeNode
    {
        /// <summary>
        /// Starts empty, and the searches treat an empty Value as no match.
        /// </summary>
        public String Value = "";
        public object UserData;
    }
}
