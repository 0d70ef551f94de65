/*
 * Holds the settings of a delete-item step, which consist only of its advanced options, along with
 * XML persistence and cloning. The XML form is an Options element wrapping the advanced options'
 * own content. Clone copies the advanced options, so the copy can be changed independently.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Exchange
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class DeleteExchangeItemOptions : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "Options";

        /// <summary>
        /// Starts non-null because ReadXml and WriteXml call into it without a check.
        /// </summary>
        private AdvancedDeleteOptions advancedOptions = new AdvancedDeleteOptions();

        public DeleteExchangeItemOptions()
        {
            //// intentionally blank
        }

        public AdvancedDeleteOptions AdvancedOptions
        {
            get { return advancedOptions; }
            set { advancedOptions = value; }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// MemberwiseClone would share the advanced options, so they are cloned separately when
        /// present.
        /// </summary>
        public DeleteExchangeItemOptions Clone()
        {
            DeleteExchangeItemOptions clone = (DeleteExchangeItemOptions)this.MemberwiseClone();

            if (this.advancedOptions != null)
            {
                clone.advancedOptions = this.advancedOptions.Clone();
            }

            return clone;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Moves past the Options start tag and lets the advanced options read their content. A
            // reader positioned on any other element raises an unexpected-element error.
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                advancedOptions.ReadXml(reader, version, provider);
                reader.ReadEmptyElement(null);
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            advancedOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
