/*
 * Maps Model.Product objects onto tProduct, using the shared serialized insert and an update keyed
 * on fID.
 */
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class Product : CommonTableObject
    {
        public Product()
        {
            ObjectName = "tProduct";
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.Product model = data as Model.Product;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // Values fill fOrder, fName, fIsLicensed, fDescription and fMemo in that order,
            // matching serialize2ArrayList's output by position.
            return base.insert("Insert Into {0}(fOrder,fName,fIsLicensed,fDescription,fMemo) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.Product model = (data as Model.Product);
            // fIsLicensed is written on insert but is not among the columns this update sets, so
            // it keeps its stored value.
            string strSql =
            string.Format("Update {0} Set fName={2},fDescription={3}, fOrder={4},fMemo={5} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.name),
                DBControll.DBConnect.sqlValue(model.description),
                DBControll.DBConnect.sqlValue(model.order),
                DBControll.DBConnect.sqlValue(model.memo)
            );
            return DBControll.DBConnect.execute(strSql);
        }
    }
}
