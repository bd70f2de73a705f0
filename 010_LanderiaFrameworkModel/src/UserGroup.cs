/*
 * Wraps one user-group row as a UserGroup object and back into a list of values. The only
 * constructor takes a DataRow and reads five columns through getData. isValid is set only when
 * every read succeeds. serialize2ArrayList returns name, parentID, description and memo, without
 * id.
 */
using System;
using System.Collections;
using System.Data;
using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 用户组
    /// 把用户组模块的用户组数据表，封装成数据类
    /// </summary>
    [Serializable]
    public class UserGroup : ModelObject
    {
        /// <summary>
        /// 用户组ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 用户组名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 父用户组ID
        /// </summary>
        public int parentID { get; set; }
        /// <summary>
        /// 用户组描述
        /// </summary>
        public string description { get; set; }

        #region ModelObject 成员

        public string memo { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的符合格式的数据行</param>
        public UserGroup(DataRow dr)
        {
            // If a read throws, the catch logs it. The object keeps any values already assigned,
            // and isValid is not set.
            try
            {
                id = getData<int>(dr, "fID");
                name = getData<string>(dr, "fName");
                parentID = getData<int>(dr, "fParentID");
                description = getData<string>(dr, "fDescription");
                memo = getData<string>(dr, "fMemo");
                // Set right after the last read, so it is reached only when all five columns have
                // been read.
                isValid = true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
        }

        /// <summary>
        /// 把对象的属性值，序列化为ArrayList
        /// </summary>
        /// <returns>序列化后的ArrayList对象</returns>
        public override ArrayList serialize2ArrayList()
        {
            // Four values: name, parentID, description, memo. parentID is at index 1.
            ArrayList data = new ArrayList();

            data.Add(name);
            data.Add(parentID);
            data.Add(description);
            data.Add(memo);

            return data;
        }

        #endregion
    }
}
