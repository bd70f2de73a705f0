/*
 * Represents one row of the right-code table as a RightCode object and turns it into a list of
 * values. The DataRow constructor fills seven properties through getData and marks the object
 * valid only when every read succeeds. serialize2ArrayList returns six values, everything except
 * id. The view classes also build this type and fill its properties directly.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 权限数据类
    /// 对应于FrameworkDB数据库 TRightCode 权限数据表
    /// </summary>
    [Serializable]
    public class RightCode : ModelObject
    {
        /// <summary>
        /// 标识
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 权限代码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 权限名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 权限所属产品ID
        /// </summary>
        public int productID { get; set; }
        /// <summary>
        /// 权限类别
        /// </summary>
        public string rightCat { get; set; }
        /// <summary>
        /// 权限排序
        /// </summary>
        public int order { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public RightCode()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的DataRow</param>
        public RightCode(DataRow dr)
        {
            // If any read throws, the remaining properties stay at their defaults. The exception
            // is logged, and isValid is not set.
            try
            {
                id = getData<int>(dr, "fID");
                // The code property comes from the column fRightCode, not from a column named
                // after the property.
                code = getData<string>(dr, "fRightCode");
                name = getData<string>(dr, "fName");
                productID = getData<int>(dr, "fProductID");
                rightCat = getData<string>(dr, "fRightCat");
                order = getData<int>(dr, "fOrder");
                description = getData<string>(dr, "fDescription");

                // Reached only when all seven reads succeed.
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
            // Six values in this order: code, name, productID, rightCat, order, description.
            // Nested views append this list after their own values, so its length affects their
            // indexes too.
            ArrayList data = new ArrayList();

            data.Add(code);
            data.Add(name);
            data.Add(productID);
            data.Add(rightCat);
            data.Add(order);
            data.Add(description);

            return data;
        }

        #endregion
    }
}
