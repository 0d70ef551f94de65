namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// A start parameter whose settings live in a property bag keyed by property type. Properties
    /// this version cannot name are kept separately so that saving writes them back.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class InstructionParameter
    {
        /// <summary>
        /// The type is fixed here and has no setter.
        /// </summary>
        public InstructionParameter(InstructionParameterType type)
        {
            this.type = type;
        }

        public const string XmlElementName = "Parameter";
        public const string XmlElementProperties = "Properties";

        const string XmlAttributeType = "Type";
        /// <summary>
        /// Set by ReadXml or the public setter and never cleared by a later read.
        /// </summary>
        bool isUnknownRequiredParameterWithNoDefault = false;

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        public string Name
        {
            get
            {
                return this.GetPropertyValue(InstructionParameterPropertyType.Name, string.Empty);
            }
            set
            {
                this.SetPropertyValue(InstructionParameterPropertyType.Name, value);
            }
        }

        /// <summary>
        /// Gets or sets the description of the parameter.
        /// </summary>
        public string Description
        {
            get
            {
                return this.GetPropertyValue(InstructionParameterPropertyType.Description, string.Empty);
            }
            set
            {
                this.SetPropertyValue(InstructionParameterPropertyType.Description, value);
            }
        }

        /// <summary>
        /// Gets or sets the default value of the parameter.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return this.GetPropertyValue(InstructionParameterPropertyType.Defaultvalue, string.Empty);
            }
            set
            {
                this.SetPropertyValue(InstructionParameterPropertyType.Defaultvalue, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [required].
        /// </summary>
        public bool Required
        {
            get
            {
                return this.GetPropertyValue(InstructionParameterPropertyType.Required, false);
            }
            set
            {
                this.SetPropertyValue(InstructionParameterPropertyType.Required, value);
            }
        }

        public bool MultiValued
        {
            get
            {
                return this.GetPropertyValue(InstructionParameterPropertyType.MultiValued, false);
            }
            set
            {
                this.SetPropertyValue(InstructionParameterPropertyType.MultiValued, value);
            }
        }
        /// <summary>
        /// a flag to indicate whether the parameter is an unknown and required parameter with no default value
        /// </summary>
        public bool IsUnknownRequiredParameterWithNoDefault
        {
            get
            {
                return this.isUnknownRequiredParameterWithNoDefault;
            }
            set
            {
                this.isUnknownRequiredParameterWithNoDefault = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public string[] Value
        {
            get
            {
                return this.currentValue;
            }
            // Starts as an empty array rather than null, but the setter stores whatever it is
            // given, including null.
            set
            {
                this.currentValue = value;
            }
        }

        /// <summary>
        /// Gets the type of the parameter.
        /// </summary>
        /// <value>The type.</value>
        public InstructionParameterType Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Creates from XML.
        /// </summary>
        /// <param name="parameterElement">The parameter element.</param>
        /// <returns></returns>
        public static InstructionParameter CreateFromXml(XmlElement parameterElement, IServiceProvider provider)
        {
            // The Type attribute falls back to Unknown. Every type, including SectionHeader and
            // ImageHeader, builds the same class.
            InstructionParameterType parameterType = parameterElement.GetAttributeAsEnum(InstructionParameter.XmlAttributeType, InstructionParameterType.Unknown);

            InstructionParameter parameter = null;

            switch (parameterType)
            {
                case InstructionParameterType.Unknown:
                case InstructionParameterType.Label:
                case InstructionParameterType.Text:
                case InstructionParameterType.Choice:
                case InstructionParameterType.Number:
                case InstructionParameterType.DateTime:
                case InstructionParameterType.Boolean:
                case InstructionParameterType.Trustee:
                case InstructionParameterType.Attachment:
                default:
                    parameter = new InstructionParameter(parameterType);
                    break;
            }
            parameter.ReadXml(parameterElement, provider);

            return parameter;
        }

        /// <summary>
        /// Determines whether the property represents true. If the property is not set, returns false.
        /// </summary>
        /// <param name="propertyType">The type.</param>
        /// <returns></returns>
        public bool HasFlag(InstructionParameterPropertyType propertyType)
        {
            // Never throws. A missing property and a non-bool value both give false.
            if (propertyType == InstructionParameterPropertyType.Unknown) { return false; }

            InstructionParameterProperty property;
            return this.knownProperties.TryGetValue(propertyType, out property)
                && property.Value is bool
                && (bool)property.Value;
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <typeparam name="T">The expected type of the property.</typeparam>
        /// <param name="propertyType">Type of the property.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public virtual T GetPropertyValue<T>(InstructionParameterPropertyType propertyType, T defaultValue)
        {
            // Returns defaultValue for Unknown or for an absent property. A stored value is cast
            // straight to T, so a value of another type throws InvalidCastException; for example,
            // Required stored as the string "true" makes the bool getter throw.
            if (propertyType == InstructionParameterPropertyType.Unknown) { return defaultValue; }

            InstructionParameterProperty property;
            if (this.knownProperties.TryGetValue(propertyType, out property))
            {
                return (T)property.Value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        public virtual void SetPropertyValue(InstructionParameterPropertyType type, object value)
        {
            // Unknown is kept for properties read from XML that this version cannot name. Those go
            // to unknownProperties and are only written back on save.
            if (type == InstructionParameterPropertyType.Unknown) { throw new InvalidOperationException("Unknown properties can not be set."); }

            InstructionParameterProperty property;
            // The first set creates the property; later sets overwrite its value in place.
            if (!this.knownProperties.TryGetValue(type, out property))
            {
                property = new InstructionParameterProperty(type);
                knownProperties[type] = property;
            }
            property.Value = value;
        }
        /// <summary>
        /// Known properties are written first, then unknown ones. A read followed by a save keeps
        /// unknown properties, but their order relative to known ones can change. The current Value
        /// is not written.
        /// </summary>
        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement parameterElement = parentElement.AppendElement(InstructionParameter.XmlElementName);
            parameterElement.WriteAttributeString(InstructionParameter.XmlAttributeType, this.type);

            XmlElement propertiesElement = parameterElement.AppendElement(InstructionParameter.XmlElementProperties);

            foreach (InstructionParameterProperty property in this.knownProperties.Values)
            {
                property.WriteXml(propertiesElement, provider);
            }

            foreach (InstructionParameterProperty property in this.unknownProperties)
            {
                property.WriteXml(propertiesElement, provider);
            }
        }
        /// <summary>
        /// Reads into the existing bags without clearing them, so a second call on one instance
        /// merges properties. When a known type repeats, the last one read wins.
        /// </summary>
        internal void ReadXml(XmlElement parameterElement, IServiceProvider provider)
        {
            // parameterElement is the XmlElement that had the attribute type. 
            XmlElement propertyListElement = parameterElement[InstructionParameter.XmlElementProperties];
            if (propertyListElement != null)
            {
                InstructionParameterProperty property;

                // Descendant search, so Property elements nested deeper are also read.
                foreach (XmlElement propertyElement in propertyListElement.GetElementsByTagName("Property"))
                {
                    property = new InstructionParameterProperty();
                    property.ReadXml(propertyElement, provider);

                    if (property.Type == InstructionParameterPropertyType.Unknown)
                    {
                        this.unknownProperties.Add(property);
                    }
                    else
                    {
                        this.knownProperties[property.Type] = property;
                    }
                }
            }
            // Runs after all properties are loaded, because Required and DefaultValue come from
            // the bag. For example, an Unknown-type parameter with Required true and no
            // Defaultvalue is flagged, while one with Defaultvalue "x" is not.
            if (this.type == InstructionParameterType.Unknown
                && this.Required && string.IsNullOrEmpty(this.DefaultValue))
            {
                this.isUnknownRequiredParameterWithNoDefault = true;
            }
        }

        /// <summary>
        /// The known properties.
        /// </summary>
        private Dictionary<InstructionParameterPropertyType, InstructionParameterProperty> knownProperties = new Dictionary<InstructionParameterPropertyType, InstructionParameterProperty>();

        /// <summary>
        /// Any unknown properties contained inside this parameter.
        /// </summary>
        private List<InstructionParameterProperty> unknownProperties = new List<InstructionParameterProperty>();

        /// <summary>
        /// The current value for this parameter, if any.
        /// </summary>
        private string[] currentValue = new string[0];

        /// <summary>
        /// The type of this parameter.
        /// </summary>
        InstructionParameterType type;

    }
}
