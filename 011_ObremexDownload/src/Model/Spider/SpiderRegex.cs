/*
 * Plain data holder for Name, URL and Link strings.
 */
namespace Obremex.Download.Model.Spider
{
    public class SpiderRegex
    {
        public string Name { get; set; }
        public string URL { get; set; }
        public string Link { get; set; }
    }
}
