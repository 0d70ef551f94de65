using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.DeleteEntry.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.DeleteEntry
{
    /// <summary>Design time proxy for <see cref="DeleteEntryTaskActivity"/>.</summary>
    [ProxyForAttribute(typeof(DeleteEntryTaskActivity))]
    [SRDisplayName("DeleteEntryActivity_Name")]
    [SRDescriptionAttribute("DeleteEntryActivity_Desc")]
    [CommonWorkflowCategoryAttribute("CategoryObnevio")]
    [SRBitmap("deleteEntry")]
    [Obnevio.ComponentModel.HelpTopicAttribute("Delete Entry")]
    [DefaultProperty("EntryInformation")]
    [CombinedPropertiesSummary(new string[] { "ProfileId", "EntryInformation", "Options" })]
    public class DeleteEntryActivityProxy : SingleEntryActivityProxy
    {
        /// <summary>The name of the Options property.</summary>
        protected internal const string OptionsPropertyName = "Options";

        // Starts non-null so the edit control and summary always have an options object to show.
        private DeleteEntryOptions options = new DeleteEntryOptions();

        /// <summary>
        /// Gets or sets the entry to delete.
        /// </summary>
        [SRDisplayName("DeleteEntryActivity_EntryInformation_Name")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SREntryInformationSummary("DeleteEntry_Entry", false)]
        public override EntryInformation82 EntryInformation
        {
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        /// <summary>
        /// Gets or sets the delete options.
        /// </summary>
        [Sortable(11)]
        [SRDisplayName("DeleteEntryActivity_Options_Name")]
        [EditControl(typeof(DeleteEntryOptionsEditControl), false)]
        [DeleteEntryOptionsSummary]
        public DeleteEntryOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                // This is a reference comparison. Setting a different instance with equal values
                // still raises a change. The edit control's Save always builds a new instance, so
                // every checkbox change notifies.
                if (this.options != value)
                {
                    DeleteEntryOptions oldOptions = this.options;
                    this.options = value;
                    this.OnPropertyChanged(OptionsPropertyName, oldOptions, value);
                }
            }
        }

        /// <summary>
        /// Gets the value of the given property for this component.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of the given property for this component.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The new value for the property.</param>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // After assigning Options, the code still falls through to the base SetProperty,
                // and its result is what gets returned.
                this.Options = (DeleteEntryOptions)value;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the list of properties for this component.
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> properties = new List<string>(base.GetPropertyNames());
            properties.Add(OptionsPropertyName);
            return properties.AsReadOnly();
        }

        /// <summary>
        /// Writes this proxy to an IWorkflowProxyPublisher object.
        /// </summary>
        /// <param name="publisher">Publisher object to write the proxy to.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The runtime activity must expose a matching Options property for this assignment to
            // succeed.
            publisher.AssignToProperty(this, OptionsPropertyName, this.Options);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Options are reset to defaults before reading. A file without an Options element
            // therefore loads as a plain delete, not with stale values.
            this.Options = new DeleteEntryOptions();
            // The Options element is expected directly after the base properties, which is where
            // WriteProperties places it.
            if (reader.Name == OptionsPropertyName)
            {
                this.Options.ReadXml(reader, null, null);
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.Options.WriteXml(writer, null);
        }

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="property">The name of the property.</param>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            if (property == OptionsPropertyName)
            {
                // A full refresh lets the summary and edit control pick up the new options
                // immediately.
                this.NotifyPropertyRefresh(OptionsPropertyName, true, true, true);
            }
        }
    }
}
