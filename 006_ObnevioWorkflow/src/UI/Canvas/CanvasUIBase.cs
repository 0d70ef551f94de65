namespace Obnevio.Workflow.UI
{
    /// <summary>The base of the workflow canvases: the zoom levels they offer.</summary>
    public abstract class CanvasUIBase
    {
        private static readonly decimal[] zoomLevels = { 2m, 1m, 0.75m, 0.5m, 0.25m };

        /// <summary>The zoom levels, largest first (one Zoom_Percent text each).</summary>
        public static decimal[] ZoomLevels
        {
            get { return (decimal[])zoomLevels.Clone(); }
        }
    }
}
