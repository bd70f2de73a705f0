/*
 * Holds one data-center record (number, name, type, connection string and memo), built empty or
 * loaded from a DataRow, and flattens it into an ArrayList through the ModelObject override.
 */
using System;
using System.Collections;
using System.Data;
using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;
namespace Landeria.ExcelReport.Model
{
    [Serializable]
    public class DataCenter : ModelObject
    {
        public int id { get; set; }
        public string number { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string connString { get; set; }
        public string memo { get; set; }

        /// <summary>
        /// Sets four of the string fields to empty strings; id stays 0.
        /// </summary>
        public DataCenter()
        {
            number = "";
            type = "";
            connString = "";
            memo = "";
        }

        /// <summary>
        /// Columns are read in turn; isValid is set only after all six reads return, and a throwing
        /// read is logged, keeping the fields read before it.
        /// </summary>
        public DataCenter(DataRow dr)
        {
            try
            {
                id = getData<int>(dr, "fID");
                number = getData<string>(dr, "fNumber");
                name = getData<string>(dr, "fName");
                type = getData<string>(dr, "fType");
                connString = getData<string>(dr, "fConnString");
                memo = getData<string>(dr, "fMemo");
                isValid = true;
            }
            catch (Exception e)
            {
                Log.OutputException(e);
            }
        }

        /// <summary>
        /// Returns five values in fixed order: number, name, type, connString, memo; id is not
        /// included.
        /// </summary>
        public override ArrayList serialize2ArrayList()
        {
            ArrayList result = new ArrayList();
            result.Add(number);
            result.Add(name);
            result.Add(type);
            result.Add(connString);
            result.Add(memo);
            return result;
        }
    }
}
