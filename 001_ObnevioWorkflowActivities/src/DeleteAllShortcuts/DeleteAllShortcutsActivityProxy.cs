using System;
using System.Linq;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.DeleteAllShortcuts;
using Obnevio.Workflow.UI;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    /// <summary>
    /// Represents the proxy class that corresponds to its associated DeleteShortcuts task.
    /// </summary>
    [Workflow.ComponentModel.ProxyFor(typeof(DeleteAllShortcutsTaskActivity))]
    [Workflow.SRDisplayName("DeleteAllShortcutsActivity_Name")]
    [Workflow.SRDescription("DeleteAllShortcutsActivity_Desc")]
    [Workflow.CommonWorkflowCategory("CategoryObnevio")]
    [Workflow.SRBitmap("DeleteAllShortcutsIcon")]
    [HelpTopic("Delete Shortcuts")]
    [DefaultProperty("EntryInformation")]
    [Workflow.SRManagedToken("ShortcutCount", typeof(Int32), true, MetaTypes = Obnevio.Workflow.TokenMetaTypes.Common)]
    [Workflow.SRFormatSummary("DeleteShortcutsActivity_Summary", "EntryInformation")]
    public class DeleteAllShortcutsActivityProxy : SingleEntryActivityProxy
    {
        #region Internal Members

        /// <summary>
        /// The name of the options property.
        /// </summary>
        protected internal const string OptionsPropertyName = "Options";

        #endregion

        #region Public Members - Properties

        /// <summary>
        /// Gets or sets the entry for which to delete shortcuts.
        /// </summary>
        [Workflow.SRDisplayName("DeleteAllShortcutsActivity_EntryInformation_Name")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EntryInformationSummary]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl=false)]
        public override EntryInformation82 EntryInformation
        {
            // The getter always returns null and the setter discards its value, so this proxy
            // keeps no entry of its own here.
            get
            {
                return null;
            }
            set
            {

            }
        }

        #endregion

        #region IActivityProxyEx - Members

        /// <summary>
        /// Obtains the value of the specified property, if found.
        /// </summary>
        /// <param name="propertyName">The name of the property whose value to retrieve.</param>
        /// <returns>The value of the property it finds; otherwise, <b>null</b> if none is found or if the value is <b>null</b>.</returns>
        /// <seealso cref="SetProperty(string, object)"/>
        public override Object GetProperty(string propertyName)
        {
            // Adds nothing to the base lookup; the entry and other properties are resolved by the
            // base proxy.
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Changes the value of the specified property, if found.
        /// </summary>
        /// <param name="propertyName">The name of the property whose value to change.</param>
        /// <param name="value">The new value to assign to the property.</param>
        /// <returns>True if the property was found; otherwise False.</returns>
        /// <seealso cref="GetProperty(string)"/>
        public override bool SetProperty(string propertyName, Object value)
        {
            // Adds nothing to the base setter.
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Invokes when the proxy is prepared for execution.
        /// </summary>
        /// <param name="publisher">The publisher on which to call the <b>AssignToProperty</b> method to assign properties.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Only base properties are published; this proxy assigns no extra properties of its
            // own.
            base.Publish(publisher);
        }

        /// <summary>
        /// Converts an XML representation to its respective public proxy member.
        /// </summary>
        /// <param name="reader">The <see cref="System.Xml.XmlReader"/> from which to read the XML.</param>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            // Reads only what the base proxy writes, so this must stay paired with
            // WriteProperties.
            base.ReadProperties(reader);
        }

        /// <summary>
        /// Writes only the base properties; any property added here must also be read back in
        /// ReadProperties in the same order.
        /// </summary>
        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
        }

        #endregion
    }
}
