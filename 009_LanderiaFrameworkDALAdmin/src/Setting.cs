/*
 * Keeps key and value settings in tSetting, each scoped by product and catalog. getByKey finds one
 * setting by all three, while insert and update follow the shared pattern.
 */
using System.Data;
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class Setting : CommonTableObject
    {
        public Setting()
        {
            ObjectName = "tSetting";
        }

        public DataRow getByKey(string key,string productID, string catalogID)
        {
            // All three conditions must hold, so the same key under another product or catalog is
            // a separate setting. A single DataRow comes back even if several rows match.
            string strWhere = string.Format("fKey = {0} and fProductID = {1} and fCatalogID = {2}",
                DBControll.DBConnect.sqlValue(key), DBControll.DBConnect.sqlValue(productID), DBControll.DBConnect.sqlValue(catalogID));
            return getFirst("", strWhere, "");
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.Setting model = data as Model.Setting;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // Values map by position onto fCatalogID, fKey, fValue, fProductID and fDescription.
            return base.insert("Insert Into {0}(fCatalogID,fKey,fValue,fProductID,fDescription) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.Setting model = (data as Model.Setting);
            // Every listed column except fID is rewritten, and the fID from {1} chooses the row.
            string strSql =
            string.Format("Update {0} Set fCatalogID={2}, fKey={3}, fValue={4},fProductID={5},fDescription={6} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.catalogID),
                DBControll.DBConnect.sqlValue(model.key),
                DBControll.DBConnect.sqlValue(model.value),
                DBControll.DBConnect.sqlValue(model.productID),
                DBControll.DBConnect.sqlValue(model.description)
            );
            return DBControll.DBConnect.execute(strSql);
        }
    }
}
