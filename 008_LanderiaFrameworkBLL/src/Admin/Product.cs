/*
 * Gives business-layer access to products through the inherited BLLObject helpers: a name lookup
 * by ID and a filtered product list.
 */
using System;
using System.Collections;
using System.Web;

using Landeria.CommonLib.Architecture;
using Landeria.Framework.DAL.Admin;
using Landeria.Framework.Model;

namespace Landeria.Framework.BLL.Admin
{
    /// <summary>
    /// 产品管理
    /// </summary>
    [Serializable]
    public class Product : BLLObject<DAL.Admin.Product>
    {
        #region 查询

        /// <summary>
        /// Returns an empty string when no valid product has that ID.
        /// </summary>
        public String getName(String fID)
        {
            Model.Product item = this.getByID<Model.Product>(fID);
            if (!item.isValid)
            {
                return "";
            }

            return item.name;
        }

        /// <summary>
        /// The select, filter and order texts pass to query unchanged, and the list holds
        /// Model.Product items.
        /// </summary>
        public ArrayList getList(String strSelect, String strWhere, String strOrder)
        {
            return this.query<Model.Product>(strSelect,strWhere, strOrder);
        }

        #endregion
    }
}
