/*
 * Splits one joined product and right-code row into a nested Product and a nested RightCode. It
 * then joins their serialized lists into one. The DataRow constructor fills both inner objects
 * from columns with distinct names and sets isValid on this outer object only. serialize2ArrayList
 * puts Product's five values first, then RightCode's six, for eleven in all.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 产品与权限的视图对象数据类
    /// </summary>
    [Serializable]
    public class viewProductRightCode : ModelObject
    {
        /// <summary>
        /// Both inner objects are created when the field is initialized, so they are never null,
        /// even after the parameterless constructor. Product's isLicensed and memo are never filled
        /// from the row and stay 0 and null.
        /// </summary>
        public Product objProduct = new Product();
        public RightCode objRightCode = new RightCode();

        /// <summary>
        /// 构造方法
        /// </summary>
        public viewProductRightCode()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的DataRow</param>
        public viewProductRightCode(DataRow dr)
        {
            try
            {
                // The column fProductID is read twice, here as the product's id and below as the
                // right code's productID, so both hold the same number.
                objProduct.id = getData<int>(dr, "fProductID");
                objProduct.name = getData<string>(dr, "fProductName");
                objProduct.description = getData<string>(dr, "fProductDescription");
                objProduct.order = getData<int>(dr, "fProductOrder");

                objRightCode.id = getData<int>(dr, "fRightCodeID");
                objRightCode.code = getData<string>(dr, "fRightCode");
                objRightCode.name = getData<string>(dr, "fRightName");
                objRightCode.productID = getData<int>(dr, "fProductID");
                objRightCode.rightCat = getData<string>(dr, "fRightCat");
                objRightCode.description = getData<string>(dr, "fRightDescription");
                objRightCode.order = getData<int>(dr, "fRightOrder");

                // Only the outer object is marked valid. The isValid of each inner object is not
                // set by this code.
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
            ArrayList data = new ArrayList();

            // Product's values take indexes 0 to 4 and RightCode's take 5 to 10. For example, the
            // right code's code string is at index 5.
            data.AddRange(objProduct.serialize2ArrayList());
            data.AddRange(objRightCode.serialize2ArrayList());

            return data;
        }

        #endregion
    }
}
