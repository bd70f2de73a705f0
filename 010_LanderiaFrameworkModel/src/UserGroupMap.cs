/*
 * Represents one row linking a user to a user group, and turns it into a two-value list. The
 * DataRow constructor reads the row id and both foreign ids through getData and sets isValid only
 * if all three reads succeed. serialize2ArrayList returns userID then groupID, without id.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 用户组/用户映射
    /// 把用户组模块的用户组/用户映射关系数据表，封装成数据类
    /// </summary>
    [Serializable]
    public class UserGroupMap : ModelObject
    {
        /// <summary>
        /// 标识
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int userID { get; set; }
        /// <summary>
        /// 用户组ID
        /// </summary>
        public int groupID { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserGroupMap()
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dr">从用户组/用户映射关系数据表，取得的数据行</param>
        public UserGroupMap(DataRow dr)
        {
            // A failing read is logged, not thrown. The ids not yet assigned stay 0, and isValid
            // is not set.
            try
            {
                id = getData<int>(dr, "fID");
                userID = getData<int>(dr, "fUserID");
                groupID = getData<int>(dr, "fGroupID");

                isValid = true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
        }

        #region ModelObject 成员

        /// <summary>
        /// 把对象的属性值，序列化为ArrayList
        /// </summary>
        /// <returns>序列化后的ArrayList对象</returns>
        public override ArrayList serialize2ArrayList()
        {
            // Two values: userID at index 0 and groupID at index 1.
            ArrayList data = new ArrayList();

            data.Add(userID);
            data.Add(groupID);

            return data;
        }

        #endregion
    }
}
