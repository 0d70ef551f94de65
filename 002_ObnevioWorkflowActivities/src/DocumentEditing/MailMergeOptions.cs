/*
 * Holds the settings for one mail-merge manipulation step: the merge type, a table name, a file
 * property name, merge flags, an ordered list of field/value items, and an optional activity
 * binding and source file. ReadXml and WriteXml persist it as one element. The scalar settings go
 * in attributes. The children are the merge-item list, then the binding and the file data when
 * they are present, and reading expects them in that order. Clone gives the copy its own item
 * list, binding and file data, and the three summary methods turn the settings into display text.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    [Serializable]
    [PrimitiveSerializable]
    public class MailMergeOptions : ManipulationItem, IEquatable<MailMergeOptions>, ICloneable
    {
        #region Constants

        /// <summary>
        /// Hides the base class constant of the same name. ElementName returns this value, and
        /// ReadXml and WriteXml go through ElementName rather than using the constant directly.
        /// </summary>
        public new const string XmlElementName = "MailMergeOptions";

        #endregion
        
        /// <summary>
        /// Starts as an empty list rather than null, so Clone, Equals and the summary methods can
        /// iterate it on a freshly built instance.
        /// </summary>
        private List<SimpleMergeItem> mergeItems = new List<SimpleMergeItem>();
        private string tableName;
        /// <summary>
        /// Defaults to SimpleMerge, which is also the value ReadXml falls back to when the ItemType
        /// attribute is absent.
        /// </summary>
        private ManipulationItemType type = ManipulationItemType.SimpleMerge;
        private string filePropertyName;
        private WorkflowFileData sourceFile;
        private ActivityBindingProxy binding;
        private MailMergeFlags flags;

        public string TableName
        {
            get { return this.tableName; }
            set { this.tableName = value; }
        }

        public ManipulationItemType ItemType
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public List<SimpleMergeItem> SimpleMergeItems
        {
            get { return this.mergeItems; }
            set { this.mergeItems = value; }
        }

        public ActivityBindingProxy Binding
        {
            get { return this.binding; }
            set { this.binding = value; }
        }

        public WorkflowFileData FileData
        {
            get { return this.sourceFile; }
            set { this.sourceFile = value; }
        }

        public string FilePropertyName
        {
            get { return this.filePropertyName; }
            set { this.filePropertyName = value; }
        }

        public MailMergeFlags Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }

        /// <summary>
        /// ReadXml and WriteXml use this for both the start and end element, so a subclass that
        /// overrides it changes the element name but keeps the same layout.
        /// </summary>
        protected virtual string ElementName => XmlElementName;

        public override void ReadXml(XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            if (reader.Name == this.ElementName)
            {
                // All attributes, including the base ones, must be read while the reader still
                // sits on the start tag, because ReadStartElement moves past it.
                this.ReadBaseAttributes(reader, version, provider);
                this.filePropertyName = reader.GetAttribute("FileProperty");
                this.ItemType = reader.GetAttributeAsEnum<ManipulationItemType>("ItemType", ManipulationItemType.SimpleMerge);
                this.tableName = reader.GetAttribute("TableName");
                this.flags = reader.GetAttributeAsEnum<MailMergeFlags>("Flags", MailMergeFlags.None);

                reader.ReadStartElement(this.ElementName);

                
                // The merge-item list is read first. The binding and file data are optional and
                // are recognised only by the name of the element that follows, with the binding
                // first; written in the other order, the file data would be skipped.
                this.mergeItems = XmlUtility.ReadList<SimpleMergeItem>(reader, "MergeItems", version, provider);
                if (reader.Name == "BindingPath")
                {
                    this.binding = new ActivityBindingProxy();
                    this.binding.ReadXml(reader, version, provider);
                }
                if (reader.Name == "WorkflowFileData")
                {
                    this.sourceFile = new WorkflowFileData();
                    this.sourceFile.ReadXml(reader, provider);
                }
                reader.ReadEndElement();
            }
            else
                XmlUtility.ThrowUnexpectedElementError(reader, this.ElementName);
        }

        /// <summary>
        /// Mirrors ReadXml: attributes first, then the item list, the optional binding and the
        /// optional file data, in the order ReadXml looks for them.
        /// </summary>
        public override void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(this.ElementName);
            writer.WriteAttributeString("FileProperty", this.filePropertyName);
            writer.WriteAttributeString("ItemType", this.ItemType);
            writer.WriteAttributeString("TableName", this.tableName);
            writer.WriteAttributeString("Flags", this.flags);
            // Base attributes are written before any child element, because attributes can only be
            // added while the start tag is still open.
            WriteBaseAttributes(writer, provider);
            // The list is always written, even when empty, in the position ReadXml reads it first.
            writer.WriteList(this.mergeItems, "MergeItems", provider);
            if(this.binding != null)
            {
                this.binding.WriteXml(writer, provider);
            }
            if (this.sourceFile != null)
            {
                this.sourceFile.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// MemberwiseClone copies the scalar fields and string references. The item list, binding
        /// and file data are then replaced so that editing the copy does not change the original;
        /// each item is copied through SimpleMergeItem.Clone.
        /// </summary>
        public new MailMergeOptions Clone()
        {
            MailMergeOptions options = (MailMergeOptions)this.MemberwiseClone();
            options.mergeItems = new List<SimpleMergeItem>();
            foreach (SimpleMergeItem mergeItem in this.mergeItems)
            {
                options.mergeItems.Add(mergeItem.Clone());
            }
            if (this.binding != null)
            {
                options.binding = this.binding.Clone();
            }
            if (this.sourceFile != null)
            {
                options.sourceFile = this.sourceFile.Clone();
            }
            return options;
        }

        /// <summary>
        /// Routes the untyped ICloneable call to the typed Clone above.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #region IEquatable<MailMergeOptions> Members

        /// <summary>
        /// Compares item type, flags, binding, the items in order, file property name and table
        /// name; the source file is not part of the comparison.
        /// </summary>
        public bool Equals(MailMergeOptions other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.ItemType != other.ItemType)
            {
                return false;
            }

            if (this.flags != other.flags)
            {
                return false;
            }

            // This check runs only when this binding is set and defers to the binding's own
            // Equals. The next check covers the case where this binding is null but the other's is
            // not. For example, with this null and other set, the first check is skipped and the
            // second returns false.
            if (this.binding != null && !this.binding.Equals(other.binding))
            {
                return false;
            }

            if ((this.binding == null) != (other.binding == null))
            {
                return false;
            }

            // The counts are checked first so the indexed loop below stays within the other list's
            // range.
            if (this.mergeItems.Count != other.mergeItems.Count)
            {
                return false;
            }

            for (int i = 0; i < this.mergeItems.Count; i++)
            {
                if (!this.mergeItems[i].Equals(other.mergeItems[i]))
                {
                    return false;
                }
            }

            // The static string.Equals treats two nulls as equal, so unset names still match.
            return string.Equals(this.filePropertyName, other.filePropertyName)
                && string.Equals(this.tableName, other.tableName);
        }

        #endregion

        /// <summary>
        /// Builds a comma-separated list of the display names of the flags that are set. For
        /// example, two set flags give "A, B", and no set flags gives CommonWorkflowStrings.None.
        /// </summary>
        internal string GetOptionsSummary()
        {
            var flagNames = new List<string>();
            foreach (var flag in Enum.GetValues(typeof(MailMergeFlags)))
            {
                // HasFlag is always true for a zero value, so the zero member is excluded
                // explicitly. Otherwise it would appear in every summary.
                if (this.flags.HasFlag((MailMergeFlags)flag) && ((int)flag != 0))
                {
                    flagNames.Add(((MailMergeFlags)flag).GetEnumDisplayName());
                }
            }
            var summary = string.Join(", ", flagNames);
            if (string.IsNullOrEmpty(summary))
            {
                summary = CommonWorkflowStrings.None;
            }
            return summary;
        }

        internal string GetValueSummary()
        {
            var valueSummary = new List<string>();
            foreach (var item in this.SimpleMergeItems)
            {
                // Each item becomes "Name = Value", for example "City = Paris". An empty list
                // falls back to None below.
                valueSummary.Add($"{item.FieldName} = {item.FieldValue}");
            }
            var summary = string.Join(", ", valueSummary);
            if (string.IsNullOrEmpty(summary))
            {
                summary = CommonWorkflowStrings.None;
            }
            return summary;
        }

        /// <summary>
        /// Returns the display name of the current merge type.
        /// </summary>
        internal string GetTypeSummary()
        {
            return ItemType.GetEnumDisplayName();
        }
    }
}
