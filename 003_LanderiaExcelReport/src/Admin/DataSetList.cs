/*
 * Editor for query-set records: every column, no filter, ordered by fID, with AdminList's buttons.
 */
namespace Landeria.ExcelReport.Admin
{
    /// <summary>
    /// 查询集维护
    /// </summary>
    public class DataSetList : AdminList<Landeria.ExcelReport.DAL.ReportDataSet, Landeria.ExcelReport.Model.ReportDataSet>
    {
        public DataSetList()
            : base(new Landeria.ExcelReport.BLL.ReportDataSet(), "", "", "fID")
        {
        }
    }
}
