/*
 * Maps Model.UserGroup objects onto tUserGroup, whose rows carry a name, parent id, description
 * and memo, using the shared insert and update pattern.
 */
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class UserGroup : CommonTableObject
    {
        public UserGroup()
        {
            ObjectName = "tUserGroup";
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.UserGroup model = data as Model.UserGroup;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // Values from serialize2ArrayList fill fName, fParentID, fDescription and fMemo by
            // position.
            return base.insert("Insert Into {0}(fName,fParentID,fDescription,fMemo) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.UserGroup model = (data as Model.UserGroup);
            // {1} is the id for the Where clause, and {2} to {5} rewrite the other four columns.
            string strSql =
            string.Format("Update {0} Set fName={2}, fParentID={3}, fDescription={4}, fMemo={5} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.name),
                DBControll.DBConnect.sqlValue(model.parentID),
                DBControll.DBConnect.sqlValue(model.description),
                DBControll.DBConnect.sqlValue(model.memo)
            );
            return DBControll.DBConnect.execute(strSql);
        }
    }
}
