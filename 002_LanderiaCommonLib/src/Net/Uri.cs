namespace Landeria.CommonLib.Net
{
    public class Uri
    {
        /// <summary>
        /// Host (with a port other than the default) of url, without scheme or trailing "/";
        /// "" when url is not absolute.
        /// </summary>
        public static string getDomain(string url)
        {
            System.Uri uri;
            if (System.Uri.TryCreate(url, System.UriKind.Absolute, out uri))
            {
                return uri.Authority;
            }
            return "";
        }
    }
}
