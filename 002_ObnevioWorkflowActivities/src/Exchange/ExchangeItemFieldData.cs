using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// One field of an Exchange item and its values (text, as the designer entered them, tokens
    /// included). The field's type, flags and choices come from the ExchangeItemFieldInfo on its
    /// ExchangeItemField member; an Address field holds its value as XML.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class ExchangeItemFieldData : ILfSerializable, ICloneable, IEquatable<ExchangeItemFieldData>
    {
        private const string XmlElementName = "Field";
        private const string XmlElementValue = "Value";

        public ExchangeItemFieldData()
            : this(ExchangeItemField.Unknown)
        {
        }

        public ExchangeItemFieldData(ExchangeItemField field, params string[] values)
        {
            FieldName = field;
            Values = values ?? new string[0];
        }

        [NonSerialized]
        private IActivityProxyEx context;

        public ExchangeItemField FieldName { get; set; }

        /// <summary>The activity the field is edited for (the designer sets it): a server-attachment field offers its workflow's attachments.</summary>
        public IActivityProxyEx Context
        {
            get { return context; }
            set { context = value; }
        }

        public string[] Values { get; set; }

        /// <summary>The values as they are kept (no culture conversion is made for Exchange fields).</summary>
        public string[] InvariantData
        {
            get { return Values; }
            set { Values = value; }
        }

        private ExchangeItemFieldInfoAttribute Info
        {
            get { return AttributeHelper.GetEnumValueAttribute<ExchangeItemFieldInfoAttribute>(FieldName); }
        }

        /// <summary>The type of the field's value as its tokens give it: the field's object type, else text.</summary>
        public Type GetFieldObjectType()
        {
            return Info == null || Info.ObjectType == null ? typeof(string) : Info.ObjectType;
        }

        public ExchangeItemFieldType FieldType
        {
            get { return Info == null ? ExchangeItemFieldType.Unknown : Info.FieldType; }
        }

        public bool IsRequired
        {
            get { return Info != null && Info.IsRequired; }
        }

        public bool IsMultiLine
        {
            get { return FieldType == ExchangeItemFieldType.MultilineText; }
        }

        /// <summary>An address is kept as the XML of its parts.</summary>
        public bool IsXMLData
        {
            get { return FieldType == ExchangeItemFieldType.Address; }
        }

        public bool IsImportant
        {
            get { return Info != null && Info.IsImportant; }
        }

        public bool IsCreateModeOnly
        {
            get { return HasFlag(ExchangeItemFieldFlags.CreateModeOnly); }
        }

        public bool IsUpdateModeOnly
        {
            get { return HasFlag(ExchangeItemFieldFlags.UpdateModeOnly); }
        }

        public bool IsNotVisibleInUI
        {
            get { return HasFlag(ExchangeItemFieldFlags.NotVisibleInUI); }
        }

        /// <summary>The description (GetDescription) tells of updating an item: it is not shown when one is created.</summary>
        public bool IsOnlyShowDescriptionInUpdate
        {
            get { return HasFlag(ExchangeItemFieldFlags.UpdateModeOnlyDescriptions); }
        }

        /// <summary>A field of the Multiple* types takes a list of values.</summary>
        public bool IsMultiValued
        {
            get
            {
                return FieldType == ExchangeItemFieldType.MultipleText || FieldType == ExchangeItemFieldType.MultipleSmtp || FieldType == ExchangeItemFieldType.MultipleFile
                    || FieldType == ExchangeItemFieldType.MultipleServerAttachments || FieldType == ExchangeItemFieldType.MultipleURI;
            }
        }

        /// <summary>No value, or only blank ones.</summary>
        public bool IsEmptyValue
        {
            get { return Values.All(string.IsNullOrWhiteSpace); }
        }

        private bool HasFlag(ExchangeItemFieldFlags flag)
        {
            return Info != null && Info.Flags.HasFlag(flag);
        }

        /// <summary>The instructions that the field's member carries (SRDescription); null when it has none.</summary>
        public string GetDescription()
        {
            System.ComponentModel.DescriptionAttribute description = AttributeHelper.GetEnumValueAttribute<System.ComponentModel.DescriptionAttribute>(FieldName);
            return description == null ? null : description.Description;
        }

        public string GetTypeDisplayName()
        {
            return AttributeHelper.GetDisplayName(FieldType);
        }

        /// <summary>Whether every value passes the designer's checks (ExchangeFieldValidator); the first failure's message.</summary>
        public bool Validate(out string errorMessage)
        {
            Obnevio.Workflow.Activities.Exchange.UI.ExchangeFieldValidator validator = new Obnevio.Workflow.Activities.Exchange.UI.ExchangeFieldValidator();
            errorMessage = null;
            foreach (string value in Values)
                if (!validator.ValidateField(this, value, out errorMessage))
                    return false;
            return true;
        }

        public string GetDisplayName()
        {
            string name = AttributeHelper.GetDisplayName(FieldName);
            return string.IsNullOrEmpty(name) ? FieldName.ToString() : name;
        }

        /// <summary>
        /// The choices of the field (value and text): the members of its enum, the time zones of this
        /// machine for a time zone field, the attachments of the Context's workflow (as the XML that
        /// WorkflowServerObjectField reads) for a server-attachment field; empty for other fields.
        /// </summary>
        public List<Display<string>> GetChoices()
        {
            if (FieldType == ExchangeItemFieldType.TimeZone)
                return TimeZoneInfo.GetSystemTimeZones().Select(zone => new Display<string>(zone.Id, zone.DisplayName)).ToList();
            if (FieldType == ExchangeItemFieldType.MultipleServerAttachments)
            {
                IAttachedPropertyContainer root = Context == null ? null : Context.RootActivity as IAttachedPropertyContainer;
                WorkflowAttachmentFileCollection attachments = root == null ? null : root.GetAttachments();
                return (attachments ?? Enumerable.Empty<WorkflowAttachmentFile>()).Select(file => new Display<string>(new XElement("WorkflowServerObject",
                    new XAttribute("InternalId", file.InternalId), new XAttribute("DisplayName", file.Name), new XAttribute("Id", file.Id)).ToString(), file.Name)).ToList();
            }
            return (Info == null ? null : Info.ChoiceValues) ?? new List<Display<string>>();
        }

        /// <summary>The value of the choice whose text or value is the given text; null when none is.</summary>
        public string TryGetValueFromChoices(string text)
        {
            Display<string> choice = GetChoices().FirstOrDefault(c => string.Equals(c.DisplayValue, text, StringComparison.OrdinalIgnoreCase)
                                                                    || string.Equals(c.Value, text, StringComparison.OrdinalIgnoreCase));
            return choice == null ? null : choice.Value;
        }

        /// <summary>The values as shown: a choice by its text, joined by "; ".</summary>
        public string GetDisplayValueAsJoinedString()
        {
            return string.Join("; ", GetDisplayValues());
        }

        /// <summary>The values as shown: a choice by its text.</summary>
        public string[] GetDisplayValues()
        {
            List<Display<string>> choices = GetChoices();
            return Values.Select(value =>
            {
                Display<string> choice = choices.FirstOrDefault(c => c.Value == value);
                return choice == null ? value : choice.DisplayValue;
            }).ToArray();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            FieldName = (ExchangeItemField)Enum.Parse(typeof(ExchangeItemField), reader.GetAttribute("Name"));
            List<string> values = new List<string>();
            if (reader.IsEmptyElement)
            {
                reader.Read();
            }
            else
            {
                reader.ReadStartElement(XmlElementName);
                while (reader.MoveToContent() == XmlNodeType.Element && reader.Name == XmlElementValue)
                    values.Add(reader.ReadElementContentAsString());
                reader.ReadEndElement();
            }
            Values = values.ToArray();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Name", FieldName.ToString());
            foreach (string value in Values)
                writer.WriteElementString(XmlElementValue, value ?? string.Empty);
            writer.WriteEndElement();
        }

        public ExchangeItemFieldData Clone()
        {
            return new ExchangeItemFieldData(FieldName, (string[])Values.Clone());
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(ExchangeItemFieldData other)
        {
            return other != null && other.FieldName == FieldName && other.Values.SequenceEqual(Values);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ExchangeItemFieldData);
        }

        public override int GetHashCode()
        {
            return FieldName.GetHashCode();
        }
    }
}
