/*
 * Creates an object from an assembly file by type name and returns it as IRemoteInterface;
 * deriving from MarshalByRefObject lets code in another application domain call it through a
 * proxy.
 */
using System;

namespace Landeria.ExcelReport.BLL.DynamicCompile
{
    using System.Reflection;

    public class RemoteLoaderFactory : MarshalByRefObject
    {
        private const BindingFlags bfi = BindingFlags.CreateInstance |
            BindingFlags.Instance | BindingFlags.Public;

        public RemoteLoaderFactory()
        {
        }

        public IRemoteInterface Create(string assemblyFile, string typeName, object[] constructArgs)
        {
            return (IRemoteInterface)Activator.CreateInstanceFrom(assemblyFile, typeName, false, bfi, null,
                constructArgs, null, null, null).Unwrap();
        }
    }
}
