/*
 * Business layer for report data servers over the DataCenter DAL; connection tests go to a new DAL
 * ReportServer.
 */
namespace Landeria.ExcelReport.BLL
{
    public class ReportServer : Landeria.CommonLib.Architecture.BLLObject<Landeria.ExcelReport.DAL.DataCenter>
    {
        public ReportServer()
            : base()
        {
        }

        public bool testConnect(string strType, string strConnectString)
        {
            return new Landeria.ExcelReport.DAL.ReportServer().testConnect(strType, strConnectString);
        }
    }
}
