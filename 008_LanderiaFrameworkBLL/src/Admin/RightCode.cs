/*
 * Looks up right-code names by ID, lists right codes using clauses the caller supplies, and
 * collects the distinct non-empty right categories, either for one product or for all.
 */
using System;
using System.Collections;

using Landeria.CommonLib.Architecture;

namespace Landeria.Framework.BLL.Admin
{
    [Serializable]
    public class RightCode : BLLObject<DAL.Admin.RightCode>
    {
        public string getName(string fID)
        {
            // An empty or zero ID returns the placeholder text without a lookup, while an ID with
            // no valid record returns an empty string.
            if (fID == "0" || CommonLib.Common.String.isEmpty(fID)) return "无";
            Model.RightCode model = this.getByID<Model.RightCode>(fID);
            if (!model.isValid) return "";
            return model.name;
        }

        public ArrayList getList(string strSelect, string strWhere, string strOrder)
        {
            return this.query<Model.RightCode>(strSelect, strWhere, strOrder);
        }

        public ArrayList getRightCatList(string productID)
        {
            string strWhere = string.Format("fRightCat is not null and fRightCat <> '' and  fProductID = '{0}'", (productID ?? "").Replace("'", "''"));
            // A new data-access object returns the distinct fRightCat values among the matching
            // rows.
            return new DAL.Admin.RightCode().getDifferentValue("fRightCat", strWhere);
        }

        public ArrayList getRightCatList()
        {
            string strWhere = string.Format("fRightCat is not null and fRightCat <> ''", 1);
            return new DAL.Admin.RightCode().getDifferentValue("fRightCat", strWhere);
        }
    }
}
