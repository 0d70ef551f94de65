/*
 * Holds the settings of a find-entries task and round-trips them through XML. The profile, three
 * shortcut flags, return and type options, find-by-id flag, value and workflow path are read and
 * written by position in one fixed order, so ReadXml and WriteXml must change together. The
 * column, field and sorting option objects follow, and each of them is optional. ReadXml also
 * accepts an older layout with a single ResolveShortcuts flag, while WriteXml only emits the three
 * separate flags. GetModule ties these options to FindEntriesTaskModule.
 */
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    public class FindEntriesTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// The xml element name for the task option
        /// </summary>
        public const string XmlElementName = "FindEntriesTaskOptions";

        private ObnevioTaskProfile profile = new ObnevioTaskProfile();

        private string value = null;

        private bool findById = false;

        private bool resolveFindByShortcut;

        private bool resolveDocumentShortcuts;

        private bool resolveFolderShortcuts;

        /// <summary>
        /// Defaults to returning children; typeOptions has no initializer, so it starts at the
        /// enum's zero value.
        /// </summary>
        private FindEntriesReturnOptions returnOption = FindEntriesReturnOptions.Children;

        private FindEntriesTypeOptions typeOptions;

        private string workflowPath = null;

        /// <summary>
        /// All three option objects start as fresh instances, so WriteXml emits them unless a
        /// setter has assigned null.
        /// </summary>
        private AdditionalColumnOptions columnOptions= new AdditionalColumnOptions();

        private FieldsOptions fieldOptions = new FieldsOptions();

        private SortingOptions sortOptions = new SortingOptions();

        public AdditionalColumnOptions ColumnOptions
        {
            get { return columnOptions; }
            set { columnOptions = value; }
        }

        public FieldsOptions FieldOptions
        {
            get { return fieldOptions; }
            set { fieldOptions = value; }
        }

        public SortingOptions SortOptions
        {
            get { return sortOptions; }
            set { sortOptions = value; }
        }

        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public bool FindById
        {
            get { return findById; }
            set { findById = value;
            }
        }

        public bool ResolveFindByShortcut { get => resolveFindByShortcut; set => resolveFindByShortcut = value; }
        public bool ResolveDocumentShortcuts { get => resolveDocumentShortcuts; set => resolveDocumentShortcuts = value; }
        public bool ResolveFolderShortcuts { get => resolveFolderShortcuts; set => resolveFolderShortcuts = value; }
        public FindEntriesReturnOptions ReturnOption { get => returnOption; set => returnOption = value; }
        public FindEntriesTypeOptions Types { get => typeOptions; set => typeOptions = value; }
        public string WorkflowPath { get => workflowPath; set => workflowPath = value; }

        public string ElementName => XmlElementName;

        /// <summary>
        /// Does nothing unless the reader is positioned on the FindEntriesTaskOptions element, and
        /// in that case it consumes the element through its end tag. Fields missing from the XML,
        /// such as an absent ExtraColumns block, keep their current values.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                // The profile reads its own content first and is passed no version.
                Profile.ReadXml(reader, null, provider);

                // With the legacy single flag, its value goes to both document and folder shortcut
                // resolution, and find-by shortcut resolution is turned off. For example,
                // <ResolveShortcuts>true</ResolveShortcuts> gives find-by false, document true and
                // folder true.
                if (reader.IsStartElement("ResolveShortcuts"))
                {
                    var resolveShortcut = reader.ReadElementContentAsBoolean();
                    resolveFindByShortcut = false;
                    resolveDocumentShortcuts = resolveShortcut;
                    resolveFolderShortcuts = resolveShortcut;
                }
                else
                {
                    // These reads check only order, not element names: the first three elements
                    // after the profile are taken as the find-by, document and folder flags.
                    resolveFindByShortcut = reader.ReadElementContentAsBoolean();
                    resolveDocumentShortcuts = reader.ReadElementContentAsBoolean();
                    resolveFolderShortcuts = reader.ReadElementContentAsBoolean();
                }

                returnOption = XmlUtility.ReadElementContentAsEnum<FindEntriesReturnOptions>(reader);
                typeOptions = XmlUtility.ReadElementContentAsEnum<FindEntriesTypeOptions>(reader);
                findById = reader.ReadElementContentAsBoolean();

                // A null Value or WorkflowPath is written by XmlWriter as an empty element, so it
                // reads back here as an empty string rather than null.
                value = reader.ReadElementContentAsString();
                workflowPath = reader.ReadElementContentAsString();

                // Each nested block is detected by the current element name. When the block is
                // present, a new instance replaces the existing one and parses itself; otherwise
                // the current instance is kept.
                if (reader.Name == "ExtraColumns")
                {
                    ColumnOptions = new AdditionalColumnOptions();
                    ColumnOptions.ReadXml(reader, version, provider);
                }

                if (reader.Name == "FieldOptions")
                {
                    FieldOptions = new FieldsOptions();
                    FieldOptions.ReadXml(reader, version, provider);
                }

                if (reader.Name == "SortingOptions")
                {
                    SortOptions = new SortingOptions();
                    SortOptions.ReadXml(reader, version, provider);
                }

                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            Profile.WriteXml(writer, provider);

            // Always writes the three separate flags and never the legacy ResolveShortcuts
            // element.
            XmlUtility.WriteElementString(writer, "ResolveFindByShortcut", resolveFindByShortcut);
            XmlUtility.WriteElementString(writer, "ResolveDocumentShortcuts", resolveDocumentShortcuts);
            XmlUtility.WriteElementString(writer, "ResolveFolderShortcuts", resolveFolderShortcuts);

            XmlUtility.WriteElementString(writer, "ReturnOption", returnOption);
            XmlUtility.WriteElementString(writer, "TypeOptions", typeOptions);
            XmlUtility.WriteElementString(writer, "FindById", findById);
            writer.WriteElementString("Value", value);
           
            writer.WriteElementString("WorkflowPath", workflowPath);

            // Null option objects are skipped, and ReadXml copes with that because it only reads a
            // block whose element name matches.
            if (columnOptions != null)
                columnOptions.WriteXml(writer, provider);
            if (FieldOptions != null)
                FieldOptions.WriteXml(writer,provider);
            if (SortOptions != null)
                SortOptions.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        public System.Type GetModule()
        {
            return typeof(FindEntriesTaskModule);
        }
    }
}
