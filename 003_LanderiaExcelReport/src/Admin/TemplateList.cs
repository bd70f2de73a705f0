/*
 * Edits report-template records and carries each template's Excel file into the database with its
 * record. chooseFile reads a file into memory and puts its bare name in fExcelFilePath. saveModel
 * attaches those bytes before the base insert or update.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Landeria.ExcelReport.Admin
{
    /// <summary>
    /// 报表模板维护：模板的Excel文件随记录存入数据库
    /// </summary>
    public class TemplateList : AdminList<Landeria.ExcelReport.DAL.Template, Landeria.ExcelReport.Model.Template>
    {
        /// <summary>
        /// 为当前行选择的模板文件内容，保存时写入
        /// </summary>
        private byte[] fileData;

        public TemplateList()
            : base(new Landeria.ExcelReport.BLL.Template(), "fID,fName,fCatalogID,fExcelFilePath,fDescription,fRightCodeID", "", "fID")
        {
            addButton("选择文件", delegate { chooseFile(); });
        }

        public void chooseFile()
        {
            DataRow row = currentRow();
            if (row == null) return;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Excel|*.xls;*.xlsx|*.*|*.*";
                if (dialog.ShowDialog() != DialogResult.OK) return;
                // fileData belongs to the control, not to a row, so the next successful save takes
                // it, whichever row is current.
                fileData = File.ReadAllBytes(dialog.FileName);
                row["fExcelFilePath"] = Path.GetFileName(dialog.FileName);
            }
        }

        protected override bool saveModel(Landeria.ExcelReport.Model.Template model, bool isNew)
        {
            // 更新时总是写入文件内容：没有选择新文件就沿用库中的
            if (fileData != null)
            {
                model.excelFileData = fileData;
            }
            else if (!isNew)
            {
                // The grid row holds only the six listed columns, so the stored bytes are read
                // back by id.
                model.excelFileData = ((Landeria.ExcelReport.BLL.Template)bll).getByID<Landeria.ExcelReport.Model.Template>(model.id.ToString()).excelFileData;
            }
            if (!base.saveModel(model, isNew)) return false;
            // fileData is cleared only after success, so a failed save keeps the chosen file for
            // another try.
            fileData = null;
            return true;
        }
    }
}
