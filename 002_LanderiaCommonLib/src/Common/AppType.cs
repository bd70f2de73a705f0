/*
 * Numbered choice between a desktop application, a web application, or both.
 */
namespace Landeria.CommonLib.Common
{
    public enum AppType
    {
        WinForm = 0,
        WebForm,
        Both,
    }
}
