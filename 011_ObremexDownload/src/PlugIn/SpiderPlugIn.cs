/*
 * Crawls sites by template rules: a start address typed by the user is checked against the current
 * template's start patterns and the matching part is cut out. Each fetched page is then given a
 * drill rule by its level, and that rule's regexes pull out its child links, sibling links and
 * resource links. Each resource gets a local save path built from the global settings, and
 * saveResource downloads it. SpiderMatchs is the shared rule list; load() fills it from
 * CurrentTemplate, so it must run before any matching. The rule chosen for a page is stored in
 * spider.regex, so getSpiderChildren and getResourceLink resolve it once, and isGatherPage reads
 * it without resolving it.
 */
using System;
using System.Collections.Generic;
using Landeria.CommonLib.App;
using System.Windows.Forms;
using System.Collections;
using Obremex.Download.Model.Spider;
using System.IO;
using Obremex.Download.Template;
using System.Text.RegularExpressions;
using Obremex.Download.Drill;
using Obremex.Download.Gather;

namespace Obremex.Download.PlugIn
{
    public class SpiderPlugIn : PlugInObject {

        protected UrlDrillMode mURLDrillMode;

        /// <summary>
        /// Drill rules that every matching method scans in list order; empty from the constructor
        /// until load() swaps in the current template's rules. The foreach loops below cast each
        /// entry to SpiderDrillRule, so every entry must be one.
        /// </summary>
        public List<UrlDrillRule> SpiderMatchs { get; set; }

        /// <summary>
        /// Plug-in level settings; getCurrentTemplateName reads its CurrentTemplate key and
        /// savePlugInConfig writes it back.
        /// </summary>
        protected Config mPlugInConfig = new Config( );
        /// <summary>
        /// Feeds only getTemplateConfigFile; while it stays empty that path ends in
        /// "&lt;Name&gt;\.xml".
        /// </summary>
        protected string mCurrentTempateName = "";


        /// <summary>
        /// Starts with an empty rule list, so GetMatchedURL and GetMatchedRegex find nothing until
        /// load() runs.
        /// </summary>
        public SpiderPlugIn() {
            UserInputTip = "网  址：";
            SpiderMatchs = new List<UrlDrillRule>();

           



        }
       

        private string getPlugInConfigFile() {
            // For Name "Demo" started from C:\App this gives C:\App\PlugIn\Demo.xml.
            return string.Format("{0}\\PlugIn\\{1}.xml", Application.StartupPath, Name);
        }

        private string getTemplateConfigFile() {

            // The template's file sits in the plug-in's own folder, e.g. C:\App\PlugIn\Demo\T1.xml
            // for template name T1.
            return string.Format("{0}\\PlugIn\\{1}\\{2}.xml", Application.StartupPath, Name,mCurrentTempateName);
        }
        /// <summary>
        /// 取得插件所在整个文件夹
        /// </summary>
        /// <returns></returns>
        public string getPlugInFloder() {
            return string.Format("{0}\\PlugIn\\{1}\\", Application.StartupPath, Name);

        }
        /// <summary>
        /// 取得插件模板文件所在文件夹，包括程序集文件，spider插件配置
        /// </summary>
        /// <returns></returns>
        public string getTemplateAssemlyFloder() {

            // Only two placeholders are used, so the result is the same as getPlugInFloder's,
            // ending in a backslash.
            return string.Format("{0}\\PlugIn\\{1}\\", Application.StartupPath, Name,mCurrentTempateName);
        }

        public string getCurrentTemplateName() {
           return mPlugInConfig.getValue("CurrentTemplate");


        }

        public bool savePlugInConfig() {
            return mPlugInConfig.save(true);
            
        }
        public bool saveTemplateConfig() {
            return CurrentTemplate.save(true);

        }



        public override void load() {
            
            // Takes the current template's rule list as SpiderMatchs; the child, resource and
            // rule-lookup methods all match against this list.
            SpiderMatchs = CurrentTemplate.UrlDrillRules;
            
        }

        public override bool CheckUserInput(string args) {
            // StartURLFormat holds one pattern per line; dropping \r and turning each \n into |
            // joins them into one alternation, so "a\r\nb" becomes "a|b" and the input passes if
            // any line matches anywhere in it.
            string StartPattern = CurrentTemplate.StartURLFormat.Replace("\r", "");
            StartPattern = StartPattern.Replace("\n", "|");


            return (Regex.Match(args, StartPattern).Success);
        }

        public override List<string> getStartURL(string args) {
            List<string> startURL = new List<string>();
            string StartPattern = CurrentTemplate.StartURLFormat.Replace("\r","");
           
            // Unlike CheckUserInput, the lines are tried one at a time, from the last line back to
            // the first, and only the first hit counts.
            string[] startPateerns =StartPattern.Split('\n');
            for (int i = startPateerns.Length - 1 ; i >= 0 ; i--) {
                Match match = Regex.Match(args, startPateerns[i]);
                if (match.Success) {
                    startURL.Add(match.Value);
                    break;
                }

            }
            return startURL;
        }

        /// <summary>
        /// Returns every rule of the given level in list order, or an empty list when none has that
        /// level.
        /// </summary>
        protected List<SpiderDrillRule> GetMatchedURL(int level,string urlMatch="" ) {
            List<SpiderDrillRule> rules = new List<SpiderDrillRule>();
           
            foreach (SpiderDrillRule rule in SpiderMatchs) {
                if (rule.Level == level) {
                    rules.Add(rule);

                }
            }


            

            return rules;

        }
        /// <summary>
        /// Returns the first rule of the given level whose URLMatch matches anywhere in url, or
        /// null when none does; on every call a compiled Regex is built for each rule tested.
        /// </summary>
        public SpiderDrillRule GetMatchedRegex(int level, string url) {
            foreach (SpiderDrillRule rule in SpiderMatchs) {
                if (level == rule.Level) {
                    Regex r = new Regex(rule.URLMatch, RegexOptions.Compiled);
                    Match m = r.Match(url);
                    if (m.Success) {
                        return rule;
                        
                    }
                    
                }
            }

            return null;

        }
        
        /// <summary>
        /// Each valid link is completed (a root-relative or "./", "../" one against the page URL)
        /// and turned into a save entry once; invalid and repeated links are left out.
        /// </summary>
        protected List<ResourceSaveInfo> getResourceLink(SpiderObject spider, string urlRegex) {
            List<ResourceSaveInfo> resourceLinks = new List<ResourceSaveInfo>();
            // Completed URLs already taken from this page, used as the de-duplication set.
            Hashtable links = new Hashtable();
            
          

            Regex r = new Regex(urlRegex, RegexOptions.Compiled);

            Match m = r.Match(spider.content);
            // Counts every match, including ones later dropped, so kept resources can have gaps:
            // matches A, A, B give A index 1 and B index 3.
            int index = 1;
            while (m.Success) {
                // 获取一条链接
                string value = m.Value;
                value = value.Replace("\\", "");

                ResourceSaveInfo saveInfo = new ResourceSaveInfo();
                saveInfo.contentTitle = spider.title;
                saveInfo.contentURL = spider.url;
                saveInfo.resourceIndex = index++;
                saveInfo.resourceURL = value;


                bool validUrl = false;
                // 检验URL的有效性
                if (value.ToLower( ).StartsWith("http://")) {
                    validUrl = true;
                }
                else if (value.StartsWith("/")) {
                    while (value.StartsWith("/")) {
                        value = value.Substring(1);
                    }
                    string domain = Landeria.CommonLib.Net.Uri.getDomain(spider.url);
                    value = string.Format("http://{0}/{1}", domain, value);
                    validUrl = true;

                }
                else if (value.StartsWith(".")) {

                    string valueTmp = value;
                    string addr = spider.url.Substring(0,spider.url.LastIndexOf('/'));

                    while (valueTmp.StartsWith("../")) {
                        valueTmp = valueTmp.Substring(3);
                        addr=addr.Substring(0,addr.LastIndexOf('/'));
                    }
                    if (valueTmp.StartsWith("./")) {
                        valueTmp = valueTmp.Substring(2);
                    }
                    
                  

                    value=string.Format("{0}/{1}",addr,valueTmp);
                    validUrl = true;


                }

                
                // Set even for invalid links, but those are never added to the result below.
                saveInfo.resourceURL = value;
                // 检查链接是否已经重复
                if (!links.ContainsKey(value)) {
                    if (validUrl) {
                        links.Add(value, value);
                        // The save path is computed from the completed URL.
                        saveInfo = getResourceSaveInfo(spider, saveInfo);
                        resourceLinks.Add(saveInfo);
                    }
                    
                }
               
                m = m.NextMatch( );
            }
            
        
            return resourceLinks;

        }



        /// <summary>
        /// Builds the next pages to crawl: links found by the rule's SpiderURLMatch become
        /// children, and links found by SpiderURLBrother, if set, become brothers appended after
        /// all children. A page with no rule gives an empty list.
        /// </summary>
        public virtual List<SpiderObject> getSpiderChildren(SpiderObject spider) {
            List<SpiderObject> SpiderChildren = new List<SpiderObject>();
            
            Hashtable links = new Hashtable();

            // The rule is resolved once and kept on the page object for later calls here, in
            // getResourceLink and in isGatherPage.
            if (spider.regex == null) {

                spider.regex = SpiderDrillRule.MatchRegex(spider, SpiderMatchs);
            }

            if (spider.regex == null) {
                return SpiderChildren;
            }
            // Singleline lets '.' in the pattern run across line breaks in the page content.
            Regex r = new Regex(spider.regex.SpiderURLMatch, RegexOptions.Compiled | RegexOptions.Singleline);

            Match m = r.Match(spider.content);

            while (m.Success) {


                // 获取一条链接
                HtmlLink newLink = new HtmlLink( );
                newLink.URL = m.Value;

                // Any link containing '#' or "javascript" anywhere is dropped whole, not trimmed,
                // so "p.html#top" is skipped.
                if (!string.IsNullOrEmpty( newLink.URL) ) {
                    // 检验URL的有效性
                    
                        if (newLink.URL.Contains("#")|| newLink.URL.Contains("javascript") ) {
                            
                        }
                        else {                        
                            if(!string.IsNullOrEmpty(spider.regex.SpiderURLMatchPrefix))
                            {
                                newLink.URL=spider.regex.SpiderURLMatchPrefix+newLink.URL;
                            }
                            if(!string.IsNullOrEmpty(spider.regex.SpiderURLMatchSuffix)){
                                newLink.URL=newLink.URL+spider.regex.SpiderURLMatchSuffix;
                            }
                              // 检查列表中不出现链接
                            if (!links.ContainsKey(newLink.URL)) {
                                // De-duplication uses this decorated text before completion, so
                                // "a.html" and an absolute form of the same page both survive.
                                links.Add(newLink.URL, newLink);
                            }
                        }
                    
                }

                // 检查下一个链接
                m = m.NextMatch( );
            }

            // Hashtable enumeration order is not defined, so children do not follow their order on
            // the page.
            foreach (HtmlLink hLink in links.Values) {

                // 补全URL
                // A relative link is completed against the page URL (its folder, or the site root for "/").
                if (!hLink.URL.StartsWith("http://")) {
                    // spider.url must be an absolute URI, or the System.Uri constructor throws
                    // UriFormatException.
                    hLink.URL = new System.Uri(new System.Uri(spider.url), hLink.URL).AbsoluteUri;
                }
                // Unescapes ampersands after de-duplication, so "a?x=1&amp;y=2" and "a?x=1&y=2"
                // can both produce children with the same URL.
                hLink.URL = hLink.URL.Replace("&amp;", "&");
                // The child's md5 is that of its final URL, the key DrillManager files it under.
                string md5 = Landeria.CommonLib.App.Cryptography.MD5.Encrypt(hLink.URL);
                SpiderObject child = SpiderObject.createChild(spider, hLink.URL, md5);
                SpiderChildren.Add(child);
            }
            // Emptying the table means brothers are de-duplicated only among themselves; a brother
            // with a child's URL is added a second time, as a brother.
            links.Clear( );
            if (!string.IsNullOrEmpty(spider.regex.SpiderURLBrother)) {
                r = new Regex(spider.regex.SpiderURLBrother, RegexOptions.Compiled | RegexOptions.Singleline);

                m = r.Match(spider.content);

                while (m.Success) {


                    // 获取一条链接
                    HtmlLink newLink = new HtmlLink( );
                    newLink.URL = m.Value;

                    if (!string.IsNullOrEmpty(newLink.URL)) {
                        // 检验URL的有效性
                        
                            if (newLink.URL.Contains("#") || newLink.URL.Contains("javascript")) {

                            }
                            else {
                                // Brother links get the same SpiderURLMatchPrefix and
                                // SpiderURLMatchSuffix as child links.
                                if (!string.IsNullOrEmpty(spider.regex.SpiderURLMatchPrefix)) {
                                    newLink.URL = spider.regex.SpiderURLMatchPrefix + newLink.URL;
                                }
                                if (!string.IsNullOrEmpty(spider.regex.SpiderURLMatchSuffix)) {
                                    newLink.URL = newLink.URL + spider.regex.SpiderURLMatchSuffix;
                                }
                                // 检查列表中不出现链接
                                if (!links.ContainsKey(newLink.URL)) {
                                    links.Add(newLink.URL, newLink);
                                }
                            }
                        
                    }

                    // 检查下一个链接
                    m = m.NextMatch( );
                }
                foreach (HtmlLink hLink in links.Values) {

                    // 补全URL
                    // A relative link is completed against the page URL (its folder, or the site root for "/").
                    if (!hLink.URL.StartsWith("http://")) {
                        hLink.URL = new System.Uri(new System.Uri(spider.url), hLink.URL).AbsoluteUri;
                    }
                    hLink.URL = hLink.URL.Replace("&amp;", "&");
                    string md5 = Landeria.CommonLib.App.Cryptography.MD5.Encrypt(hLink.URL);
                    // Like a child, each brother is given its completed URL and that URL's MD5.
                    SpiderObject brother = SpiderObject.createBrother(spider, hLink.URL, md5);
                    SpiderChildren.Add(brother);
                }



            }

            return SpiderChildren;
        }


        public virtual bool isGatherPage(SpiderObject spider) {

            // Reads the rule stored by getSpiderChildren or getResourceLink; spider.regex must
            // already be set, or this throws NullReferenceException.
            return spider.regex.IsGatherPage;
        }

        /// <summary>
        /// Builds saveInfo.filepath under the SaveFolder chosen in the window, using the
        /// ResourceSaveRenameMode setting; an unknown mode leaves the relative part empty, giving just "&lt;folder&gt;\".
        /// </summary>
        public virtual ResourceSaveInfo getResourceSaveInfo(SpiderObject spider,ResourceSaveInfo saveInfo,bool contengPageAsFolder=false  ) {
            string filepath="";
            // Chooses which case below builds the relative part of the path.
            string renameMode=Global.config.getValue("ResourceSaveRenameMode");
            
            // A setting starting with '~' is taken as relative to the application folder.
            string saveFolder=Landeria.CommonLib.IO.Path.getPhysicalPath(Global.config.getValue("SaveFolder"));
            
            switch (renameMode) {
                case "ResourceFileURL":
                    filepath = saveInfo.resourceURL.Replace("http://", "");
                    filepath = filepath.Replace("/", "-");
                    filepath = filepath.Replace("?", "-");
                    filepath = filepath.Replace("=", "-");
                  
                    break;
                case "ResourceFileFolder":
                    filepath = saveInfo.resourceURL.Replace("http://", "");
                    filepath = filepath.Replace("/", "\\");
                    filepath = filepath.Replace("?", "-");
                    filepath = filepath.Replace("=", "-");
                    // The saved name is the page title followed by the resource index and .jpg,
                    // e.g. title Cat and index 3 give Cat3.jpg.
                    filepath = saveInfo.contentTitle + saveInfo.resourceIndex + ".jpg";
                    break;
                case "NumberAsFolder":
                    
                    string image_ExName = Landeria.CommonLib.IO.Path.getExtName(saveInfo.resourceURL);
                    // The name is the entry's name plus the extension getExtName takes from the
                    // resource URL, cleared of '/' and of every character not allowed in a file
                    // name.
                    filepath = saveInfo.name + image_ExName;
                    filepath = filepath.Replace("/", "-");
                     //去掉文件名的非法字符
                    foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars( )) {
                        filepath = filepath.Replace(invalidChar.ToString( ), "");
                    }
                    // Each number found below is put in front of filepath, so the nearest page
                    // ends up as the innermost folder.
                    int spiderLevel = saveInfo.level;
                    SpiderObject parent = spider;
                    // Here the walk starts at the spider itself and uses only number: spider 12
                    // under parent 3 gives 3\12\name. An ancestor whose level is below zero ends
                    // the walk before it is used.
                    if (contengPageAsFolder) {// 内容页作为文件夹的情况下
                        while (spiderLevel >= 0 && parent!=null) {
                            if (!string.IsNullOrEmpty(parent.number)) {
                                filepath = parent.number + "\\" + filepath;
                                filepath = filepath.Replace("/", "-");
                            
                            }
                            parent = parent.parent;
                            if (parent != null) {
                                spiderLevel = parent.level;
                            
                            }
                            else {
                                break;
                            }
                        }
                    }
                    else {
                        // Here the walk starts at the spider's parent, so the spider's own number
                        // is never used; an ancestor is used even when its level is below zero,
                        // and the walk stops after it.
                        while (spiderLevel >= 0 && parent != null) {
                            parent = parent.parent;
                            if (parent != null) {
                                spiderLevel = parent.level;

                            }
                            else {
                                break;
                            }
                            // Gather-page ancestors give number; others give number_org, or number
                            // when that is empty. A non-gather parent with number_org A under a
                            // gather page with number 7 gives 7\A\name. Each ancestor reached must
                            // have its regex set.
                            if (parent.regex.IsGatherPage) {
                                if (!string.IsNullOrEmpty(parent.number)) {
                                    filepath = parent.number + "\\" + filepath;
                                    filepath = filepath.Replace("/", "-");

                                }
                            }
                            else {
                                if (!string.IsNullOrEmpty(parent.number_org)) {
                                    filepath = parent.number_org + "\\" + filepath;
                                    filepath = filepath.Replace("/", "-");

                                }
                                else {
                                    if (!string.IsNullOrEmpty(parent.number)) {
                                        filepath = parent.number + "\\" + filepath;
                                        filepath = filepath.Replace("/", "-");

                                    }
                                }
                            }
                        }
                    
                    }
                    
                
                  
                    break;
            }
            //去掉文件名的非法字符
              foreach (char invalidChar in System.IO.Path.GetInvalidPathChars()) {
                  filepath=filepath.Replace(invalidChar.ToString( ) ,"");
              }
              // A colon left in the relative part becomes a full-width colon, so it is not read as
              // a drive or stream separator: a.com:8080-x.jpg gives a.com：8080-x.jpg.
              filepath = filepath.Replace(":", "：");
              // Drops segments made only of dots and spaces, so img\..\..\x.jpg becomes img\x.jpg
              // under the save folder.
              filepath = removeRelativeSegments(filepath);
            saveInfo.filepath = string.Format("{0}\\{1}", saveFolder, filepath);
            

            string ExName=Landeria.CommonLib.IO.Path.getExtName( saveInfo.filepath);
            string fileName=Landeria.CommonLib.IO.Path.getFileName( saveInfo.filepath);
            // The folder is what precedes the name and extension, so a folder or extension that
            // holds the name does not cut the prefix short.
            string preFolder=saveInfo.filepath.Substring(0,saveInfo.filepath.Length-fileName.Length-ExName.Length);
            
            // With the template's ResourceRenameType set to FromResourcePage, only the name
            // changes: the folder is kept and the file becomes spider.number followed by the
            // original extension.
            if(!string.IsNullOrEmpty( TemplateManager.CurrentTemplate.ResourceRenameType)
                && TemplateManager.CurrentTemplate.ResourceRenameType=="FromResourcePage" )
            {
                saveInfo.filepath=
                string.Format("{0}{1}{2}",preFolder,
                                            spider.number,
                                            ExName);
            }

            return saveInfo;
            
        }

        /// <summary>
        /// Splits on both separators, drops non-empty segments made only of dots and spaces, and
        /// joins with backslashes: a/./b\..\c gives a\b\c, while an empty segment from a doubled
        /// separator is kept.
        /// </summary>
        private static string removeRelativeSegments(string path) {
            string[] segments = path.Split('\\', '/');
            List<string> kept = new List<string>();
            foreach (string segment in segments) {
                if (segment.Length > 0 && segment.Trim('.', ' ').Length == 0) {
                    continue;
                }
                kept.Add(segment);
            }
            return string.Join("\\", kept);
        }

        public virtual List<ResourceSaveInfo> getResourceLink(SpiderObject spider) {
            // Resolves and stores the rule the same way as getSpiderChildren; with no rule there
            // are no resources.
            if (spider.regex == null) {

                spider.regex = SpiderDrillRule.MatchRegex(spider, SpiderMatchs);
            }
            if (spider.regex == null) {

                return new List<ResourceSaveInfo>();
            }

          

            // The rule's GatherMatch pattern selects the resource links in the page content.
            return getResourceLink(spider, spider.regex.GatherMatch);
            
            
           
        }

        
       
        /// <summary>
        /// 存储资源成功返回1，如果资源已存在返回2，存储失败返回0
        /// </summary>
        /// <param name="resourceSaveInfo"></param>
        public   virtual  int  saveResource(ResourceSaveInfo resourceSaveInfo) {



                // A file already at the path is never downloaded again or overwritten.
                if (File.Exists(resourceSaveInfo.filepath)) {
                    return 2;
                }
                else {
                    if (!Landeria.CommonLib.IO.Path.IsValid(resourceSaveInfo.filepath)) {
                        return 0;
                    }
                    // The folder is created before the download so Download2File has somewhere to
                    // write the file.
                    string DirectoryName = Landeria.CommonLib.IO.Path.getFolder(resourceSaveInfo.filepath);

                    Landeria.CommonLib.IO.Path.createFolder(DirectoryName);
                   

                    //2、下载到本地文件

                    if (!Landeria.CommonLib.Net.Download.Download2File(resourceSaveInfo.resourceURL,
                                                         resourceSaveInfo.filepath)) {
                        return 0;
                    }

                    return 1;

                }


        }


        /// <summary>
        /// 打开数据源设置界面
        /// </summary>
        #region IDataSpider 成员
        public virtual void callSetting() {

            // Each derived plug-in must override this; the base version always throws.
            throw new Exception("callSetting应被子类重载。");



        }

        #endregion
    }
}
