/*
 * Maps user rows in the tUser table: insert and update build SQL from a model object, and register
 * adds a login with a password. Authentication loads the matching row's ID, login name and nick
 * name into this instance, and hasRight walks that login's groups and each group's rights.
 * hasRight relies on LoginName, so Authentication, or setting LoginName directly, must come first.
 * Every value goes through DBConnect.sqlValue before it is formatted into SQL.
 */
using System;
using System.Data;
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class User: CommonTableObject
    {
        public User()
        {
            // Table name that fills placeholder {0} in every statement built below.
            ObjectName = "tUser";
        }

        //当前用户信息
        private string _ID;
        private string _LoginName;
        private string _NickName;
        /// <summary>
        /// Set only by Authentication from the matched row; hasRight reads LoginName to find the
        /// user's groups.
        /// </summary>
        public string ID { get { return _ID; } set { _ID = value; } }
        public string LoginName { get { return _LoginName; } set { _LoginName = value; } }
        public string NickName { get { return _NickName; } set { _NickName = value; } }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.User model = data as Model.User;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // The values from llist go into {1}, so this column list must match their count and
            // order; fPassword is not among them and is set only by register.
            return base.insert("Insert Into {0}(fNickName,fLoginName,fDepartmentID,fWorkNumber,fStatus,fPosition,fTitle,fJoinDate,fLeaveDate,fEMail,fMobile,fTelephoneNumberOffice,fTelephoneNumberHome,fIM,fNationality,fResume,fMemo) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.User model = (data as Model.User);
            // Placeholder {1} is the row id used in the Where clause, and {2} through {18} are the
            // columns, so model.loginName fills fLoginName={2}; the password column is left
            // unchanged.
            string strSql =
            string.Format("Update {0} Set fLoginName={2},fNickName={3},fDepartmentID={4},fWorkNumber={5},fStatus={6},fPosition={7},fTitle={8},fJoinDate={9},fLeaveDate={10},fEMail={11},fMobile={12},fTelephoneNumberOffice={13},fTelephoneNumberHome={14},fIM={15},fNationality={16},fResume={17},fMemo={18} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.loginName),
                DBControll.DBConnect.sqlValue(model.nickName),
                DBControll.DBConnect.sqlValue(model.departmentID),
                DBControll.DBConnect.sqlValue(model.workNumber),
                DBControll.DBConnect.sqlValue(model.status),
                DBControll.DBConnect.sqlValue(model.position),
                DBControll.DBConnect.sqlValue(model.title),
                DBControll.DBConnect.sqlValue(model.joinDate),
                DBControll.DBConnect.sqlValue(model.leaveDate),
                DBControll.DBConnect.sqlValue(model.email),
                DBControll.DBConnect.sqlValue(model.mobile),
                DBControll.DBConnect.sqlValue(model.telephoneNumberOffice),
                DBControll.DBConnect.sqlValue(model.telephoneNumberHome),
                DBControll.DBConnect.sqlValue(model.im),
                DBControll.DBConnect.sqlValue(model.nationality),
                DBControll.DBConnect.sqlValue(model.resume),
                DBControll.DBConnect.sqlValue(model.memo)
            );
            return DBControll.DBConnect.execute(strSql);
        }

        ///<summary>
        ///身份验证
        ///</summary>
        public bool Authentication(string loginName, string password)
        {
            try
            {
                // A hit needs login name and password to match the same row.
                string strWhere = string.Format("fLoginName = {0} and fPassword = {1}",
                    DBControll.DBConnect.sqlValue(loginName), DBControll.DBConnect.sqlValue(password));
                // Any exception from the lookup or from reading the row's columns is caught below
                // and turns into false; on success, ID, LoginName and NickName are copied from the
                // row.
                DataRow dr = getFirst("", strWhere, "");
                this.ID = dr["fID"].ToString();
                this.LoginName = dr["fLoginName"].ToString();
                this.NickName = dr["fNickName"].ToString();
                return true;
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
            return false;
        }

        ///<summary>
        ///是否拥有指定权限
        ///</summary>
        public bool hasRight(string rightCode)
        {
            try
            {
                UserGroupMap groupMap = new UserGroupMap();
                // Each group of the current login is scanned in order, and each group's rights are
                // loaded fresh with a new UserGroupRightMap; the first right code equal to
                // rightCode, compared case-sensitively, returns true.
                DataSet groups = groupMap.getUserGroups(this.LoginName);
                for (int i = 0; i < groups.Tables[0].Rows.Count; i++)
                {
                    DataRow groupRow = groups.Tables[0].Rows[i];
                    string groupCode = groupRow["fGroupCode"].ToString();

                    UserGroupRightMap dal = new UserGroupRightMap();
                    // getGroupRights returns null when its query throws, so reading Tables then
                    // throws here, and the catch below ends the whole search with false.
                    DataSet ds = dal.getGroupRights(groupCode);
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        DataRow dr = ds.Tables[0].Rows[j];
                        string groupRightCode = dr["fRightCode"].ToString();
                        if (groupRightCode == rightCode)
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
            return false;
        }

        ///<summary>
        ///注册
        ///</summary>
        public bool register(string fLoginName, string fNickName, string fPassword)
        {
            // Only login name, nick name and password are written; this statement sets no other
            // columns.
            string strSql =
            string.Format("Insert Into {0}(fLoginName,fNickName,fPassword) Values({1},{2},{3})",
                ObjectName,
                DBControll.DBConnect.sqlValue(fLoginName),
                DBControll.DBConnect.sqlValue(fNickName),
                DBControll.DBConnect.sqlValue(fPassword)
            );
            return DBControll.DBConnect.execute(strSql);
        }
    }
}
