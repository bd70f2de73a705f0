using System;

namespace Landeria.CommonLib.IO
{
    /// <summary>
    /// Path helpers for paths written with '\' (and '/') separators.
    /// </summary>
    public class Path
    {
        /// <summary>
        /// "~\sub" (a folder under the program) becomes the program folder plus "\sub", with the
        /// system's separator; other paths are returned as they are.
        /// </summary>
        public static string getPhysicalPath(string path)
        {
            if (path != null && path.StartsWith("~"))
            {
                return App.Global.getAppPath(App.Global.config.appType)
                    + path.Substring(1).Replace('\\', System.IO.Path.DirectorySeparatorChar);
            }
            return path;
        }

        /// <summary>
        /// The root of the path ("C:\" on Windows, "/" on Unix), or "" when it has none.
        /// </summary>
        public static string getDriver(string path)
        {
            try
            {
                return System.IO.Path.GetPathRoot(getPhysicalPath(path)) ?? "";
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        /// <summary>
        /// The folder part, without the trailing separator.
        /// </summary>
        public static string getFolder(string path)
        {
            int index = path.LastIndexOfAny(new char[] { '\\', '/' });
            return index < 0 ? "" : path.Substring(0, index);
        }

        /// <summary>
        /// The file name without its folder and extension.
        /// </summary>
        public static string getFileName(string path)
        {
            string name = path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? name : name.Substring(0, dot);
        }

        /// <summary>
        /// The extension with its dot (".jpg"), or "" when the file name has none.
        /// </summary>
        public static string getExtName(string path)
        {
            string name = path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot);
        }

        public static bool IsValid(string path)
        {
            return !String.IsNullOrEmpty(path) && path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0;
        }

        public static bool createFolder(string folder)
        {
            if (String.IsNullOrEmpty(folder)) return false;
            System.IO.Directory.CreateDirectory(folder);
            return true;
        }
    }
}
