/*
 * Accesses tUserGroupMap. insert and update write user and group id pairs, and getUserGroups lists
 * rows for a login name, which User.hasRight reads for each row's fGroupCode.
 */
using System;
using System.Data;
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class UserGroupMap : CommonTableObject
    {
        public UserGroupMap()
        {
            ObjectName = "tUserGroupMap";
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.UserGroupMap model = data as Model.UserGroupMap;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // Two values, fUserID then fGroupID, in the order serialize2ArrayList returns them.
            return base.insert("Insert Into {0}(fUserID,fGroupID) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.UserGroupMap model = (data as Model.UserGroupMap);
            string strSql =
            string.Format("Update {0} Set fUserID={2}, fGroupID={3} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.userID),
                DBControll.DBConnect.sqlValue(model.groupID)
            );
            return DBControll.DBConnect.execute(strSql);
        }

        /// <summary>
        /// Returns null instead of throwing when the query fails, so callers must check for null
        /// before touching Tables. User.hasRight relies on its own catch for that case.
        /// </summary>
        public DataSet getUserGroups(string strLoginName)
        {
            try
            {
                string strWhere = string.Format("fLoginName = {0}", DBControll.DBConnect.sqlValue(strLoginName));
                return DBControll.DBConnect.getDS(ObjectName, strWhere, "");
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
            return null;
        }
    }
}
