/*
 * Turns a menu-table row into a Menu object and back into an ordered list of values. The DataRow
 * constructor differs from the others in this folder. It reads each column directly, checks the
 * cell against null, converts numbers with int.Parse, and treats the text "1" as true for its two
 * flag columns. serialize2ArrayList returns every property except id, with the flags as bool
 * values.
 */
using System;
using System.Collections;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;
namespace Landeria.Framework.Model
{
    /// <summary>
    /// Menu实体类
    /// </summary>
    [Serializable]
    public class Menu : ModelObject
    {
        /// <summary>
        /// 菜单ID
        /// </summary>
        public int id
        {
            set;
            get;
        }
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string name
        {
            set;
            get;
        }
        /// <summary>
        /// 菜单URL
        /// </summary>
        public string url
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
        /// 父菜单ID
        /// </summary>
        public int parentID
        {
            set;
            get;
        }
        /// <summary>
        /// 菜单层级
        /// </summary>
        public int level
        {
            set;
            get;
        }
        /// <summary>
        /// 目标窗口
        /// </summary>
        public string target
        {
            set;
            get;
        }
        /// <summary>
        /// 排序
        /// </summary>
        public int order
        {
            set;
            get;
        }
        /// <summary>
        /// 是否还有下级菜单
        /// </summary>
        public bool hasChild
        {
            set;
            get;
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool isShow
        {
            set;
            get;
        }
        /// <summary>
        /// 权限
        /// </summary>
        public string rightCode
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

        #region ModelObject 成员

        public string memo { get; set; }

        /// <summary>
        /// Builds an empty menu with numbers at 0, strings at null and both flags false. isValid is
        /// not set here.
        /// </summary>
        public Menu()
        {
        }
        /// <summary>
        /// Menu构造函数
        /// </summary>
        /// <param name="dr">从数据表取出的DataRow</param>
        public Menu(DataRow dr)
        {
            // The catch covers every conversion below. The first failing column stops the rest,
            // logs the exception, and leaves isValid unset.
            try
            {
                // A DataRow indexer returns DBNull.Value, not null, for a database NULL, so such a
                // cell gets past this check. Its ToString is an empty string, and for the int
                // columns int.Parse of an empty string throws and lands in the catch.
                if (dr["fID"] != null)
                {
                    // The cell is turned into text and parsed, so it must hold a whole number
                    // written in plain digits. For example, "12" gives 12, while "12.0" or an
                    // empty cell throws.
                    id = int.Parse(dr["fID"].ToString());
                }
                if (dr["fName"] != null)
                {
                    name = dr["fName"].ToString();
                }
                if (dr["fURL"] != null)
                {
                    url = dr["fURL"].ToString();
                }
                if (dr["fProductID"] != null)
                {
                    productID = int.Parse(dr["fProductID"].ToString());
                }
                if (dr["fParentID"] != null)
                {
                    parentID = int.Parse(dr["fParentID"].ToString());
                }
                if (dr["fLevel"] != null)
                {
                    level = int.Parse(dr["fLevel"].ToString());
                }
                if (dr["fTarget"] != null)
                {
                    target = dr["fTarget"].ToString();
                }
                if (dr["fOrder"] != null)
                {
                    order = int.Parse(dr["fOrder"].ToString());
                }
                if (dr["fHasChild"] != null)
                {
                    // Only the exact text "1" gives true. "0", an empty cell, or any other text
                    // gives false.
                    hasChild = dr["fHasChild"].ToString() == "1" ? true : false;
                }
                if (dr["fIsShow"] != null)
                {
                    isShow = dr["fIsShow"].ToString() == "1" ? true : false;
                }
                if (dr["fRightCode"] != null)
                {
                    rightCode = dr["fRightCode"].ToString();
                }
                if (dr["fDescription"] != null)
                {
                    description = dr["fDescription"].ToString();
                }
                if (dr["fMemo"] != null)
                {
                    memo = dr["fMemo"].ToString();
                }

                // Reached only after all thirteen columns are read and converted without an
                // exception.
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
            // Twelve values from name through memo, without id. hasChild and isShow are added as
            // bool values, not as the "1" text they were read from.
            ArrayList data = new ArrayList();

            data.Add(name);
            data.Add(url);
            data.Add(productID);
            data.Add(parentID);
            data.Add(level);
            data.Add(target);
            data.Add(order);
            data.Add(hasChild);
            data.Add(isShow);
            data.Add(rightCode);
            data.Add(description);
            data.Add(memo);

            return data;
        }

        #endregion
    }
}
