/*
 * Gives static access to download templates: the current template, the XML files in the Template
 * folder under the startup path, and the templates bought for this machine according to a web
 * service. Web calls go to the CRMWebServiceHost setting joined with a path setting, and the
 * hard-disk id from MachineCode.GetHDID identifies the machine. Each query helper turns a null
 * answer into an empty result. getBuyTemplates builds in-memory templates from those answers,
 * while downloadBuyTemplate refreshes templates already on disk. _CurrentTemplate is the only
 * shared state, set through CurrentTemplate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Landeria.CommonLib.App;
using System.Windows.Forms;
using System.Xml.Serialization;
using Obremex.CommonLib.Architecture;

namespace Obremex.Download.Template
{
    public class TemplateManager
    {

        /// <summary>
        /// Stays null until CurrentTemplate is assigned; assigning null brings back the
        /// settings-based fallback.
        /// </summary>
        protected static TemplateObject _CurrentTemplate = null;

        //取得模板所在的文件夹路径
        public static string getTempalteFolder()
        {
            // Ends in a backslash, e.g. C:\App\Template\.
            return string.Format("{0}\\Template\\", Application.StartupPath);
        }
        public static string getTempalteFileExtName()
        {
            return ".xml";
        }
        public static string getTempalteFilePattern()
        {
            // Gives "*.xml", the search pattern for template files.
            return "*" + getTempalteFileExtName();
        }

        /// <summary>
        /// When nothing has been assigned, the template named by the MaterialNumber setting (which
        /// MainForm writes at Start) is loaded on every access and is not cached.
        /// </summary>
        public static TemplateObject CurrentTemplate
        {
            get
            {
                if (_CurrentTemplate == null)
                {
                    return TemplateObject.createInstanceByMaterailName(Global.config.getValue("MaterialNumber"), false);
                }
                else
                {
                    return _CurrentTemplate;
                }
                

            }
            set
            {
                _CurrentTemplate = value;
            }
        }




        /// <summary>
        /// Loads every template file in the folder; a missing folder gives an empty list, and a
        /// file that fails to load is skipped.
        /// </summary>
        public static List<TemplateObject> getLocalUsableTemplate(bool isAdmin = false)
        {
            List<TemplateObject> usableTemplate = new List<TemplateObject>();
            string tempalteFolder = getTempalteFolder();

            string templatePattern = getTempalteFilePattern();
            

            if (!Directory.Exists(tempalteFolder))
            {
                
                return usableTemplate;
            }


            DirectoryInfo dir = new DirectoryInfo(tempalteFolder);
            FileInfo[] fis = dir.GetFiles(templatePattern);

            foreach (FileInfo fi in fis)
            {
                TemplateObject template = TemplateObject.createInstanceFromFile(fi.FullName, isAdmin);
                if (template != null)
                {
                    // The file name must equal MaterialNumber plus .xml exactly, case included, so
                    // a renamed or copied file is left out even if it loads.
                    if (fi.Name == template.MaterialNumber + getTempalteFileExtName())
                    {
                        // Without a license, and outside admin mode, only the in-memory Name gets
                        // the trial suffix; the file itself is not changed.
                        if (!template.hasLicense() && !isAdmin)
                        {
                            template.Name += "(试用版)";
                        }

                        usableTemplate.Add(template);

                    }
                }

            }


            return usableTemplate;
        }




        private static List<string> getMateriealNumbers()
        {
            List<string> materialNumbers = new List<string>();
            // The answer is one comma-separated string; "A,,B" gives A, an empty entry and B, and
            // getBuyTemplates skips the empty entry.
            object result = WebServiceHelper.InvokeWebService(
                                                        Global.config.getValue("CRMWebServiceHost")
                                                            + Global.config.getValue("CRMWebServiceQueryPath"),
                                                        "getMaterialNumbers",
                                                        new object[] { MachineCode.GetHDID() });

            if (result == null)
            {

                return materialNumbers;
            }
            else
            {
                materialNumbers.AddRange(result.ToString().Split(','));
                return materialNumbers;
            }
        }
        /// <summary>
        /// Each helper from here on makes one web call and returns "" when the answer is null.
        /// </summary>
        private static string getMaterialName4Number(string materialNumber)
        {

            object result = WebServiceHelper.InvokeWebService(
                                                        Global.config.getValue("CRMWebServiceHost")
                                                            + Global.config.getValue("CRMWebServiceQueryPath"),
                                                        "getMaterialName4Number",
                                                        new object[] { materialNumber });

            if (result == null)
            {

                return "";
            }
            else
            {
                return result.ToString();
            }
        }

        private static string getRegCode(string materialNumber)
        {
            // The registration code is requested with this machine's hard-disk id and the material
            // number together.
            object result = WebServiceHelper.InvokeWebService(
                                                        Global.config.getValue("CRMWebServiceHost")
                                                            + Global.config.getValue("CRMWebServiceQueryPath"),
                                                        "getRegCode",
                                                        new object[] { MachineCode.GetHDID(), materialNumber });

            if (result == null)
            {

                return "";
            }
            else
            {
                return result.ToString();
            }
        }
        private static string getVersion(string materialNumber)
        {
            // Version and MD5 both come from getMaterialExpandValue and differ only in the key
            // passed with the number.
            object result = WebServiceHelper.InvokeWebService(
                                                        Global.config.getValue("CRMWebServiceHost")
                                                            + Global.config.getValue("CRMWebServiceQueryPath"),
                                                        "getMaterialExpandValue",
                                                        new object[] { materialNumber, "SCM.Material.Software.Version" });

            if (result == null)
            {

                return "";
            }
            else
            {
                return result.ToString();
            }
        }

        private static string getMD5(string materialNumber)
        {
            object result = WebServiceHelper.InvokeWebService(
                                                        Global.config.getValue("CRMWebServiceHost")
                                                            + Global.config.getValue("CRMWebServiceQueryPath"),
                                                        "getMaterialExpandValue",
                                                        new object[] { materialNumber, "SCM.Material.Software.MD5" });

            if (result == null)
            {

                return "";
            }
            else
            {
                return result.ToString();
            }
        }

        /// <summary>
        /// Builds purchase entries in memory only; nothing is written to disk.
        /// </summary>
        public static List<TemplateObject> getBuyTemplates()
        {

            List<TemplateObject> buyTemplates = new List<TemplateObject>();
            List<string> materialNumbers = getMateriealNumbers();
            foreach (string materialNumber in materialNumbers)
            {
                // Each number takes up to five web calls. The first empty answer skips the number,
                // and the remaining calls for it are not made, so a number with a name but no
                // registration code costs two calls and is left out.
                if (string.IsNullOrEmpty(materialNumber))
                {
                    continue;
                }
                TemplateObject buyTemplate = new TemplateObject();
                buyTemplate.MaterialNumber = materialNumber;
                string materialName = getMaterialName4Number(materialNumber);
                if (string.IsNullOrEmpty(materialName))
                {
                    continue;
                }
                buyTemplate.Name = materialName;

                string regCode = getRegCode(materialNumber);
                if (string.IsNullOrEmpty(regCode))
                {
                    continue;
                }
                // The registration code and MD5 go into the template's license object, and the
                // version into the template itself.
                buyTemplate.getLicense().RegCode = regCode;
                string version = getVersion(materialNumber);
                if (string.IsNullOrEmpty(version))
                {
                    continue;
                }
                buyTemplate.Version = version;
                string md5 = getMD5(materialNumber);
                if (string.IsNullOrEmpty(md5))
                {
                    continue;
                }
                buyTemplate.getLicense().MD5 = md5;
                buyTemplates.Add(buyTemplate);
            }

            return buyTemplates;
        }


        /// <summary>
        /// Re-downloads every locally usable template over its own file; returns true only when
        /// every download worked and each reloaded template has a non-empty version.
        /// </summary>
        public static bool downloadBuyTemplate()
        {


            try
            {
                // Only templates already on disk with matching file names are refreshed; a bought
                // template with no local file is not fetched here.
                List<TemplateObject> localTemplate = getLocalUsableTemplate(false);
                bool failed = false;

                // A failure does not stop the loop, so every template is tried; with no local
                // templates the result is true.
                foreach (TemplateObject template in localTemplate)
                {

                    string templateHostPath = Global.config.getValue("CRMWebServiceHost");
                    string templateDownloadPath = Global.config.getValue("CRMWebServiceDownloadPath");
                    string webFilepath = string.Format("{0}{1}{2}.xml",
                                                templateHostPath,
                                                templateDownloadPath,
                                                template.MaterialNumber);

                    string localFilepath = TemplateObject.getTempalteFilename(template.MaterialNumber);
                    if (!Landeria.CommonLib.Net.Download.Download2File(webFilepath, localFilepath))
                    {
                        Log.OutputError("" + webFilepath + " 下载到 " + localFilepath + " 失败！");
                        failed = true;
                    }
                    else
                    {
                        // Reloads from the file just written to check that the download is a
                        // usable template.
                        TemplateObject reloaded = TemplateObject.createInstanceByMaterailName(template.MaterialNumber, false);
                        if (reloaded == null)
                        {
                            failed = true;
                        }
                        else
                        {
                            // An empty version counts as a failure; a changed one is the update.
                            if (string.IsNullOrEmpty(reloaded.Version))
                            {
                                failed = true;
                            }
                        }
                    }

                }
                return failed == false;

            }
            catch (Exception ex)
            {
                // Any exception, from the listing or from any download, is logged, and the whole
                // call returns false.
                Log.OutputException(ex);
                return false;
            }


        }
    }



}
