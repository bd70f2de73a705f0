/*
 * Maps Model.RightCode objects onto tRightCode, whose rows carry a right code, name, product id,
 * right category, order and description. Rows are written through the shared serialized insert and
 * a hand-built update keyed on fID.
 */
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class RightCode : CommonTableObject
    {
        public RightCode()
        {
            ObjectName = "tRightCode";
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.RightCode model = data as Model.RightCode;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // The column order must stay in step with the value order of serialize2ArrayList.
            return base.insert("Insert Into {0}(fRightCode,fName,fProductID,fRightCat,fOrder,fDescription) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.RightCode model = (data as Model.RightCode);
            // The model's code property is written to fRightCode, and {1} is the id used only in
            // the Where clause.
            string strSql =
            string.Format("Update {0} Set fRightCode={2},fName={3},fProductID={4},fRightCat={5},fDescription={6}, fOrder={7} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.code),
                DBControll.DBConnect.sqlValue(model.name),
                DBControll.DBConnect.sqlValue(model.productID),
                DBControll.DBConnect.sqlValue(model.rightCat),
                DBControll.DBConnect.sqlValue(model.description),
                DBControll.DBConnect.sqlValue(model.order)
            );
            return DBControll.DBConnect.execute(strSql);
        }
    }
}
