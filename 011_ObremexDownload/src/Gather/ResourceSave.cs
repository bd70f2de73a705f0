/*
 * Works out where downloaded resources are saved on disk. ResourceSaveInfo carries one resource
 * from its page to its file. getResourceSaveInfo fills filepath from the configured folder and
 * renaming mode, and getRenameFilename builds a path the same way for a given mode and folder.
 * Both pass the relative name through removeDotSegments before joining it to the folder.
 */
namespace Obremex.Download.Gather
{
    using System;
    using System.Collections.Generic;
    using Landeria.CommonLib.App;
    using System.Windows.Forms;
    
    /// <summary>
    /// 资源保存信息
    /// </summary>
    public class ResourceSaveInfo
    {
        /// <summary>
        /// 资源文件名
        /// </summary>
        public string name { set; get; }
        public int level { set; get; }
        /// <summary>
        /// 目录详细页URL
        /// </summary>
        public string contentURL { set; get; }
        /// <summary>
        /// 目录详细页标题
        /// </summary>
        public string contentTitle { set; get; } 
        /// <summary>
        /// 资源链接地址
        /// </summary>
        public string resourceURL { set; get; } 
        /// <summary>
        /// Resource number used in the ResourceFileFolder file name, and used by
        /// SpiderObject.DealResult to rename clashing paths.
        /// </summary>
        public int resourceIndex { set; get; }
        /// <summary>
        /// 资源本地保存位置
        /// </summary>
        public string filepath { set; get; }
        /// <summary>
        /// 下载失败次数
        /// </summary>
        public int failedCount { set; get; }

    }

    public class ResourceSave
    {
        #region "JPG Download Manager"
        /// <summary>
        /// 计算每个JPG资源的保存路径和文件名
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <returns></returns>
        public static ResourceSaveInfo getResourceSaveInfo(ResourceSaveInfo saveInfo)
        {
            string filename = "";
            
            string saveType = Global.config.getValue("ResourceSaveRenameMode");

            string strResourceFolder = Global.config.getValue("ResourceSaveFolder");
            
            //1、创建相对路径
            
            if (strResourceFolder.StartsWith("\\"))
            {
                // A folder starting with a backslash is taken as relative to the program folder:
                // "\Download" becomes the startup path followed by "\Download".
                strResourceFolder = String.Format(@"{0}{1}", Application.StartupPath, strResourceFolder);
            }
            
            switch (saveType)
            {
                case "ResourceFileURL":
                    filename = saveInfo.resourceURL.Replace("http://", "").Replace("https://", "");
                    filename = filename.Replace(@"/", "-");
                    filename = filename.Replace(@"?", "-");
                    filename = filename.Replace(@"=", "-");
                    break;
                case "ResourceFileFolder":
                    filename = saveInfo.resourceURL.Replace("http://", "").Replace("https://", "");
                    filename = filename.Replace(@"/", @"\");
                    filename = filename.Replace(@"?", "-");
                    filename = filename.Replace(@"=", "-");
                    // The final name is the page title plus the index plus .jpg; for example,
                    // title Page and index 3 give Page3.jpg.
                    filename = saveInfo.contentTitle + saveInfo.resourceIndex.ToString() + ".jpg";
                    break;
            }

            // Any other mode leaves filename empty, so filepath becomes the folder followed by a
            // backslash.
            saveInfo.filepath = String.Format(@"{0}\{1}", strResourceFolder, removeDotSegments(filename));

            return saveInfo;
        }

        /// <summary>
        /// 去掉相对文件名中由点组成的目录段，使其始终位于保存目录之下
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string removeDotSegments(string filename)
        {
            // Segments made only of dots and spaces, such as . or .., are dropped, so a\..\b
            // becomes a\b. Empty segments are kept. Either slash splits the name, and the result
            // is joined with backslashes.
            List<string> parts = new List<string>();
            foreach (string part in filename.Split('\\', '/'))
            {
                if (part.Length > 0 && part.Trim(' ', '.').Length == 0) continue;
                parts.Add(part);
            }
            return String.Join(@"\", parts);
        }

        public static String getRenameFilename(string saveType, string resourceURL,string saveFolder)
        {
            string filename = "";
            switch (saveType)
            {
                case "ResourceFileURL":
                    filename = resourceURL.Replace("http://", "").Replace("https://", "");
                    filename = filename.Replace(@"/", "-");
                    filename = filename.Replace(@"?", "-");
                    filename = filename.Replace(@"=", "-");
                    break;
                case "ResourceFileFolder":
                    filename = resourceURL.Replace("http://", "").Replace("https://", "");
                    filename = filename.Replace(@"/", @"\");
                    filename = filename.Replace(@"?", "-");
                    filename = filename.Replace(@"=", "-");
                    break;
            }

            // Same naming rules as getResourceSaveInfo, except that ResourceFileFolder keeps the
            // URL's folders here (there the page title and index name the file); the folder passed
            // in is used as given.
            return String.Format(@"{0}\{1}", saveFolder, removeDotSegments(filename));
        }
        #endregion
    }
}
