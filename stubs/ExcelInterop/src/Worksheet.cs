// Stand-in for Microsoft.Office.Interop.Excel: _Worksheet/Worksheet over an NPOI sheet, with the used
// range and get_Range that the report code calls.
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Worksheet
    {
        Range UsedRange { get; }
        Range get_Range(object Cell1, object Cell2);
    }

    public class Worksheet : _Worksheet
    {
        internal readonly Workbook workbook;
        internal readonly ISheet sheet;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            this.workbook = workbook;
            this.sheet = sheet;
        }

        /// <summary>
        /// From the first to the last row and column holding a cell; A1 on an empty sheet.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                int firstCol = int.MaxValue, lastCol = -1, firstRow = -1, lastRow = 0;
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null || row.FirstCellNum < 0)
                        continue;
                    if (firstRow < 0)
                        firstRow = r;
                    lastRow = r;
                    firstCol = System.Math.Min(firstCol, row.FirstCellNum);
                    lastCol = System.Math.Max(lastCol, row.LastCellNum - 1);
                }
                if (firstRow < 0)
                    return new Range(this, 0, 0, 0, 0);
                return new Range(this, firstRow, firstCol, lastRow, lastCol);
            }
        }

        /// <summary>The smallest block holding both ranges.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            Range r1 = (Range)Cell1;
            Range r2 = (Range)(Cell2 ?? Cell1);
            return new Range(this, System.Math.Min(r1.firstRow, r2.firstRow), System.Math.Min(r1.firstCol, r2.firstCol),
                System.Math.Max(r1.lastRow, r2.lastRow), System.Math.Max(r1.lastCol, r2.lastCol));
        }
    }
}
