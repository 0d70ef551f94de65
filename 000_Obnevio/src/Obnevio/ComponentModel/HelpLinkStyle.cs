namespace Obnevio.ComponentModel
{
    /// <summary>How a help link is drawn.</summary>
    public enum HelpLinkStyle
    {
        Hyperlink,
        Link
    }
}
