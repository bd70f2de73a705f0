/*
 * A general album spider that SinaWeiBo builds on. getStartURL either shows PreLoadForm, when the
 * current template asks for it, or uses the base start URLs. For Regex rules, getResourceLink
 * gathers links from a page with the rule's GatherMatch pattern, whose named groups url and name
 * give each picture's link and file name. A rule without GatherMatch falls back to SpiderPlugIn's
 * own gathering.
 */
using System;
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
    public class SpiderMode : SpiderPlugIn
    {
        private List< string > _listURL = new List< string >();

        public SpiderMode()
        {
            this.UserInputTip = "网  址：";
            Name = "Obremex.Album.SpiderMode";
        }

        public override List< string > getStartURL( string args )
        {
            List< string > urls = new List< string >();

            // The flag is compared with the string "1"; when it is set, the form's result is
            // ignored and an empty list is returned.
            if( CurrentTemplate.CallPreLoadForm == "1" )
            {
                PreLoadForm frm = new PreLoadForm();
                if( frm.ShowDialog() == DialogResult.OK )
                {
                }
                frm.Dispose();
            }
            else
            {
                urls = base.getStartURL( args );
            }

            return urls;
        }

        public override List< ResourceSaveInfo > getResourceLink(SpiderObject spider )
        {
            List< ResourceSaveInfo > resourceLinks = new List< ResourceSaveInfo >();
            // spider.regex must already be set, since there is no null check here; any SpiderType
            // other than "Regex", including "Assemly", gives an empty list.
            switch( spider.regex.SpiderType )
            {
                case "Assemly":
                    {
                    }
                    break;
                case "Regex":
                    {
                        if (!string.IsNullOrEmpty(spider.regex.GatherMatch))
                        {
                            // Singleline lets . match line breaks, so one pattern can span several
                            // lines of HTML.
                            Regex regTag = new Regex(spider.regex.GatherMatch, RegexOptions.Compiled | RegexOptions.Singleline);
                            Match mc = regTag.Match(spider.content);
                            int resourceIndex = 1;

                            while (mc.Success)
                            {
                                ResourceSaveInfo rs = new ResourceSaveInfo();
                                rs.level = spider.level;
                                rs.contentTitle = spider.title;
                                rs.contentURL = spider.url;

                                rs.name = System.Text.RegularExpressions.Regex.Unescape(mc.Groups["name"].Value);

                                // The index is assigned before the URL check, so a skipped match
                                // still uses a number: if match 2 has an empty url, matches 1 and
                                // 3 get indexes 1 and 3.
                                rs.resourceIndex = resourceIndex++;
                                rs.resourceURL = mc.Groups["url"].Value;

                                // An empty name falls back first to the spider's number_org and
                                // then to "pic".
                                if (string.IsNullOrEmpty(rs.name))
                                {
                                    rs.name = spider.number_org;
                                }

                                if (string.IsNullOrEmpty(rs.name))
                                {
                                    rs.name = "pic";
                                }
                                if (string.IsNullOrEmpty(rs.resourceURL))
                                {
                                    mc = mc.NextMatch();
                                    continue;
                                }

                                // Replacement runs before the suffix is added: with old "/thumb/",
                                // new "/large/" and suffix ".jpg", "a/thumb/1" becomes
                                // "a/large/1.jpg".
                                if( !string.IsNullOrEmpty( spider.regex.GatherReplaceOld ) )
                                {
                                    rs.resourceURL = rs.resourceURL.Replace( spider.regex.GatherReplaceOld , spider.regex.GatherReplaceNew );
                                }

                                if (!string.IsNullOrEmpty(spider.regex.GatherMatchSuffix))
                                {
                                    rs.resourceURL = rs.resourceURL + spider.regex.GatherMatchSuffix;
                                }

                                // A relative link is completed against the page URL.
                                rs.resourceURL = new System.Uri( new System.Uri( spider.url ) , rs.resourceURL ).AbsoluteUri;

                                rs = getResourceSaveInfo(spider , rs , false);
                                resourceLinks.Add(rs);

                                mc = mc.NextMatch();
                            }
                        }
                        else
                        {
                            // With no GatherMatch in the rule, SpiderPlugIn's gathering is used
                            // unchanged.
                            resourceLinks = base.getResourceLink( spider );
                        }
                    }
                    break;
            }
            return resourceLinks;
        }

        public override void callSetting()
        {
        }
    }
}
