/*
 * Reads a registration code, checks it against the owner company, the user count, the expiry date
 * and the products' licensed flags, and can write those flags. parse decrypts the code with an RSA
 * private key loaded from rootPath and fills the lc_ fields. load does this for the owner's stored
 * code, and verify then checks those fields against the database. verifyRegcode instead parses and
 * checks a code the caller supplies. isValid, isInvalid and isValidRegcode turn a reason into yes
 * or no and record it for getReasonDescription.
 */
using System;
using System.Collections;
using System.Data;
using System.Configuration;
using System.Web;

using Landeria.Framework.BLL.Admin;
using Landeria.Framework.BLL.Common;
using Landeria.Framework.Model;
using Landeria.Framework.DAL.Admin;
using Landeria.CommonLib.Database;
using Landeria.CommonLib.Architecture;

namespace Landeria.Framework.BLL.Common
{
    public class License
    {
        #region 属性

        // 授权用户名称
        public String lc_username { get; set; }

        // 授权用户数量
        public Int32 lc_usercount { get; set; }

        // 授权过期日期
        public DateTime lc_expireDate { get; set; }

        // 授权的产品
        public String lc_params { get; set; }

        /// <summary>
        /// Valid is 0 and Invalid_Unknown is 1. The next four Invalid_ reasons take 2 to 5
        /// implicitly, and the three warnings are fixed at 100 to 102.
        /// </summary>
        public enum AuthenticationReason
        {
            // 授权成功
            Valid = 0,

            // 授权非法，未知原因
            Invalid_Unknown = 1,

            // 授权用户名称与实际用户不一致
            Invalid_Username,

            // 实际使用的用户数量已经大于授权数量
            Invalid_UserCount,

            // 授权过期
            Invalid_Expire,

            // 实际使用的某个产品为经过授权
            Invalid_Product,

            // 授权无效，但是在宽限期以内，需要广播提示
            Warning_UserCount = 100,
            /// <summary>
            /// Returned by verify when the user count equals the licensed count exactly.
            /// </summary>
            Warning_UserCountMax = 101,
            Warning_Expire = 102,
        };

        /// <summary>
        /// Set by isValid, isInvalid and isValidRegcode; calling verify or verifyRegcode directly
        /// leaves it unchanged.
        /// </summary>
        public AuthenticationReason lastAuthenticationReason { get; set; }

        #endregion

        public License() { }

        /// <summary>
        /// 载入企业信息中的授权码，然后解析
        /// </summary>
        /// <returns></returns>
        public Boolean load(String rootPath)
        {
            // 载入企业信息
            Model.CompanyInfo oInfo = new Landeria.Framework.BLL.Admin.CompanyInfo().getOwner();
            if (oInfo.isValid == false)
            {
                return false;
            }

            // 解析授权码
            return parse(rootPath,oInfo.regcode);
        }

        #region 检查合法性

        // 检查总的合法性：
        // 1. 用户数量
        // 2. 超期日期
        // 3. 指定的产品都授权
        // 搜索数据库中的授权
        public Boolean isValid()
        {
            // Only Valid counts, so every warning, even one for near expiry, makes this return
            // false.
            AuthenticationReason myReason=verify();
            this.lastAuthenticationReason = myReason;

            if (myReason == AuthenticationReason.Valid)
            {
                return true;
            }
            return false;
        }

        // 检查总的合法性：
        // 1. 用户名不匹配
        // 2. 用户数量
        // 3. 超期日期
        // 4. 指定的产品都授权
        // 搜索数据库中的授权
        public Boolean isInvalid(String rootPath)
        {
            // Only the five Invalid_ reasons count as invalid, so Valid and the warnings both
            // return false.
            AuthenticationReason myReason = verify();
            this.lastAuthenticationReason = myReason;

            if (myReason == AuthenticationReason.Invalid_Expire
                || myReason == AuthenticationReason.Invalid_Product
                || myReason == AuthenticationReason.Invalid_Unknown
                || myReason == AuthenticationReason.Invalid_UserCount
                || myReason == AuthenticationReason.Invalid_Username)
            {
                return true;
            }

            return false;
        }

        // 检查授权码是否合法：
        // 1. 用户名不匹配
        // 2. 用户数量
        // 3. 超期日期
        // 4. 指定的产品都授权
        // 搜索数据库中的授权
        public Boolean isValidRegcode(String rootPath,String regcode,String username)
        {
            // verifyRegcode also parses the code, so afterwards the lc_ fields describe the
            // supplied code; register relies on this when it reads lc_params.
            AuthenticationReason myReason = verifyRegcode(rootPath, regcode, username);
            this.lastAuthenticationReason = myReason;

            if (myReason == AuthenticationReason.Valid
                || myReason == AuthenticationReason.Warning_Expire
                || myReason == AuthenticationReason.Warning_UserCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses the supplied code and checks it against the given username, the current total
        /// user count and the expiry date. Unlike verify, it gives no warnings and does not read
        /// product flags. A parse failure reports Invalid_Unknown.
        /// </summary>
        public virtual AuthenticationReason verifyRegcode(String rootPath,String regcode,String username)
        {
            // 解析
            if (parse(rootPath,regcode) == false)
            {
                return AuthenticationReason.Invalid_Unknown;
            }

            // 检查用户名
            if (lc_username != username)
            {
                return AuthenticationReason.Invalid_Username;
            }

            // 检查数量
            Int32 userCount = new Landeria.Framework.DAL.Admin.User().getCount("");
            // Example: a license for 10 users with 11 user rows fails, and one with 10 rows
            // passes.
            if (lc_usercount < userCount)
            {
                return AuthenticationReason.Invalid_UserCount;
            }

            // 检查日期
            TimeSpan span = lc_expireDate - DateTime.Now;
            // TimeSpan.Days truncates toward zero, so an expiry 12 hours past gives -0.5 days,
            // Days 0, and still passes.
            if (span.Days < 0)
            {
                return AuthenticationReason.Invalid_Expire;
            }

            return AuthenticationReason.Valid;
        }

        // 检查总的合法性：
        // 1. 用户数量
        // 2. 超期日期
        // 3. 指定的产品都授权
        // 搜索数据库中的授权
        public AuthenticationReason verify()
        {
            // 检查总编号
            Model.CompanyInfo oInfo = new Landeria.Framework.BLL.Admin.CompanyInfo().getOwner();
            // Checks run in a fixed order, and the first failing or warning check returns. A
            // user-count warning therefore hides an expired date or an unlicensed product. The lc_
            // fields must already be filled by load or parse.
            if (oInfo.isValid == false)
            {
                return AuthenticationReason.Invalid_Unknown;
            }

            // 检查用户名
            if (lc_username != oInfo.name)
            {
                return AuthenticationReason.Invalid_Username;
            }

            // 检查用户数量
            Int32 userCount = new Landeria.Framework.DAL.Admin.User().getCount("");
            // Example with a warning threshold of 1 and a license for 10 users: 11 users is
            // invalid and 10 gives Warning_UserCountMax. 9 users leaves 1 spare seat and gives
            // Warning_UserCount, and 8 goes on to the date check.
            if (lc_usercount < userCount)
            {
                return AuthenticationReason.Invalid_UserCount;
            }
            else if (lc_usercount == userCount)
            {
                return AuthenticationReason.Warning_UserCountMax;
            }
            else
            {
                // 超过用户数量警告
                Int32 warningUserCount = lc_usercount - userCount;
                // The threshold comes from settings and defaults to 1.
                if (warningUserCount <= getLicensedUserCount())
                {
                    return AuthenticationReason.Warning_UserCount;
                }
            }

            // 检查过期日期
            TimeSpan span = lc_expireDate - DateTime.Now;
            // Same truncation as in verifyRegcode. With the default 15-day threshold, 10 days left
            // returns Warning_Expire before any product is checked.
            if (span.Days < 0)
            {
                return AuthenticationReason.Invalid_Expire;
            }
            else
            {
                // 过期日期警告
                if (span.Days <= getExpireDayCount())
                {
                    return AuthenticationReason.Warning_Expire;
                }
            }

            // 检查产品授权
            String myWhere = String.Format("fID in ({0})", lc_params);
            // lc_params is inserted into the in-list unchanged.
            ArrayList list=new Landeria.Framework.BLL.Admin.Product().query<Model.Product>("", myWhere, "");
            foreach(Model.Product item in list)
            {
                // Only products the query finds are checked, so an ID in the list with no row is
                // not reported.
                if (item.isValid && item.isLicensed == 0)
                {
                    return AuthenticationReason.Invalid_Product;
                }
            }

            return AuthenticationReason.Valid;
        }

        /// <summary>
        /// Loads the private key from rootPath, decrypts the code and expects four '$'-separated
        /// fields: user name, user count, expiry date and product list. A missing key file, any
        /// other field count or an empty field returns false before the lc_ fields change.
        /// </summary>
        public virtual Boolean parse(String rootPath, String regcode)
        {
            // 载入秘钥
            Landeria.CommonLib.Common.RSA oRSA = new Landeria.CommonLib.Common.RSA();
            oRSA.rootPath = rootPath;
            // 没有密钥文件时授权码无法解析
            try
            {
                oRSA.loadPrivateKey();
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return false;
            }

            String myContent = oRSA.DecryptData(regcode);

            // Example: decrypted text with three '$' gives four parts; with any other count all
            // four locals stay empty and the check below fails.
            String[] arrContent=myContent.Split(new Char[]{'$'});

            // 格式是：用户名$3$2014-04-29$01|02|03|04
            String _username = "";
            String _usercount = "";
            String _expireDate = "";
            String _params = "";

            if (arrContent.Length == 4)
            {
                _username = arrContent.GetValue(0).ToString();
                _usercount = arrContent.GetValue(1).ToString();
                _expireDate = arrContent.GetValue(2).ToString();
                _params = arrContent.GetValue(3).ToString();
            }

            if (String.IsNullOrEmpty(_username) || String.IsNullOrEmpty(_usercount) || String.IsNullOrEmpty(_expireDate) || String.IsNullOrEmpty(_params))
            {
                return false;
            }

            // Fields are assigned in order. If the count fails to convert, lc_username already
            // holds the new value when false is returned; if only the date fails, lc_usercount
            // does too.
            try
            {
                lc_username = _username;
                lc_usercount = Int32.Parse(_usercount);
                lc_expireDate = Convert.ToDateTime(_expireDate);
                lc_params = _params;
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取超期警告天数
        /// </summary>
        /// <returns></returns>
        public Int32 getExpireDayCount()
        {
            // A missing setting gives 15 days, and a non-numeric value makes Int32.Parse throw.
            String strValue = new Landeria.Framework.BLL.Admin.Setting().getValue("Landeria_Framework_License_ExpireWarning");
            if (String.IsNullOrEmpty(strValue))
            {
                // 默认
                return 15;
            }

            return Int32.Parse(strValue);
        }

        /// <summary>
        /// 获取授权用户数量警告值，低于此值时开始警告
        /// </summary>
        /// <returns></returns>
        public Int32 getLicensedUserCount()
        {
            // A missing setting gives 1, and a non-numeric value makes Int32.Parse throw.
            String strValue = new Landeria.Framework.BLL.Admin.Setting().getValue("Landeria_Framework_License_UserCountWarning");
            if (String.IsNullOrEmpty(strValue))
            {
                // 默认
                return 1;
            }

            return Int32.Parse(strValue);
        }

        #endregion

        /// <summary>
        /// Turns a reason into display text. The two headroom warnings recompute the days left and
        /// the users left at call time, so their numbers can differ from when the reason was
        /// produced. Invalid_Unknown and unlisted values use the default text.
        /// </summary>
        public String getReasonDescription(AuthenticationReason reason)
        {
            String strDesc = "";

            switch (reason)
            {
                case AuthenticationReason.Valid:
                    strDesc = "合法授权";
                    break;
                case AuthenticationReason.Invalid_Username:
                    strDesc = "授权用户名或公司名与实际使用的用户名或公司名不相符";
                    break;
                case AuthenticationReason.Invalid_UserCount:
                    strDesc="当前系统用户超过了授权用户数";
                    break;
                case AuthenticationReason.Invalid_Expire:
                    strDesc = "授权已过期";
                    break;
                case AuthenticationReason.Invalid_Product:
                    strDesc = "实际使用的某个产品未获得授权";
                    break;
                case AuthenticationReason.Warning_Expire:
                    {
                    TimeSpan span = lc_expireDate - DateTime.Now;
                    strDesc = String.Format("产品授权还有 {0} 天到期", span.Days);
                    }
                    break;
                case AuthenticationReason.Warning_UserCount:
                    {
                    Int32 userCount = new Landeria.Framework.DAL.Admin.User().getCount("");
                    Int32 warningUserCount = lc_usercount - userCount;
                    strDesc = String.Format("授权用户数量还差 {0} 个到达上限", warningUserCount);
                    }
                    break;
                case AuthenticationReason.Warning_UserCountMax:
                    strDesc = String.Format("授权用户数量已经到达 {0} 个的上限", lc_usercount);
                    break;
                default:
                    strDesc = "授权非法，未知原因";
                    break;

            }

            return strDesc;
        }

        #region 自动注册

        /// <summary>
        /// Accepts the code only if isValidRegcode does, then marks the products in lc_params as
        /// licensed and every other product as unlicensed. If the second update fails, the first
        /// one has already been applied when false is returned.
        /// </summary>
        public Boolean register(String rootpath, String regcode,String username)
        {
            // 验证是否有效
            if (isValidRegcode(rootpath,regcode,username) == false)
            {
                return false;
            }

            // 产品授权
            String myWhere = String.Format("fID in ({0})", this.lc_params);

            Landeria.Framework.DAL.Admin.Product myProduct = new Landeria.Framework.DAL.Admin.Product();

            if (myProduct.updateForInt("fIsLicensed", "1", myWhere) == false)
            {
                return false;
            }

            myWhere = String.Format("fID not in ({0})", this.lc_params);
            if (myProduct.updateForInt("fIsLicensed", "0", myWhere) == false)
            {
                return false;
            }

            return true;
        }

        #endregion

    }

    /// <summary>
    /// License whose fourth field holds products and further parameters separated by '|'. Its code
    /// check also requires every product already flagged as licensed to be covered by the code.
    /// </summary>
    public class ERPLicense : License
    {
        // 授权的产品
        public String lc_products { get; set; }

        // 其他授权参数
        public String lc_otherParams { get; set; }

        public override Boolean parse(String rootPath,String regcode)
        {
             if (!base.parse(rootPath,regcode))
             {
                 return false;
             }

             // 第4位是|，分割授权产品和其他参数
             // 01|02|03|04|06$02$1
             String[] arr = lc_params.Split(new Char[] { '|' });

             // Only the text before the first '|' becomes lc_products, and only the second part
             // becomes lc_otherParams. Example: "x|y|z" gives "x" and "y", and "z" is dropped.
             // Without a '|' the whole field is the product list.
             lc_products = arr[0];
             if (arr.Length > 1)
             {
                 lc_otherParams = arr[1];
             }
             return true;
        }

        public override AuthenticationReason verifyRegcode(String rootPath, String regcode, String username)
        {
            // The base checks run first and parse through this class's override, so lc_products is
            // filled before it is used below.
            AuthenticationReason reason = base.verifyRegcode(rootPath,regcode, username);

            if (reason != AuthenticationReason.Valid)
            {
                return reason;
            }

            Landeria.Framework.BLL.Admin.Product _Product = new Landeria.Framework.BLL.Admin.Product();

            // 获取当前授权码的产品
            ArrayList AuthenticatedProductList= _Product.query<Model.Product>("", String.Format("fID in ({0})", lc_products), "");

            // 获取当前已经授权的产品
            ArrayList licensedProductList = _Product.query<Model.Product>("", "fIsLicensed = 1", "");

            // Every product currently flagged as licensed must appear in the code's product list.
            // Example: flags on products 1 and 2 with a code listing only 1 give Invalid_Product.
            // An invalid row in the licensed list also fails, since find stays false.
            foreach (Model.Product licensedProduct in licensedProductList)
            {
                Boolean find = false;

                if (licensedProduct.isValid)
                {
                   foreach (Model.Product authProduct in AuthenticatedProductList)
                   {
                       if (authProduct.isValid && licensedProduct.id==authProduct.id)
                       {
                           find = true;
                       }
                   }
                }

                if (find == false)
                {
                    return AuthenticationReason.Invalid_Product;
                }
            }

            // 检查授权码里的产品
            return AuthenticationReason.Valid;
        }
    }
}
