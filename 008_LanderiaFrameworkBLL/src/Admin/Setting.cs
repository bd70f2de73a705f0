/*
 * Reads a configuration value by key, doubling any single quotes in the key, and returns an empty
 * string when no valid record matches.
 */
using System;

using Landeria.CommonLib.Architecture;

namespace Landeria.Framework.BLL.Admin
{
    [Serializable]
    public class Setting : BLLObject<DAL.Admin.Setting>
    {
        public string getValue(string key)
        {
            Model.Setting model = this.getFirst<Model.Setting>("", string.Format("fKey='{0}'", (key ?? "").Replace("'", "''")), "");
            if (!model.isValid) return "";
            return model.value;
        }
    }
}
