/*
 * Static generic helpers that load database rows through a data-access type T and turn them into
 * objects of type U. getByID and createInstance<T, U> read a single row and hand it to Factory<U>,
 * while query builds one U per row by calling U's DataRow constructor.
 */
using System;
using System.Data;
using System.Collections;
using Landeria.CommonLib.Common;
using Landeria.CommonLib.Database;
using ModelObject = Landeria.CommonLib.Architecture.ModelObject;

namespace Landeria.Framework {
    [Serializable]
    public class DAL2BLL : ModelObject {

        public DAL2BLL() {
        }
        
        public static U getByID<T, U>(string id) {
            long numericId;
            // A non-numeric id such as "abc" skips the database and passes a null row to the
            // factory.
            if (!long.TryParse(id, out numericId)) {
                return createInstance<U>(null);
            }

            // Only the parsed number goes into the filter, so "42" becomes "fID=42".
            string strWhere = string.Format("fID={0}", numericId);

            return createInstance<T, U>(strWhere, "");
        }

        public static U createInstance<T, U>(string strWhere, string strOrder) {
            // T needs a parameterless constructor and must be a DALObject, or the cast throws.
            DALObject dao = (DALObject)Activator.CreateInstance(typeof(T));

            DataRow row = dao.getFirst("", strWhere, strOrder);

            return createInstance<U>(row);
        }

        public static T createInstance<T>(DataRow dr) {
            return Landeria.CommonLib.Architecture.Factory<T>.createInstance(dr);
        }

        public static T createInstance<T>() {
            return Landeria.CommonLib.Architecture.Factory<T>.createInstance();
        }

        public static ArrayList query<T, U>(string strSelect, string strWhere, string strOrder) {
            ArrayList al = new ArrayList();

            try {
                DALObject dao = (DALObject)Activator.CreateInstance(typeof(T));

                DataSet ds = dao.getAll(strSelect, strWhere, strOrder);

                foreach (DataRow dr in ds.Tables[0].Rows) {
                    // U needs a public constructor taking a DataRow.
                    al.Add((U)Activator.CreateInstance(typeof(U), new object[] { dr }));
                }
            }
            catch (Exception e) {
                // The exception is logged and not rethrown, so callers get whatever rows were
                // added before the failure, possibly none.
                Log.OutputException(e);
            }

            return al;
        }
    }
}
