using System;
using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    /// <summary>
    /// Proxy version of the object maps a <see cref="WorkflowUserProperty.Display"/>
    /// value to a staff.config value for the <see cref="WorkflowUserProperty.Name"/>,
    /// which can be created from an instance of a <see cref="WorkflowUserProperty"/>.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class WorkflowUserPropertyProxy : ICloneable, ILfSerializable
    {
        private string propertyName;
        private string propertyDisplayValue;

        /// <summary>
        /// One shared instance with empty name and display value; being mutable, a change made
        /// through its setters affects every user.
        /// </summary>
        private static WorkflowUserPropertyProxy qualifiedNameProperty = new WorkflowUserPropertyProxy(String.Empty, String.Empty);

        #region << Constructor >>

        /// <summary>
        /// Default constructor
        /// </summary>
        public WorkflowUserPropertyProxy()
        {
        }

        /// <summary>
        /// Constructor that takes the name of the property.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        public WorkflowUserPropertyProxy(string propertyName)
        {
            // With this constructor the display value is the same as the name.
            this.propertyName = propertyName;
            this.propertyDisplayValue = propertyName;
        }

        /// <summary>
        /// Constructor takes the name and display name of the property.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyDisplayValue">Display value for the property</param>
        public WorkflowUserPropertyProxy(string propertyName, string propertyDisplayValue)
        {
            this.propertyName = propertyName;
            this.propertyDisplayValue = propertyDisplayValue;
        }
        #endregion

        #region >> Public Properties <<

        /// <summary>
        /// Returns a  UserPropertyProxy for use in providers that support user
        /// searching via a qualified name, e.g. Active Directory
        /// </summary>
        public static WorkflowUserPropertyProxy QualifiedNameProperty
        {
            get { return qualifiedNameProperty; }
        }

        /// <summary>
        /// Name of the property
        /// </summary>
        public string PropertyName
        {
            get { return this.propertyName; }
            set { this.propertyName = value; }
        }

        /// <summary>
        /// Display name of the property
        /// </summary>
        public string PropertyDisplayValue
        {
            get { return this.propertyDisplayValue; }
            set { this.propertyDisplayValue = value; }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Returns the display name or, if not set, the property name.
        /// </summary>
        public override string ToString()
        {
            // An empty display value falls back to the property name.
            if (String.IsNullOrEmpty(this.propertyDisplayValue))
                return this.propertyName;
            return propertyDisplayValue;
        }

        /// <summary>
        /// Creates a shallow copy with cloned value types.
        /// </summary>
        public WorkflowUserPropertyProxy Clone()
        {
            // Both fields are strings, so the shallow copy is independent of the original for
            // every field.
            return (WorkflowUserPropertyProxy)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion Public Methods

        #region Private Methods

        #region ILfSerializable Members

        /// <summary>
        /// Write an instance of this <see cref="XmlElementName"/> to the given <see cref="System.Xml.XmlWriter"/>
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            // Both values are written as attributes of an element with no content, which ReadXml
            // reads back with ReadEmptyElement.
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeDisplay, propertyDisplayValue);
            writer.WriteAttributeString(XmlAttributeName, propertyName);
            writer.WriteEndElement();
        }

        #region Constants

        /// <summary>
        /// The String constant for the Xml Element Name.
        /// </summary>
        public const string XmlElementName = "UserPropertyProxy";

        /// <summary>
        /// The Xml Element's Workflow.Query.Property's XML Attribute Display
        /// </summary>
        public const string XmlAttributeDisplay = "Display";
        /// <summary>
        /// The Xml Element's Workflow.Query.Property's XML Attribute Name
        /// </summary>
        public const string XmlAttributeName = "Name";

        #endregion

        /// <summary>
        /// Read an instance of this <see cref="XmlElementName"/> to the given <see cref="System.Xml.XmlReader"/>
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is on any other element nothing is read and no error is raised, so
            // the fields keep their earlier values.
            if (reader.Name == XmlElementName)
            {
                // Both attributes must be read before ReadEmptyElement moves the reader off the
                // element.
                propertyDisplayValue = reader.GetAttribute(XmlAttributeDisplay);
                propertyName = reader.GetAttribute(XmlAttributeName);
                XmlUtility.ReadEmptyElement(reader);
            }
        }
        #endregion

        #endregion
    }
}
