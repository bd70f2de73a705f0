// Stand-in for Microsoft.Office.Interop.Excel: Range, a block of cells on an NPOI sheet, with the
// members the report code calls (Cells[r,c], Value2, Text, HasFormula, Copy, MergeCells,
// EntireRow.Insert and EntireRow.Hidden). Row and column indexes given to Cells are 1-based and
// relative to the block, as in Excel; the block may be indexed past its end.
using System;
using System.Collections.Generic;
using System.Globalization;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula;
using NPOI.SS.Formula.PTG;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        internal readonly Worksheet worksheet;
        internal readonly int firstRow, firstCol, lastRow, lastCol;   // 0-based, inclusive
        private readonly char countBy;                              // 'c'ells, 'r'ows or 'l' columns

        internal Range(Worksheet worksheet, int firstRow, int firstCol, int lastRow, int lastCol, char countBy = 'c')
        {
            this.worksheet = worksheet;
            this.firstRow = firstRow;
            this.firstCol = firstCol;
            this.lastRow = lastRow;
            this.lastCol = lastCol;
            this.countBy = countBy;
        }

        private ISheet sheet { get { return worksheet.sheet; } }

        public Range Cells { get { return new Range(worksheet, firstRow, firstCol, lastRow, lastCol); } }
        public Range Rows { get { return new Range(worksheet, firstRow, firstCol, lastRow, lastCol, 'r'); } }
        public Range Columns { get { return new Range(worksheet, firstRow, firstCol, lastRow, lastCol, 'l'); } }

        public int Count
        {
            get
            {
                int rows = lastRow - firstRow + 1, cols = lastCol - firstCol + 1;
                return countBy == 'r' ? rows : countBy == 'l' ? cols : rows * cols;
            }
        }

        /// <summary>Gets the one cell at (RowIndex, ColumnIndex); setting stores the value in it.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int r = firstRow + Convert.ToInt32(RowIndex) - 1, c = firstCol + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(worksheet, r, c, r, c);
            }
            set { ((Range)this[RowIndex, ColumnIndex]).Value2 = value; }
        }

        public Range EntireRow
        {
            get { return new Range(worksheet, firstRow, 0, lastRow, sheet.Workbook.SpreadsheetVersion.LastColumnIndex, 'r'); }
        }

        private ICell getCell(int r, int c, bool create)
        {
            IRow row = sheet.GetRow(r) ?? (create ? sheet.CreateRow(r) : null);
            if (row == null)
                return null;
            return row.GetCell(c) ?? (create ? row.CreateCell(c) : null);
        }

        /// <summary>The top-left cell's value: null, double, string or bool (a formula gives its last result).</summary>
        public object Value2
        {
            // This always reads the top-left cell, even for a block of several cells, where
            // Excel's Value2 returns a two-dimensional array.
            get
            {
                ICell cell = getCell(firstRow, firstCol, false);
                if (cell == null)
                    return null;
                CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                switch (type)
                {
                    case CellType.Numeric: return cell.NumericCellValue;
                    case CellType.String: return cell.StringCellValue;
                    case CellType.Boolean: return cell.BooleanCellValue;
                    case CellType.Error: return (int)cell.ErrorCellValue;
                    default: return null;
                }
            }
            set
            {
                // A string that starts with = is stored as text here, whereas Excel turns it into
                // a formula.
                for (int r = firstRow; r <= lastRow; r++)
                    for (int c = firstCol; c <= lastCol; c++)
                    {
                        ICell cell = getCell(r, c, true);
                        double number;
                        if (value == null)
                            cell.SetBlank();
                        else if (value is bool)
                            cell.SetCellValue((bool)value);
                        else if (value is string && !double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                            cell.SetCellValue((string)value);
                        else
                            cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));  // Excel turns numeric text into a number
                    }
            }
        }

        /// <summary>The top-left cell as displayed.</summary>
        public object Text
        {
            get
            {
                ICell cell = getCell(firstRow, firstCol, false);
                if (cell == null)
                    return "";
                try
                {
                    return new DataFormatter().FormatCellValue(cell, sheet.Workbook.GetCreationHelper().CreateFormulaEvaluator());
                }
                catch (Exception)
                {
                    return Convert.ToString(Value2, CultureInfo.InvariantCulture) ?? "";
                }
            }
        }

        public object HasFormula
        {
            get
            {
                // Only the top-left cell is checked; Excel gives true only when every cell has a
                // formula, and null when the cells are mixed.
                ICell cell = getCell(firstRow, firstCol, false);
                return cell != null && cell.CellType == CellType.Formula;
            }
        }

        /// <summary>Copies values, formulas (relative references moved along) and formats to the destination.</summary>
        public object Copy(object Destination)
        {
            // Destination is required here and null throws, while Excel copies to the clipboard
            // when it is left out.
            Range dest = (Range)Destination;
            int rowDelta = dest.firstRow - firstRow, colDelta = dest.firstCol - firstCol;
            for (int r = firstRow; r <= lastRow; r++)
                for (int c = firstCol; c <= lastCol; c++)
                {
                    ICell src = getCell(r, c, false);
                    ICell to = getCell(r + rowDelta, c + colDelta, true);
                    if (src == null)
                    {
                        to.SetBlank();
                        continue;
                    }
                    to.CellStyle = src.CellStyle;
                    switch (src.CellType)
                    {
                        case CellType.Formula: to.SetCellFormula(moveFormula(src.CellFormula, rowDelta, colDelta)); break;
                        case CellType.Numeric: to.SetCellValue(src.NumericCellValue); break;
                        case CellType.String: to.SetCellValue(src.StringCellValue); break;
                        case CellType.Boolean: to.SetCellValue(src.BooleanCellValue); break;
                        default: to.SetBlank(); break;
                    }
                }
            return true;
        }

        private string moveFormula(string formula, int rowDelta, int colDelta)
        {
            IWorkbook book = sheet.Workbook;
            IFormulaParsingWorkbook parsing = book is HSSFWorkbook ? (IFormulaParsingWorkbook)HSSFEvaluationWorkbook.Create(book)
                : XSSFEvaluationWorkbook.Create(book);
            int index = book.GetSheetIndex(sheet);
            Ptg[] ptgs = FormulaParser.Parse(formula, parsing, FormulaType.Cell, index);
            if (rowDelta != 0)
                FormulaShifter.CreateForRowCopy(index, sheet.SheetName, firstRow, lastRow, rowDelta, book.SpreadsheetVersion).AdjustFormula(ptgs, index);
            if (colDelta != 0)
                FormulaShifter.CreateForColumnCopy(index, sheet.SheetName, firstCol, lastCol, colDelta, book.SpreadsheetVersion).AdjustFormula(ptgs, index);
            return FormulaRenderer.ToFormulaString((IFormulaRenderingWorkbook)parsing, ptgs);
        }

        /// <summary>Setting true merges the block; as Excel does, only the top-left value is kept.</summary>
        public object MergeCells
        {
            set
            {
                // False is ignored, so merged cells are never split; in Excel, setting false
                // unmerges them.
                if (!Convert.ToBoolean(value) || Count < 2)
                    return;
                for (int r = firstRow; r <= lastRow; r++)
                    for (int c = firstCol; c <= lastCol; c++)
                        if (r != firstRow || c != firstCol)
                            getCell(r, c, false)?.SetBlank();
                sheet.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstCol, lastCol));
            }
        }

        /// <summary>
        /// Inserts as many rows as this range has, above it; the rows below move down, and the new
        /// rows take the height and cell formats of the row below them.
        /// </summary>
        public object Insert(object Shift, object CopyOrigin)
        {
            // Shift and CopyOrigin are ignored and whole rows are always inserted; Excel by
            // default takes the format from the row above and, on a range that is not made of
            // whole rows, shifts only those cells.
            int n = lastRow - firstRow + 1;
            // NPOI 2.7.2's ShiftRows drops merged regions, so they are taken off and put back moved
            // (a region the new rows fall inside grows, as in Excel).
            List<CellRangeAddress> regions = new List<CellRangeAddress>(sheet.MergedRegions);
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
                sheet.RemoveMergedRegion(i);
            if (firstRow <= sheet.LastRowNum)
                sheet.ShiftRows(firstRow, sheet.LastRowNum, n, true, false);
            foreach (CellRangeAddress region in regions)
            {
                if (region.FirstRow >= firstRow)
                    region.FirstRow += n;
                if (region.LastRow >= firstRow)
                    region.LastRow += n;
                sheet.AddMergedRegion(region);
            }
            IRow below = sheet.GetRow(firstRow + n);
            for (int r = firstRow; r < firstRow + n; r++)
            {
                IRow row = sheet.CreateRow(r);
                if (below == null)
                    continue;
                if (!below.ZeroHeight)
                    row.Height = below.Height;
                if (below.RowStyle != null)
                    row.RowStyle = below.RowStyle;
                foreach (ICell cell in below.Cells)
                    row.CreateCell(cell.ColumnIndex).CellStyle = cell.CellStyle;
            }
            return true;
        }

        public object Hidden
        {
            set
            {
                for (int r = firstRow; r <= lastRow; r++)
                    (sheet.GetRow(r) ?? sheet.CreateRow(r)).ZeroHeight = Convert.ToBoolean(value);
            }
        }
    }
}
