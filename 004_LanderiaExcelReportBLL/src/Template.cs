/*
 * Resolves template IDs to names: empty or "0" IDs give "无", an invalid lookup gives an empty
 * string, otherwise the record's name.
 */
namespace Landeria.ExcelReport.BLL
{
    using Landeria.ExcelReport.Model;

    public class Template : Landeria.CommonLib.Architecture.BLLObject<Landeria.ExcelReport.DAL.Template>
    {
        public Template()
            : base()
        {
        }

        public string getName(string fID)
        {
            if (string.IsNullOrEmpty(fID) || fID == "0")
                return "无";

            Landeria.ExcelReport.Model.Template data = getByID<Landeria.ExcelReport.Model.Template>(fID);
            if (!data.isValid)
                return "";

            return data.name;
        }
    }
}
