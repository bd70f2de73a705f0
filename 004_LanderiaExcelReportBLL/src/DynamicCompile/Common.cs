/*
 * Compiles C# source text into an assembly file and runs one method of it inside a separate
 * AppDomain. The compiled code must define Dynamicly.HelloWorld and be reachable through
 * IRemoteInterface, because execute always creates that class and calls GetTime with the single
 * argument "Sample.". Errors are reported through _strError and a null return. The domain is
 * unloaded on every path that returns.
 */
using System;

namespace Landeria.ExcelReport.BLL.DynamicCompile
{
    using System.IO;
    
    using Microsoft.CSharp;
    using System.CodeDom.Compiler;

    /// <summary>
    /// 公共函数
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Set only when compiling or loading fails; a successful call does not reset it.
        /// </summary>
        public String _strError = "";
        public Common()
        {
        }

        public object execute(string strSourceCode)
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            // The new domain uses this application's base directory, so it can find the assembly
            // that defines RemoteLoaderFactory.
            AppDomain domain = AppDomain.CreateDomain("MyAppDomain", null, setup);
            //complier parameters
            CSharpCodeProvider objCSharp = new Microsoft.CSharp.CSharpCodeProvider();
            CompilerParameters cp = new CompilerParameters();
            cp.ReferencedAssemblies.Add("System.dll");
            cp.ReferencedAssemblies.Add("System.Windows.Forms.dll");
            // The compiled class implements this assembly's IRemoteInterface.
            cp.ReferencedAssemblies.Add(typeof(IRemoteInterface).Assembly.Location);
            cp.GenerateInMemory = false;
            // The assembly is written to disk under a fixed name in the current directory, so the
            // file is shared by every call.
            cp.OutputAssembly = "DynamicalCode.dll";

            //invoke compilation of the source file.
            CompilerResults cr = objCSharp.CompileAssemblyFromSource(cp, strSourceCode);
            if (cr.Errors.HasErrors)
            {
                // For example, two errors give "2 Errors:" followed by one "Line: n - text" line
                // per error.
                string strError = cr.Errors.Count + " Errors:";
                for (int x = 0; x < cr.Errors.Count; x++)
                    strError = strError + "\r\nLine: " +
                                cr.Errors[x].Line + " - " + cr.Errors[x].ErrorText;
                this._strError = strError;
                AppDomain.Unload(domain);
                return null;
            }

            // The factory is created inside the new domain and unwrapped into a proxy, so the
            // class it loads lives in that domain.
            RemoteLoaderFactory factory =
                (RemoteLoaderFactory)domain.CreateInstance(
                typeof(RemoteLoaderFactory).Assembly.FullName,
                typeof(RemoteLoaderFactory).FullName).Unwrap();
                
            const string methodname = "GetTime";
            object instance = factory.Create(
                "DynamicalCode.dll", "Dynamicly.HelloWorld", null);
            if (instance == null)
            {
                this._strError = "Error: Couldn't load class.";
                AppDomain.Unload(domain);
                return null;
            }
            IRemoteInterface tp = (IRemoteInterface)instance;
            object[] parameter = {"Sample."};
            object result = tp.Invoke(methodname, parameter);
            tp = null;
            // The domain is unloaded before the file is deleted, because the class was loaded from
            // that file inside the domain.
            AppDomain.Unload(domain);
            File.Delete("DynamicalCode.dll");
            return result;
        }
    }
}
