/*
 * Represents one row linking a user group to a right code, and turns it back into a two-value
 * list. The DataRow constructor reads the three ids through getData and sets isValid only after
 * all of them succeed. viewUserGroupRightMap also builds this type and fills it directly.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 用户组权限映射数据类
    /// 对应于FrameworkDB数据库 TUserGroupRightMap 用户组权限映射数据表
    /// </summary>
    [Serializable]
    public class UserGroupRightMap : ModelObject
    {
        /// <summary>
        /// 标识
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 用户组ID
        /// </summary>
        public int userGroupID { get; set; }
        /// <summary>
        /// 权限ID
        /// </summary>
        public int rightCodeID { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserGroupRightMap()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dr">从数据表取出的符合格式的数据行</param>
        public UserGroupRightMap(DataRow dr)
        {
            // Any exception from getData is logged. The ids read so far keep their values, and
            // isValid is not set.
            try
            {
                id = getData<int>(dr, "fID");
                userGroupID = getData<int>(dr, "fUserGroupID");
                rightCodeID = getData<int>(dr, "fRightCodeID");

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
            // Two values: userGroupID then rightCodeID. This list is the first part of
            // viewUserGroupRightMap's serialized output.
            ArrayList data = new ArrayList();

            data.Add(userGroupID);
            data.Add(rightCodeID);

            return data;
        }

        #endregion
    }
}
