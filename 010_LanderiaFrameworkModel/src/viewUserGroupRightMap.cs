/*
 * Splits one joined user-group-right and right-code row into a nested UserGroupRightMap and a
 * nested RightCode. It then joins their serialized lists into one. The DataRow constructor fills
 * both inner objects and sets isValid on this outer object only. serialize2ArrayList gives the two
 * map ids followed by RightCode's six values, eight in all.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 用户组权限映射的视图数据类
    /// </summary>
    [Serializable]
    public class viewUserGroupRightMap : ModelObject
    {
        /// <summary>
        /// Both inner objects are created when the field is initialized, so they are never null
        /// even when the parameterless constructor is used.
        /// </summary>
        public UserGroupRightMap objUserGroupRightMap = new UserGroupRightMap();
        public RightCode objRightCode = new RightCode();

        /// <summary>
        /// 构造方法
        /// </summary>
        public viewUserGroupRightMap()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的DataRow</param>
        public viewUserGroupRightMap(DataRow dr)
        {
            try
            {
                objUserGroupRightMap.id = getData<int>(dr, "fID");
                objUserGroupRightMap.userGroupID = getData<int>(dr, "fUserGroupID");
                objUserGroupRightMap.rightCodeID = getData<int>(dr, "fRightCodeID");

                // fRightCodeID was also read into the map's rightCodeID just above, so the two ids
                // match. The right code's name, description and order come from the unprefixed
                // columns fName, fDescription and fOrder.
                objRightCode.id = getData<int>(dr, "fRightCodeID");
                objRightCode.code = getData<string>(dr, "fRightCode");
                objRightCode.name = getData<string>(dr, "fName");
                objRightCode.productID = getData<int>(dr, "fProductID");
                objRightCode.rightCat = getData<string>(dr, "fRightCat");
                objRightCode.description = getData<string>(dr, "fDescription");
                objRightCode.order = getData<int>(dr, "fOrder");

                // Only this outer object is marked valid, and only when all ten reads succeed. The
                // inner objects' isValid is not set here.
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

            // The map's values fill indexes 0 and 1 and the right code's fill 2 to 7. For example,
            // the code string is at index 2.
            data.AddRange(objUserGroupRightMap.serialize2ArrayList());
            data.AddRange(objRightCode.serialize2ArrayList());

            return data;
        }

        #endregion
    }
}
