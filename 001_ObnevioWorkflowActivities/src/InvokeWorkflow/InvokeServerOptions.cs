/*
 * Holds which server an Invoke activity targets: the current server or a named specific server. It
 * reads and writes that choice as one empty InvokeServer element with two attributes. ReadXml and
 * WriteXml use the same element and attribute names from the constants, so a written element can
 * be read back into another instance. Clone gives a shallow copy, which is independent here
 * because the fields are a bool and an immutable string.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    public class InvokeServerOptions : ICloneable, ILfSerializable
    {
        #region Constructors

        public InvokeServerOptions()
        { 
        }

        /// <summary>
        /// Create an options object for the invoke server section of the Invoke Activity.
        /// 
        /// Use one or the other.
        /// </summary>
        /// <param name="useCurrentServer">True for the current server, false for a specific server.</param>
        /// <param name="specificServerName">The name of the specific server to use, if you so desire.</param>
        public InvokeServerOptions(bool useCurrentServer, string specificServerName)
        {
            this.invokeCurrentServer = useCurrentServer;
            this.specificServerName = specificServerName;
        }

        #endregion

        #region Properties

        public bool UseCurrentServer
        {
            get { return this.invokeCurrentServer; }
            set { this.invokeCurrentServer = value; }
        }

        public string SpecificServerName
        {
            get { return this.specificServerName; }
            set { this.specificServerName = value; }
        }

        #endregion

        #region Private

        /// <summary>
        /// Defaults when the parameterless constructor is used: the current server and an empty
        /// specific name.
        /// </summary>
        private bool invokeCurrentServer = true;
        private string specificServerName = string.Empty;
        public const string XmlElementName = "InvokeServer";
        public const string XmlAttributeInvokeCurrentServer = "Current";
        public const string XmlAttributeSpecificServer = "Specific"; 

        #endregion

        #region ICloneable Members

        public InvokeServerOptions Clone()
        {
            return (InvokeServerOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be on the InvokeServer element; any other element goes to
            // ThrowUnexpectedElementError and leaves both fields unchanged.
            if(reader.Name == XmlElementName)
            {
                this.invokeCurrentServer = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeInvokeCurrentServer, true);
                // XmlReader.GetAttribute returns null when the Specific attribute is absent, so
                // after reading, this field can be null rather than the empty default.
                this.specificServerName = reader.GetAttribute(XmlAttributeSpecificServer);
                
                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeInvokeCurrentServer, this.invokeCurrentServer);
            writer.WriteAttributeString(XmlAttributeSpecificServer, this.specificServerName);

            writer.WriteEndElement();
        }

        #endregion
    }
}
