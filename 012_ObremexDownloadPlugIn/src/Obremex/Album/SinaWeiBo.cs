/*
 * Collects the photos in a Sina Weibo user's albums, choosing each step by the drill level of the
 * page. At level 0 the start page yields the user id, which is kept as the second UserArgs entry
 * and used to request the JSONP list of all albums. At level 1 each album in that list becomes a
 * request for its photo list, tagged with the album name. getResourceLink then reads the pic array
 * of a photo list reply into download entries. The rule for each page is looked up from
 * SpiderMatchs once and cached on the SpiderObject, and a page with no matching rule gives
 * nothing. getStartURL must run first, because it resets UserArgs so that the user's input sits at
 * index 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Text.RegularExpressions;

using Landeria.CommonLib.Util;
using Landeria.CommonLib.Net;

using Obremex.Download.Drill;
using Obremex.Download.Gather;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obremex.Download.PlugIn.Obremex.Album
{
    /// <summary>
    /// Builds on SpiderMode for start URLs but replaces its child and resource gathering with JSON
    /// parsing of the album service replies.
    /// </summary>
    public class SinaWeiBo : SpiderMode
    {
        private List< string > _listURL = new List< string >();

        public SinaWeiBo()
        {
            this.UserInputTip = "微博首页：";
            Name = "Obremex.Album.SinaWeiBo";
        }

        /// <summary>
        /// Rejects null or empty input; otherwise this is a regex search, not a prefix check, so
        /// the address may appear anywhere in the text.
        /// </summary>
        public override bool CheckUserInput( string args )
        {
            if( string.IsNullOrEmpty( args ) )
            {
                return false;
            }

            return Regex.Match( args , "http://weibo.com" ).Success;
        }

        public override List< string > getStartURL( string args )
        {
            List< string > urls = new List< string >();
            if( string.IsNullOrEmpty( args ) )
            {
                // Empty input returns an empty list without touching UserArgs.
                return urls;
            }

            // Clearing first keeps the input at index 0 and leaves index 1 free for the uid found
            // at level 0; without it, a uid from an earlier run would stay at index 1 and be used
            // again.
            UserArgs.Clear();

            UserArgs.Add( args );

            // Delegates to SpiderMode, which may show PreLoadForm and return an empty list instead
            // of the base start URLs.
            return base.getStartURL( args );
        }

        public override List< SpiderObject > getSpiderChildren( SpiderObject spider )
        {
            List< SpiderObject > liSpider = new List< SpiderObject >();
            // The matched rule is stored on the spider, so later calls for the same page skip the
            // lookup.
            if( spider.regex == null )
            {
                spider.regex = SpiderDrillRule.MatchRegex( spider , SpiderMatchs );
            }
            if( spider.regex == null )
            {
                return liSpider;
            }
            Hashtable queryArgs = new Hashtable();

            // Only levels 0 and 1 produce children; a page at any other level gives an empty list.
            switch( spider.regex.Level )
            {
                case 0:
                    string web_uid = "";
                    // The whole match, not a group, becomes the uid, so SpiderURLMatch must match
                    // exactly the id text.
                    Match match = Regex.Match( spider.content , spider.regex.SpiderURLMatch );
                    if( match.Success )
                    {
                        web_uid = match.Value;
                        // Only the first uid found is stored; later level 0 pages still build
                        // their album URL from UserArgs[1].
                        if( UserArgs.Count == 1 )
                        {
                            UserArgs.Add( web_uid );
                        }
                    }
                    if( !string.IsNullOrEmpty( web_uid ) )
                    {
                        // count=9999999 asks for all albums in one page, so no paging is done.
                        // The reply is asked for as JSONP, the form level 1 reads.
                        string url = string.Format( "http://photo.weibo.com/albums/get_all?uid={0}&page=1&count=9999999&callback=_Callback" , UserArgs[ 1 ] );
                        string md5Value = Landeria.CommonLib.App.Cryptography.MD5.Encrypt( url );

                        SpiderObject se = SpiderObject.createChild( spider , url , md5Value );
                        // The album list request keeps the parent's number unchanged.
                        se.number = spider.number;
                        liSpider.Add( se );
                    }
                    break;
                case 1:
                    {
                        // Strips the JSONP wrapper: for a reply such as _Callback({"data":{...}});
                        // the text between "_Callback(" and ");" is parsed as JSON.
                        string jsonContent = StringHelper.getBlockContent(spider.content, "_Callback(", ");");
                        JObject json = JObject.Parse(jsonContent);
                        // do/while(false) lets each break leave the parsing block at the first
                        // missing level, so a reply without data or album gives no children.
                        do
                        {
                            if (json == null)
                            {
                                break;
                            }

                            JObject data = json["data"] as JObject;
                            if (data == null)
                            {
                                break;
                            }

                            JArray array = data["album"] as JArray;
                            if (array == null)
                            {
                                break;
                            }

                            for (int i = 0 ; i < array.Count ; ++i)
                            {
                                JObject one = array[i] as JObject;
                                // A malformed album entry is skipped; later albums are still
                                // read.
                                if (one == null)
                                {
                                    continue;
                                }

                                JValue id = one["id"] as JValue;
                                if (id == null)
                                {
                                    continue;
                                }

                                // Casting with as string means an id stored as a JSON number
                                // yields null, and that album is skipped.
                                string albumid = id.Value as string;
                                if (string.IsNullOrEmpty(albumid))
                                {
                                    continue;
                                }

                                // The album's photo list for the uid found at level 0, as JSONP.
                                string url =
                                    string.Format( "http://photo.weibo.com/photos/get_all?uid={0}&album_id={1}&count=9999999&page=1&callback=_Callback" ,
                                        UserArgs[ 1 ] , albumid );
                                JValue name = one["name"] as JValue;
                                if( name == null )
                                {
                                    continue;
                                }
                                string albumName = name.Value as string;
                                if( string.IsNullOrEmpty( albumName ) )
                                {
                                    continue;
                                }
                                string md5Value = Landeria.CommonLib.App.Cryptography.MD5.Encrypt( url );
                                SpiderObject se = SpiderObject.createChild( spider , url , md5Value );
                                // Unlike level 0, the child's number is the album name instead of
                                // the parent's number.
                                se.number = albumName;
                                liSpider.Add( se );
                            }
                        } while (false);
                    }
                    break;
                default:
                    break;
            }
            return liSpider;
        }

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

            // Same JSONP unwrapping as level 1 of getSpiderChildren, here reading the pic array of
            // a photo list reply.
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
                    // A picture lacking a field is skipped; later pictures are still read.
                    JObject one = array[i] as JObject;
                    if( one == null )
                    {
                        continue;
                    }

                    JValue origin_url = one["origin_url"] as JValue;
                    if( origin_url == null )
                    {
                        continue;
                    }

                    string url = origin_url.Value as string;
                    if( string.IsNullOrEmpty( url ) )
                    {
                        continue;
                    }

                    JValue name = one["name"] as JValue;
                    if( name == null )
                    {
                        continue;
                    }

                    string picName = name.Value as string;
                    if( string.IsNullOrEmpty( picName ) )
                    {
                        continue;
                    }

                    // Makes the name unique within this page: with "a" and "a(1)" already present,
                    // the first pass turns "a" into "a(1)" and then "a(2)", and a second pass
                    // finds no clash, so "a(2)" is used.
                    int num = 1;
                    string picNameFix = picName;
                    bool find = true;
                    while( find )
                    {
                        find = false;
                        foreach( ResourceSaveInfo resou in resourceLinks )
                        {
                            if( resou.name == picNameFix )
                            {
                                picNameFix = picName + "(" + num.ToString() + ")";
                                ++num;
                                find = true;
                            }
                        }
                    }

                    ResourceSaveInfo rs = new ResourceSaveInfo();
                    rs.name = picNameFix;
                    // ".jpg" is appended to origin_url whatever that URL already ends with.
                    rs.resourceURL = url + ".jpg";
                    // Level is fixed at 2 here rather than taken from the spider.
                    rs.level = 2;
                    rs.contentTitle = picName;
                    rs.contentURL = spider.url;
                    // The object returned by getResourceSaveInfo replaces rs before it is added.
                    rs = getResourceSaveInfo(spider , rs , true );

                    resourceLinks.Add(rs);
                }
            } while (false);

            return resourceLinks;
        }

        public override void callSetting()
        {
        }
    }
}
