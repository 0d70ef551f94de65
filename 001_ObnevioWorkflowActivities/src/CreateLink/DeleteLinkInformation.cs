/*
 * Settings for deleting links: the relationship name and its reverse with their display names,
 * whether reverse links are deleted too, whether all entries are affected, and the source and
 * target bindings. These settings round-trip through a "Link" XML element with attributes for the
 * scalar values and Source and Targets child elements for the bindings. Clone gives a copy whose
 * bindings and target collection are not shared with the original. Equals compares the settings
 * field by field and leaves the two display names out.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.UI.Properties;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateLink
{
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [DeleteLinkSummary]
    public class DeleteLinkInformation : ILfSerializable, ICloneable, IEquatable<DeleteLinkInformation>
    {
        #region constants

        /// <summary>
        /// Root element name; the attribute and element names below are read and written only
        /// inside it.
        /// </summary>
        public const string XmlElementName = "Link";
        /// <summary>
        /// The "Relationship" attribute holds Relationship and the "ReverseRelationship" attribute
        /// holds ReverseRelationship, despite the Source/Target constant names.
        /// </summary>
        public const string XmlAttributeSourceName = "Relationship";
        public const string XmlAttributeTargetName = "ReverseRelationship";
        public const string XmlAttributeDisplayName = "RelationshipDisplayName";
        public const string XmlAttributeReverseDisplayName = "ReverseRelationshipDisplayName";
        public const string XmlAttributeAllEntries = "AllEntries";
        public const string XmlAttributeDeleteReverse = "DeleteReverse";
        public const string XmlElementSource = "Source";
        public const string XmlElementTargets = "Targets";

        #endregion

        #region member data
        private string relationship;
        private string reverseRelationship;
        private string displayName;
        private string reverseDisplayName;
        private bool deleteReverseAlso;
        /// <summary>
        /// A null source is kept as null and written through WriteNullableObject.
        /// </summary>
        private ActivityBindingProxy source = null;
        /// <summary>
        /// Defaults to true, the same default ReadXml uses when the attribute is missing.
        /// </summary>
        private bool allEntries = true;
        /// <summary>
        /// Starts as an empty collection. ReadXml appends to it and does not replace it.
        /// </summary>
        private ActivityBindingProxyCollection targets = new ActivityBindingProxyCollection();
        #endregion

        public DeleteLinkInformation()
        {
            // A new instance targets the "any" relationship with its matching display text until
            // these values are set or read from XML.
            this.relationship = CommonWorkflowStrings.Any;
            this.displayName = Resources.DeleteLinkActivity_AnyRelationship;
        }               

        #region properties
        public string Relationship
        {
            get { return relationship; }
            set { relationship = value; }
        }

        public string ReverseRelationship
        {
            get { return reverseRelationship; }
            set { reverseRelationship = value; }
        }

        public bool DeleteReverseAlso
        {
            get { return deleteReverseAlso; }
            set { deleteReverseAlso = value; }
        }

        public bool AllEntries
        {
            get { return allEntries; }
            set { allEntries = value; }
        }

        public string RelationshipDisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public string ReverseRelationshipDisplayName
        {
            get { return reverseDisplayName; }
            set { reverseDisplayName = value; }
        }

        public ActivityBindingProxy Source
        {
            get { return source; }
            set { source = value; }
        }

        public ActivityBindingProxyCollection Targets
        {
            get { return targets; }
            set { targets = value; }
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Does nothing unless the reader is on a "Link" start element. Attributes are read before
        /// ReadStartElement because they belong to the start tag. A missing string attribute
        /// becomes null and overwrites the constructor's defaults. The booleans default to true for
        /// AllEntries and false for DeleteReverse.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                this.relationship = reader.GetAttribute(DeleteLinkInformation.XmlAttributeSourceName);
                this.reverseRelationship = reader.GetAttribute(DeleteLinkInformation.XmlAttributeTargetName);
                this.displayName = reader.GetAttribute(DeleteLinkInformation.XmlAttributeDisplayName);
                this.reverseDisplayName = reader.GetAttribute(DeleteLinkInformation.XmlAttributeReverseDisplayName);
                this.allEntries = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeAllEntries, true);
                this.deleteReverseAlso = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeDeleteReverse, false);

                reader.ReadStartElement(DeleteLinkInformation.XmlElementName);
                // Source and Targets are each optional and are expected in that order, the same
                // order WriteXml uses.
                if (reader.Name == XmlElementSource)
                {
                    // Moves into the Source element so the nullable binding can be read, then
                    // closes Source with ReadEndElement.
                    reader.Read();
                    this.source = XmlUtility.ReadNullableObject<ActivityBindingProxy>(reader, version, provider,
                        "BindingPath"); 
                    reader.ReadEndElement();
                }
                if (reader.Name == XmlElementTargets)
                {
                    // IsEmptyElement must be captured before Read, because after Read the reader
                    // is on the next node. An empty Targets element such as one written with no
                    // targets is skipped without reading items.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // Reads bindings until the reader reaches the Targets end tag or the end
                        // of input. Each read, including null entries, is appended to the existing
                        // collection.
                        do
                        {
                            ActivityBindingProxy target = XmlUtility.ReadNullableObject<ActivityBindingProxy>(reader, version, provider,
                                "BindingPath");
                            this.targets.Add(target);
                        }
                        while ((reader.Name != XmlElementTargets) && (reader.NodeType != XmlNodeType.None));
                        reader.ReadEndElement();
                    }
                }
                // Closes the Link element.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Always writes all six attributes and both Source and Targets elements. A null source
            // and null targets go through WriteNullableObject so ReadXml can restore them as null.
            writer.WriteStartElement(DeleteLinkInformation.XmlElementName);
            writer.WriteAttributeString(DeleteLinkInformation.XmlAttributeSourceName, this.Relationship);
            writer.WriteAttributeString(DeleteLinkInformation.XmlAttributeTargetName, this.ReverseRelationship);
            writer.WriteAttributeString(DeleteLinkInformation.XmlAttributeDisplayName, this.displayName);
            writer.WriteAttributeString(DeleteLinkInformation.XmlAttributeReverseDisplayName, this.reverseDisplayName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeAllEntries, this.AllEntries);
            XmlUtility.WriteAttributeString(writer, XmlAttributeDeleteReverse, this.DeleteReverseAlso);
            writer.WriteStartElement(XmlElementSource);
            XmlUtility.WriteNullableObject(writer, provider, source, "BindingPath");
            writer.WriteEndElement();

            writer.WriteStartElement(XmlElementTargets);
            foreach (ActivityBindingProxy target in this.targets)
            {
                XmlUtility.WriteNullableObject(writer, provider, target, "BindingPath");
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        public DeleteLinkInformation Clone()
        {
            // MemberwiseClone copies the strings and flags; the bindings are then replaced so the
            // clone shares no binding objects or target collection with this instance.
            DeleteLinkInformation clone = (DeleteLinkInformation)this.MemberwiseClone();
            if (this.Source != null)
            {
                clone.Source = this.Source.Clone();
            }

            clone.Targets = new ActivityBindingProxyCollection();
            // Each non-null target is cloned and each null target is kept as null, so the clone's
            // target list has the same length and order.
            foreach (ActivityBindingProxy item in this.Targets)
            {
                if (item != null)
                {
                    clone.Targets.Add(item.Clone());
                }
                else
                {
                    clone.Targets.Add(item);
                }
            }

            return clone; 
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable<DeleteLinkInformation> Members

        public bool Equals(DeleteLinkInformation other)
        {
            // A null argument is never equal.
            if (other == null)
            {
                return false;
            }
            // The two sources match when they are the same reference, including both null, or when
            // this source's Equals accepts the other. The display names take no part in the
            // comparison.
            if (this.Relationship == other.Relationship &&
                this.ReverseRelationship == other.ReverseRelationship &&
                (this.Source == other.Source || (this.Source != null && this.Source.Equals(other.Source))) &&
                this.Targets.HasSameContents(other.Targets) &&
                this.AllEntries == other.AllEntries &&
                this.DeleteReverseAlso == other.DeleteReverseAlso)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
