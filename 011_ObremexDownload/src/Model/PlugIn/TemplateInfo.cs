/*
 * Plain data holder pairing a template name with its key.
 */
namespace Obremex.Download.Model.PlugIn
{
    public class TemplateInfo
    {
        public string Name { get; set; }
        public string Key { get; set; }
    }
}
