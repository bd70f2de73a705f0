/*
 * Business-layer classes for users, user groups and group right mappings. Each is bound to its DAL
 * type through BLLObject and built from the inherited getByID, getFirst and query helpers. User
 * adds lookups by login name and nickname and lists of distinct column values, and UserGroup maps
 * the root ID to a fixed label.
 */
using System;
using System.Collections;

using Landeria.CommonLib.Architecture;
using Landeria.Framework.DAL.Admin;
using Landeria.Framework.Model;

namespace Landeria.Framework.BLL.Admin
{
    [Serializable]
    public class User : BLLObject<DAL.Admin.User>
    {
        #region 查询

        public Model.User getByLoginName(String strLoginName)
        {
            // Null becomes an empty name, and each single quote is doubled before the name goes
            // inside the quoted literal. Example: a'b is matched as 'a''b'.
            String myWhere = String.Format("fLoginName='{0}'", (strLoginName ?? "").Replace("'", "''"));
            // No order is given, so if several rows share a login name, the database decides which
            // one comes first.
            return this.getFirst<Model.User>("", myWhere, "");
        }

        /// <summary>
        /// Returns an empty string when the ID matches no valid user.
        /// </summary>
        public String getNickName(String id)
        {
            Model.User user = this.getByID<Model.User>(id);
            if (!user.isValid)
            {
                return "";
            }

            return user.nickName;
        }

        /// <summary>
        /// Each of these four methods returns the distinct values of one user column through a new
        /// DAL instance.
        /// </summary>
        public ArrayList getDifferentStatus()
        {
            return new DAL.Admin.User().getDifferentValue("fStatus");
        }

        public ArrayList getDifferentPosition()
        {
            return new DAL.Admin.User().getDifferentValue("fPosition");
        }

        public ArrayList getDifferentTitle()
        {
            return new DAL.Admin.User().getDifferentValue("fTitle");
        }

        public ArrayList getDifferentNationality()
        {
            return new DAL.Admin.User().getDifferentValue("fNationality");
        }

        #endregion
    }

    public class UserGroup : BLLObject<DAL.Admin.UserGroup>
    {
        #region 查询

        public String getName(String id)
        {
            // 根
            if (id == "0")
            {
                // Group ID "0" is the root and is shown as the fixed text meaning none, without
                // any database lookup.
                return "无";
            }

            Model.UserGroup group = this.getByID<Model.UserGroup>(id);
            if (!group.isValid)
            {
                // Unknown IDs give an empty string.
                return "";
            }

            return group.name;
        }

        #endregion
    }

    [Serializable]
    public class UserGroupRightMap : BLLObject<DAL.Admin.UserGroupRightMap>
    {
        #region 查询

        public ArrayList getList(String strSelect, String strWhere, String strOrder)
        {
            return this.query<Model.UserGroupRightMap>(strSelect, strWhere, strOrder);
        }

        #endregion
    }

    [Serializable]
    public class viewUserGroupRightMap : BLLObject<DAL.Admin.viewUserGroupRightMap>
    {
        #region 查询

        public ArrayList getList(String strSelect, String strWhere, String strOrder)
        {
            return this.query<Model.viewUserGroupRightMap>(strSelect, strWhere, strOrder);
        }

        #endregion
    }

    [Serializable]
    public class viewProductRightCode : BLLObject<DAL.Admin.viewProductRightCode>
    {
    }
}
