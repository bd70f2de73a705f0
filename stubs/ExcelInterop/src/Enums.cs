// Stand-in for Microsoft.Office.Interop.Excel: the enum members the report code passes, with Excel's values.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlDirection
    {
        xlDown = -4121,
    }

    public enum XlInsertFormatOrigin
    {
        xlFormatFromRightOrBelow = 1,
    }
}
