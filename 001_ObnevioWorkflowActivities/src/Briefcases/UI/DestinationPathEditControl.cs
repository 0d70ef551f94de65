/*
 * An entry path editor that gets its connection from the activity's DestinationProfileId property.
 * That Guid is looked up among the profiles attached to the root activity, so paths are resolved
 * against the destination connection.
 */
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using System;

namespace Obnevio.Workflow.Activities.Briefcases.UI
{
    public class DestinationPathEditControl : EntryPathEditControl
    {
        /// <summary>
        /// Returns null when there is no current activity or no attached profile matches the id.
        /// Unboxing a null property value to Guid throws.
        /// </summary>
        protected override ConnectionProfile GetConnectionProfile()
        {
            var activity = CurrentActivity;
            if (activity == null)
                return null;

            var connId = (Guid)activity.GetProperty("DestinationProfileId");

            var container = activity.RootActivity as IAttachedPropertyContainer;
            var profiles = AttachedPropertyUtils.GetProfiles(container, true);
            var rpcProfile = profiles.GetProfile(connId);

            if (rpcProfile != null)
                return rpcProfile.GetProfile(null, null);

            return null;
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // DestinationPathEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "DestinationPathEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
