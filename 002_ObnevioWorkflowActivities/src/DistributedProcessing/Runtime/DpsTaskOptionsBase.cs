using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.DistributedProcessing.Runtime
{
    /// <summary>
    /// Base for the task options handed to the distributed processing server. It holds the profile,
    /// server name and source workflow name. Subclasses name their element and call the Base*
    /// helpers from ReadXml and WriteXml.
    /// </summary>
    public abstract class DpsTaskOptionsBase : IDpsTaskOptions, ITaskOptionsSerialize
    {
        #region Fields
        /// <summary>
        /// Starts non-null because the Base* read and write helpers call into Profile without a
        /// check.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        /// <summary>
        /// Not persisted by the Base* helpers. It changes only through SetDpsServer.
        /// </summary>
        private DistributedProcessingServerProperties dpsServer;
        private string serverName;
        private string sourceWorkflowName;
        #endregion
        #region Constants
        public const string XmlAttributeServerName = "ServerName";
        /// <summary>
        /// Private, so the subclass's own XmlElementName does not clash with it.
        /// </summary>
        private const string XmlElementName = "DpsTaskOptions";
        #endregion


        #region Properties
        public abstract string ElementName
        {
            get;
        }

        /// <summary>
        /// Read the instance from a xml reader.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="version">The content version.</param>
        /// <param name="provider">The service provider.</param>
        public abstract void ReadXml(XmlReader reader, Version version, IServiceProvider provider);
        /// <summary>
        /// Write the instance to the xml writer.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        /// <param name="provider">The provider.</param>
        public abstract void WriteXml(XmlWriter writer, IServiceProvider provider);
        /// <summary>
        /// Gets or sets the name of the source workflow.
        /// </summary>
        /// <value>The name of the source workflow.</value>
        public string SourceWorkflowName
        {
            get { return this.sourceWorkflowName; }
            set { this.sourceWorkflowName = value; }
        }
        /// <summary>
        /// Gets the DPS server.
        /// </summary>
        /// <value>The DPS server.</value>
        public DistributedProcessingServerProperties DpsServer
        {
            get { return this.dpsServer; }
        }
        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        /// <value>The profile.</value>
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>The name of the server.</value>
        public string ServerName
        {
            get { return this.serverName; }
            set { this.serverName = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the DPS server.
        /// </summary>
        /// <param name="dpsServer">The DPS server.</param>
        public void SetDpsServer(DistributedProcessingServerProperties dpsServer)
        {
            this.dpsServer = dpsServer;
        }

        /// <summary>
        /// Base implementation on reading the xml attributes.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="version">The content version.</param>
        /// <param name="provider">The service provider.</param>
        protected virtual void BaseReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {
            // GetAttribute returns null when SrcWf is missing, so SourceWorkflowName can be null
            // after a read. It has to be read while the reader is still on the start element.
            this.sourceWorkflowName = reader.GetAttribute("SrcWf");
        }
        /// <summary>
        /// Base implementation on reading the xml elements.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="version">The content version.</param>
        /// <param name="provider">The service provider.</param>
        protected virtual void BaseReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader is on any other element, nothing is read, the reader does not move and
            // no error is raised.
            if (reader.Name == XmlElementName)
            {
                // Read before ReadStartElement, since attributes are reachable only while the
                // reader is on the start element.
                this.ServerName = reader.GetAttribute(XmlAttributeServerName);

                reader.ReadStartElement(XmlElementName);

                // The profile must be the first child of DpsTaskOptions, as BaseWriteXmlElements
                // writes it.
                Profile.ReadXml(reader, null, provider);
                
                // DpsTaskOptions
                reader.ReadEndElement();
            }
        }
        protected virtual void BaseWriteXmlElements(XmlWriter writer, IServiceProvider provider)
        {
            // Writes ServerName as an attribute with the profile as the only child. A null
            // ServerName becomes an empty attribute and reads back as an empty string.
            writer.WriteStartElement(XmlElementName);
                writer.WriteAttributeString(XmlAttributeServerName, this.ServerName);
                Profile.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        protected virtual void BaseWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {
            // Must be called while the subclass's element start is open and before any child is
            // written, because attributes cannot follow child content.
            writer.WriteAttributeString("SrcWf", this.sourceWorkflowName);
        }



        #endregion


    }
}
