/*
 * Reads company records through the inherited query helpers: it finds the owner record by its
 * flag, a company's name by ID, or a list filtered by clauses the caller supplies.
 */
using System;
using System.Collections;

using Landeria.CommonLib.Architecture;

namespace Landeria.Framework.BLL.Admin
{
    [Serializable]
    public class CompanyInfo : BLLObject<DAL.Admin.CompanyInfo>
    {
        public Model.CompanyInfo getOwner()
        {
            string strWhere = string.Format("fIsOwner = 1");
            return this.getFirst<Landeria.Framework.Model.CompanyInfo>("", strWhere, "");
        }

        public string getName(string fID)
        {
            // Single quotes are doubled so the ID stays inside its string literal in the filter,
            // and a null ID becomes empty.
            Model.CompanyInfo model = this.getFirst<Model.CompanyInfo>("", string.Format("fID='{0}'", (fID ?? "").Replace("'", "''")), "");
            if (!model.isValid) return "";
            return model.name;
        }

        public ArrayList getList(string strSelect, string strWhere, string strOrder)
        {
            return this.query<Model.CompanyInfo>(strSelect, strWhere, strOrder);
        }
    }
}
