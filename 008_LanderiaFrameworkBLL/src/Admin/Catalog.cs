/*
 * Looks up a catalog entry's name by ID through the inherited data-access base, with placeholder
 * text when the ID is empty or zero.
 */
using System;

using Landeria.CommonLib.Architecture;

namespace Landeria.Framework.BLL.Admin
{
    [Serializable]
    public class Catalog : BLLObject<DAL.Admin.Catalog>
    {
        public string getName(string fID)
        {
            if (string.IsNullOrEmpty(fID) || fID == "0") return "无";
            Model.Catalog model = this.getByID<Model.Catalog>(fID);
            if (!model.isValid) return "";
            return model.name;
        }
    }
}
