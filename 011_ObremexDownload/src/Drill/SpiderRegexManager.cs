/*
 * Defines crawl rules that decide how a URL is drilled into, and stores them as XML attributes.
 * UrlDrillRule maps mode names to UrlDrillMode values and passes reading and writing to the
 * virtual loadFromXml and saveToXml, which SpiderDrillRule overrides to carry its regex, prefix,
 * suffix and replacement settings. The static MatchRegex and IsMatched pick a rule whose URLMatch
 * pattern fits a URL, and MatchRegex also filters by crawl level. Reading expects the
 * XmlTextReader to sit on the element holding the attributes. Writing expects the writer to be
 * inside an open start tag.
 */
using System;
using System.Collections.Generic;
using Obremex.Download.Model.Spider;
using Landeria.CommonLib.App;
using System.Xml;

namespace Obremex.Download.Drill
{
    /// <summary>
    /// Base rule type whose load and save hooks do nothing, so a subclass must override them to
    /// keep any settings of its own.
    /// </summary>
    public class UrlDrillRule
    {
        public UrlDrillMode DrillMode { get; set; }

        /// <summary>
        /// Matching is exact and case-sensitive, so null, an unknown name, or a different case such
        /// as "spider" all fall back to Spider.
        /// </summary>
        public static UrlDrillMode ConvertToDrillMode(string drillMode)
        {
            switch (drillMode)
            {
                case "Spider":
                    return UrlDrillMode.Spider;
                case "JsonData":
                    return UrlDrillMode.JsonData;
                case "IDGenerate":
                    return UrlDrillMode.IDGenerate;
                default:
                    return UrlDrillMode.Spider;
            }
        }

        /// <summary>
        /// Inverse of ConvertToDrillMode; an enum value outside the three listed cases is written
        /// as "Spider".
        /// </summary>
        public static string ConvertFromDrillMode(UrlDrillMode drillMode)
        {
            switch (drillMode)
            {
                case UrlDrillMode.Spider:
                    return "Spider";
                case UrlDrillMode.JsonData:
                    return "JsonData";
                case UrlDrillMode.IDGenerate:
                    return "IDGenerate";
                default:
                    return "Spider";
            }
        }

        /// <summary>
        /// Builds a rule from the Mode attribute of the reader's current element. Only "Spider"
        /// produces a rule; every other value, or a missing attribute, returns null, so callers
        /// must check the result.
        /// </summary>
        public static UrlDrillRule ReadRule(XmlTextReader tr)
        {
            UrlDrillRule result = null;
            string mode = tr.GetAttribute("Mode");
            switch (mode)
            {
                case "Spider":
                    result = new SpiderDrillRule();
                    result.loadFromXml(tr);
                    break;
                case "Json":
                    break;
                case "ID":
                    break;
                default:
                    break;
            }
            return result;
        }

        public static bool WriteRule(UrlDrillRule rule, XmlTextWriter tw)
        {
            // Mode is written before the subclass attributes, and all of them must be written
            // while the writer is still on the element's start tag, because XmlWriter rejects
            // attributes after content.
            tw.WriteAttributeString("Mode", ConvertFromDrillMode(rule.DrillMode));
            switch (rule.DrillMode)
            {
                case UrlDrillMode.Spider:
                    rule.saveToXml(tw);
                    break;
                case UrlDrillMode.JsonData:
                    rule.saveToXml(tw);
                    break;
                case UrlDrillMode.IDGenerate:
                    rule.saveToXml(tw);
                    break;
                default:
                    break;
            }
            // Returns true whatever the mode; a mode outside the listed cases writes only the Mode
            // attribute.
            return true;
        }

        public virtual void loadFromXml(XmlTextReader tr)
        { }
        public virtual void saveToXml(XmlTextWriter tw)
        { }
    }
    public class SpiderDrillRule : UrlDrillRule
    {
        public SpiderDrillRule()
        {
            this.DrillMode = UrlDrillMode.Spider;
            // SpiderType is preset here, so it stays "Regex" when loadFromXml fails before
            // reaching that attribute.
            this.SpiderType = "Regex";
        }
        public int Index { get; set; }
        /// <summary>
        /// MatchRegex compares this with SpiderObject.level, and a rule applies only to spiders
        /// whose level is at or below this value.
        /// </summary>
        public int Level { get; set; }
        public string Name { get; set; }

        public string PageEncoding { get; set; }

        public string URLMatch { get; set; }

        public string SpiderType { get; set; }

        public string SpiderURLMatch { get; set; }

        public string SpiderURLMatchPrefix { get; set; }

        public string SpiderURLMatchSuffix { get; set; }

        public string SpiderURLReplaceOld { get; set; }

        public string SpiderURLReplaceNew { get; set; }

        public string SpiderURLBrother { get; set; }

        public string NumberMatch { get; set; }

        public string NumberMatchPrefix { get; set; }

        public string NumberMatchSuffix { get; set; }

        public bool IsGatherPage { get; set; }

        public string GatherMatch { get; set; }

        public string GatherMatchPrefix { get; set; }

        public string GatherMatchSuffix { get; set; }

        public string GatherReplaceOld { get; set; }

        public string GatherReplaceNew { get; set; }

        public string GroupMatch1 { get; set; }
        public string GroupMatch2 { get; set; }
        public string Expand1 { get; set; }
        public string Expand2 { get; set; }

        /// <summary>
        /// Reads every setting by name from the reader's current element. Index is parsed first, so
        /// a missing or non-numeric Index throws before anything is assigned. The exception is
        /// logged and swallowed, which leaves the rule with its constructor defaults and gives the
        /// caller no sign of the failure.
        /// </summary>
        public override void loadFromXml(XmlTextReader tr)
        {
            try
            {
                this.Index = int.Parse(tr.GetAttribute("Index"));
                this.Level = int.Parse(tr.GetAttribute("Level"));
                this.Name = tr.GetAttribute("Name");
                this.URLMatch = tr.GetAttribute("URLMatch");
                this.SpiderType = tr.GetAttribute("SpiderType");
                this.SpiderURLMatch = tr.GetAttribute("SpiderURLMatch");
                this.SpiderURLMatchPrefix = tr.GetAttribute("SpiderURLMatchPrefix");
                this.SpiderURLMatchSuffix = tr.GetAttribute("SpiderURLMatchSuffix");
                this.SpiderURLReplaceOld = tr.GetAttribute("SpiderURLReplaceOld");
                this.SpiderURLReplaceNew = tr.GetAttribute("SpiderURLReplaceNew");
                this.NumberMatch = tr.GetAttribute("NumberMatch");
                this.NumberMatchPrefix = tr.GetAttribute("NumberMatchPrefix");
                this.NumberMatchSuffix = tr.GetAttribute("NumberMatchSuffix");
                // True only for the exact marker string that saveToXml writes for true; any other
                // text, or a missing attribute, gives false.
                this.IsGatherPage = tr.GetAttribute("IsGatherPage") == "是";
                this.GatherMatch = tr.GetAttribute("GatherMatch");
                this.GatherMatchPrefix = tr.GetAttribute("GatherMatchPrefix");
                this.GatherMatchSuffix = tr.GetAttribute("GatherMatchSuffix");
                this.GatherReplaceOld = tr.GetAttribute("GatherReplaceOld");
                this.GatherReplaceNew = tr.GetAttribute("GatherReplaceNew");
                this.GroupMatch1 = tr.GetAttribute("GroupMatch1");
                this.GroupMatch2 = tr.GetAttribute("GroupMatch2");
                this.Expand1 = tr.GetAttribute("Expand1");
                this.Expand2 = tr.GetAttribute("Expand2");
                // These two attributes are optional, and when one is absent the property keeps its
                // current value. The attributes above are assigned straight from GetAttribute and
                // become null when missing.
                if (tr["PageEncoding"]!=null)
                {
                    this.PageEncoding = tr.GetAttribute("PageEncoding");
                }
                if (tr["SpiderURLBrother"] != null)
                {
                    this.SpiderURLBrother = tr.GetAttribute("SpiderURLBrother");
                }
            }
            catch (System.Exception ex)
            {
                Log.OutputException(ex);
            }
        }

        /// <summary>
        /// Writes all settings as attributes in a fixed order that differs from loadFromXml's,
        /// which does not matter because attributes are read back by name.
        /// </summary>
        public override void saveToXml(XmlTextWriter tw)
        {
            tw.WriteAttributeString("Index", this.Index.ToString());
            tw.WriteAttributeString("Level", this.Level.ToString());
            tw.WriteAttributeString("Name", this.Name);
            tw.WriteAttributeString("PageEncoding", this.PageEncoding);
            tw.WriteAttributeString("SpiderType", this.SpiderType);
            tw.WriteAttributeString("URLMatch", this.URLMatch);
            tw.WriteAttributeString("SpiderURLMatch", this.SpiderURLMatch);
            tw.WriteAttributeString("SpiderURLMatchPrefix", this.SpiderURLMatchPrefix);
            tw.WriteAttributeString("SpiderURLMatchSuffix", this.SpiderURLMatchSuffix);
            tw.WriteAttributeString("SpiderURLReplaceOld", this.SpiderURLReplaceOld);
            tw.WriteAttributeString("SpiderURLReplaceNew", this.SpiderURLReplaceNew);
            tw.WriteAttributeString("SpiderURLBrother", this.SpiderURLBrother);
            tw.WriteAttributeString("NumberMatch", this.NumberMatch);
            tw.WriteAttributeString("NumberMatchPrefix", this.NumberMatchPrefix);
            tw.WriteAttributeString("NumberMatchSuffix", this.NumberMatchSuffix);
            tw.WriteAttributeString("IsGatherPage", this.IsGatherPage ? "是" : "否");
            tw.WriteAttributeString("GatherMatch", this.GatherMatch);
            tw.WriteAttributeString("GatherMatchPrefix", this.GatherMatchPrefix);
            tw.WriteAttributeString("GatherMatchSuffix", this.GatherMatchSuffix);
            tw.WriteAttributeString("GatherReplaceOld", this.GatherReplaceOld);
            tw.WriteAttributeString("GatherReplaceNew", this.GatherReplaceNew);
            tw.WriteAttributeString("GroupMatch1", this.GroupMatch1);
            tw.WriteAttributeString("GroupMatch2", this.GroupMatch2);
            tw.WriteAttributeString("Expand1", this.Expand1);
            tw.WriteAttributeString("Expand2", this.Expand2);
        }


        /// <summary>
        /// Scans the list from last to first, so a later rule wins over an earlier one that also
        /// matches, and skips rules whose Level is below the spider's level. Example: with a spider
        /// at level 2, a URL ending in /detail/5 and rules [A Level 1, B Level 3 pattern "detail",
        /// C Level 3 pattern "list"], C is tried and fails, B matches and is returned, and A is
        /// never examined. Null means no rule fits.
        /// </summary>
        public static SpiderDrillRule MatchRegex(SpiderObject spider, List<UrlDrillRule> listRegex)
        {
            for (int i = listRegex.Count - 1; i >= 0; i--)
            {
                SpiderDrillRule rule = listRegex[i] as SpiderDrillRule;
                if (spider.level > rule.Level)
                {
                    continue;
                }
                // A new Regex is built for each rule on every call, and URLMatch is used
                // unanchored, so it can match anywhere in the URL.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(rule.URLMatch, System.Text.RegularExpressions.RegexOptions.Compiled);
                System.Text.RegularExpressions.Match m = r.Match(spider.url);
                if (m.Success)
                {
                    return rule;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike MatchRegex, scans in list order and ignores Level. Returns true at the first rule
        /// whose URLMatch matches, and false for an empty list.
        /// </summary>
        public static bool IsMatched(String url, List<UrlDrillRule> listRegex)
        {
            foreach (SpiderDrillRule item in listRegex)
            {
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(item.URLMatch, System.Text.RegularExpressions.RegexOptions.Compiled);
                System.Text.RegularExpressions.Match m = r.Match(url);
                if (m.Success)
                {
                    return true;
                }
            }
            return false;
        }

    }

}
