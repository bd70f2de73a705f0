namespace Landeria.ExcelReport.Admin
{
    /// <summary>
    /// 查询集维护，数据中心从下拉中选择
    /// </summary>
    public class DataSetList : AdminList<Landeria.ExcelReport.DAL.ReportDataSet, Landeria.ExcelReport.Model.ReportDataSet>
    {
        public DataSetList()
            : base(new Landeria.ExcelReport.BLL.ReportDataSet(), "", "", "fID")
        {
        }

        protected override void prepare()
        {
            lookups["fServerID"] = new Landeria.ExcelReport.BLL.DataCenter().getDT("fID,fName", "", "fID");
        }
    }
}
