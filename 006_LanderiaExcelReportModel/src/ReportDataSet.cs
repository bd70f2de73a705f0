/*
 * Holds one report dataset definition (number, catalog and server ids, name, SQL text and memo),
 * read from a DataRow and flattened into an ArrayList for the ModelObject base.
 */
using System;
using System.Collections;
using System.Data;
using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;
namespace Landeria.ExcelReport.Model
{
    [Serializable]
    public class ReportDataSet : ModelObject
    {
        public int id { get; set; }
        public string number {get;set;}
        public int catalogID {get;set;}
        public int serverID {get;set;}
        public string name {get;set;}
        public string sql {get;set;}
        public string memo { get; set; }

        public ReportDataSet()
        {
        }

        public ReportDataSet(DataRow dr)
        {
            try
            {
                // A null row is skipped without error: fields keep their defaults and isValid is
                // not set.
                if (dr != null)
                {
                    id = getData<int>(dr, "fID");
                    number = getData<string>(dr, "fNumber");
                    catalogID = getData<int>(dr, "fCatalogID");
                    serverID = getData<int>(dr, "fServerID");
                    name = getData<string>(dr, "fName");
                    sql = getData<string>(dr, "fSQL");
                    memo = getData<string>(dr, "fMemo");

                    // Reached only when every read above returned without throwing; a throwing
                    // read jumps to the logging handler instead.
                    isValid = true;
                }
            }
            catch (Exception e)
            {
                Log.OutputException(e);
            }
        }

        /// <summary>
        /// Values come in fixed order: number, name, catalogID, serverID, sql, memo; id is omitted.
        /// </summary>
        public override ArrayList serialize2ArrayList()
        {
            ArrayList result = new ArrayList();
            result.Add(number);
            result.Add(name);
            result.Add(catalogID);
            result.Add(serverID);
            result.Add(sql);
            result.Add(memo);
            return result;
        }
    }
}
