namespace Obnevio.UI
{
    /// <summary>When a scrolling view scrolls with the arrow keys: while it has the focus, or always.</summary>
    public enum ScrollUsingArrowKeys
    {
        Enabled,
        Always,
    }
}
