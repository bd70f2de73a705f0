/*
 * Resolves DataCenter record IDs to display names through the shared BLLObject base.
 */
namespace Landeria.ExcelReport.BLL
{
    using Landeria.ExcelReport.Model;

    public class DataCenter : Landeria.CommonLib.Architecture.BLLObject<Landeria.ExcelReport.DAL.DataCenter>
    {
        public DataCenter()
            : base()
        {
        }
        
        public string getName(string fID)
        {
            // Empty or "0" IDs give "无" without a lookup; an invalid lookup result gives an empty
            // string.
            if (string.IsNullOrEmpty(fID) || fID == "0")
                return "无";

            Landeria.ExcelReport.Model.DataCenter data = getByID<Landeria.ExcelReport.Model.DataCenter>(fID);
            if (!data.isValid)
                return "";

            return data.name;
        }
    }
}
