/*
 * Downloads the photos in a QQ Zone user's albums, as a SpiderMode plug-in. getStartURL queries a
 * route service for the QQ number and stores the number and three server values in UserArgs, which
 * later steps read by position. On the level-0 start page, getSpiderChildren calls DoAlbumList,
 * which asks the user to log in or answer a question and then fetches the album list. DoPhotoList
 * turns that list into one child request for each 500-photo page of each album. getResourceLink
 * turns each page's JSONP photo list into save entries. The isNeedLogined flag, set during album
 * listing, decides which JSON field names getResourceLink reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obremex.Download.Drill;
using Obremex.Download.Gather;
using System.Text.RegularExpressions;
using Obremex.CommonLib.Net;
using Landeria.CommonLib.Net;
using System.Xml;
using System.Windows.Forms;
using Landeria.CommonLib.App.Cryptography;
using Obremex.Download.PlugIn.Obremex.Tools;
using Newtonsoft.Json.Linq;
using System.Web;
using Landeria.CommonLib.Util;
using Uri = System.Uri;

namespace Obremex.Download.PlugIn.Obremex.Album
{
    /// <summary>
    /// Keeps per-run state in instance fields, so getStartURL, getSpiderChildren and
    /// getResourceLink must run on the same instance and in that order.
    /// </summary>
    public class QQSpaceEx : SpiderMode
    {
        /// <summary>
        /// Read by getResourceLink to choose photoList/url over pic/origin_url; DoPhotoList sets it
        /// to true every time it runs, so after any album listing the logged-in field names are
        /// used.
        /// </summary>
        private bool isNeedLogined = false;

        private List<String> _listURL = new List<String>(); //正在请求的页面列表

        /// <summary>
        /// QQ number of the account signed in through the login form; it is set only when the login
        /// succeeds, and it is sent as uin in every photo-page URL.
        /// </summary>
        private String LoginedQQ = "";

        public QQSpaceEx()
        {
            UserInputTip = "QQ号码：";
            Name = "Obremex.Album.QQSpace";
            // Downloads carry the session cookies and run on a single thread.
            DownloadUseCookie = true;
            IsForceSingleThread = true;
        }

        //扫描模式
        public override bool CheckUserInput(String args)
        {
            if (String.IsNullOrEmpty(args))
            {
                return false;
            }
            // Accepts only strings made entirely of digits: "12345" passes, while "12a45" fails
            // because \D+ matches "a".
            return !Regex.Match(args, "\\D+").Success;
        }

        //起点地址
        public override List<String> getStartURL(String args)
        {
            List<String> listStr = new List<String>();
            if (String.IsNullOrEmpty(args))
            {
                return listStr;
            }
            // UserArgs is rebuilt by position: [0] is the QQ number, then [1] the p domain, [2]
            // the s domain and [3] the idcno value from the route reply; DoAlbumList and
            // DoPhotoList index these positions directly.
            UserArgs.Clear();
            UserArgs.Add(args);
            String startUrl = String.Format("http://user.qzone.qq.com/{0}/photo/", args);
            listStr.Add(startUrl);

            // The route service answers with XML that names the servers for this QQ number.
            String urlHostQQ = String.Format("http://route.store.qq.com/GetRoute?UIN={0}&version=2", UserArgs[0]);
            String cntHostQQ = WebRequestHelper.getStringDataFromUrl(urlHostQQ);
            // When the route reply is empty, only the QQ number is stored in UserArgs.
            if (!String.IsNullOrEmpty(cntHostQQ))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(cntHostQQ);
                // The text of domain/default names the element whose p and s children hold the
                // hosts, so it is read first and spliced into the next two paths.
                XmlNode nodeDefault = doc.SelectSingleNode("/data/domain/default");
                XmlNode nodePDomain = doc.SelectSingleNode("/data/" + nodeDefault.InnerText + "/p");
                UserArgs.Add(nodePDomain.InnerText);
                XmlNode nodeSDomain = doc.SelectSingleNode("/data/" + nodeDefault.InnerText + "/s");
                UserArgs.Add(nodeSDomain.InnerText);
                XmlNode nodeIDCno = doc.SelectSingleNode("/data/idcno");
                UserArgs.Add(nodeIDCno.InnerText);
            }

            return listStr;   
        }

        //获取url中的子URL
        public override List<SpiderObject> getSpiderChildren(SpiderObject spider)
        {
            List<SpiderObject> spiders = new List<SpiderObject>();

            // The matched rule is cached on the spider, so later calls skip matching; if no rule
            // matches, the result is an empty list.
            if (spider.regex == null)
            {
                spider.regex = SpiderDrillRule.MatchRegex(spider, SpiderMatchs);
            }

            if (spider.regex == null)
            {
                return spiders;
            }

            // Only level-0 pages produce children here; every other level returns an empty list,
            // and its pictures come from getResourceLink.
            switch (spider.regex.Level)
            {
                case 0:
                    spiders = DoAlbumList(spider);
                    break;
                case 1:
                    break;
                default:
                    break;
            } 

            return spiders;
        }

        //获取对象中的资源文件地址+资源保存地址+资源内容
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

            List<ResourceSaveInfo> weblink = new List<ResourceSaveInfo>();
            // The reply is JSONP, so the JSON object is taken from between "_Callback(" and ");".
            // JObject.Parse throws if that text is not valid JSON.
            string jsonObjStr = spider.content.getBlockContent("_Callback(", ");");
            JObject jsonObj = JObject.Parse(jsonObjStr);
            if (jsonObj != null)
            {
                JObject jobjData = jsonObj["data"] as JObject;
                if (jobjData != null)
                {
                    // The field names depend on isNeedLogined: photoList entries with url, or pic
                    // entries with origin_url.
                    JArray jaPic = (isNeedLogined ? jobjData["photoList"] : jobjData["pic"]) as JArray;
                    if (jaPic != null)
                    {
                        for (int i = 0; i < jaPic.Count; i++)
                        {
                            JObject jobjPic = jaPic[i] as JObject;
                            if (jobjPic == null)
                            {
                                // The loop stops at the first entry that is not an object or lacks
                                // a non-empty url or name, so every picture after it on this page
                                // is dropped.
                                break;
                            }
                            JValue jvUrl = jobjPic[isNeedLogined ? "url" : "origin_url"] as JValue;
                            if (jvUrl == null)
                            {
                                break;
                            }
                            string url = jvUrl.Value as string;
                            if (String.IsNullOrEmpty(url))
                            {
                                break;
                            }
                            JValue jvName = jobjPic["name"] as JValue;
                            if (jvName == null)
                            {
                                break;
                            }
                            string name = jvName.Value as string;
                            if (String.IsNullOrEmpty(name))
                            {
                                break;
                            }

                            // Names are made unique within this page's list. Two pictures named a
                            // on page 0 become a_0 and a_0(1). A third first collides with a_0,
                            // then with a_0(1), and becomes a_0(2), because index keeps counting
                            // across passes.
                            int index = 1;
                            string saveName = name + "_" + spider.expand1;
                            bool isRepeated = true;
                            while (isRepeated)
                            {
                                isRepeated = false;
                                foreach (ResourceSaveInfo info in weblink)
                                {
                                    if (info.name == saveName)
                                    {
                                        saveName = name + "_" + spider.expand1 + "(" + index.ToString() + ")";
                                        index++;
                                        isRepeated = true;
                                        break;
                                    }
                                }
                            }

                            ResourceSaveInfo saveInfo = new ResourceSaveInfo();
                            saveInfo.name = saveName;
                            // ".jpg" is appended to the URL exactly as the service returned it.
                            saveInfo.resourceURL = url + ".jpg";
                            saveInfo.level = 2;
                            saveInfo.contentTitle = name;
                            saveInfo.contentURL = spider.url;

                            // The object returned by getResourceSaveInfo, not the one built above,
                            // is what gets added to the list.
                            saveInfo = getResourceSaveInfo(spider, saveInfo, true);

                            weblink.Add(saveInfo);
                        }
                    }
                }
            }

            return weblink;
        }

        public override void callSetting()
        { }
        /// <summary>
        /// 相册列表
        /// </summary>
        /// <param name="spider"></param>
        /// <returns></returns>
        private List<SpiderObject> DoAlbumList(SpiderObject spider)
        {
            List<SpiderObject> listSpiders = new List<SpiderObject>();

            // Only a start page containing answer_form leads to the question dialog; every other
            // page, with or without no_login, takes the login path.
            QQAuthenticationMode mode = QQAuthenticationMode.None;
            string strFlagQuestion = "answer_form";
            string strFlagNoLogin = "no_login";
            // This plain album-list URL, on host UserArgs[1], is used only after the question
            // dialog; a successful login replaces it.
            string strUrlAlbumHeader = String.Format("http://{0}/fcgi-bin/fcg_list_album_v2?inCharset=gbk&outCharset=gbk&hostUin={1}", UserArgs[1], UserArgs[0]);
            if (spider.content.Contains(strFlagQuestion))
            {
                mode = QQAuthenticationMode.Question;
            }
            else if (spider.content.Contains(strFlagNoLogin))
            {
                mode = QQAuthenticationMode.Login;
            }
            else
            {
                mode = QQAuthenticationMode.Login;
            }

            switch (mode)
            {
                case QQAuthenticationMode.Question:
                    QQQuestionForm formQuestion = new QQQuestionForm();
                    formQuestion.QQ = UserArgs[0];
                    // Cancelling either dialog shows a message and returns no children, so nothing
                    // of this user is crawled.
                    if (formQuestion.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        MessageBox.Show("未获得授权，下载程序无法继续工作");
                        return listSpiders;
                    }
                    break;

                case QQAuthenticationMode.Login:
                    QQLoginForm formLogin = new QQLoginForm();
                    formLogin.HostQQ = UserArgs[0];
                    formLogin.ReturnUrl = String.Format("http://user.qzone.qq.com/{0}/photo/", UserArgs[0]);
                    if (formLogin.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        String skey = "";
                        // The skey cookie for qq.com is read from the shared download cookie
                        // container after the login form closes; if no such cookie exists, skey
                        // stays empty.
                        foreach (System.Net.Cookie ck in Landeria.CommonLib.Net.Download.Instance.mCC.GetCookies(new Uri("http://qq.com")))
                        {
                            if (ck.Name == "skey")
                            {
                                skey = ck.Value;
                                break;
                            }
                        }

                        object[] oa = new object[1];
                        oa[0] = skey;
                        // The script function getGTK turns skey into the g_tk value sent with the
                        // album request; the argument array is passed by ref, as the script
                        // control's Run method takes it.
                        object gtk = JSPManager.Instance.MSScriptControl.Run("getGTK", ref oa);
                        // The logged-in list URL adds the signed-in account as uin and the g_tk
                        // token, and requests JSONP output.
                        strUrlAlbumHeader = String.Format("http://{0}/fcgi-bin/fcg_list_album_v2?inCharset=gbk&outCharset=gbk&hostUin={1}&notice=0&callbackFun=&format=jsonp&plat=qzone&source=qzone&appid=4&uin={2}&filter=1&handset=4&t=0.5242460664701616&g_tk={3}", UserArgs[1], UserArgs[0], formLogin.LoginedQQ, gtk);
                        LoginedQQ = formLogin.LoginedQQ;
                        isNeedLogined = true;
                    }
                    else
                    {
                        MessageBox.Show("未获得授权，下载程序无法继续工作");
                        return listSpiders;
                    }
                    break;
            }

            // Read as GBK, the output charset requested in the URL. The timeout is 20 seconds.
            string content = Landeria.CommonLib.Net.Download.Instance.getStringDataFromUrl(strUrlAlbumHeader, "", Encoding.GetEncoding("GBK"), 20000);
            // The album list text, fetched in whichever mode applied, is parsed by DoPhotoList
            // into page requests.
            listSpiders = DoPhotoList(spider, content);

            return listSpiders;
        }

        /// <summary>
        /// 图片列表
        /// </summary>
        /// <param name="spider"></param>
        /// <returns></returns>
        private List<SpiderObject> DoPhotoList(SpiderObject spider, string content)
        {
            List<SpiderObject> listSpiders = new List<SpiderObject>();
            // This is set unconditionally, so getResourceLink reads the photoList/url layout even
            // after the question path.
            isNeedLogined = true;

            // The same JSONP unwrapping as in getResourceLink applies; a reply without data or
            // album yields no children.
            string jsonObjStr = content.getBlockContent("_Callback(", ");");
            JObject jsonObj = JObject.Parse(jsonObjStr);
            if (jsonObj == null)
            {
                return listSpiders;
            }

            JObject jobjData = jsonObj["data"] as JObject;
            if (jobjData == null)
            {
                return listSpiders;
            }

            JArray jaAlbum = jobjData["album"] as JArray;
            if (jaAlbum == null)
            {
                return listSpiders;
            }

            // g_tk is computed once here and reused in every page URL; with no skey cookie, an
            // empty string is passed to getGTK.
            String skey = "";
            foreach (System.Net.Cookie ck in Landeria.CommonLib.Net.Download.Instance.mCC.GetCookies(new Uri("http://qq.com")))
            {
                if (ck.Name == "skey")
                {
                    skey = ck.Value;
                    break;
                }
            }

            object[] oa = new object[1];
            oa[0] = skey;
            object gtk = JSPManager.Instance.MSScriptControl.Run("getGTK", ref oa);

            for (int i = 0; i < jaAlbum.Count; i++)
            {
                JObject jobjAlbum = jaAlbum[i] as JObject;
                if (jobjAlbum == null)
                {
                    // As in the photo loop, the first malformed album ends the whole scan, so the
                    // albums after it are not listed.
                    break;
                }

                JValue jvId = jobjAlbum["id"] as JValue;
                if (jvId == null)
                {
                    break;
                }
                string id = jvId.Value as string;
                if (String.IsNullOrEmpty(id))
                {
                    break;
                }

                JValue jvName = jobjAlbum["name"] as JValue;
                if (jvName == null)
                {
                    break;
                }
                string name = jvName.Value as string;
                if (String.IsNullOrEmpty(name))
                {
                    break;
                }
                JValue jvTotal = jobjAlbum["total"] as JValue;
                if (jvTotal == null)
                {
                    break;
                }
                // Json.NET stores JSON integers as Int64, so these unboxing casts need total and
                // priv to be integer tokens; a string or floating-point value throws
                // InvalidCastException.
                long total = (long)jvTotal.Value;
                JValue jvPriv = jobjAlbum["priv"] as JValue;
                if (jvPriv == null)
                {
                    break;
                }
                long priv = (long)jvPriv.Value;

                // The question field is optional. If it is missing, question stays empty; if it is
                // not a string, question becomes null.
                JValue jvQuestion = jobjAlbum["question"] as JValue;
                string question = "";
                if (jvQuestion != null)
                {
                    question = jvQuestion.Value as string;
                }

                long pageStart = 0;
                // A guarded album's question is asked once, before its first page.
                QQQuestionForm4Album formQuestion = null;
                // Requests one page per 500 photos, counting j from 0 to total/500 inclusive. A
                // total of 1200 gives k = 2 and pages at pageStart 0, 500 and 1000. A total of
                // 1000 also gives three pages, the last one starting at 1000.
                for (long k = total / 500, j = 0; j <= k; j++)
                {
                    // This default URL is used for every priv value other than 5 and 1; it reads
                    // photos from host UserArgs[2] and sends UserArgs[3] as idcNum.
                    string url = String.Format("http://{0}/fcgi-bin/cgi_list_photo?g_tk={4}&callback=shine0_Callback&t=165516842&mode=0&idcNum={5}&hostUin={1}&topicId={2}&noTopic=0&uin={3}&pageStart={6}&pageNum=500&singleurl=1&notice=0&appid=4&inCharset=gbk&outCharset=gbk&source=qzone&plat=qzone&outstyle=json&format=jsonp&json_esc=1&callbackFun=shine0&_=1387934357745",
                       UserArgs[2],
                       UserArgs[0],
                       id,
                       LoginedQQ,
                       gtk,
                       UserArgs[3],
                       pageStart);

                    // For an album with priv 5, the URL carries the URL-encoded question and the
                    // upper-cased MD5 output of the user's answer.
                    if (priv == 5)
                    {
                        if (formQuestion == null)
                        {
                            formQuestion = new QQQuestionForm4Album();
                            formQuestion.Question = question;
                            formQuestion.AlbumName = name;
                            formQuestion.ShowDialog();
                        }
                        // The dialog result is checked on every page, so a single OK covers all
                        // pages of the album.
                        if (formQuestion.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            string strQuestion = HttpUtility.UrlEncode(question);
                            string strAnswer = MD5.Encrypt(formQuestion.Answer).ToUpper();
                            url = String.Format("http://{0}/fcgi-bin/cgi_list_photo?g_tk={4}&callback=shine2_Callback&t=502010362&mode=0&idcNum={5}&hostUin={1}&topicId={2}&noTopic=0&uin={3}&pageStart={6}&pageNum=500&singleurl=1&notice=0&appid=4&inCharset=gbk&outCharset=gbk&source=qzone&plat=qzone&outstyle=json&format=jsonp&json_esc=1&question={7}&answer={8}&callbackFun=shine2&_=1393225469822",
                               UserArgs[2],
                               UserArgs[0],
                               id,
                               LoginedQQ,
                               gtk,
                               UserArgs[3],
                               pageStart,
                               strQuestion,
                               strAnswer);
                        }
                        else
                        {
                            MessageBox.Show("未获得该相册授权，进行下一个相册的分析");
                            // Cancelling skips the rest of this album.
                            break;
                        }
                    }
                    else if (priv == 1)
                    {
                        // For priv 1, the URL carries empty question and answer parameters.
                        url = String.Format("http://{0}/fcgi-bin/cgi_list_photo?g_tk={4}&callback=shine0_Callback&t=244810943&mode=0&idcNum={5}&hostUin={1}&topicId={2}&noTopic=0&uin={3}&pageStart={6}&pageNum=500&singleurl=1&notice=0&appid=4&inCharset=gbk&outCharset=gbk&source=qzone&plat=qzone&outstyle=json&format=jsonp&json_esc=1&question=&answer=&callbackFun=shine0&_=1393230622350",
                           UserArgs[2],
                           UserArgs[0],
                           id,
                           LoginedQQ,
                           gtk,
                           UserArgs[3],
                           pageStart);
                    }
                    // The MD5 of the full URL is passed to createChild along with the URL, so each
                    // page of each album gets its own value.
                    string urlFlag = MD5.Encrypt(url);
                    SpiderObject childSpider = SpiderObject.createChild(spider, url, urlFlag);
                    childSpider.number = name;
                    // expand1 carries the page index, which getResourceLink appends to each file
                    // name.
                    childSpider.expand1 = j.ToString();
                    
                    listSpiders.Add(childSpider);

                    // pageStart moves forward by 500 in step with j, matching the pageNum=500 in
                    // the URL.
                    pageStart += 500;
                }
            }

            return listSpiders;
        }
    }
}
