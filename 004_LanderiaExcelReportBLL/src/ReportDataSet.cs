/*
 * Business layer for report data sets, built on the shared BLLObject base over the data set DAL.
 * It resolves a data set's display name by ID and finds a data set by its number.
 */
using System;

namespace Landeria.ExcelReport.BLL
{
    using Landeria.ExcelReport.Model;

    public class ReportDataSet :
        Landeria.CommonLib.Architecture.BLLObject<Landeria.ExcelReport.DAL.ReportDataSet>
    {
        public ReportDataSet()
            : base()
        {
        }

        public string getName(string fID)
        {
            // An empty ID or "0" means no data set and gives "无" without a lookup. An ID that
            // finds nothing gives an empty string.
            if (string.IsNullOrEmpty(fID) || fID == "0")
                return "无";

            Landeria.ExcelReport.Model.ReportDataSet data = getByID<Landeria.ExcelReport.Model.ReportDataSet>(fID);
            if (!data.isValid)
                return "";

            return data.name;
        }

        /// <summary>
        /// 通过编号获取
        /// </summary>
        public Landeria.ExcelReport.Model.ReportDataSet getByNumber(string number)
        {
            // Single quotes are doubled for the SQL literal, so "A'1" becomes fNumber = 'A''1'.
            string strFilter = string.Format("fNumber = '{0}'", (number ?? "").Replace("'", "''"));
            // An empty number or "0" returns a freshly constructed model instead of querying;
            // callers check isValid on whatever comes back.
            if (string.IsNullOrEmpty(number) || number == "0")
                return new Landeria.ExcelReport.Model.ReportDataSet();

            return getFirst<Landeria.ExcelReport.Model.ReportDataSet>("", strFilter, "");
        }
    }
}
