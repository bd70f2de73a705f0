/*
 * Maps Model.Catalog objects onto the tCatalog table. insert hands a serialized value list to the
 * base class's column-list template. update builds its own Update statement keyed on fID and runs
 * it directly through DBConnect.execute.
 */
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class Catalog : CommonTableObject
    {
        public Catalog()
        {
            // This runs after the base constructor has already configured and tested the
            // connection; update places this name in {0}.
            ObjectName = "tCatalog";
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            // data must be a Model.Catalog, because the as cast gives null for any other type and
            // the next line then throws.
            Model.Catalog model = data as Model.Catalog;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // SQL pairs values with this column list by position, so the column order has to match
            // the order of serialize2ArrayList's output.
            return base.insert("Insert Into {0}(fType,fName,fParentID,fLevel,fOrder,fDescription,fMemo) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.Catalog model = (data as Model.Catalog);
            // {1} is the row id for the Where clause and Set values start at {2}, so the argument
            // order below must keep matching these indexes.
            string strSql =
            string.Format("Update {0} Set fName={2},fType={3},fParentID={4},fLevel={5},fOrder={6},fDescription={7},fMemo={8} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.name),
                DBControll.DBConnect.sqlValue(model.type),
                DBControll.DBConnect.sqlValue(model.parentID),
                DBControll.DBConnect.sqlValue(model.level),
                DBControll.DBConnect.sqlValue(model.order),
                DBControll.DBConnect.sqlValue(model.description),
                DBControll.DBConnect.sqlValue(model.memo)
            );
            return DBControll.DBConnect.execute(strSql);
        }
    }
}
