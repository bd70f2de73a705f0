/*
 * Saves a queued resource and reports the outcome as a code: 0 for failure, 1 for a fresh
 * download, and 2 when the target file already exists. The base ProcessObject always returns 0.
 */
using Obremex.Download.Gather;
using Landeria.CommonLib.Net;
using System.IO;
using Landeria.CommonLib.IO;
using Landeria.CommonLib.App;
using Obremex.CommonLib.Net;
using Path = Landeria.CommonLib.IO.Path;
using File = System.IO.File;

namespace Obremex.Download.Process
{
    public class ProcessObject
    {
        public virtual int saveResource(ResourceSaveInfo model)
        {
            return 0;
        }
    }

    public class Save2File : ProcessObject
    {
        /// <summary>
        /// An existing file returns 2 without any request. Otherwise the path must be valid and its
        /// folder is created. The cookie-aware download is used when the current template's plug-in
        /// sets DownloadUseCookie.
        /// </summary>
        public override int saveResource(ResourceSaveInfo model)
        {
            if (File.Exists(model.filepath))
            {
                return 2;
            }
            if (!Path.IsValid(model.filepath))
            {
                return 0;
            }
            string folder = Path.getFolder(model.filepath);
            Path.createFolder(folder);
            PIWebRequest request = new PIWebRequest();
            Log.OutputInfo(Template.TemplateManager.CurrentTemplate.PlugInEntity.DownloadUseCookie.ToString());
            if (Template.TemplateManager.CurrentTemplate.PlugInEntity.DownloadUseCookie == true)
            {
                if (!Landeria.CommonLib.Net.Download.Instance.Download2File4Cookie(model.resourceURL, model.filepath))
                {
                    return 0;
                }
            }
            else
            {
                if (!request.Download2File(model.resourceURL, model.filepath))
                {
                    return 0;
                }
            }

            return 1;
        }
    }
}
