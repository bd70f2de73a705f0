/*
 * Crawls the photo albums of a QQ space, starting from a QQ number. getStartURL keeps the number
 * in UserArgs[0], then asks a route service which hosts serve the album list and the photo lists,
 * and keeps those hosts in UserArgs[1] and UserArgs[2]. Crawling then runs in levels chosen by the
 * matched drill rule. Level 0 yields the album-list request, level 1 reads that JSONP reply and
 * yields one photo-list request per album, and getResourceLink turns a photo-list reply into
 * download entries. Those UserArgs indexes are the state all of these steps share, so getStartURL
 * must run first.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using System.Text.RegularExpressions;

using Landeria.CommonLib.Util;
using Landeria.CommonLib.Net;

using Obremex.Download.Drill;
using Obremex.Download.Gather;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Obremex.CommonLib.Net;
using System.Xml;
using System.Collections;

namespace Obremex.Download.PlugIn.Obremex.Album
{
    public class QQSpace : SpiderMode
    {
        private List< string > _listURL = new List< string >();

        public QQSpace()
        {
            this.UserInputTip = "QQ号码：";
            Name = "Obremex.Album.QQSpace";
        }

        /// <summary>
        /// Accepts only a non-empty string of digits, because any run of non-digit characters makes
        /// the match succeed. For example, "12345" passes and "123a" does not.
        /// </summary>
        public override bool CheckUserInput(string args)
        {
            if( string.IsNullOrEmpty( args ) )
            {
                return false;
            }

            return !Regex.Match( args , @"\D+" ).Success;
        }

        public override List< string > getStartURL( string args )
        {
            List< string > urls = new List< string >();
            if( string.IsNullOrEmpty( args ) )
            {
                return urls;
            }

            // UserArgs is reset so a new crawl never reuses an earlier number or hosts. After
            // this, index 0 is always the QQ number.
            UserArgs.Clear();

            UserArgs.Add(args);

            string url = string.Format( "http://user.qzone.qq.com/{0}/photo/", args);
            urls.Add(url);

            // The route reply is XML. The text of /data/domain/default names a child of /data, and
            // that child's p and s nodes give the two hosts. DoAlbumList and DoPhotoList index [1]
            // and [2], so they need this lookup to have returned content.
            string getRouteURL = string.Format("http://route.store.qq.com/GetRoute?UIN={0}&version=2" , UserArgs[ 0 ] );
            string xmlContent = WebRequestHelper.getStringDataFromUrl(getRouteURL, "", null);
            if( !string.IsNullOrEmpty( xmlContent ) )
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops LoadXml from fetching any external DTD or entity
                // that the reply refers to.
                doc.XmlResolver = null;
                doc.LoadXml(xmlContent);
                XmlNode node = doc.SelectSingleNode("/data/domain/default");
                XmlNode nodePhote = doc.SelectSingleNode("/data/" + node.InnerText + "/p");
                UserArgs.Add(nodePhote.InnerText);
                XmlNode nodeSpace = doc.SelectSingleNode("/data/" + node.InnerText + "/s");
                UserArgs.Add(nodeSpace.InnerText);
            }

            return urls;
        }

        /// <summary>
        /// Looks up the drill rule once and caches it on the spider. With no rule, or at a level
        /// other than 0 or 1, no children are returned.
        /// </summary>
        public override List<SpiderObject> getSpiderChildren(SpiderObject spider)
        {
            List< SpiderObject > liSpider = new List< SpiderObject >();
            if( spider.regex == null )
            {
                spider.regex = SpiderDrillRule.MatchRegex( spider , SpiderMatchs );
            }
            if( spider.regex == null )
            {
                return liSpider;
            }
            Hashtable queryArgs = new Hashtable();

            switch( spider.regex.Level )
            {
                case 0:
                    {
                        liSpider = DoAlbumList( spider );
                    }
                    break;
                case 1:
                    {
                        liSpider = DoPhotoList( spider );
                    }
                    break;
            }

            return liSpider;
        }

        /// <summary>
        /// Reads a photo-list JSONP reply: only the text between "_Callback(" and ");" is parsed.
        /// Each entry of data.pic that has an origin_url and a name becomes one entry, with ".jpg"
        /// appended to the URL and level 2. A missing container, or the first entry that lacks
        /// either field, ends the scan and keeps what was gathered so far.
        /// </summary>
        public override List<ResourceSaveInfo> getResourceLink(SpiderObject spider)
        {
            if( spider.regex == null )
            {
                spider.regex = SpiderDrillRule.MatchRegex( spider , SpiderMatchs );
            }
            if( spider.regex == null )
            {
                return new List< ResourceSaveInfo >();
            }

            List< ResourceSaveInfo > resourceLinks = new List< ResourceSaveInfo >();

            string jsonContent = StringHelper.getBlockContent(spider.content, "_Callback(", ");");
            JObject json = JObject.Parse(jsonContent);
            do
            {
                if( json == null )
                {
                    break;
                }

                JObject data = json["data"] as JObject;
                if( data == null )
                {
                    break;
                }

                JArray array = data["pic"] as JArray;
                if( array == null )
                {
                    break;
                }

                for( int i = 0 ; i < array.Count ; ++i )
                {
                    JObject one = array[i] as JObject;
                    if( one == null )
                    {
                        break;
                    }

                    JValue origin_url = one["origin_url"] as JValue;
                    if( origin_url == null )
                    {
                        break;
                    }

                    string url = origin_url.Value as string;
                    if( string.IsNullOrEmpty( url ) )
                    {
                        break;
                    }

                    JValue name = one[ "name" ] as JValue;
                    if( name == null )
                    {
                        break;
                    }

                    string picName = name.Value as string;
                    if( string.IsNullOrEmpty( picName ) )
                    {
                        break;
                    }

                    // Duplicate names get a counter, so three photos named "a" become "a", "a(1)"
                    // and "a(2)". For the third photo, "a" matches the first entry and becomes
                    // "a(1)". That then matches the second entry and becomes "a(2)". The while
                    // loop repeats the scan until a whole pass finds no match.
                    int num = 1;
                    string picNameFix = picName;
                    bool find = true;
                    while( find )
                    {
                        find = false;
                        foreach( ResourceSaveInfo resou in resourceLinks )
                        {
                            if( resou.name == picNameFix)
                            {
                                picNameFix = picName + "(" + num.ToString() + ")";
                                ++num;
                                find = true;
                            }
                        }
                    }

                    ResourceSaveInfo rs = new ResourceSaveInfo();
                    rs.name = picNameFix;
                    rs.resourceURL = url + ".jpg";
                    rs.level = 2;
                    // The title keeps the photo's name before numbering, while the saved name
                    // carries the counter.
                    rs.contentTitle = picName;
                    rs.contentURL = spider.url;
                    rs = getResourceSaveInfo(spider , rs , true );

                    resourceLinks.Add(rs);
                }
            } while (false);

            return resourceLinks;
        }

        public override void callSetting()
        {
        }

        /// <summary>
        /// Level 0 ignores the page content and returns a single album-list request. It targets the
        /// host in UserArgs[1] and the number in UserArgs[0]. The request is made as a root rather
        /// than a child of the page, keeps the page's number, and is keyed by MD5.Encrypt of its
        /// URL.
        /// </summary>
        private List< SpiderObject > DoAlbumList( SpiderObject spider )
        {
            List< SpiderObject > liSpider = new List< SpiderObject >();
            string url = string.Format("http://{0}/fcgi-bin/fcg_list_album_v2?inCharset=gbk&outCharset=gbk&hostUin={1}", UserArgs[ 1 ], UserArgs[ 0 ]);
            string md5Value = Landeria.CommonLib.App.Cryptography.MD5.Encrypt(url);

            SpiderObject se = SpiderObject.createRoot(url, md5Value);
            se.number = spider.number;
            liSpider.Add(se);

            return liSpider;
        }

        /// <summary>
        /// Level 1 parses the album-list JSONP and returns one child request per album, built on
        /// the host in UserArgs[2] with the album id. The album name becomes the child's number. It
        /// returns an empty list when data or data.album is missing, and it stops at the first
        /// album that lacks a string id or a name.
        /// </summary>
        private List< SpiderObject > DoPhotoList(SpiderObject spider)
        {
            List< SpiderObject > liSpider = new List< SpiderObject >();

            string jsonContent = StringHelper.getBlockContent(spider.content, "_Callback(", ");");
            JObject json = JObject.Parse(jsonContent);
            if( json == null )
            {
                return liSpider;
            }

            JObject data = json["data"] as JObject;
            if( data == null )
            {
                return liSpider;
            }

            JArray array = data["album"] as JArray;
            if( array == null )
            {
                return liSpider;
            }

            for (int i = 0; i < array.Count; ++i)
            {
                JObject one = array[i] as JObject;
                if( one == null )
                {
                    break;
                }

                JValue id = one[ "id" ] as JValue;
                if( id == null )
                {
                    break;
                }

                string albumid = id.Value as string;
                if( string.IsNullOrEmpty( albumid ) )
                {
                    break;
                }

                string url = string.Format(
                    "http://{2}/fcgi-bin/fcg_list_photo_v2?inCharset=gbk&outCharset=gbk&hostUin={0}&notice=0&callbackFun=&format=jsonp&plat=qzone&source=qzone&appid=4&uin=0&albumid={1}&t=0.9763213575351983&g_tk=5381",
                    UserArgs[ 0 ], albumid , UserArgs[2]);

                JValue name = one["name"] as JValue;
                if (name == null)
                {
                    break;
                }
                string albumName = name.Value as string;
                if (string.IsNullOrEmpty(albumName))
                {
                    break;
                }

                string md5Value = Landeria.CommonLib.App.Cryptography.MD5.Encrypt(url);

                SpiderObject se = SpiderObject.createChild(spider, url, md5Value);
                se.number = albumName;
                liSpider.Add(se);
            }

            return liSpider;
        }
    }
}
