/*
 * Holds the settings of a create-item step: the Exchange item to create with its field values, an
 * action and advanced options, plus XML persistence, cloning and equality. The XML form is an
 * Options element. Its ItemType attribute picks the concrete ExchangeItem subclass on read,
 * followed by the item's own content and then the advanced options. Clone deep-copies the item and
 * the advanced options, so a copy can be changed without touching the original, as the create
 * activity does when it resolves tokens.
 */
using System;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Exchange
{
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [Serializable]
    [Obnevio.Workflow.ComponentModel.CombinedPropertiesSummary(new string[] { "ExchangeItem" })]
    public class CreateExchangeItemOptions : ICloneable, Obnevio.Serialization.ILfSerializable, IEquatable<CreateExchangeItemOptions>
    {
        private const string XmlElementName = "Options";

        private const string XmlAttributeExchangeItemType = "ItemType";

        private ExchangeItem exchangeItem;

        private ActivityAction action;

        [ExchangeItemPropertySummary]
        public ExchangeItem ExchangeItem
        {
            get { return exchangeItem; }
            set { exchangeItem = value; }
        }

        // Presents the item's AssignTo field as a string. It reads as null when there is no item,
        // and setting it does nothing without an item. A blank or whitespace value removes the
        // field; any other value goes to SetFieldDataIfApplicable as a single-value field.
        public string AssignToProperty
        {
            get
            {
                return (this.ExchangeItem != null) ? this.ExchangeItem.GetFieldValueOrNull(ExchangeItemField.AssignTo) : null;
            }

            set
            {
                if (this.ExchangeItem != null)
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        ExchangeItem.RemoveField(ExchangeItemField.AssignTo);
                    }
                    else
                    {
                        ExchangeItemFieldData dataToAdd = new ExchangeItemFieldData(ExchangeItemField.AssignTo, value);
                        ExchangeItem.SetFieldDataIfApplicable(dataToAdd);
                    }
                }
            }
        }

        public ActivityAction Action 
        {
            get { return action; }
            set { action = value; }
        }

        public AdvancedOptions AdvancedOptions
        {
            get { return advancedOptions; }
            set { advancedOptions = value; }
        }

        //// Non-public methods

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // A missing ItemType attribute falls back to Task. The item is replaced by a new
            // instance of that type, but the advanced options are read into the existing
            // AdvancedOptions object, which must be non-null.
            if (reader.Name == XmlElementName)
            {
                var itemType = reader.GetAttributeAsEnum<ExchangeItemType>(XmlAttributeExchangeItemType, ExchangeItemType.Task);
                exchangeItem = ExchangeItem.CreateExchangeItemInstanceFromItemType(itemType);

                // Moves past the Options start tag, so the item and then the advanced options read
                // their content in the order WriteXml wrote it.
                reader.Read();
                exchangeItem.ReadXml(reader, version, provider);
                this.AdvancedOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();

            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider = null)
        {
            writer.WriteStartElement(XmlElementName);
            // With no item, neither the ItemType attribute nor any item content is written; only
            // the advanced options go inside the element.
            if (exchangeItem != null)
            {
                writer.WriteAttributeString(XmlAttributeExchangeItemType, exchangeItem.ItemType);
                exchangeItem.WriteXml(writer, provider);
            }
            this.AdvancedOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        // MemberwiseClone copies every field, including Action as it stands. The item and the
        // advanced options are then replaced with their own clones when present.
        public CreateExchangeItemOptions Clone()
        {
            CreateExchangeItemOptions clone = (CreateExchangeItemOptions)this.MemberwiseClone();
            if (exchangeItem != null)
            {
                clone.ExchangeItem = this.exchangeItem.Clone();
            }

            if (advancedOptions != null)
            {
                clone.AdvancedOptions = this.advancedOptions.Clone();
            }

            return clone;
        }

        public bool Equals(CreateExchangeItemOptions other)
        {
            // Returns false when other is null; an unset item equals only an unset item. Throws
            // when this side's AdvancedOptions is null.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return 
                this.Action == other.Action &&
                (this.ExchangeItem == null ? other.ExchangeItem == null : this.ExchangeItem.Equals(other.ExchangeItem)) &&
                this.AdvancedOptions.Equals(other.AdvancedOptions);
        }

        // Starts as a fresh AdvancedOptions, so ReadXml, WriteXml and Equals have an object to
        // work on in a new instance.
        private AdvancedOptions advancedOptions = new AdvancedOptions();
    }
}
