namespace Obnevio.Workflow.BusinessProcess
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// ProcessInformation
    /// </summary>
    [ComVisible(false)]
    public class ProcessInformation : IProcessInformation
    {
        #region Public constants

        /// <summary>
        /// xml element name
        /// </summary>
        public const string XmlElementName = "Process";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the workflow
        /// </summary>
        public string WorkflowName { get; set; }

        /// <summary>
        /// Gets or sets the workflow server URI
        /// </summary>
        public string WorkflowServer { get; set; }

        #endregion

        /// <summary>
        /// Creates ProcessInformation from XML
        /// </summary>
        /// <param name="processElement">element</param>
        /// <param name="provider">service provider</param>
        /// <returns>ProcessInformation object</returns>
        internal static ProcessInformation CreateFromXml(System.Xml.XmlElement processElement, IServiceProvider provider)
        {
            // The provider is not used when reading.
            ProcessInformation processInformation = new ProcessInformation();

            // Missing attributes read as empty strings, not null.
            processInformation.WorkflowName = processElement.GetAttribute("Name");
            processInformation.WorkflowServer = processElement.GetAttribute("Server");

            return processInformation;
        }

        /// <summary>
        /// Saves XML
        /// </summary>
        /// <param name="parentElement">parent element</param>
        /// <param name="provider">service provider</param>
        internal void SaveXml(System.Xml.XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement processElement = Extensions.AppendElement(parentElement, XmlElementName);

            // A null property writes an empty attribute, so it reads back as an empty string.
            processElement.SetAttribute("Name", this.WorkflowName);
            processElement.SetAttribute("Server", this.WorkflowServer);
        }
    }
}
