using System;
using System.Reflection;

namespace Obremex.CommonLib.Architecture
{
    public class AssemlyHelper
    {
        /// <summary>
        /// Loads the assembly file and creates namespaceName.className from it; null on any error.
        /// </summary>
        public static object CreateInstance(string filename, string namespaceName, string className)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(filename);
                return assembly.CreateInstance(namespaceName + "." + className);
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return null;
            }
        }
    }
}
