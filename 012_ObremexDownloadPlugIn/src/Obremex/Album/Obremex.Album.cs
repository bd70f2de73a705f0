/*
 * Two spider modes turn a user's input into photo downloads for a crawler framework, and both
 * follow the same three overrides. getStartURL fills UserArgs and returns the first page.
 * getSpiderChildren turns a fetched page into child pages according to the level of its matched
 * drill rule. getResourceLink turns a final page into ResourceSaveInfo entries. QQGroup takes a
 * numeric group number, asks the user to log in through a dialog, computes a token from a session
 * cookie through a script function, and expands the group's albums into one child for each page of
 * 36 photos; Alibaba finds a member id on an album home page, fetches the album list as JSON and
 * emits one child per image number. Both modes keep state in UserArgs between calls, and QQGroup
 * also keeps it in its login fields, so getStartURL has to run before the other overrides.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using Landeria.CommonLib.Net;
using Landeria.CommonLib.Util;
using Landeria.CommonLib.IO;
using Landeria.CommonLib.App.Cryptography;
using Obremex.CommonLib.Net;
using Obremex.Download.Drill;
using Obremex.Download.PlugIn.Obremex.Tools;
using Obremex.Download.Gather;
using System.Web;
using System.Collections;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Obremex.Download.PlugIn.Obremex.Album
{
    /// <summary>
    /// UserArgs holds the group number at [0]. When the route lookup answers, it also holds that
    /// lookup's p, s and idcno values at [1], [2] and [3]; index 2 is the host of the anonymous
    /// photo-list URL.
    /// </summary>
    public class QQGroup : SpiderMode
    {
        #region 变量 & 常量 & 构造函数
        List<string> _listURL = new List<string>();
        /// <summary>
        /// Stays false until DoAlbumList completes a login and is never set back, so from then on
        /// DoPhotoList and getResourceLink read the logged-in JSON shapes (title, photos, burl)
        /// instead of the anonymous ones (name, pic, origin_url).
        /// </summary>
        bool isNeedLogined;
        /// <summary>
        /// The account number returned by the login dialog; DoPhotoList puts it into both the uin
        /// and hostUin parameters of each photo-page URL.
        /// </summary>
        string LoginedQQ = "";
        public QQGroup()
        {
            UserInputTip = "QQ群号：";
            Name = "Obremex.Album.QQGroup";
            // Resource downloads are set to use cookies and to run on one thread; the login fields
            // above are plain instance state that later calls read.
            DownloadUseCookie = true;
            IsForceSingleThread = true;
        }
        #endregion

        #region SpiderMode 成员

        public override bool CheckUserInput(string args)
        {
            if (String.IsNullOrEmpty(args))
            {
                return false;
            }
            // Accepts only all-digit input, because any run of non-digits makes the match succeed:
            // "123456" passes, while "123a" and "12 34" fail.
            return !Regex.Match(args, @"\D+").Success;
        }

        public override List<string> getStartURL(string args)
        {
            List<string> listRet = new List<string>();
            if (String.IsNullOrEmpty(args))
            {
                // Empty input gives no start URL and leaves UserArgs as it was.
                return listRet;
            }
            // UserArgs is rebuilt for each new input, so the indexes read elsewhere start again
            // from the group number at 0.
            this.UserArgs.Clear();
            this.UserArgs.Add(args);
            string url = string.Format(@"http://qun.qzone.qq.com/group#!/{0}/photo", args);
            listRet.Add(url);
            // The route lookup is keyed by the group number, and its answer becomes UserArgs[1] to
            // [3]; if it returns nothing, only the group number is kept and the start URL is still
            // returned.
            string routeUrl = string.Format(@"http://route.store.qq.com/GetRoute?UIN={0}&version=2", this.UserArgs[0]);
            string routeXml = WebRequestHelper.getStringDataFromUrl(routeUrl, "", null);
            if (!string.IsNullOrEmpty(routeXml))
            {
                XmlDocument routeXdRoot = new XmlDocument();
                // With no resolver, loading the XML does not fetch external DTDs or entities.
                routeXdRoot.XmlResolver = null;
                routeXdRoot.LoadXml(routeXml);
                // The default element names the child of data whose values apply: for a default
                // text of X, the paths read are /data/X/p and /data/X/s, and idcno is read
                // directly under data.
                XmlNode domainNode = routeXdRoot.SelectSingleNode("/data/domain/default");
                XmlNode pNode = routeXdRoot.SelectSingleNode("/data/" + domainNode.InnerText + "/p");
                this.UserArgs.Add(pNode.InnerText);
                XmlNode sNode = routeXdRoot.SelectSingleNode("/data/" + domainNode.InnerText + "/s");
                this.UserArgs.Add(sNode.InnerText);
                XmlNode idcNode = routeXdRoot.SelectSingleNode("/data/idcno");
                this.UserArgs.Add(idcNode.InnerText);
            }
            return listRet;
        }

        public override List<SpiderObject> getSpiderChildren(SpiderObject spider)
        {
            List<SpiderObject> listSubSpiderRet = new List<SpiderObject>();
            // The matched drill rule is cached on the spider, so later calls for the same page
            // skip the match; a page that matches no rule yields nothing.
            if (spider.regex == null)
            {
                spider.regex = SpiderDrillRule.MatchRegex(spider, SpiderMatchs);
            }
            if (spider.regex == null)
            {
                return listSubSpiderRet;
            }
            Hashtable hashSpiderListRet = new Hashtable();
            switch (spider.regex.Level)
            {
                // Level 0, the group page, runs the login and yields every photo page at once.
                // Level-1 photo pages have no children; their photos come from getResourceLink
                // instead.
                case 0:
                    listSubSpiderRet = DoAlbumList(spider);
                    break;
                case 1:
                    break;
            }
            return listSubSpiderRet;
        }

        public override List<ResourceSaveInfo> getResourceLink(SpiderObject spider)
        {
            if (spider.regex == null)
            {
                spider.regex = SpiderDrillRule.MatchRegex(spider, SpiderMatchs);
            }
            if (spider.regex == null)
            {
                return new List<ResourceSaveInfo>();
            }
            List<ResourceSaveInfo> listResourceRet = new List<ResourceSaveInfo>();
            // The reply is JSONP, and only the text between _Callback( and ); is parsed as JSON.
            string jStr = StringHelper.getBlockContent(spider.content, @"_Callback(", @");");
            JObject jRoot = JObject.Parse(jStr);
            if (jRoot != null)
            {
                JObject jBody = jRoot["data"] as JObject;
                if (jBody != null)
                {
                    JArray jPhotos;
                    // The array and URL keys depend on which request produced the page: logged-in
                    // photo pages use photos and burl, while anonymous ones use pic and
                    // origin_url.
                    if (isNeedLogined)
                    {
                        jPhotos = jBody["photos"] as JArray;
                    }
                    else
                    {
                        jPhotos = jBody["pic"] as JArray;
                    }
                    if (jPhotos != null)
                    {
                        for (int i = 0; i < jPhotos.Count; i++)
                        {
                            JObject jPhoto = jPhotos[i] as JObject;
                            if (jPhoto == null)
                            {
                                // A malformed entry is skipped; the photos after it are still read.
                                continue;
                            }
                            JValue jUrl;
                            if (isNeedLogined)
                            {
                                jUrl = jPhoto["burl"] as JValue;
                            }
                            else
                            {
                                jUrl = jPhoto["origin_url"] as JValue;
                            }
                            if (jUrl == null)
                            {
                                continue;
                            }
                            string url = jUrl.Value as string;
                            if (String.IsNullOrEmpty(url))
                            {
                                continue;
                            }
                            JValue jName = jPhoto["name"] as JValue;
                            if (jName == null)
                            {
                                continue;
                            }
                            string name = jName.Value as string;
                            if (String.IsNullOrEmpty(name))
                            {
                                continue;
                            }

                            //文件名处理
                            //文件重命名
                            int count = 1;
                            // Names are made unique only within this page. expand1 is the page
                            // index that DoPhotoList set, so the same name on two pages already
                            // differs. For three photos named a on page 0 the results are a_0,
                            // a_0(1) and a_0(2); after each rename the list is scanned again until
                            // nothing matches.
                            string filename = name + "_" + spider.expand1;
                            bool hasDump = true;
                            while (hasDump)
                            {
                                hasDump = false;
                                foreach (ResourceSaveInfo item in listResourceRet)
                                {
                                    if (item.name == filename)
                                    {
                                        filename = name + "_" + spider.expand1 + "(" + count + ")";
                                        count++;
                                        hasDump = true;
                                        break;
                                    }
                                }
                            }

                            ResourceSaveInfo resource = new ResourceSaveInfo();
                            resource.name = filename;
                            if (isNeedLogined)
                            {
                                resource.resourceURL = url + @".jpg";
                            }
                            else
                            {
                                resource.resourceURL = url + @".jpg";
                            }
                            // Level 2 places these entries below the level-1 photo pages. The page
                            // URL and photo name are recorded before getResourceSaveInfo returns
                            // the entry that is collected.
                            resource.level = 2;
                            resource.contentTitle = name;
                            resource.contentURL = spider.url;
                            resource = getResourceSaveInfo(spider, resource, true);
                            listResourceRet.Add(resource);
                        }
                    }
                }
            }
            return listResourceRet;
        }

        public override void callSetting()
        {

        }

        #endregion
        #region 特殊的抓取处理

        /// <summary>
        /// 登录组相册首页
        /// </summary>
        List<SpiderObject> DoAlbumList(SpiderObject spider)
        {
            // Runs the whole logged-in path for the group page: a modal login, a token from the
            // session cookie, a lookup of the group name, and then one album-list request whose
            // body DoPhotoList expands into photo-page children. A cancelled dialog shows a
            // message and gives no children, and isNeedLogined stays false.
            List<SpiderObject> listSubSpiderRet = new List<SpiderObject>();

            string url = "";
            QQLoginForm QQForm = new QQLoginForm();
            QQForm.HostQQ = this.UserArgs[0];
            QQForm.ReturnUrl = string.Format(@"http://qun.qzone.qq.com/group#!/{0}/photo", this.UserArgs[0]);
            //验证QQ
            if (QQForm.ShowDialog() == DialogResult.OK)
            {
                string gtkKey = "";
                // The skey cookie is read from the shared download cookie container after the
                // dialog closes; the first cookie with that name is used.
                CookieCollection cookies = Landeria.CommonLib.Net.Download.Instance.mCC.GetCookies(new System.Uri("http://qq.com"));
                foreach (Cookie item in cookies)
                {
                    if (item.Name == "skey")
                    {
                        gtkKey = item.Value;
                        break;
                    }
                }
                // getGTK runs in the script engine with the cookie value as its only argument. Its
                // result fills the g_tk parameter of the member, album-list and photo-page
                // requests.
                object[] parm = { gtkKey };
                //gtk加密字段
                object gtk = JSPManager.Instance.MSScriptControl.Run("getGTK", ref parm);
                string getMasterUsePageUrl = string.Format(@"http://qun.qzone.qq.com/cgi-bin/get_group_member?callbackFun=_GroupMember&uin={0}&groupid={1}&neednum=1&r=0.24927359598888077&g_tk={2}", QQForm.LoginedQQ, this.UserArgs[0], gtk);
                // The member endpoint is used only for group_name. If any level of its JSONP reply
                // is missing, the walk stops and yields no children.
                string getMasterResp = Landeria.CommonLib.Net.Download.Instance.getStringDataFromUrl(getMasterUsePageUrl, "",Encoding.UTF8,20 * 1000);
                string getMasterJStr = StringHelper.getBlockContent(getMasterResp, @"_Callback(", @");");
                JObject getMasterJRoot = JObject.Parse(getMasterJStr);
                if (getMasterJRoot == null)
                {
                    return listSubSpiderRet;
                }
                JObject jgetMasterBody = getMasterJRoot["data"] as JObject;
                if (jgetMasterBody == null)
                {
                    return listSubSpiderRet;
                }
                JValue jGroupName = jgetMasterBody["group_name"] as JValue;
                if (jGroupName == null)
                {
                    return listSubSpiderRet;
                }
                string groupName = jGroupName.Value.ToString();
                // spider.number is set to the group name; each child that DoPhotoList creates
                // carries its own album name instead.
                spider.number = groupName;


                url = @"http://u.photo.qq.com/cgi-bin/upp/qun_list_album_v2?g_tk={3}&callback=shine0_Callback&t=410750301&qunId={1}&uin={2}&start=0&num=36&getMemberRole=1&format=jsonp&platform=qzone&inCharset=utf-8&outCharset=utf-8&source=qzone&callbackFun=shine0&_=1389406986084";
                // The template uses only placeholders 1 to 3; position 0 is left empty.
                url = string.Format(url, "", this.UserArgs[0], QQForm.LoginedQQ, gtk);
                // These two fields are set only once the token and album-list URL are ready. The
                // flag switches every later parse to the logged-in JSON shapes.
                LoginedQQ = QQForm.LoginedQQ;
                isNeedLogined = true;
            }
            else
            {
                MessageBox.Show("未获得授权，下载程序无法继续工作");
                return listSubSpiderRet;
            }
            // Fetched through the same downloader, with the same 20 * 1000 timeout argument and
            // UTF-8 encoding as the member request.
            string content = Landeria.CommonLib.Net.Download.Instance.getStringDataFromUrl(url, "", Encoding.UTF8, 20 * 1000);
            listSubSpiderRet = DoPhotoList(spider, content);
            return listSubSpiderRet;
        }

        /// <summary>
        /// 登录组相片列表
        /// </summary>
        List<SpiderObject> DoPhotoList(SpiderObject spider, string content)
        {
            // Turns an album-list JSONP body into child spiders. The anonymous shape gives one
            // child per album, the logged-in shape gives one child per page of 36 photos, and each
            // child's number carries its album name.
            List<SpiderObject> listSubSpiderRet = new List<SpiderObject>();
            if (!isNeedLogined)
            {
                string jStr = StringHelper.getBlockContent(content, @"_Callback(", @");");
                JObject jRoot = JObject.Parse(jStr);
                if (jRoot == null)
                {
                    return listSubSpiderRet;
                }
                JObject jBody = jRoot["data"] as JObject;
                if (jBody == null)
                {
                    return listSubSpiderRet;
                }
                JArray jAlbums = jBody["album"] as JArray;
                if (jAlbums == null)
                {
                    return listSubSpiderRet;
                }
                for (int i = 0; i < jAlbums.Count; i++)
                {
                    // In this branch the first album that is not an object, or that lacks an id or
                    // name, ends the loop, so the albums after it are not listed.
                    JObject jAlbum = jAlbums[i] as JObject;
                    if (jAlbum == null)
                    {
                        break;
                    }
                    JValue jAlbumId = jAlbum["id"] as JValue;
                    if (jAlbumId == null)
                    {
                        break;
                    }
                    string album_id = jAlbumId.Value as string;
                    if (String.IsNullOrEmpty(album_id))
                    {
                        break;
                    }
                    // The host is UserArgs[2], the s value that getStartURL read from the route
                    // lookup.
                    string url = string.Format(@"http://{2}/fcgi-bin/fcg_list_photo_v2?inCharset=gbk&outCharset=gbk&hostUin={0}&notice=0&callbackFun=&format=jsonp&plat=qzone&source=qzone&appid=4&uin=0&albumid={1}&t=0.9763213575351983&g_tk=5381", this.UserArgs[0], album_id, this.UserArgs[2]);

                    JValue jAlbumName = jAlbum["name"] as JValue;
                    if (jAlbumName == null)
                    {
                        break;
                    }
                    string albumName = jAlbumName.Value as string;
                    if (String.IsNullOrEmpty(albumName))
                    {
                        break;
                    }
                    // The MD5 of the URL is the key passed to createChild along with the URL.
                    string hash = MD5.Encrypt(url);
                    SpiderObject subSpider = SpiderObject.createChild(spider, url, hash);
                    subSpider.number = albumName;
                    listSubSpiderRet.Add(subSpider);
                }
            }
            else
            {
                string jStr = StringHelper.getBlockContent(content, @"_Callback(", @");");
                JObject jRoot = JObject.Parse(jStr);
                if (jRoot == null)
                {
                    return listSubSpiderRet;
                }
                JObject jBody = jRoot["data"] as JObject;
                if (jBody == null)
                {
                    return listSubSpiderRet;
                }
                JArray jAlbums = jBody["album"] as JArray;
                if (jAlbums == null)
                {
                    return listSubSpiderRet;
                }
                string gtkKey = "";
                CookieCollection cookies = Landeria.CommonLib.Net.Download.Instance.mCC.GetCookies(new System.Uri("http://qq.com"));
                foreach (Cookie item in cookies)
                {
                    if (item.Name == "skey")
                    {
                        gtkKey = item.Value;
                        break;
                    }
                }
                // A token is computed again from the current skey cookie, in the same way as in
                // DoAlbumList, for the photo-page URLs below.
                object[] parm = { gtkKey };
                //gtk加密字段
                object gtk = JSPManager.Instance.MSScriptControl.Run("getGTK", ref parm);
                for (int i = 0; i < jAlbums.Count; i++)
                {
                    // An album lacking a field is skipped; the albums after it are still read.
                    JObject jAlbum = jAlbums[i] as JObject;
                    if (jAlbum == null)
                    {
                        continue;
                    }
                    JValue jAlbumId = jAlbum["id"] as JValue;
                    if (jAlbumId == null)
                    {
                        continue;
                    }
                    string album_id = jAlbumId.Value as string;
                    if (String.IsNullOrEmpty(album_id))
                    {
                        continue;
                    }
                    JValue jAlbumName = jAlbum["title"] as JValue;
                    if (jAlbumName == null)
                    {
                        continue;
                    }
                    string albumName = jAlbumName.Value as string;
                    if (String.IsNullOrEmpty(albumName))
                    {
                        continue;
                    }
                    // Each album's pages differ only in album id and start; qunId and both uin
                    // values come from UserArgs[0] and LoginedQQ.
                    string photoListUrlFormat = @"http://u.photo.qq.com/cgi-bin/upp/qun_list_photo_v2?g_tk={4}&callback=shine1_Callback&t=922480059&qunId={1}&albumId={2}&uin={3}&start={6}&num=36&getCommentCnt=0&getMemberRole=1&hostUin={3}&getalbum=0&format=jsonp&platform=qzone&inCharset=utf-8&outCharset=utf-8&source=qzone&callbackFun=shine1&_=1389410005719";
                    JValue jcount = jAlbum["photocnt"] as JValue;
                    if (jcount == null)
                    {
                        continue;
                    }
                    // The cast needs photocnt stored as a JSON integer, which Json.NET holds as a
                    // boxed long.
                    long count = (long)jcount.Value;
                    long start = 0;
                    // Creates one child per page of 36 photos, with start rising by 36. For a
                    // photocnt of 50, 50 / 36 is 1, so j runs 0 and 1 with start 0 and 36. expand1
                    // keeps j so that getResourceLink can tell apart names from different pages.
                    for (long j = 0; j <= count / 36; j++)
                    {
                        // The template uses only placeholders 1 to 4 and 6. Positions 0 and 5 are
                        // left empty so that start lands at index 6.
                        string url = string.Format(photoListUrlFormat, "", this.UserArgs[0], album_id, LoginedQQ, gtk, "", start);
                        string hash = MD5.Encrypt(url);
                        SpiderObject subSpider = SpiderObject.createChild(spider, url, hash);
                        subSpider.number = albumName;
                        subSpider.expand1 = j.ToString();
                        listSubSpiderRet.Add(subSpider);
                        start = start + 36;
                    }
                }
            }
            return listSubSpiderRet;
        }
        #endregion
    }

    /// <summary>
    /// UserArgs holds the site domain at [0], the member id at [1] once a level-0 page has been
    /// read, and then the spider number appended by each level-0 expansion.
    /// </summary>
    public class Alibaba : SpiderMode
    {
        #region 变量 & 常量 & 构造函数
        List<string> _listURL = new List<string>();
        public Alibaba()
        {
            UserInputTip = "相册首页：";
            Name = "Obremex.Album.Alibaba";
        }
        #endregion

        #region SpiderMode 成员

        public override bool CheckUserInput(string args)
        {
            if (String.IsNullOrEmpty(args))
            {
                return false;
            }
            // Input is accepted only if it matches one of the mode's drill rules, the same rules
            // that later decide the level of each page.
            return SpiderDrillRule.IsMatched(args, SpiderMatchs);
        }

        public override List<string> getStartURL(string args)
        {
            List<string> listRet = new List<string>();
            if (String.IsNullOrEmpty(args))
            {
                return listRet;
            }
            this.UserArgs.Clear();
            // Only the domain of the input is kept here; the start URLs themselves come from the
            // base implementation.
            string domain = Landeria.CommonLib.Net.Uri.getDomain(args);
            this.UserArgs.Add(domain);
            return base.getStartURL(args);
        }

        public override List<SpiderObject> getSpiderChildren(SpiderObject spider)
        {
            List<SpiderObject> listSubSpiderRet = new List<SpiderObject>();
            if (spider.regex == null)
            {
                spider.regex = SpiderDrillRule.MatchRegex(spider, SpiderMatchs);
            }
            if (spider.regex == null)
            {
                return listSubSpiderRet;
            }
            Hashtable hashSpiderListRet = new Hashtable();
            switch (spider.regex.Level)
            {
                case 0:
                    string member_id = "";
                    bool addB2BPrefix = false;
                    // The member id is searched first with the rule's Expand1 pattern and then
                    // with Expand2. The b2b- prefix is added only when Expand1 matched while
                    // UserArgs still held just the domain.
                    Match m = Regex.Match(spider.content, spider.regex.Expand1);
                    if (m.Success)
                    {
                        member_id = m.Value;
                        // The id is stored only once; a later level-0 page reuses UserArgs[1] even
                        // if its own match differs, and it gets no prefix.
                        if (this.UserArgs.Count == 1)
                        {
                            this.UserArgs.Add(member_id);
                            addB2BPrefix = true;
                        }
                    }
                    else
                    {
                        m = Regex.Match(spider.content, spider.regex.Expand2);
                        if (m.Success)
                        {
                            member_id = m.Value;
                            if (this.UserArgs.Count == 1)
                            {
                                this.UserArgs.Add(member_id);
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(member_id))
                    {
                        // start=1 and end=999 ask for the albums in one request. The reply is a
                        // script assignment that level 1 unwraps.
                        string url = string.Format(@"http://picman.1688.com/open/ajax/RecommendAlbumDetailList.json?memberId={0}&jsResponseDataName=albumList&hasAlbums=true&start=1&end=999"
                            , (addB2BPrefix ? "b2b-" : "") + this.UserArgs[1]);
                        string hash = MD5.Encrypt(url);
                        SpiderObject subSpider = SpiderObject.createChild(spider, url, hash);
                        subSpider.number = spider.number;
                        this.UserArgs.Add(spider.number);
                        listSubSpiderRet.Add(subSpider);
                    }
                    break;
                case 1:
                    // The reply assigns its data to albumList=, and removing that text leaves the
                    // JSON object to parse.
                    string jStr = spider.content.Replace(@"albumList=", "");
                    JObject jRoot = JObject.Parse(jStr);
                    if (jRoot != null)
                    {
                        JObject dataList = jRoot["dataList"] as JObject;
                        if (dataList != null)
                        {
                            JArray albums = dataList["albums"] as JArray;
                            if (albums != null)
                            {
                                for (int i = 0; i < albums.Count; i++)
                                {
                                    JObject album = albums[i] as JObject;
                                    // The first album that is not an object, or that lacks an id,
                                    // title or count, ends the loop, and later albums are left
                                    // out.
                                    if (album == null)
                                    {
                                        break;
                                    }
                                    JValue aId = album["id"] as JValue;
                                    if (aId == null)
                                    {
                                        break;
                                    }
                                    // Both id and count are cast straight to long, so they must
                                    // arrive as JSON integers.
                                    long id = (long)aId.Value;
                                    JValue aTitle = album["title"] as JValue;
                                    if (aTitle == null)
                                    {
                                        break;
                                    }
                                    string title = aTitle.Value as string;
                                    if (String.IsNullOrEmpty(title))
                                    {
                                        break;
                                    }
                                    JValue acount = album["count"] as JValue;
                                    if (acount == null)
                                    {
                                        break;
                                    }
                                    long count = (long)acount.Value;
                                    // Creates one child per image on the domain in UserArgs[0]. A
                                    // count of 3 gives imageNum 1, 2 and 3, and each child carries
                                    // the album title in number and the image number in expand1.
                                    for (long j = 1; j <= count; j++)
                                    {
                                        string url = string.Format(@"http://{0}/page/albumdetail_{1}.htm?imageNum={2}", this.UserArgs[0], id, j);
                                        string hash = MD5.Encrypt(url);
                                        SpiderObject subSpider = SpiderObject.createChild(spider, url, hash);
                                        subSpider.number = title;
                                        subSpider.expand1 = j.ToString();
                                        listSubSpiderRet.Add(subSpider);
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
            return listSubSpiderRet;
        }

        public override List<ResourceSaveInfo> getResourceLink(SpiderObject spider)
        {
            //资源链接规则
            if (spider.regex == null)
            {
                // The drill rule is matched once and cached; a page with no matching rule yields
                // no resources.
                spider.regex = SpiderDrillRule.MatchRegex(spider, SpiderMatchs);
            }
            if (spider.regex == null)
            {
                return new List<ResourceSaveInfo>();
            }
            List<ResourceSaveInfo> listRet = new List<ResourceSaveInfo>();
            // The base implementation builds the entries, and only their file paths are rewritten
            // here.
            listRet = base.getResourceLink(spider);
            foreach (ResourceSaveInfo item in listRet)
            {
                string filename_ext = Landeria.CommonLib.IO.Path.getExtName(item.filepath);
                string filename_nomal = Landeria.CommonLib.IO.Path.getFileName(item.filepath);
                // The directory is what precedes the bare name and extension, whatever they
                // contain.
                string savepath = item.filepath.Substring(0, item.filepath.Length - filename_nomal.Length - filename_ext.Length);
                // Each file moves into a folder named after the album title, with the image number
                // in brackets. For a name pic, an extension .jpg, a directory out\, a title Red
                // and an expand1 of 4, the path becomes out\Red\pic(4).jpg.
                item.filepath = string.Format(@"{0}{1}\{2}({3}){4}", savepath, ToFolderName(spider.number), filename_nomal, spider.expand1, filename_ext);
            }
            return listRet;
        }

        /// <summary>
        /// Makes an album title usable as a folder name: each character in
        /// Path.GetInvalidFileNameChars becomes _, and a result made only of dots and spaces also
        /// has its dots replaced, so ".." becomes "__". Null or empty input is returned as it is.
        /// </summary>
        private static string ToFolderName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return name;
            }
            StringBuilder sb = new StringBuilder(name);
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                sb.Replace(c, '_');
            }
            string folder = sb.ToString();
            if (folder.Trim('.', ' ').Length == 0)
            {
                folder = folder.Replace('.', '_');
            }
            return folder;
        }

        public override void callSetting()
        {

        }

        #endregion
    }
}
