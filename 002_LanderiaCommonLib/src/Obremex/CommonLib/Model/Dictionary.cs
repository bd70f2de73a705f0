/*
 * Holds one dictionary entry as a plain data object with seven string properties, each reading and
 * writing its own private field without checks, so any of them may be null or empty.
 */
using System.Collections.Generic;

namespace Obremex.CommonLib.Model
{
    /// <summary>
    /// Being non-generic, this name does not clash with the imported Dictionary&lt;TKey,TValue&gt;.
    /// </summary>
    public class Dictionary

    {
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Backed by dictValue, since a field named value would be hidden by the setter's implicit
        /// parameter.
        /// </summary>
        public string Value
        {
            get { return dictValue; }
            set { dictValue = value; }
        }


        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// ExtValue1 to ExtValue3 are free extra string slots with no rules of their own.
        /// </summary>
        public string ExtValue1
        {
            get { return extValue1; }
            set { extValue1 = value; }
        }

        public string ExtValue2
        {
            get { return extValue2; }
            set { extValue2 = value; }
        }

        public string ExtValue3
        {
            get { return extValue3; }
            set { extValue3 = value; }
        }




        #region private

        private string key;

        private string name;

        private string dictValue;

        private string description;

        private string extValue1;

        private string extValue2;

        private string extValue3;



        #endregion
    }
}
