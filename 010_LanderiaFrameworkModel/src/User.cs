/*
 * Maps one user row onto a User object and back into an ordered list of values. The only
 * constructor takes a DataRow, so a User can't be created empty. It reads eighteen columns through
 * getData, including two dates, and marks the object valid only when all of them succeed.
 * serialize2ArrayList returns seventeen values, every property except id.
 */
using System;
using System.Collections;
using System.Data;
using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.Framework.Model
{
    /// <summary>
    /// 用户
    /// 把用户数据表从数据库取出的数据行，封装成数据类
    /// </summary>
    [Serializable]
    public class User : ModelObject
    {
        /// <summary>
        /// 标识
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 显示用的用户名称
        /// </summary>
        public string nickName { get; set; }
        /// <summary>
        /// 用于登陆的用户名称
        /// </summary>
        public string loginName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int departmentID { get; set; }
        /// <summary>
        /// 工号
        /// </summary>
        public string workNumber { get; set; }
        /// <summary>
        /// 在职状态
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 职位
        /// </summary>
        public string position { get; set; }
        /// <summary>
        /// 头衔
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 入职日期
        /// </summary>
        public DateTime joinDate { get; set; }
        /// <summary>
        /// 离职日期
        /// </summary>
        public DateTime leaveDate { get; set; }
        /// <summary>
        /// EMail地址
        /// </summary>
        public string email { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string mobile { get; set; }
        /// <summary>
        /// 办公室电话
        /// </summary>
        public string telephoneNumberOffice { get; set; }
        /// <summary>
        /// 家庭电话
        /// </summary>
        public string telephoneNumberHome { get; set; }
        /// <summary>
        /// IM
        /// </summary>
        public string im { get; set; }
        /// <summary>
        /// 国籍
        /// </summary>
        public string nationality { get; set; }
        /// <summary>
        /// 简历
        /// </summary>
        public string resume { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string memo { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr">从数据表取出的符合格式的数据行</param>
        public User(DataRow dr)
        {
            // Any exception from a read, including from the date columns, ends the assignments at
            // that point. The exception is logged, and isValid is not set.
            try
            {
                id = getData<int>(dr, "fID");
                nickName = getData<string>(dr, "fNickName");
                loginName = getData<string>(dr, "fLoginName");

                // departmentID is kept as an int id. No department data is loaded here.
                departmentID = getData<int>(dr, "fDepartmentID");

                workNumber = getData<string>(dr, "fWorkNumber");
                status = getData<string>(dr, "fStatus");
                position = getData<string>(dr, "fPosition");
                title = getData<string>(dr, "fTitle");
                // Both dates are read as DateTime values through getData. Neither is nullable, so
                // a missing date can't be stored as null in this object.
                joinDate = getData<DateTime>(dr, "fJoinDate");
                leaveDate = getData<DateTime>(dr, "fLeaveDate");                
                email = getData<string>(dr, "fEMail");
                mobile = getData<string>(dr, "fMobile");
                telephoneNumberOffice = getData<string>(dr, "fTelephoneNumberOffice");
                telephoneNumberHome = getData<string>(dr, "fTelephoneNumberHome");                
                im = getData<string>(dr, "fIM");
                nationality = getData<string>(dr, "fNationality");
                resume = getData<string>(dr, "fResume");
                memo = getData<string>(dr, "fMemo");

                // Reached only after all eighteen properties are assigned.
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
            // Seventeen values, from nickName at index 0 to memo at index 16. joinDate sits at
            // index 7 and leaveDate at index 8. id is not included.
            ArrayList data = new ArrayList();

            data.Add(nickName);
            data.Add(loginName);
            data.Add(departmentID);
            data.Add(workNumber);
            data.Add(status);
            data.Add(position);
            data.Add(title);
            data.Add(joinDate);
            data.Add(leaveDate);
            data.Add(email);
            data.Add(mobile);
            data.Add(telephoneNumberOffice);
            data.Add(telephoneNumberHome);
            data.Add(im);
            data.Add(nationality);
            data.Add(resume);
            data.Add(memo);

            return data;
        }
    }
}
