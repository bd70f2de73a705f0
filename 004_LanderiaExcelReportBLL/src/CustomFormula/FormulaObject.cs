/*
 * Fills an Excel worksheet from a report data set, one sheet row per data row, then merges runs of
 * repeated values. getData looks up the data set by number and its server by the data set's
 * serverID. It wraps the data set's SQL in a select that applies the formula's columns, filter,
 * grouping and order. doRun inserts a sheet row for each result row, writes the values, and copies
 * formulas from the template row below. It then merges equal cells in the group columns and hides
 * the template row, which ends up just below the data.
 */
using System;
using System.Collections.Generic;

namespace Landeria.ExcelReport.BLL.CustomFormula
{
    using System.Collections;
    using System.Data;
    using Microsoft.Office.Interop.Excel;

    public class FormulaObject
    {
        #region getData
        /// <summary>
        /// 获取数据
        /// </summary>
        public DataSet getData(Landeria.ExcelReport.Model.Formula modelFormula)
        {
            ReportDataSet dataSetBLL = new ReportDataSet();
            // A data set that is not valid stops the lookup before any server or connection is
            // touched.
            Landeria.ExcelReport.Model.ReportDataSet dataSetModel = dataSetBLL.getByNumber(modelFormula.datasetNumber);
            if (!dataSetModel.isValid)
                return null;                    //未找到指定的对象
            string sql = dataSetModel.sql;

            ReportServer server = new ReportServer();
            Landeria.ExcelReport.Model.DataCenter centerModel =
                server.getByID<Landeria.ExcelReport.Model.DataCenter>(dataSetModel.serverID.ToString());

            Landeria.ExcelReport.DAL.ExcelData xData = new Landeria.ExcelReport.DAL.ExcelData();
            // Every query built below runs against the server registered for this data set, with
            // its type and connection string.
            xData.setServerInfo(centerModel.type, centerModel.connString);
            string strColums = "";
            // The columns are joined with commas and the trailing comma is cut off, so ["a","b as
            // c"] gives "a,b as c". An empty list selects every column.
            if (modelFormula.columns.Count > 0)
            {
                foreach (string s1 in modelFormula.columns)
                {
                    strColums += s1 + ",";
                }
                strColums = strColums.Substring(0, strColums.Length - 1);
            }
            else
            {
                strColums = " * ";
            }
            //where
            string strWhere = " 1=1 ";
            // The where text always starts with "1=1", so an extra condition can be appended with
            // "and" whether or not one is given.
            if (!string.IsNullOrEmpty(modelFormula.where))
            {
                strWhere += String.Format(" and {0} ", modelFormula.where);
            }
            //group by
            string strGroupBy = "";
            if (!string.IsNullOrEmpty(modelFormula.groupBy))
            {
                strGroupBy = String.Format(" group by {0} ", modelFormula.groupBy);
            }
            //排序
            string strOrder = "";
            if(!string.IsNullOrEmpty(modelFormula.order))
            {
                strOrder = String.Format(" order by {0} ", modelFormula.order);
            }
            // For example, columns "a", where "x>1" and no grouping or order give "select a from
            // (<data set SQL>) dataset where  1=1  and x>1 ", with the data set's SQL as an
            // aliased subquery.
            string strSql = "select {0} from ({1}) dataset where {2} {3} {4}";
            string strExec = string.Format(strSql, strColums, dataSetModel.sql, strWhere, strGroupBy, strOrder);
            return xData.getDS(strExec);
        }
        #endregion

        public bool doRun(Microsoft.Office.Interop.Excel._Worksheet workSheet, int col, int row, 
            Landeria.ExcelReport.Model.Formula modelFormula, out int outIndexRow)
        {
            DataSet data = getData(modelFormula);
            if (data == null)
            {
                throw new Exception(String.Format("未找到指定的数据集：{0}。", modelFormula.datasetNumber));
            }
            Int32 iCol = col;
            Int32 iRow = row;
            ArrayList arrayColGroup = new ArrayList();
            // Each result column takes the sheet column col plus its position in the table.
            // Positions whose column name is listed in groups are recorded for merging later.
            foreach (DataColumn dc in data.Tables[0].Columns)
            {
                string strColName = dc.ColumnName;
                foreach (string s1 in modelFormula.groups)
                {
                    if (s1 == strColName)
                    {
                        arrayColGroup.Add(iCol);
                    }
                }
                iCol += 1;
            }
            #region 复制行
            iCol = col;
            foreach (DataRow dr in data.Tables[0].Rows)
            {
                Range r = workSheet.UsedRange.Cells[iRow, iCol] as Range;
                // Inserting at iRow pushes the template row, and everything under it, down by one.
                // The template therefore always sits just below the row being filled.
                r.EntireRow.Insert(XlDirection.xlDown, Microsoft.Office.Interop.Excel.XlInsertFormatOrigin.xlFormatFromRightOrBelow);
                #region 写入数据SetData
                ArrayList alCols = new ArrayList();
                // The same column list as in getData decides which fields are written and in what
                // order, starting at sheet column col.
                if (modelFormula.columns.Count > 0)
                {
                    alCols.AddRange(modelFormula.columns);
                }
                else
                {
                    foreach (DataColumn cCol in dr.Table.Columns)
                    {
                        alCols.Add(cCol.ColumnName);
                    }
                }
                foreach (String sCol in alCols)
                {
                    String sColName = sCol;
                    // For "sum(x) as total" the text after " as " ("total") is the field read from
                    // the row. The match ignores case, and an alias at the very start is not
                    // split.
                    if (sCol.ToLower().Contains(" as "))
                    {
                        int iIndex = sCol.ToLower().IndexOf(" as ");
                        if (iIndex > 0)
                        {
                            int iBeginIndex = iIndex + 4;
                            sColName = sCol.Substring(iBeginIndex, sCol.Length - iBeginIndex);
                        }
                    }
                    workSheet.UsedRange.Cells[iRow, iCol] = Landeria.CommonLib.Common.String.convertFrom(dr[sColName]);
                    iCol += 1;
                }
                #endregion 写入数据
                //填充公式：从下推后的模板行复制
                int iWidth = workSheet.UsedRange.Cells.Columns.Count;
                // Cells to the right of the written values take their formula from the template
                // row now below. Cells without a formula are left alone.
                for (int iIndex = iCol; iIndex <= iWidth; iIndex++)
                {
                    Range rCurCell = workSheet.UsedRange.Cells[iRow + 1, iIndex] as Range;
                    Range r2 = workSheet.UsedRange.Cells[iRow, iIndex] as Range;
                    Boolean bHave = (bool)rCurCell.HasFormula;
                    if (bHave)
                        rCurCell.Copy(r2);
                }
                iCol = col;
                iRow += 1;
            }
            #endregion 
            #region 合并单元格
            Int32 iStart = row;
            Int32 iEnd = iRow;
            var strLastValue = "";
            Int32 iMergeStart = iStart;
            // Each group column is scanned from the first data row to the last by displayed text.
            // When the text changes, the previous run is merged if it spans at least two rows.
            foreach (Int32 iColMerge in arrayColGroup)
            {
                strLastValue = "";
                iMergeStart = iStart;
                Int32 iCursorEnd = iStart;
                for (; iCursorEnd < iEnd; iCursorEnd++)
                {
                    Range rCell = workSheet.UsedRange.Cells[iCursorEnd, iColMerge] as Range;
                    var strValueMerge = rCell.Text.ToString();
                    // Trace for A, A, B in rows 5 to 7: row 5 starts a run, and at row 7 the
                    // difference 7-5=2 merges rows 5 to 6. The final run at row 7 is a single row
                    // and stays unmerged.
                    if (strValueMerge != strLastValue)
                    {
                        ///合并列
                        if (iCursorEnd - iMergeStart > 1)
                        {
                            this.mergeCell(workSheet, iMergeStart, iCursorEnd - 1, iColMerge, iColMerge);
                        }
                        iMergeStart = iCursorEnd;
                        strLastValue = strValueMerge;
                    }
                }
                if (iCursorEnd - iMergeStart > 1)
                {
                    mergeCell(workSheet, iMergeStart, iCursorEnd - 1, iColMerge, iColMerge);
                }
            }
            #endregion 合并单元格
            // iRow is now the row after the last data row, which holds the template row. It is
            // reported to the caller and hidden, even when the data set has no rows.
            outIndexRow = iRow;
            Range r1 = workSheet.UsedRange.Cells[iRow, iCol] as Range;
            r1.EntireRow.Hidden = true;
            return true;
        }

        /// <summary>
        /// 合并单元格
        /// </summary>
        public bool mergeCell(_Worksheet workSheet, Int32 beginRow, Int32 endRow, Int32 beginCol, Int32 endCol)
        {
            //合并单元格
            Range r1 = workSheet.UsedRange.Cells[beginRow, beginCol] as Range;
            Range r2 = workSheet.UsedRange.Cells[endRow, endCol] as Range;
            // Both corners are counted from the top-left of the used range, as with every Cells
            // lookup here, and the rectangle between them becomes one merged cell.
            workSheet.get_Range(r1, r2).MergeCells = true;
            return true;
        }
    }
}
