/*
 * Wraps one row of the catalog table as a Catalog object and turns it back into an ordered list of
 * values. The DataRow constructor reads each column through the inherited getData helper and sets
 * isValid only after every read succeeds. serialize2ArrayList gives the same fields in a fixed
 * order but leaves out id.
 */
using System;
using System.Collections;
using System.Data;
using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 目录
    /// 把目录数据表，封装成数据类
    /// </summary>
    [Serializable]
    public class Catalog  : ModelObject
    {
        /// <summary>
        /// 标识
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 目录名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 父目录ID
        /// </summary>
        public int parentID { get; set; }
        /// <summary>
        /// 层级
        /// </summary>
        public int level { get; set; } 
        /// <summary>
        /// 排序号
        /// </summary>
        public int order { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string description { get; set; }

        #region ModelObject 成员

        public string memo { get; set; }

        /// <summary>
        /// Builds an empty object. Numbers stay 0, strings stay null, and this constructor does not
        /// set isValid.
        /// </summary>
        public Catalog()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的符合格式的数据行</param>
        public Catalog(DataRow dr)
        {
            // If any column read throws, control jumps to the catch. isValid is then left unset,
            // properties read before the failure keep their values, and later ones stay at their
            // defaults.
            try
            {
                id = getData<int>(dr, "fID");
                type = getData<string>(dr, "fType");
                name = getData<string>(dr, "fName");
                parentID = getData<int>(dr, "fParentID");
                level = getData<int>(dr, "fLevel");
                order = getData<int>(dr, "fOrder");
                description = getData<string>(dr, "fDescription");
                memo = getData<string>(dr, "fMemo");

                // Reached only when all eight reads succeed, so this is the one place a Catalog
                // built from a row is marked valid.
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
            // Seven values, with type at index 0 and memo at index 6. id is not included. Each
            // value's index is fixed by the order of the Add calls, so moving one shifts every
            // value after it.
            ArrayList data = new ArrayList();

            data.Add(type);
            data.Add(name);
            data.Add(parentID);
            data.Add(level);
            data.Add(order);
            data.Add(description);
            data.Add(memo);

            return data;
        }

        #endregion
    }
}
