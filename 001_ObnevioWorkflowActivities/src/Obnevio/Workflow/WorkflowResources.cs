using System.Drawing;

namespace Obnevio.Workflow
{
    /// <summary>The workflow designer's shared images, each a blank placeholder of its size.</summary>
    internal static class WorkflowResources
    {
        /// <summary>The busy indicator shown while something loads (16x16).</summary>
        internal static Image CircularProgressAnimation
        {
            get { return new Bitmap(16, 16); }
        }

        /// <summary>An empty icon (16x16).</summary>
        internal static Icon Blank
        {
            get { return Icon.FromHandle(new Bitmap(16, 16).GetHicon()); }
        }

        /// <summary>The error icon (the system's).</summary>
        internal static Icon ErrorIcon
        {
            get { return SystemIcons.Error; }
        }
    }
}
