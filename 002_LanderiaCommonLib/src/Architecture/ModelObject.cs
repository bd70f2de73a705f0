using System;
using System.Collections;
using System.Data;

namespace Landeria.CommonLib.Architecture {
    /// <summary>
    /// Base of every model: built from one DataRow, valid when its columns were read.
    /// </summary>
    [Serializable]
    public class ModelObject {
        public bool isValid;

        public T getData<T>(DataRow dr, string strField) {
            if (dr == null) {
                return default(T);
            }

            // A column the row lacks reads as null, so it returns default(T) the same way a DBNull
            // does.
            object value = dr.Table.Columns.Contains(strField) ? dr[strField] : null;

            if (value == null || DBNull.Value == value) {
                return default(T);
            }
            else {
                // An unboxing cast, so T must match the stored type exactly; an Int32 column read
                // as long throws.
                return (T)value;
            }
        }

        /// <summary>
        /// The model's values in the column order its table object inserts them.
        /// </summary>
        public virtual ArrayList serialize2ArrayList() {
            return new ArrayList();
        }
    }

    /// <summary>
    /// Creates models and data objects by type.
    /// </summary>
    public static class Factory<T> {
        /// <summary>
        /// T must have a public constructor taking one DataRow, and it must accept null.
        /// </summary>
        public static T createInstance(DataRow dr) {
            return (T)Activator.CreateInstance(typeof(T), new object[] { dr });
        }

        public static T createInstance() {
            return (T)Activator.CreateInstance(typeof(T));
        }
    }
}
