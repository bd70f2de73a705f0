/*
 * Plain data holder pairing a name with a key.
 */
namespace Obremex.Download.Model.PlugIn
{
    public class AssemlyInfo
    {
        public string Name { get; set; }
        public string Key { get; set; }
    }
}
