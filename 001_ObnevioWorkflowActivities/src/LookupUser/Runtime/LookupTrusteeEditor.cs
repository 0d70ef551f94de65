using System.Drawing.Design;

namespace Obnevio.Workflow.Activities.LookupUser.Runtime
{
    /// <summary>
    /// The property-grid editor named for a <see cref="LookupTrustee"/> property of a runtime activity
    /// (the Start Forms Process step's initiator); the designer edits trustees through its own controls.
    /// </summary>
    public class LookupTrusteeEditor : UITypeEditor
    {
    }
}
