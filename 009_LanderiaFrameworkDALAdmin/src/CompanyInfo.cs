/*
 * Reads and writes company records in tCompanyInfo. On top of the shared insert and update
 * pattern, it adds a lookup for the owner company and one for a company's name by id.
 */
using System.Data;
using Landeria.Framework.Model;

namespace Landeria.Framework.DAL.Admin
{
    public class CompanyInfo : CommonTableObject
    {
        public CompanyInfo()
        {
            ObjectName = "tCompanyInfo";
        }

        public DataRow getOwner()
        {
            // string.Format with no arguments returns the filter unchanged, and getFirst yields a
            // single row whose fIsOwner is 1.
            string strWhere = string.Format("fIsOwner = 1");
            return getFirst("", strWhere, "");
        }

        public override bool insert(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.CompanyInfo model = data as Model.CompanyInfo;
            System.Collections.ArrayList llist = model.serialize2ArrayList();
            // The values from serialize2ArrayList fill these ten columns by position, so the two
            // must stay in the same order.
            return base.insert("Insert Into {0}(fName,fNameEN,fAddress,fPostCode,fTelephone,fFax,fIntro,fIsOwner,fRegCode,fMemo) Values({1})", llist);
        }

        public override bool update(Landeria.CommonLib.Architecture.ModelObject data)
        {
            Model.CompanyInfo model = (data as Model.CompanyInfo);
            // Arguments follow the placeholders: {1} is the id for the Where clause, then {2} name
            // through {11} memo. enName feeds fNameEN, regcode feeds fRegCode and introduct feeds
            // fIntro.
            string strSql =
            string.Format("Update {0} Set fName={2}, fNameEN={3}, fRegCode={4}, fAddress={5}, fPostCode={6}, fTelephone={7}, fFax={8}, fIntro={9}, fIsOwner={10}, fMemo={11} Where fID={1}",
                ObjectName,
                DBControll.DBConnect.sqlValue(model.id),

                DBControll.DBConnect.sqlValue(model.name),
                DBControll.DBConnect.sqlValue(model.enName),
                DBControll.DBConnect.sqlValue(model.regcode),
                DBControll.DBConnect.sqlValue(model.address),
                DBControll.DBConnect.sqlValue(model.postCode),
                DBControll.DBConnect.sqlValue(model.telephone),
                DBControll.DBConnect.sqlValue(model.fax),
                DBControll.DBConnect.sqlValue(model.introduct),
                DBControll.DBConnect.sqlValue(model.isOwner),
                DBControll.DBConnect.sqlValue(model.memo)
            );
            return DBControll.DBConnect.execute(strSql);
        }

        public string getName(string id)
        {
            DataRow dr = getByID(id);
            // A DBNull fName passes this test and DBNull's ToString gives an empty string, so both
            // a null row and a null name end as an empty result.
            if (dr != null && dr["fName"] != null)
                return dr["fName"].ToString();
            return "";
        }
    }


}
