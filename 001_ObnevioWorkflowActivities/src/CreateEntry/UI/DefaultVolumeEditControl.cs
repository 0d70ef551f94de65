/*
 * A volume lookup edit control that retitles its enclosing PropertyEditPanel by the proxy's entry
 * type whenever its context changes or is refreshed.
 */
using Obnevio.UI.EditPanel;
using Obnevio.UI.Properties;
using Obnevio.Workflow.UI;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.CreateEntry.UI
{
    internal class DefaultVolumeEditControl : VolumeLookupEditControl
    {
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
            PropertyEditPanel parentPanel = null;
            Control parent = this.Parent;
            // Walks up the parent chain to the first PropertyEditPanel. If there is none,
            // parentPanel stays null.
            while (parent != null)
            {
                if (parent is PropertyEditPanel)
                {
                    parentPanel = (PropertyEditPanel)parent;
                    break;
                }

                parent = parent.Parent;
            }

            CreateEntryActivityProxy proxy = Context?.Instance as CreateEntryActivityProxy;
            // The title is left unchanged when there is no panel or the instance is not a
            // CreateEntryActivityProxy.
            if (parentPanel != null && proxy != null)
            {
                parentPanel.Title = proxy.EntryType == EntryCreateType.Folder ? Resources.CreateEntryActivity_DefaultVolume_Name : CommonWorkflowStrings.ObnevioVolume;
            }
        }
    }
}
