namespace Obremex.Download.PlugIn.Obremex.Album
{
    /// <summary>
    /// How a QQ space lets the plug-in in: openly, by answering the owner's question, or by
    /// signing in.
    /// </summary>
    public enum QQAuthenticationMode
    {
        None,
        Question,
        Login
    }
}
