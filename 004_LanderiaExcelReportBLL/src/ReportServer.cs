/*
 * Business object over DataCenter records that also checks a connection of a given type and string
 * by delegating to the data-layer ReportServer.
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
            Landeria.ExcelReport.DAL.ReportServer da = new Landeria.ExcelReport.DAL.ReportServer();
            return da.testConnect(strType, strConnectString);
        }
    }
}
