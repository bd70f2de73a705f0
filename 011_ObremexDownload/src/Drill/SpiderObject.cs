/*
 * Represents one crawled page in the spider tree: its URL, MD5 key, level, parent, status and,
 * once downloaded, its page text. DrillManager creates instances through createRoot or createChild
 * and moves the status from Wait through downloading (Downloading), downloaded, DetachChildLinks
 * (Detaching) and DealResult (Over). downloaded matches a drill rule from the current template,
 * decodes the page and assigns a number that is unique among its siblings. DetachChildLinks and
 * DealResult hand the page to the template's plug-in for child links and resource links.
 * DealResult then passes the de-duplicated resources to GatherManager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
using Obremex.Download.PlugIn;
using Landeria.CommonLib.App;
using Landeria.CommonLib.IO;
using Obremex.Download.Gather;
using Landeria.CommonLib.Util;
using Obremex.Download.Template;
using Landeria.CommonLib.Net;
using Landeria.CommonLib.App.Cryptography;

namespace Obremex.Download.Drill
{
    public class SpiderObject
    {
       
        public SpiderObject(SpiderPlugIn plugin)
        {
            // children maps each child's number to that child's md5; getNumber fills it so that
            // sibling numbers stay unique.
            this.children = new Hashtable();
            this.PlugInEntity = plugin;
        }

        #region 属性
        /// <summary>
        /// 目录解析插件
        /// </summary>
        public SpiderPlugIn PlugInEntity { set; get; }

        /// <summary>
        /// 当前URL
        /// </summary>
        public string url { set; get; }

        /// <summary>
        /// 编号
        /// </summary>
        public string number { set; get; }

        /// <summary>
        /// 编号原始值
        /// </summary>
        public string number_org { set; get; }

        public string title { set; get; }

        public string content { set; get; }

        /// <summary>
        /// 目录层级
        /// </summary>
        public int level { set; get; }

        /// <summary>
        /// 父目录
        /// </summary>
        public SpiderObject parent { set; get; }

        /// <summary>
        /// 当前目录下子目录
        /// </summary>
        public Hashtable children { set; get; }

        public DrillStatus status { set; get; }

        public string md5 { set; get; }

        /// <summary>
        /// Incremented by DrillManager.ReDownloadSpider on each retry.
        /// </summary>
        public int DownloadFailCount { set; get; }

        /// <summary>
        /// Drill rule matched for this page; null means no rule matched, and the page then produces
        /// no children or results.
        /// </summary>
        public SpiderDrillRule regex { set; get; }

        public String expand1 { set; get; }
        #endregion

        #region 方法

        /// <summary>
        /// Every spider takes the current template's plug-in, cast to SpiderPlugIn, and starts in
        /// Wait. An empty md5 is computed from the URL.
        /// </summary>
        protected static SpiderObject CreateSpiderInstance(string url, string md5 = "")
        { 
            SpiderObject spider = new SpiderObject(TemplateManager.CurrentTemplate.PlugInEntity as SpiderPlugIn);
            spider.url = url;
            spider.status = DrillStatus.Wait;
            spider.md5 = String.IsNullOrEmpty(md5) ? MD5.Encrypt(url) : md5;
            return spider;
        }

        /// <summary>
        /// 把\u转义的文本还原
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string unicodetogb(string text)
        {
            if (!text.Contains("\\u"))
            {
                return text;
            }

            return Regex.Unescape(text);
        }

        /// <summary>
        /// 根据模板的正则匹配分集、集数和数量
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        protected string getNumber(string content)
        {
            string strResult = "";
            // Normally already set by downloaded; the rule is matched here only when getNumber
            // runs first.
            if (this.regex == null)
            {
                this.regex = SpiderDrillRule.MatchRegex(this, TemplateManager.CurrentTemplate.UrlDrillRules);
            }

            if (regex != null)
            {
                Regex re = new Regex(regex.NumberMatch, RegexOptions.Compiled);
                Match m = re.Match(content);
                if (m.Success)
                {
                    strResult = m.Value;
                }
            }

            // number_org keeps the raw match, which is empty when nothing matched, while the
            // returned number defaults to "1".
            this.number_org = strResult = unicodetogb(strResult);
            if (String.IsNullOrEmpty(strResult))
            {
                strResult = "1";
            }

            // Gives siblings distinct numbers: three children that all match "3" become "3",
            // "3(1)" and "3(2)", and each is then registered in the parent's children table.
            if (this.parent != null)
            {
                string strOld = strResult;
                int index = 1;
                while (this.parent.children.ContainsKey(strResult))
                {
                    strResult = strOld + "(" + index.ToString() + ")";
                    index++;
                }
                this.parent.children.Add(strResult, this.md5);
            }

            return strResult;
        }
        #endregion

        #region 静态方法
        public static SpiderObject createRoot(string url, string md5)
        {
            SpiderObject so = SpiderObject.CreateSpiderInstance(url, md5);
            so.level = 0;
            return so; 
        }

        public static SpiderObject createChild(SpiderObject parent, string url, string md5)
        {
            SpiderObject so = SpiderObject.CreateSpiderInstance(url, md5);
            so.parent = parent;
            so.level = parent.level + 1;
            return so;
        }

        /// <summary>
        /// As with createRoot and createChild, nothing is registered with the parent until
        /// getNumber runs.
        /// </summary>
        public static SpiderObject createBrother(SpiderObject spider, string url, string md5)
        {
            SpiderObject so = SpiderObject.CreateSpiderInstance(url, md5);
            so.parent = spider.parent;
            so.level = spider.level;
            return so;
        }
        #endregion

        #region 目录下载的三个状态
        /// <summary>
        /// 目录下载开始事件
        /// </summary>
        /// <returns></returns>
        public bool downloading()
        {
            this.status = DrillStatus.Downloading;

            return true;
        }

        public bool downloaded(DownloadEntity entity)
        {
            // The rule is matched again on every download. A page that matches no rule keeps its
            // previous content, and the method returns false.
            regex = SpiderDrillRule.MatchRegex(this, TemplateManager.CurrentTemplate.UrlDrillRules);
            if (regex != null)
            {
                if (!String.IsNullOrEmpty(regex.PageEncoding))
                {
                    // A PageEncoding set on the rule takes precedence over
                    // HtmlHelper.getHtmlContent.
                    this.content = System.Text.Encoding.GetEncoding(regex.PageEncoding).GetString(entity.data);
                }
                else
                {
                    this.content = HtmlHelper.getHtmlContent(entity.data);

                }
                // Text of the first title element, trimmed; empty when the page has none.
                this.title = Regex.Match(this.content, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value.Trim();
                
                // The number is assigned only once, so a re-downloaded page keeps its sibling
                // number and is not registered under its parent twice.
                if (String.IsNullOrEmpty(this.number))
                {
                    this.number = this.getNumber(this.content);
                }
                    
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
        public List<SpiderObject> DetachChildLinks()
        {
            // Detaching makes DrillManager.IsOver count the page as pending while the plug-in
            // extracts links; DealResult then moves it to Over.
            this.status = DrillStatus.Detaching;

            return this.PlugInEntity.getSpiderChildren(this);
        }

        public void DealResult()
        {
            // Set before the gather-page check, so pages that yield no resources still count as
            // finished.
            this.status = DrillStatus.Over;

            if (!this.PlugInEntity.isGatherPage(this))
                return;

            string strPageLink = this.url;

            List<ResourceSaveInfo> list = this.PlugInEntity.getResourceLink(this);

            Hashtable htFilepath = new Hashtable();
            foreach (ResourceSaveInfo rsi in list)
            {
                if (!htFilepath.ContainsKey(rsi.filepath))
                {
                    htFilepath.Add(rsi.filepath, rsi);
                }
                else
                {
                    #region 文件名重复了
                    //遇到重复的进行处理
                    
                    string strExtName = Path.getExtName(rsi.filepath);
                    string filename = Path.getFileName(rsi.filepath);
                    // The folder is what precedes the name and extension, whatever they contain.
                    string foldername = rsi.filepath.Substring(0, rsi.filepath.Length - filename.Length - strExtName.Length);
                    // A clashing path gets the resource index appended. For example, if
                    // getFileName gives img and getExtName gives .jpg, a second folder\img.jpg
                    // with resourceIndex 5 becomes folder\img(5).jpg. If that is also taken,
                    // img(1), img(2) and so on are tried.
                    rsi.filepath = String.Format("{0}{1}({2}){3}", foldername, filename, rsi.resourceIndex, strExtName);
                    int index = 1;
                    while (htFilepath.ContainsKey(rsi.filepath))
                    {
                        string strName = filename + "(" + index.ToString() + ")";
                        rsi.filepath = String.Format("{0}{1}{2}", foldername, strName, strExtName);
                        index++;
                    }
                    htFilepath.Add(rsi.filepath, rsi);
                    #endregion
                }
            }


            #region 结果去重
            // The list is refilled from the Hashtable, so duplicate paths are resolved but the
            // original order is not kept.
            list.Clear();
            foreach (ResourceSaveInfo value in htFilepath.Values)
            {

                list.Add(value);
            }
            #endregion

            if (Global.config.getValue("OutputDebugInfo") == "1")
            {
                string strLog = String.Format("{0} 获得{1}个目标文件。",
                    strPageLink, list.Count);
                Log.OutputInfo(strLog);
            }
            #region 采集结果
            // The page text is dropped once results are taken, so finished pages do not keep it in
            // memory.
            this.content = "";

            GatherManager.Instance.AppendData(list);
            #endregion
        }
    }
}
