/*
 * Plain data holder for a link's name and its URL.
 */
namespace Obremex.Download.Model.Spider
{
    public class HtmlLink
    {
        public string Name { get; set; }
        public string URL { get; set; }
    }
}
