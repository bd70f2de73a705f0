/*
 * Maps one company-information row onto a CompanyInfo object and back to a positional list of
 * values. The DataRow constructor pulls eleven columns through getData and marks the object valid
 * only when none of them throws. serialize2ArrayList returns ten values, every field except id.
 */
using System;
using System.Collections;
using System.Data;
using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 公司信息
    /// 把公司信息数据表，封装成数据类
    /// </summary>
    [Serializable]
    public class CompanyInfo : ModelObject
    {
        /// <summary>
        /// 标识
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 公司英文名称
        /// </summary>
        public string enName { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string address { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        public string postCode { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string telephone { get; set; }
        /// <summary>
        /// 传真
        /// </summary>
        public string fax { get; set; }
        /// <summary>
        /// 是否主公司
        /// </summary>
        public int isOwner { get; set; }
        /// <summary>
        /// 介绍
        /// </summary>
        public string introduct { get; set; }
        /// <summary>
        /// 注册码
        /// </summary>
        public string regcode { get; set; }

        #region ModelObject 成员

        public string memo { get; set; }

        /// <summary>
        /// Leaves all properties at their defaults (0 or null) and does not set isValid, so the
        /// caller fills in the fields.
        /// </summary>
        public CompanyInfo()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的符合格式的数据行</param>
        public CompanyInfo(DataRow dr)
        {
            // A failing read stops the remaining assignments. The catch logs the exception instead
            // of rethrowing it, so the caller still gets an object, with isValid not set by this
            // constructor.
            try
            {
                id = getData<int>(dr, "fID");
                name = getData<string>(dr, "fName");
                // The English name comes from the column fNameEN, and introduct comes from fIntro
                // a few lines below. The property names and column names do not match one to one.
                enName = getData<string>(dr, "fNameEN");
                address = getData<string>(dr, "fAddress");
                postCode = getData<string>(dr, "fPostCode");
                telephone = getData<string>(dr, "fTelephone");
                fax = getData<string>(dr, "fFax");
                introduct = getData<string>(dr, "fIntro");
                // isOwner is kept as an int read straight from the column, not turned into a bool,
                // so whatever number the row holds is passed on unchanged.
                isOwner = getData<int>(dr, "fIsOwner");
                regcode = getData<string>(dr, "fRegCode");
                memo = getData<string>(dr, "fMemo");

                // Set only after all eleven reads succeed.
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
            // Ten values in this order: name, enName, address, postCode, telephone, fax,
            // introduct, isOwner, regcode, memo. For example, index 7 is isOwner.
            ArrayList data = new ArrayList();

            data.Add(name);
            data.Add(enName);
            data.Add(address);
            data.Add(postCode);
            data.Add(telephone);
            data.Add(fax);
            data.Add(introduct);
            data.Add(isOwner);
            data.Add(regcode);
            data.Add(memo);

            return data;
        }

        #endregion
    }
}
