/*
 * Stores menu entries in tMenu and reads them back as child lists. getMenuByParentID returns the
 * shown children of one parent, and getMenu combines optional filters for login rights, product,
 * parent and visibility. Both sort by fParentID and then fOrder, so siblings come out in fOrder
 * sequence.
 */
using System.Data;
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class Menu : CommonTableObject
    {
        public Menu()
        {
            ObjectName = "tMenu";
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.Menu model = data as Model.Menu;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // Twelve columns are matched by position to serialize2ArrayList's values, so adding a
            // model field means changing both lists in step.
            return base.insert("Insert Into {0}(fName,fURL,fProductID,fParentID,fLevel,fTarget,fOrder,fHasChild,fIsShow,fRightCode,fDescription,fMemo) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.Menu model = (data as Model.Menu);
            // The Set order differs from the insert column list, yet each placeholder still lines
            // up with its argument: {4} parentID, {5} productID, {12} rightCode, {13} description.
            string strSql =
            string.Format("Update {0} Set fName={2},fURL={3},fParentID={4},fProductID={5},fLevel={6},fTarget={7},fOrder={8},fIsShow={9},fHasChild={10},fMemo={11},fRightCode={12},fDescription={13} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.name),
                DBControll.DBConnect.sqlValue(model.url),
                DBControll.DBConnect.sqlValue(model.parentID),
                DBControll.DBConnect.sqlValue(model.productID),
                DBControll.DBConnect.sqlValue(model.level),
                DBControll.DBConnect.sqlValue(model.target),
                DBControll.DBConnect.sqlValue(model.order),
                DBControll.DBConnect.sqlValue(model.isShow),
                DBControll.DBConnect.sqlValue(model.hasChild),
                DBControll.DBConnect.sqlValue(model.memo),
                DBControll.DBConnect.sqlValue(model.rightCode),
                DBControll.DBConnect.sqlValue(model.description)
            );
            return DBControll.DBConnect.execute(strSql);
        }

        ///<summary>
        ///获得子菜单列表
        ///</summary>
        public DataSet getMenuByParentID(string parentID)
        {
            // Only rows with fIsShow = 1 are returned, so hidden children are left out.
            string strWhere = string.Format("fIsShow = 1 And fParentID = {0} ", DBControll.DBConnect.sqlValue(parentID));
            return DBControll.DBConnect.getDS(ObjectName, strWhere, "fParentID,fOrder");
        }

        ///<summary>
        ///获得子菜单列表
        ///</summary>
        public DataSet getMenu(string loginName, string productID, string parentID, string isShow)
        {
            // Starting from 1=1 lets every filter below be appended with a leading And; if all
            // four arguments are null or empty, the whole table comes back.
            string strWhere = "1=1";
            if (!string.IsNullOrEmpty(loginName))
                strWhere += string.Format(" And dbo.fHasRight({0}, fRightCode)=1", DBControll.DBConnect.sqlValue(loginName));
            if (!string.IsNullOrEmpty(productID))
                strWhere += string.Format(" And fProductID = {0}", DBControll.DBConnect.sqlValue(productID));
            if (!string.IsNullOrEmpty(parentID))
                strWhere += string.Format(" And fParentID = {0}", DBControll.DBConnect.sqlValue(parentID));
            if (!string.IsNullOrEmpty(isShow))
                strWhere += string.Format(" And fIsShow = {0}", DBControll.DBConnect.sqlValue(isShow));

            return DBControll.DBConnect.getDS(ObjectName, strWhere, "fParentID,fOrder");
        }
    }
}
