using System;
using System.Data;
using System.Collections;
using Landeria.CommonLib.Common;
using Landeria.CommonLib.Database;

namespace Landeria.Framework {
    [Serializable]
    public class DAL2BLL {
        public bool isValid;

        public DAL2BLL() {
        }
        
        /// <summary>
        /// Loads one U by numeric id through the DAO type T. A non-numeric id does not throw: U is
        /// still built, from a null row.
        /// </summary>
        public static U getByID<T, U>(string id) {
            long numericId;
            // Only a parsed long reaches the filter, so text in id never ends up inside the where
            // clause.
            if (!long.TryParse(id, out numericId)) {
                return createInstance<U>(null);
            }

            string strWhere = string.Format("fID={0}", numericId);

            return createInstance<T, U>(strWhere, "");
        }

        public T getData<T>(DataRow dr, string strField) {
            if (dr == null) {
                return default(T);
            }

            // A column the row lacks reads as null, so it returns default(T) the same way a DBNull
            // does.
            object obj = dr.Table.Columns.Contains(strField) ? dr[strField] : null;

            if (obj == null || DBNull.Value == obj) {
                return default(T);
            }
            else {
                // An unboxing cast, so T must match the stored type exactly; an Int32 column read
                // as long throws.
                return (T)obj;
            }
        }

        public static U createInstance<T, U>(string strWhere, string strOrder) {
            DALObject dao = (DALObject)Activator.CreateInstance(typeof(T));

            DataRow row = dao.getFirst("", strWhere, strOrder);

            return createInstance<U>(row);
        }

        /// <summary>
        /// U must have a public constructor taking one DataRow, and it must accept null.
        /// </summary>
        public static T createInstance<T>(DataRow dr) {
            object[] parms = new object[] { dr };

            return (T)Activator.CreateInstance(typeof(T), parms);
        }

        public static T createInstance<T>() {
            return (T)Activator.CreateInstance(typeof(T));
        }

        public static ArrayList query<T, U>(string strSelect, string strWhere, string strOrder) {
            ArrayList al = new ArrayList();

            // Any failure is logged and leaves a partial or empty list rather than reaching the
            // caller.
            try {
                DALObject dao = (DALObject)Activator.CreateInstance(typeof(T));

                DataSet ds = dao.getAll(strSelect, strWhere, strOrder);

                foreach (DataRow dr in ds.Tables[0].Rows) {
                    al.Add((U)Activator.CreateInstance(typeof(U), new object[] { dr }));
                }
            }
            catch (Exception e) {
                Log.OutputException(e);
            }

            return al;
        }
    }
}
