using System;
using System.Xml;

using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.CreateLink
{
    /// <summary>
    /// Specifies the options and data associated with creating relationships between entries.
    /// </summary>
    [Serializable()]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [CombinedPropertiesSummary("Source", "LinkDisplayValue", "Targets", "WarnIfExists")]
    public class CreateLinkInformation : ILfSerializable,
        ICloneable,
        IEquatable<CreateLinkInformation>
    {
        /// <summary>
        /// The name of the element.
        /// </summary>
        public const string XmlElementName = "Link";
        /// <summary>
        /// The name of the Reversed attribute.
        /// </summary>
        public const string XmlAttributeReversed="Reversed";

        /// <summary>
        /// The name of the SourceName attribute.
        /// </summary>
        public const string XmlAttributeSourceName = "SourceName";
        /// <summary>
        /// The name of the TargetName attribute.
        /// </summary>
        public const string XmlAttributeTargetName = "TargetName";
        /// <summary>
        /// The name of the Source element.
        /// </summary>
        public const string XmlElementSource = "Source";

        /// <summary>
        /// The name of the Targets element.
        /// </summary>
        public const string XmlElementTargets = "Targets";

        /// <summary>
        /// The name of the Warn attribute.
        /// </summary>
        public const string XmlAttributeWarn = "Warn";

        /// <summary>
        /// Name of the relationship as seen from the source; targetName is the opposite direction.
        /// </summary>
        private string sourceName;
        private string targetName;
        private bool linkIsReversed;

        private ActivityBindingProxy source;
        
        /// <summary>
        /// Defaults to true, matching the default ReadXml uses when the Warn attribute is absent.
        /// </summary>
        private bool warnIfExists = true;

        /// <summary>
        /// Items may be null; ReadXml, WriteXml and Clone all keep null entries. Null appears to
        /// stand for the workflow's starting entry, as the delete proxy treats a null binding that
        /// way.
        /// </summary>
        private ActivityBindingProxyCollection targets = new ActivityBindingProxyCollection();

        /// <summary>
        /// Initializes a new instance of <see cref="Obnevio.Workflow.Activities.CreateLink.CreateLinkInformation"/>.
        /// </summary>
        public CreateLinkInformation()
        {
            
        }

        /// <summary>
        /// The name of the relationship from the source entry to the target entries.
        /// </summary>
        
        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }
        /// <summary>
        /// The name of the relationship from the target entries to the source entry.
        /// </summary>
        
        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the link is reversed in the fields tab.
        /// </summary>
        public bool LinkIsReversed
        {
            get { return linkIsReversed; }
            set
            {
                linkIsReversed = value;
            }
        }
        [SRFormatSummary("CreateLink_Relationship")]
        public string LinkDisplayValue
        {
            get
            {
                // When reversed the displayed name comes from the target side. For example, with
                // SourceName "Parent" and TargetName "Child", reversed shows "Child".
                if (!linkIsReversed)
                {
                    return this.SourceName;
                }
                return this.TargetName;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating if this instance will warn if the link already exists between the source and targets.
        /// </summary>
        [SRBooleanSummary("CreateLink_Warn_If_Exists", null)]
       
        public bool WarnIfExists
        {
            get
            {
                return warnIfExists;
            }
            set
            {
                warnIfExists = value;
            }
        }

        /// <summary>
        /// The source entry for the link.
        /// </summary>
        [SREntryInformationSummary("CreateLink_Source", false, GetValueFromContext=true)]
        public ActivityBindingProxy Source
        {
            get { return source; }
            set { source = value; }
        }
        /// <summary>
        /// The targets of the link.
        /// </summary>
        [SRListSummary("CreateLink_Targets", UseBullets = true,
            NullValueSummaryAttributeType = typeof(EntryInformationSummaryAttribute),
            NullValueSummaryAttributeArgs = new object[] { false })]
        public ActivityBindingProxyCollection Targets
        {
            get { return targets; }
            set { targets = value; }
        }

        /// <summary>
        /// Does nothing unless the reader is on a Link start element. Attributes must be read
        /// before ReadStartElement moves past them. Targets read here are appended, not replacing
        /// existing ones.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                sourceName = reader.GetAttribute(XmlAttributeSourceName);
                targetName = reader.GetAttribute(XmlAttributeTargetName);
                warnIfExists = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeWarn, true);
                linkIsReversed = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeReversed);
                reader.ReadStartElement(XmlElementName);
                // Source and Targets are optional and must appear in this order; a missing one
                // leaves its field unchanged.
                if (reader.Name == XmlElementSource)
                {
                    reader.Read();
                    source = XmlUtility.ReadNullableObject<ActivityBindingProxy>(reader, version, provider, "BindingPath");
                    reader.ReadEndElement();
                }
                if (reader.Name == XmlElementTargets)
                {
                    // Checked before Read, because after Read the reader is no longer on the
                    // Targets element. An empty element has no end tag to consume.
                    bool isEmptyElement = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmptyElement)
                    {
                        do
                        {
                            ActivityBindingProxy proxy = XmlUtility.ReadNullableObject<ActivityBindingProxy>(reader, version, provider, "BindingPath");
                            targets.Add(proxy);
                        }
                        while (reader.Name != XmlElementTargets && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                }
                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // WriteAttributeString with a null value is written as an empty string, so a null name
            // reads back as empty, not null.
            writer.WriteAttributeString(XmlAttributeSourceName, this.SourceName);
            writer.WriteAttributeString(XmlAttributeTargetName, this.TargetName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeWarn, this.WarnIfExists);
            XmlUtility.WriteAttributeString(writer, XmlAttributeReversed, this.linkIsReversed);

            // Both containers are always written, even when empty or null, so ReadXml always finds
            // them.
            writer.WriteStartElement(XmlElementSource);
            XmlUtility.WriteNullableObject(writer, provider, this.source, "BindingPath");
            writer.WriteEndElement();
            writer.WriteStartElement(XmlElementTargets);
            foreach (ActivityBindingProxy proxy in targets)
            {
                XmlUtility.WriteNullableObject(writer, provider, proxy, "BindingPath");
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a copy of this instance of the <see cref="Obnevio.Workflow.Activities.CreateLink.CreateLinkInformation"/>.
        /// </summary>
        /// <returns>A copy of this instance of the <see cref="Obnevio.Workflow.Activities.CreateLink.CreateLinkInformation"/>.</returns>
        
        public CreateLinkInformation Clone()
        {
            // The shallow copy brings the scalar fields; Source and Targets are replaced below so
            // the copy shares no binding with this instance.
            CreateLinkInformation newInfo = (CreateLinkInformation)this.MemberwiseClone();
            if (this.Source != null)
            {
                newInfo.Source = this.Source.Clone();
            }
            // A new collection is needed because the memberwise copy still points at this
            // instance's collection.
            newInfo.Targets = new ActivityBindingProxyCollection();
            foreach (ActivityBindingProxy proxy in Targets)
            {
                if (proxy != null)
                {
                    newInfo.Targets.Add(proxy.Clone());
                }
                else
                {
                    // Null targets are kept so the copy keeps the same count and order.
                    newInfo.Targets.Add(proxy);
                }
            }
            return newInfo;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Throws if other is null. Targets are compared with HasSameContents and a false flag; the
        /// rule that flag selects is not shown.
        /// </summary>
        public bool Equals(CreateLinkInformation other)
        {
            if (this.SourceName == other.SourceName &&
                this.TargetName == other.TargetName &&
                this.LinkIsReversed==other.LinkIsReversed &&
                this.LinkDisplayValue==other.LinkDisplayValue &&
                (object.ReferenceEquals(this.Source, other.Source) || (this.Source != null && this.Source.Equals(other.Source))) &&
                this.Targets.HasSameContents(other.Targets, false) &&
                this.WarnIfExists == other.WarnIfExists)
            {
                return true;
            }
            return false;
        }
    }
}
