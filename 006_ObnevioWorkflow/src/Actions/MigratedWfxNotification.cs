using System;
using Obnevio.Workflow.Designer;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Notification received upon completion of the migration of a workflow instance file
    /// </summary>
    public class MigratedWfxNotification : DesignerNotification
    {
        /// <summary>
        /// The path of the saved file
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Returns <see cref="DesignerNotificationType.MigrateComplete"/> as the <see cref="DesignerNotificationType"/>
        /// </summary>
        public override DesignerNotificationType Type
        {
            get
            {
                // Fixed type, so receivers can tell a finished migration apart and read FilePath.
                return DesignerNotificationType.MigrateComplete;
            }
        }
    }
}
