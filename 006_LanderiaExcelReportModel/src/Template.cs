/*
 * Holds one report template record (name, catalog id, Excel file path and bytes, description and
 * right-code id), read from a DataRow and flattened into an ArrayList for the ModelObject base.
 */
using System;
using System.Collections;
using System.Data;
using Landeria.CommonLib.Common;
using Landeria.CommonLib.Architecture;
namespace Landeria.ExcelReport.Model
{
    [Serializable]
    public class Template : ModelObject
    {
        public int id { get; set; }
        public string name { get; set; }
        public int catalogID { get; set; }
        public string excelFilePath { get; set; }
        public string description { get; set; }
        public int rightCodeID { get; set; }
        public byte[] excelFileData { get; set; }

        public Template()
        {}

        /// <summary>
        /// isValid is set only if all seven reads finish; an exception is logged and fields already
        /// read stay set.
        /// </summary>
        public Template(DataRow dr)
        {
            try
            {
                id = getData<int>(dr, "fID");
                name = getData<string>(dr, "fName");
                catalogID = getData<int>(dr, "fCatalogID");
                excelFilePath = getData<string>(dr, "fExcelFilepath");
                excelFileData = getData<byte[]>(dr, "fExcelFileData");
                description = getData<string>(dr, "fDescription");
                rightCodeID = getData<int>(dr, "fRightCodeID");

                isValid = true;
            }
            catch (Exception e)
            {
                Log.OutputException(e);
            }
        }

        /// <summary>
        /// The list holds name, catalogID, excelFilePath, description and rightCodeID in that
        /// order; id and the excelFileData bytes are left out.
        /// </summary>
        public override ArrayList serialize2ArrayList()
        {
            ArrayList result = new ArrayList();
            result.Add(name);
            result.Add(catalogID);
            result.Add(excelFilePath);
            result.Add(description);
            result.Add(rightCodeID);

            return result;
        }
    }
}
