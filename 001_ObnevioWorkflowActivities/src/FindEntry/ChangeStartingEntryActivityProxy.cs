/*
 * Design-time description of ChangeStartingEntryActivity, tied to it by ProxyFor. Its attributes
 * supply the display name, icon, help topic, EntryFound token, property summary and flow style.
 * Its properties carry only designer metadata.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using System.ComponentModel;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [ProxyFor(typeof(ChangeStartingEntryActivity))]
    [SRDisplayName("ChangeStartingEntryActivity_Name")]
    [SRDescription("ChangeStartingEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryWorkflow")]
    [DefaultProperty("EntryInformation")]
    [SRBitmap("ChangeStartingEntry")]
    [HelpTopic("Change Starting Entry")]
    [SRManagedToken("EntryFound", typeof(int), true, MetaTypes = TokenMetaTypes.Parent)]
    [CombinedPropertiesSummary("ProfileId", "EntryInformation")]
    [FlowModification(FlowModificationStyle.Modified)]
    public class ChangeStartingEntryActivityProxy : SingleEntryActivityProxy
    {
        #region Declared Properties

        /// <summary>
        /// Overrides the base entry property only to attach the custom edit control and summary
        /// attribute; the getter returns null, so no value is read from the proxy.
        /// </summary>
        [CommonWorkflowDisplayName("Entry")]
        [Sortable(20)]
        [BindingTarget(true)]
        [ChangeStartingEntrySummary]
        [EditControl(typeof(UI.ChangeStartingEntryInformationEditControl),
            UseDefaultEditControl = false)]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// PreviousEntry and OutputEntry match the runtime properties by name. Browsable(false)
        /// hides them from the property grid, and they are offered as binding sources and parent
        /// tokens.
        /// </summary>
        [SRDisplayName("ChangeStartingEntryActivity_PreviousEntry_Name")]
        [BindingSource(true)]
        [Browsable(false)]
        [SRPropertyToken("ChangeStartingEntryActivity_PreviousEntryToken_Name", IsParentToken = true)]
        public EntryInformation82 PreviousEntry
        {
            get
            {
                return null;
            }
        }

        [SRDisplayName("ChangeStartingEntryActivity_Output_Name")]
        [BindingSource(true)]
        [Browsable(false)]
        [SRPropertyToken("ChangeStartingEntryActivity_OutputToken_Name", IsParentToken = true)]
        public EntryInformation82 OutputEntry
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
