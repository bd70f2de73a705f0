/*
 * Data access for the tUserGroupRightMap table, which links a user group to a right code, plus two
 * view classes that only set their view name. getGroupRights is the lookup that User.hasRight runs
 * for each of a user's groups.
 */
using System;
using System.Data;
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class UserGroupRightMap : CommonTableObject
    {
        public UserGroupRightMap()
        {
            ObjectName = "tUserGroupRightMap";
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.UserGroupRightMap model = data as Model.UserGroupRightMap;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // The values from llist fill {1}, so they must arrive as user group id, then right
            // code id.
            return base.insert("Insert Into {0}(fUserGroupID,fRightCodeID) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.UserGroupRightMap model = (data as Model.UserGroupRightMap);
            // {1} is the row id in the Where clause; {2} and {3} are the new group id and right
            // code id.
            string strSql =
            string.Format("Update {0} Set fUserGroupID={2}, fRightCodeID={3} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.userGroupID),
                DBControll.DBConnect.sqlValue(model.rightCodeID)
            );
            return DBControll.DBConnect.execute(strSql);
        }

        public DataSet getGroupRights(string groupCode)
        {
            try
            {
                // Filters by group code; any exception is swallowed and null is returned, so
                // callers must expect null rather than an empty DataSet.
                string strWhere = string.Format("fGroupCode = {0}", DBControll.DBConnect.sqlValue(groupCode));
                return DBControll.DBConnect.getDS(ObjectName, strWhere, "");
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
            return null;
        }
    }

    public class viewUserGroupRightMap : CommonViewObject
    {
        public viewUserGroupRightMap()
        {
            ObjectName = "vUserGroupRightCodeMap";
        }
    }

    public class viewProductRightCode : CommonViewObject
    {
        public viewProductRightCode()
        {
            ObjectName = "vProductRightCode";
        }
    }
}
