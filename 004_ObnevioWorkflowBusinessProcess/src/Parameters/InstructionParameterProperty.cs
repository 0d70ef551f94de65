namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    using System;
    using System.Globalization;
    using System.Xml;

    /// <summary>
    /// One entry of an <see cref="InstructionParameter"/>'s property bag, stored as
    /// <c>&lt;Property Type="MaxLength" ValueType="System.Int32"&gt;40&lt;/Property&gt;</c>: the
    /// value keeps the type it was set with. A property whose type this version does not know is
    /// kept as read and written back unchanged.
    /// </summary>
    internal class InstructionParameterProperty
    {
        private const string XmlElementName = "Property";
        private const string XmlAttributeType = "Type";
        private const string XmlAttributeValueType = "ValueType";

        private XmlElement unknownElement;

        public InstructionParameterProperty()
        {
        }

        public InstructionParameterProperty(InstructionParameterPropertyType type)
        {
            this.Type = type;
        }

        public InstructionParameterPropertyType Type { get; private set; }

        public object Value { get; set; }

        /// <summary>
        /// Reads the type and the value; a value without a value type is a string.
        /// </summary>
        public void ReadXml(XmlElement propertyElement, IServiceProvider provider)
        {
            this.Type = propertyElement.GetAttributeAsEnum(XmlAttributeType, InstructionParameterPropertyType.Unknown);
            if (this.Type == InstructionParameterPropertyType.Unknown)
            {
                this.unknownElement = propertyElement;
                return;
            }

            string valueTypeName = propertyElement.GetAttribute(XmlAttributeValueType);
            Type valueType = valueTypeName.Length == 0 ? typeof(string) : System.Type.GetType(valueTypeName, true);
            string text = propertyElement.InnerText;
            this.Value = valueType.IsEnum ? Enum.Parse(valueType, text) : Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
        }

        public void WriteXml(XmlElement parentElement, IServiceProvider provider)
        {
            if (this.unknownElement != null)
            {
                parentElement.AppendChild(parentElement.OwnerDocument.ImportNode(this.unknownElement, true));
                return;
            }

            XmlElement propertyElement = parentElement.AppendElement(XmlElementName);
            propertyElement.WriteAttributeString(XmlAttributeType, this.Type);
            if (this.Value != null)
            {
                if (!(this.Value is string))
                    propertyElement.SetAttribute(XmlAttributeValueType, this.Value.GetType().FullName);
                propertyElement.InnerText = Convert.ToString(this.Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
