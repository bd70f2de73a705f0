/*
 * Holds one key/value setting row, grouped by catalog and product, and turns it back into a list
 * of values. The DataRow constructor reads six columns through getData and sets isValid only after
 * all of them succeed. serialize2ArrayList returns five values, from catalogID to description,
 * without id.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;
namespace Landeria.Framework.Model 
{
    /// <summary>
    /// Setting实体类
    /// </summary>
    [Serializable]
    public class Setting : ModelObject
    {
        /// <summary>
        /// Row identifier read from fID. It is not included in the serialized list.
        /// </summary>
        public int id
        {
            set;
            get;
        }

        public int catalogID
        {
            set;
            get;
        }

        /// <summary>
        /// 键
        /// </summary>
        public string key
        {
            set;
            get;
        }
        /// <summary>
        /// 值
        /// </summary>
        public string value
        {
            set;
            get;
        }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int productID
        {
            set;
            get;
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string description
        {
            set;
            get;
        }

        /// <summary>
        /// Leaves the ids at 0 and key, value and description at null. isValid is not set here.
        /// </summary>
        public Setting()
        {
        }

        public Setting(DataRow dr)
        {
            // A failed read skips the rest and goes to the catch, which logs the exception and
            // does not rethrow it.
            try
            {
                id = getData<int>(dr, "fID");

                catalogID = getData<int>(dr, "fCatalogID");

                key = getData<string>(dr, "fKey");
                value = getData<string>(dr, "fValue");
                productID = getData<int>(dr, "fProductID");
                description = getData<string>(dr, "fDescription");

                // Set only when all six columns have been read.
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
            // catalogID is at index 0 and key at index 1. Setting has no memo, so the list ends
            // with description at index 4.
            ArrayList data = new ArrayList();

            data.Add(catalogID);
            data.Add(key);
            data.Add(value);
            data.Add(productID);
            data.Add(description);

            return data;
        }

    }
}
