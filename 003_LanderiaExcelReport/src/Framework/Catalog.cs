/*
 * Builds a tree of catalogs of one fType and provides an editor restricted to that type.
 * initTreeCtrl queries the catalogs and creates a node for each valid one, holding the catalog
 * object. It hangs the node under its parent's node when that node already exists, and at the root
 * otherwise. Only after the whole tree is built does it call the callback for each node.
 */
using System.Collections;
using System.Collections.Generic;
using Landeria.CommonLib.WinForm.Controls;

namespace Landeria.Framework.UI.Winform.Catalog
{
    /// <summary>
    /// 建立目录节点后的回调，每个目录节点调用一次
    /// </summary>
    public delegate void CreateNodeCallbackFunction(LanderiaTreeNode node);

    public class Common
    {
        /// <summary>
        /// 用指定类型(tCatalog.fType)的目录填充树，节点的 UserData 为目录对象
        /// </summary>
        public static void initTreeCtrl(LanderiaTreeView tree, string catalogType, CreateNodeCallbackFunction callback)
        {
            Landeria.Framework.BLL.Admin.Catalog catalogBLL = new Landeria.Framework.BLL.Admin.Catalog();
            string condition = string.Format("fType={0}", catalogBLL.getDALObject().DBControll.DBConnect.sqlValue(catalogType));
            // 按层级排序，父目录先于子目录建立
            ArrayList list = catalogBLL.query<Landeria.Framework.Model.Catalog>("", condition, "fLevel, fParentID, fOrder");

            Dictionary<int, LanderiaTreeNode> nodes = new Dictionary<int, LanderiaTreeNode>();
            foreach (Landeria.Framework.Model.Catalog item in list)
            {
                if (item.isValid == false) continue;
                LanderiaTreeNode node = new LanderiaTreeNode();
                node.Text = item.name;
                node.Value = item.id.ToString();
                node.UserData = item;

                LanderiaTreeNode parent;
                // A catalog whose parent was skipped as invalid, or was not returned, lands at the
                // root.
                if (nodes.TryGetValue(item.parentID, out parent))
                {
                    parent.Nodes.Add(node);
                }
                else
                {
                    tree.Nodes.Add(node);
                }
                // A duplicate id replaces the earlier entry, so the callback reaches only the last
                // node with that id.
                nodes[item.id] = node;
            }

            if (callback == null) return;
            foreach (LanderiaTreeNode node in nodes.Values)
            {
                callback(node);
            }
        }
    }

    /// <summary>
    /// 目录管理：指定类型的目录
    /// </summary>
    public class CatalogControl : Landeria.ExcelReport.Admin.AdminList<Landeria.Framework.DAL.Admin.Catalog, Landeria.Framework.Model.Catalog>
    {
        private string catalogType;

        public CatalogControl(string catalogType)
            : base(new Landeria.Framework.BLL.Admin.Catalog(), "", "", "fLevel, fParentID, fOrder")
        {
            // The base constructor stored an empty filter; replacing where here still takes effect
            // because the first refresh runs on Load.
            this.catalogType = catalogType;
            where = string.Format("fType={0}", bll.getDALObject().DBControll.DBConnect.sqlValue(catalogType));
        }

        /// <summary>
        /// Runs on each refresh because every reload creates a new table, so a row made by add gets
        /// fType set through the column default.
        /// </summary>
        protected override void bind()
        {
            // 新增的目录属于本类型
            table.Columns["fType"].DefaultValue = catalogType;
        }
    }
}
