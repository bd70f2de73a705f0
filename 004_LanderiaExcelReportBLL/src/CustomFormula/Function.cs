/*
 * Runs the built-in "Group" and "Select" functions on an Excel worksheet, using the full result of
 * a named report data set. getDataSet finds the data set by number, connects to its server and
 * runs its SQL unchanged; an unknown number throws. doRun writes one field down a single column
 * from the given row and returns the row after the last value written.
 */
using System;

namespace Landeria.ExcelReport.BLL.CustomFormula
{
    using System.Collections;
    using System.Data;
    using Microsoft.Office.Interop.Excel;

    public class Function
    {
        public Function()
        {
        }

        /// <summary>
        /// 获取DataSet
        /// </summary>
        public DataSet getDataSet(string strDataSetName)
        {
            ReportDataSet dataSetBLL = new ReportDataSet();
            Landeria.ExcelReport.Model.ReportDataSet dataSetModel = dataSetBLL.getByNumber(strDataSetName);
            if (!dataSetModel.isValid)
                throw new Exception(String.Format("未找到指定的数据集：{0}。", strDataSetName));
            string sql = dataSetModel.sql;

            ReportServer server = new ReportServer();
            Landeria.ExcelReport.Model.DataCenter centerModel =
                server.getByID<Landeria.ExcelReport.Model.DataCenter>(dataSetModel.serverID.ToString());

            Landeria.ExcelReport.DAL.ExcelData xData = new Landeria.ExcelReport.DAL.ExcelData();
            xData.setServerInfo(centerModel.type, centerModel.connString);
            // Unlike FormulaObject.getData, no columns, filter or order are added here: the stored
            // SQL is run as it is.
            return xData.getDS(sql);
        }

        public bool mergeCell(_Worksheet workSheet, int beginRow, int endRow, int beginCol, int endCol)
        {
            //合并单元格
            Range r1 = workSheet.UsedRange.Cells[beginRow, beginCol] as Range;
            Range r2 = workSheet.UsedRange.Cells[endRow, endCol] as Range;
            workSheet.get_Range(r1, r2).MergeCells = true;
            return true;
        }
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="col">当前列</param>
        /// <param name="row">当前行</param>
        /// <param name="strName">函数内容</param>
        /// <returns>通过当前行的尾行行号</returns>
        public int doRun(Microsoft.Office.Interop.Excel._Worksheet workSheet, int col, int row, string strName, 
            ArrayList listParam, ArrayList listDataSet)
        {
            int rowTemp = row;
            // Any name other than "Group" or "Select" leaves the sheet untouched and returns row.
            if (strName == "Group")
            {
                #region Group
                // Group needs the data set number and the group field name; with fewer than two
                // parameters it returns -1 instead of a row number.
                if (listParam.Count <= 1) return -1;
                string dataSetName = listParam[0] as string;
                DataSet ds = getDataSet(dataSetName);
                string strLastValue = "";
                int rowBegin = row;
                string strGroupName = listParam[1] as string;
                // A new sheet row is inserted after every value except the last, so the data set
                // takes exactly as many rows as it has records.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string strValue = dr[strGroupName].ToString();
                    workSheet.UsedRange.Cells[rowTemp, col] = strValue;
                    // When the value changes, the run ending at the previous row is merged. For X,
                    // X, Y from row 10, rows 10 to 11 are merged and row 12 starts a new run.
                    if (strLastValue != "" && strLastValue != strValue)
                    {
                        mergeCell(workSheet, rowBegin, rowTemp-1, col, col);
                        rowBegin = rowTemp;
                    }
                    strLastValue = strValue;
                    rowTemp += 1;
                    if (ds.Tables[0].Rows.IndexOf(dr) != ds.Tables[0].Rows.Count - 1)
                    {
                        Range cellRow = workSheet.UsedRange.Cells[rowTemp, col] as Range;
                        cellRow.EntireRow.Insert(XlDirection.xlDown, Microsoft.Office.Interop.Excel.XlInsertFormatOrigin.xlFormatFromRightOrBelow);
                    }
                }
                // The last run is always merged at the end, even when it covers one row (rows 12
                // to 12 in the example).
                if (rowBegin != rowTemp)
                    mergeCell(workSheet, rowBegin, rowTemp - 1, col, col);
                #endregion Group
            }
            else if (strName == "Select")
            {
                #region Select
                string dataSetName = listParam[0] as string;
                string fieldName = listParam[1] as string;
                DataSet ds = getDataSet(dataSetName);
                // Select writes into the existing rows under the start cell, overwriting them; no
                // rows are inserted.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string strValue = dr[fieldName].ToString();
                    workSheet.UsedRange.Cells[rowTemp, col] = strValue;
                    rowTemp += 1;
                    if (ds.Tables[0].Rows.IndexOf(dr) != ds.Tables[0].Rows.Count - 1)
                    {
                        Range cellRow = workSheet.UsedRange.Cells[rowTemp, col] as Range;
                    }
                }
                #endregion Select
            }
            return rowTemp;
        }
    }
}
