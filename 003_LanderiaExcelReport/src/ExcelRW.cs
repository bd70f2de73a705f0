/*
 * Fills an Excel report template through Excel automation. doRun starts Excel, opens the template
 * and runs every worksheet. It then creates the output folder, saves the result to outputPath and
 * quits Excel whether or not it succeeded. runSheet walks each sheet's used range: a cell starting
 * with Formula.flag is parsed and expanded by FormulaObject, and cells starting with Group( or
 * Select( go to Function.
 */
using System;
using System.Collections;
using Landeria.CommonLib.Common;
using Landeria.CommonLib.IO;
using Landeria.ExcelReport.BLL.CustomFormula;
using Landeria.ExcelReport.Model;
using Excel = Microsoft.Office.Interop.Excel;

namespace Landeria.ExcelReport
{
    /// <summary>
    /// 填充报表模板：打开模板，执行各工作表中的公式（SQL:...）与函数（Group(...)、Select(...)），另存为输出文件
    /// </summary>
    public class ExcelRW
    {
        private Exception lastException;

        /// <summary>
        /// Holds the last failure; a later successful run does not clear it.
        /// </summary>
        public Exception getLastException()
        {
            return lastException;
        }

        public bool doRun(string templatePath, string outputPath)
        {
            Excel.Application app = new Excel.Application();
            try
            {
                Excel.Workbook book = app.Workbooks.Open(templatePath);
                foreach (Excel._Worksheet sheet in book.Worksheets)
                {
                    runSheet(sheet);
                }
                FileTools.createFolderByFilename(outputPath);
                book.SaveAs(outputPath);
                // The book is closed without saving again, since SaveAs already wrote it.
                book.Close(false);
                return true;
            }
            catch (Exception e)
            {
                lastException = e;
                Log.OutputException(e);
                return false;
            }
            finally
            {
                app.Quit();
            }
        }

        /// <summary>
        /// 逐格扫描已用区域；行列号相对于UsedRange，与FormulaObject、Function一致
        /// </summary>
        private void runSheet(Excel._Worksheet sheet)
        {
            // UsedRange is read again on every pass, so rows that a formula adds extend the scan.
            for (int row = 1; row <= sheet.UsedRange.Rows.Count; row++)
            {
                for (int col = 1; col <= sheet.UsedRange.Columns.Count; col++)
                {
                    Excel.Range cell = sheet.UsedRange.Cells[row, col] as Excel.Range;
                    string text = Convert.ToString(cell.Value2) ?? "";
                    if (text.StartsWith(Formula.flag))
                    {
                        Formula formula = new Formula();
                        if (!formula.parse(text))
                            throw new Exception(string.Format("公式格式错误：{0}", text));
                        int nextRow;
                        new FormulaObject().doRun(sheet, col, row, formula, out nextRow);
                        row = nextRow;          //模板行（已隐藏）
                        // The rest of the row is not scanned, and the loop's row++ then moves past
                        // nextRow.
                        break;
                    }
                    if (text.StartsWith("Group(") || text.StartsWith("Select("))
                    {
                        string name = text.Substring(0, text.IndexOf('('));
                        // "Group(A,B)" gives name "Group" and param "A,B", which is split into
                        // ["A","B"]; every trailing ")" is trimmed.
                        string param = text.Substring(name.Length + 1).TrimEnd(')');
                        new Function().doRun(sheet, col, row, name, new ArrayList(param.Split(',')), new ArrayList());
                    }
                }
            }
        }
    }
}
