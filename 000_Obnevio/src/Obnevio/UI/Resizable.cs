namespace Obnevio.UI
{
    /// <summary>A control whose size its container may set.</summary>
    public interface IResizable
    {
    }

    public interface IResizableWidth
    {
        int Width { get; set; }
    }

    public interface IResizableHeight
    {
        int Height { get; set; }
    }
}
