/*
 * Stores report templates, including the Excel workbook bytes, in the tExcelReport_Template table
 * of the common database. insert and update both send the workbook through ExecuteBinaryData as
 * the @data parameter, while the other columns are written into the SQL text itself. insert quotes
 * the text columns itself after escapeText doubles their single quotes, whereas update relies on
 * sqlValue for every column.
 */
using System;
using Landeria.CommonLib.Architecture;
using System.Data;
using Landeria.CommonLib.Database;
using Landeria.ExcelReport.Model;

namespace Landeria.ExcelReport.DAL
{
    /// <summary>
    /// 报表模板，数据表对象
    /// </summary>
    public class Template : CommonTableObject
    {
        public Template()
        {
            ObjectName = "tExcelReport_Template";

        }

        #region 重载的函数
        public override bool insert(ModelObject data)
        {
            Model.Template template = data as Model.Template;

            //构造Sql执行时的参数
            //fid是自动增量
            string sSql = "Insert Into {0}(fName,fCatalogID,fExcelFilePath,fDescription,fRightCodeID,fExcelFileData) Values('{1}',{2},'{3}','{4}',{5},@data)";
            sSql = string.Format(sSql, ObjectName, escapeText(template.name), template.catalogID, escapeText(template.excelFilePath),
            escapeText(template.description), template.rightCodeID);

            return DBControll.DBConnect.ExecuteBinaryData(sSql, template.excelFileData);
        }

        public override bool update(ModelObject data)
        {
            Model.Template template = data as Model.Template;

            // {1} is the id for the Where clause and {2} to {6} are the set columns.
            // fExcelFileData is always set from @data, so every update rewrites the stored
            // workbook.
            string sSql = "Update {0} Set fName={2},fCatalogID={3},fExcelFilePath={4},fExcelFileData=@data,fDescription={5},fRightCodeID={6} Where fID={1}";
            sSql = string.Format(sSql, ObjectName, DBControll.DBConnect.sqlValue(template.id),
                DBControll.DBConnect.sqlValue(template.name),
                DBControll.DBConnect.sqlValue(template.catalogID),
                DBControll.DBConnect.sqlValue(template.excelFilePath),
                DBControll.DBConnect.sqlValue(template.description),
                DBControll.DBConnect.sqlValue(template.rightCodeID));

            return DBControll.DBConnect.ExecuteBinaryData(sSql, template.excelFileData);
        }
        #endregion

        /// <summary>
        /// 取报表模板名
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string getName(string id)
        {
            DataRow row = getByID(id);
            return row["fName"].ToString();
        }

        /// <summary>
        /// 转义文本中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string escapeText(object value)
        {
            // A null value becomes an empty string. For example, It's becomes It''s, which inside
            // the quotes is stored as It's.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
}
