using Obnevio.Workflow.ComponentModel.DataContracts;
using System;
using System.Xml;
using System.ComponentModel;
using Obnevio;
using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    /// <summary>
    /// This is a value wrapper for user properties as stored in Workflow configuration file section staff.config.
    /// These objects are not instantiated for the directory provider XML specifications elements that represent well known
    /// properties: accountName, displayname, email, manager, user folder, and unique identifier,
    /// as specified by the WorkflowUserProvider.Properties.AccountNameProperty, .DisplayNameProperty, .EmailProperty,
    /// .ManagerProperty, .FolderProperty, .IdProperty, and .QualifiedNameProperty.
    /// These properties are populated with the other values from staffconfig that the WorkflowUserProvider subclass populated to be available
    /// on a per user basis.
    /// When <see cref="WorkflowUserProvider.FindProperty">WorkflowUserProvider.FindProperty</see> is called with a propertyName like accountName, email, etc., the very well known properties
    /// are retrieved directly from the <see cref="WorkflowUserProviderProperties"/> container.  If it's not a very well known property, the <see cref="WorkflowUserProperty.Name"/>
    /// value is searched base on the propertyName passed in.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class WorkflowUserProperty : ICloneable, ILfSerializable
    {
        #region >> Variables <<
        /// <summary>
        /// These fields are the whole state, so Clone's MemberwiseClone copies everything; all are
        /// strings, an enum or a bool, so the copy shares nothing mutable.
        /// </summary>
        string name;
        string display;
        string appProvider;
        string searchValue;
        string typeConverter;
        bool readOnly;
        WellKnownPropertyType propertyType;
        #endregion

        #region << XML Schema element and attribute names for ILfSerializable implementation >>
        /// <summary>
        /// The XML element name for the object. The value is ProviderProperty.
        /// </summary>
        public const string XmlElementName = "ProviderProperty";
        /// <summary>
        /// The XML attribute name for the PropertyType property.
        /// </summary>
        public const string XmlAttributeType = "Type";

        /// <summary>
        /// The XML nested element attribute val;ue name for the <see cref="Name"/> property.
        /// </summary>
        public const string XmlElementNameProperty = "Name";
        /// <summary>
        /// The XML attribute name for the <see cref="Display"/> property.
        /// </summary>
        public const string XmlAttributeDisplay = "Display";

        /// <summary>
        /// The XML element name for the "Config" child element.
        /// </summary>
        public const string XmlElementConfig = "Config";
        /// <summary>
        /// The XML element name for the <see cref="SearchValue"/> attribute of the Config node.
        /// </summary>
        public const string XmlAttributeSearch = "Search";
        /// <summary>
        /// The XML element name for the <see cref="IsReadOnly"/> property.
        /// </summary>
        public const string XmlAttributeReadOnly = "ReadOnly";
	    
        /// <summary>
        /// The XML element name for the <see cref="AppProvider"/> property of the parent element.
        /// </summary>
        public const string XmlElementProvider = "Provider";

        /// <summary>
        /// The XML element name for any TypeConverter specified, stored as the <see cref="TypeConverter"/> property
        /// </summary>
        public const string XmlElementConverter = "Converter";
        #endregion

        #region << Constructor >>
       
        /// <summary>
        /// Default constructor
        /// </summary>
        public WorkflowUserProperty()
        {
        }
        #endregion

        #region << RT Properties >>
        /// <summary>
        /// Name of the property represented by value.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }

        }

        /// <summary>
        /// Display name for the property
        /// </summary>
        public string Display
        {
            get
            {
                return display;
            }
            set { display = value; }
        }

        /// <summary>
        /// . . used in many RT implementation for WorkflowUserPropertyProvider
        /// instances specified in staff.config, that provide additional property
        /// values for staff based on CoreStaffUser, e.g, AD staff.
        /// </summary>
        public string AppProvider
        {
            get { return appProvider; }
            set { appProvider = value; }
        }

        /// <summary>
        /// The type ocf the target AppProivder instance
        /// </summary>
        public Type AppProviderType
        {
            // Resolves the AppProvider string to a Type each time it is read; nothing is cached.
            get { return Obnevio.TypeGetter.GetType(appProvider); }
        }

        /// <summary>
        /// Returns the type that serves as the type converter for the value of this property, e.g. System.Security.Principal.SecurityIdentifier
        /// </summary>
        public Type TypeConverterType
        {
            // Resolves the TypeConverter string to a Type each time it is read, in the same way as
            // AppProviderType.
            get { return Obnevio.TypeGetter.GetType(typeConverter); }
        }

        /// <summary>
        /// Returns the type converter for the property value.
        /// </summary>
        public string TypeConverter
        {
            get { return typeConverter; }
            set { typeConverter = value; }
        }

        /// <summary>
        /// Flag to determine if the property is an additional property.
        /// </summary>
        public bool IsAdditionalProperty
        {
            // Only Custom counts as additional; every other well-known type is false.
            get { return this.propertyType == WellKnownPropertyType.Custom; }
        }

        /// <summary>
        /// Type of property based on Obnevio business needs(for example Id or AccountName).
        /// </summary>
        public WellKnownPropertyType PropertyType
        {
            get { return propertyType; }
            set { propertyType = value; }
        }

        /// <summary>
        /// Value used to indicate whether or not to add the property as
        /// a property in the underlying data store (e.g. Data source will override.)
        /// </summary>
        public bool IsReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// This can be an LDAP query or a SQL query, for AD and SQL providers.  This can also be a string that
        /// identifies the enabled property for native Obnevio providers.  String values used for the SearchValue
        /// for Obnevio providers include DISCore.UserProfiles.Email(Office), DISCore.UserProfiles.Enabled(Username).
        /// </summary>
        public string SearchValue
        {
            get { return searchValue; }
            set { searchValue = value; }
        }
        #endregion

        #region << Methods >>
      

        /// <summary>
        /// Method to convert the value of this property to a string value.
        /// </summary>
        public String ConvertValueToString(object propertyValue)
        {
            // Null gives an empty string, never null; TypeConverter is not used here.
            if (propertyValue == null)
                return String.Empty;
            else
                return propertyValue.ToString();
        }

        /// <summary>
        /// Returns the value of the <see cref="Display"/> property.  If the value is null or empty,
        /// the value of the <see cref="Name"/> property is returned instead.
        /// </summary>
        public override string ToString()
        {
            // An empty display value falls back to the name.
            if (String.IsNullOrEmpty(this.display))
                return this.name;
            return this.display;
        }

        /// <summary>
        /// Create a proxy, which does not store the search value and type converter names.
        /// </summary>
        public WorkflowUserPropertyProxy ToProxy()
        {
            // Only the name and display value carry over; search value, provider, converter,
            // read-only flag and property type are dropped.
            return new WorkflowUserPropertyProxy(this.name, this.display);
        }
     
        /// <summary>
        /// Clone the instance
        /// </summary>
        public WorkflowUserProperty Clone()
        {
            return (WorkflowUserProperty)MemberwiseClone();
        }

        /// <summary>
        /// Replace properties of this instance with values found in the parameter <paramref name="data"/>.
        /// This includes <see cref="Display"/>, <see cref="AppProvider"/>, <see cref="IsReadOnly"/>, <see cref="SearchValue"/>, and
        /// <see cref="TypeConverter"/>.
        /// The <see cref="Name"/> property is not changed.
        /// </summary>
        public void AssignToValue(TrusteePropertyData data)
        {
            // Name and PropertyType are left unchanged, so the property keeps its identity and
            // kind.
            this.Display = data.Display;
            this.AppProvider = data.AppProvider;
            this.IsReadOnly = data.IsReadOnly;
            this.SearchValue = data.SearchValue;
            this.TypeConverter = data.TypeConverter;
        }

        /// <summary>
        /// Assign to with an instance of <see cref="WorkflowUserProperty"/>
        /// </summary>
        public void AssignToValue(WorkflowUserProperty data)
        {
            // Same fields as the TrusteePropertyData overload; Name and PropertyType are left
            // unchanged.
            this.Display = data.Display;
            this.AppProvider = data.AppProvider;
            this.IsReadOnly = data.IsReadOnly;
            this.SearchValue = data.SearchValue;
            this.TypeConverter = data.TypeConverter;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #region << ILfSerializable members >>
        /// <summary>
        /// Read an instance of this object from an XmlReader that is currently
        /// positioned at a start element tag.
        /// </summary>
        /// <param name="reader">An XmlReader instance that is currently
        /// positioned at a start element tag for the value of <see cref="XmlElementName"/>.</param>
        /// <param name="version">The version of the serialization data in the XmlReader.</param>
        /// <param name="provider">An IServiceProvider instance that is to be used when serializing.</param>
        /// <exception cref="InvalidOperationException">
        /// If <paramref name="reader"/> is not currently positioned at a start element tag for the value of <see cref="XmlElementName"/>.
        /// </exception>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Any other element is reported as an unexpected-element error at the end instead of
            // being read.
            if (reader.Name == WorkflowUserProperty.XmlElementName)
            {
                // Both attributes live on the outer ProviderProperty element, so they must be read
                // before ReadStartElement moves past it.
                propertyType = XmlUtility.GetAttributeAsEnum<WellKnownPropertyType>(reader, XmlAttributeType);
                IsReadOnly = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeReadOnly);
                reader.ReadStartElement(XmlElementName);
                // The reader is now on the Name element; its Display attribute must be read before
                // the content is consumed.
                Display = reader.GetAttribute(XmlAttributeDisplay);
                // ReadElementContentAsString reads the name text and leaves the reader on the next
                // node, the Config element.
                Name = reader.ReadElementContentAsString();
                // Search is an attribute of Config, read while the reader still sits on that
                // element.
                searchValue = reader.GetAttribute(XmlAttributeSearch);

                // An empty Config element, as in <Config Search="..."/>, has no Provider or
                // Converter children and no end tag to consume.
                bool isempty = reader.IsEmptyElement;
                reader.Read();
                if (!isempty)
                {
                    // Provider must come before Converter, matching the order WriteXml uses;
                    // reversed children would leave Provider unread.
                    if (reader.Name == XmlElementProvider)
                    {
                        appProvider = reader.ReadElementContentAsString();
                    }              
                    if (reader.Name == XmlElementConverter)
                    {
                        typeConverter = reader.ReadElementContentAsString();
                    }
                    // This consumes the Config end tag left after the optional children.
                    XmlUtility.ReadEmptyElement(reader);
                }

                // This closes the outer ProviderProperty element.
                reader.ReadEndElement();
                return;
            }

            XmlUtility.ThrowUnexpectedElementError(reader, WorkflowUserProperty.XmlElementName);
        }

        /// <summary>
        /// Write an instance of this object to an XmlWriter.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(WorkflowUserProperty.XmlElementName);
            // Writes the attributes in the order ReadXml expects them on the outer element.
            XmlUtility.WriteAttributeString(writer, WorkflowUserProperty.XmlAttributeType, this.PropertyType);
            XmlUtility.WriteAttributeString(writer, WorkflowUserProperty.XmlAttributeReadOnly, this.IsReadOnly);
            writer.WriteStartElement(WorkflowUserProperty.XmlElementNameProperty);
            writer.WriteAttributeString(XmlAttributeDisplay, this.Display);
            writer.WriteValue(this.Name);
            writer.WriteEndElement();
            // The Config element is always written, even when Provider and Converter are empty, so
            // ReadXml can rely on it being present.
            writer.WriteStartElement(XmlElementConfig);
            writer.WriteAttributeString(XmlAttributeSearch, this.SearchValue);
            // Empty values are omitted, so a round trip turns an empty AppProvider or
            // TypeConverter into null.
            if (!String.IsNullOrEmpty(this.AppProvider))
            {
                writer.WriteElementString(XmlElementProvider, this.AppProvider);
            }
            if (!String.IsNullOrEmpty(this.TypeConverter))
            {
                writer.WriteElementString(XmlElementConverter, this.TypeConverter);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Create an instance of <see cref="TrusteePropertyData"/> from this instance.
        /// </summary>
        public TrusteePropertyData CreatePropertyDownload()
        {
            // IsAdditionalProperty is derived from PropertyType; the type itself is not carried
            // into the download.
            return new TrusteePropertyData()
            {
                AppProvider = this.AppProvider,
                Display = this.Display,
                IsAdditionalProperty = this.IsAdditionalProperty,
                IsReadOnly = this.IsReadOnly,
                Name = this.Name,
                SearchValue = this.SearchValue,
                TypeConverter = this.TypeConverter
            };
        }
        #endregion
    }
}
