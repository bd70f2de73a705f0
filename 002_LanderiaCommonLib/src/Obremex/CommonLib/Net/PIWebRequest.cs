namespace Obremex.CommonLib.Net
{
    public class PIWebRequest
    {
        /// <summary>
        /// Downloads url to filename without cookies; false on any error.
        /// </summary>
        public bool Download2File(string url, string filename)
        {
            return Landeria.CommonLib.Net.Download.Download2File(url, filename);
        }
    }
}
