/*
 * Locates plug-in DLLs in a PlugIn folder under the startup directory, creates the class a
 * template names, and lists the DLLs available there.
 */
using System;
using System.Collections.Generic;
using Obremex.Download.Template;
using Obremex.CommonLib.Architecture;
using Landeria.CommonLib.IO;
using Landeria.CommonLib.App;
using System.IO;

namespace Obremex.Download.PlugIn
{
    public class PlugInManager
    {
        public static string getPlugInFileFolder()
        {
            return String.Format("{0}\\PlugIn\\", System.Windows.Forms.Application.StartupPath);
        }
        /// <summary>
        /// Example: the name "Foo" gives "{startup}\PlugIn\Foo.dll".
        /// </summary>
        public static string getPlugInFilename(string plugInName)
        {
            return String.Format("{0}{1}.dll"
                , PlugInManager.getPlugInFileFolder()
                , plugInName);
        }
        public static string getPlugInFileExtName()
        {
            return ".dll";
        }
        public static string getPlugInFilePattern()
        {
            return "*" + PlugInManager.getPlugInFileExtName();
        }

        /// <summary>
        /// Loads the class named by the template's NamespaceName and ClassName from the plug-in's
        /// DLL through AssemlyHelper.CreateInstance. A null result, or an object that is not a
        /// PlugInObject, is logged and returns null. CurrentTemplate is set before load() so that
        /// an override of load can read the template.
        /// </summary>
        public static PlugInObject loadPlugIn(TemplateObject modelTemplate)
        {
            string plugInName = modelTemplate.PlugInName;
            string namespaceName = modelTemplate.NamespaceName;
            string className = modelTemplate.ClassName;
            PlugInObject p = AssemlyHelper.CreateInstance(PlugInManager.getPlugInFilename(plugInName), namespaceName, className) as PlugInObject;

            if (p == null)
            {
                string msg = String.Format("{0}插件加载失败：File:{1} Namespace:{2} Class:{3}。",
                    plugInName, PlugInManager.getPlugInFilename(plugInName), namespaceName, className);
                Log.OutputError(msg);
                return null;
            }
            p.CurrentTemplate = modelTemplate;
            p.load();
            return p;
}
        /// <summary>
        /// Produces bare PlugInObject placeholders, not loaded plug-ins. Name is the file name
        /// without its last extension, so "Foo.Bar.dll" gives "Foo.Bar", and Number copies Name. A
        /// missing folder gives an empty list.
        /// </summary>
        public static List<PlugInObject> getUsablePlugIn()
        {
            List<PlugInObject> listResult = new List<PlugInObject>();
            string folder = PlugInManager.getPlugInFileFolder();
            string pattern = PlugInManager.getPlugInFilePattern();
            if (!Directory.Exists(folder))
            {
                return listResult;
            }
            DirectoryInfo dinfo = new DirectoryInfo(folder);
            FileInfo[] finfos = dinfo.GetFiles(pattern);
            foreach (FileInfo f in finfos)
            {
                PlugInObject p = new PlugInObject();
                p.Name = f.Name.Substring(0, f.Name.LastIndexOf("."));

                p.Number = p.Name;
                listResult.Add(p);
            }
            return listResult;
        }
    }
}
