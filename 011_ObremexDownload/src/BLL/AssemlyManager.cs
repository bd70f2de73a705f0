/*
 * Builds the folder, file name and search pattern for assembly DLLs under the application's
 * startup directory, and lists the DLLs found there as Assemly records. The helpers compose one
 * another, so changing the folder or extension also changes the listing.
 */
using System;
using System.Collections.Generic;
using Obremex.Download.Template;
using Obremex.CommonLib.Architecture;
using Landeria.CommonLib.IO;
using Landeria.CommonLib.App;
using System.IO;
using Landeria.CommonLib.Util;

namespace Obremex.Download.BLL
{
    public class AssemlyManager
    {
        /// <summary>
        /// The result ends with a backslash, which getAssemlyFilename relies on when it appends the
        /// file name directly.
        /// </summary>
        public static string getAssemlyFileFolder()
        {
            return String.Format("{0}\\Assemly\\", System.Windows.Forms.Application.StartupPath);
        }
        public static string getAssemlyFilename(string assemlyName)
        {
            return String.Format("{0}PlugIn.{1}.dll"
                , AssemlyManager.getAssemlyFileFolder()                
                , assemlyName);
        }
        public static string getAssemlyNamespace()
        {
            return "Obremex.Download.Assemly";
        }
        public static string getAssemlyFileExtName()
        {
            return ".dll";
        }
        public static string getAssemlyFilePattern()
        {
            return "*" + AssemlyManager.getAssemlyFileExtName();
        }

        /// <summary>
        /// A missing folder yields an empty list rather than an exception. For each DLL, Name is
        /// cut from the full path with StringHelper.getBlockContent, bounded by the folder prefix
        /// and the ".dll" extension, and Number is a copy of Name.
        /// </summary>
        public static List<Assemly> getUsableAssemly()
        {
            List<Assemly> listResult = new List<Assemly>();
            string folder = AssemlyManager.getAssemlyFileFolder();
            string pattern = AssemlyManager.getAssemlyFilePattern();
            if (!Directory.Exists(folder))
            {
                return listResult;
            }
            DirectoryInfo dinfo = new DirectoryInfo(folder);
            FileInfo[] finfos = dinfo.GetFiles(pattern);
            foreach (FileInfo f in finfos)
            {
                Assemly p = new Assemly();
                p.Name = StringHelper.getBlockContent(f.FullName, getAssemlyFileFolder(), getAssemlyFileExtName());
                p.Number = p.Name;
                listResult.Add(p);
            }
            return listResult;
        }
    }
}
