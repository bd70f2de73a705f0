/*
 * Wraps one product row as a Product object and back into a list of values. The DataRow
 * constructor reads six columns with getData and sets isValid only if all of them succeed.
 * serialize2ArrayList returns five values, starting with order and leaving out id.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 产品数据类
    /// 对应于FrameworkDB数据库 TProduct 产品数据表
    /// </summary>
    [Serializable]
    public class Product : ModelObject
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 类别排序序号
        /// </summary>
        public int order { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 是否注册
        /// </summary>
        public int isLicensed { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string description { get; set; }

        #region ModelObject 成员
        /// <summary>
        /// 备注
        /// </summary>
        public string memo{ get; set; }

        /// <summary>
        /// Creates a product with every property at its default: 0 for id, order and isLicensed,
        /// and null for the strings.
        /// </summary>
        public Product()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的DataRow</param>
        public Product(DataRow dr)
        {
            // An exception from any read is logged, not thrown. The object keeps whatever was
            // assigned before the failure, and isValid is not set.
            try
            {
                id = getData<int>(dr, "fID");
                order = getData<int>(dr, "fOrder");
                name = getData<string>(dr, "fName");
                // isLicensed is an int taken straight from the column. No conversion to a flag
                // happens here.
                isLicensed = getData<int>(dr, "fIsLicensed");
                description = getData<string>(dr, "fDescription");
                memo = getData<string>(dr, "fMemo");

                // Set only after all six columns have been read.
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
            // The list order is order, name, isLicensed, description, memo. Note that order comes
            // first even though the constructor reads id first.
            ArrayList data = new ArrayList();

            data.Add(order);
            data.Add(name);
            data.Add(isLicensed);
            data.Add(description);
            data.Add(memo);

            return data;
        }

        #endregion
    }
}
