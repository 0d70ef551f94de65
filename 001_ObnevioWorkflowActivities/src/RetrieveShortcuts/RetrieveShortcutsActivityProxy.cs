/*
 * Design-time proxy for RetrieveShortcutsTaskActivity: it lets the user pick the entry whose
 * shortcuts are listed. It declares an integer ResultsCount token, which the runtime activity
 * fills in. It also offers OutputEntries as a binding source, and its data tokens are one per
 * column of an EntryListing. Property access, publishing and XML reading and writing all pass
 * straight to SingleEntryActivityProxy. The proxy adds no options of its own, so nothing extra is
 * published or serialized.
 */
namespace Obnevio.Workflow.Activities.RetrieveShortcuts
{
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Globalization;
    using Obnevio.ComponentModel;
    using Obnevio.UI.EditPanel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.Data;
    using Obnevio.Workflow.UI;
    using Obnevio.Workflow.Activities.Proxies;
    using Obnevio.Serialization;


    /// <summary>
    /// Defines a proxy activity component that allows Retrieving shortcuts within the workflow definition.
    /// </summary>
    [
    ProxyFor(typeof(RetrieveShortcutsTaskActivity)),
    SRDisplayName(StringList.RetrieveShortcutsActivity_Name),
    SRDescription(StringList.RetrieveShortcutsActivity_Desc),
    CommonWorkflowCategory(WorkflowCategoryStrings.CategoryInfoGathering),
    SRBitmap(ImageList.ImageValues.RetrieveShortcutsIcon),
    Obnevio.ComponentModel.HelpTopic("Retrieve Shortcuts"),
    SRManagedToken("ResultsCount", typeof (int), true, MetaTypes = TokenMetaTypes.Integer | TokenMetaTypes.NonData),
    DefaultProperty("EntryInformation"),
    SRFormatSummary(StringList.RetriveShortcutsActivity_Summary, new string[] { EntryInformationPropertyName })
    ]

    public class RetrieveShortcutsActivityProxy : SingleEntryActivityProxy, ISupportDataTokens
    {
        #region Constants
        /// <summary>
        /// Stores the activity property name to use for the OutputEntries property. This field is constant
        /// </summary>
        protected internal const string OutputEntriesPropertyName = "OutputEntries";
        #endregion

        #region Design Time Properties

        // Overridden only so these designer attributes can be attached. Storage and change
        // handling stay in the base class.
        [SRDisplayName(StringList.RetrieveShortcutsActivity_EntryInformation_Name)]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [EntryInformationSummary]
        public override EntryInformation82 EntryInformation
        {
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        // Never shown in the property grid. It exists so later activities can bind to the entry
        // listing this activity produces.
        [SRDisplayName(StringList.FindEntriesActivity_OutputEntries_Name)]
        [Browsable(false)]
        [BindingSource(true)]
        public EntryListing OutputEntries
        {
            // Always null on the proxy. Only its type and attributes matter here, because the
            // listing itself exists only at run time.
            get { return null; }
        }
        #endregion

        #region IActivityProxyEx Members

        // The pass-through overrides below add no properties. Anything beyond the base ones goes
        // to the base and is handled the same way as there.
        public override object GetProperty(string propertyName)
        {
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            return base.SetProperty(propertyName, value);
        }

        #endregion IActivityProxyEx Members

        #region IActivityProxy Members

        // Publishes only what the base publishes, because this proxy holds no separate options
        // object.
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
        }

        #endregion

        #region Override methods

        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
        }
        #endregion

        #region ISupportDataTokens Members

        // Builds one DataToken per column that EntryListing.CreateColumns returns for the given
        // culture. Names, types, display names and meta types are copied from each column. The
        // activity and binding arguments are not used, so every binding gets the same token list.
        List<DataToken> ISupportDataTokens.GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, CultureInfo cultureInfo)
        {
            List<DataToken> list = new List<DataToken>();
            List<WorkflowDataColumn> columns = EntryListing.CreateColumns(cultureInfo);
            foreach (WorkflowDataColumn column in columns)
            {
                list.Add(new DataToken(column.Name, column.ColumnType, column.DisplayName, column.MetaType));
            }
            return list;
        }

        #endregion
    }
}
