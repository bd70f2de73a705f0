/*
 * Holds the table of replacement words and the path of the template file that subclasses read.
 * setFilename builds that path from root, folder and name plus the extension, and refuses an empty
 * name, so the previous path stays.
 */
using System.Collections;

namespace Landeria.CommonLib.IO.Template
{
    /// <summary>
    /// 模板基类：替换词表与模板文件名
    /// </summary>
    public abstract class Template
    {
        protected Hashtable _hashWord = new Hashtable();

        protected string _filename = "";

        /// <summary>
        /// 模板文件扩展名
        /// </summary>
        protected string _extName = ".xml";

        /// <summary>
        /// 模板文件完整路径：根目录\目录\名称.扩展名
        /// </summary>
        public string getFilename(string strRoot, string strFolder, string strName)
        {
            // A null root or folder counts as empty, so ("C:\t", null, "a") with ".xml" gives
            // "C:\t\a.xml".
            return System.IO.Path.Combine(strRoot ?? "", strFolder ?? "", strName + _extName);
        }

        /// <summary>
        /// 设置模板文件，名称为空时返回false
        /// </summary>
        public bool setFilename(string strRoot, string strFolder, string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return false;
            }
            _filename = getFilename(strRoot, strFolder, strName);
            return true;
        }
    }
}
