namespace Obnevio.Workflow.BusinessProcess
{
    using System;
    using System.Xml;
    using Obnevio.Workflow.BusinessProcess.Filters;
    using Obnevio.Workflow.BusinessProcess.Parameters;

    /// <summary>
    /// The starting rule of a business process: whether it is active, the instructions and icon
    /// shown to the user, the workflow it starts, its start parameters, and the filters an entry
    /// must pass (entry properties, then metadata). Stored as
    /// <c>&lt;StartInstructions Active="true" IconIndex="2"&gt;&lt;Instructions&gt;..&lt;/Instructions&gt;
    /// &lt;Processes/&gt;&lt;Parameters/&gt;&lt;EntryFilters/&gt;&lt;MetadataFilters/&gt;&lt;/StartInstructions&gt;</c>.
    /// </summary>
    public class StartingInstructionsDocument : XmlDocumentBase, IStartingInstructionsDocument
    {
        public const string XmlElementName = "StartInstructions";

        private ProcessInformationCollection processes = new ProcessInformationCollection();
        private InstructionParameterCollection parameters = new InstructionParameterCollection();

        public StartingInstructionsDocument()
        {
            this.EntryFilters = new EntryFilters();
            this.MetadataFilters = new MetadataFilters();
        }

        public bool IsActive { get; set; }

        public int IconIndex { get; set; }

        public string Instructions { get; set; }

        public EntryFilters EntryFilters { get; set; }

        public MetadataFilters MetadataFilters { get; set; }

        /// <summary>
        /// The address of the form that collects the start parameters, if the parameters have one.
        /// </summary>
        public string StartingParameterFormURL
        {
            get { return this.parameters.FormsInformation != null ? this.parameters.FormsInformation.Uri : null; }
        }

        /// <summary>
        /// The workflow the rule starts: the first of its processes, or null.
        /// </summary>
        public IProcessInformation StartingWorkflowInformation
        {
            get { return this.processes.Count > 0 ? this.processes[0] : null; }
        }

        public bool MatchesEntryFilter(string fullEntryPath, EntryTypeChoices entryType)
        {
            return this.MatchesEntryFilterEx(new EntryFilterData() { EntryFullPath = fullEntryPath, EntryType = entryType });
        }

        /// <summary>
        /// True when the entry passes the entry filters (names and paths compare ignoring case).
        /// </summary>
        public bool MatchesEntryFilterEx(IEntryFilterData entryFilterData)
        {
            return this.EntryFilters == null || this.EntryFilters.EvaluteAgainst(entryFilterData, true);
        }

        /// <summary>
        /// True when the entry passes the metadata filters; field values and tags are asked for
        /// through the callbacks as the conditions need them.
        /// </summary>
        public bool MatchesMetadataFilter(EntryFilterData entryFilterData, Func<string, object> fieldCallback, Func<string, bool> tagCallback)
        {
            return this.MetadataFilters == null
                || this.MetadataFilters.EvaluteAgainst(new MetadataFilterData(entryFilterData, fieldCallback, tagCallback), true);
        }

        /// <summary>
        /// Starts the rule's workflow on its server, with the given parameters paired by index.
        /// </summary>
        public IStartWorkflowResponse StartWorkflow(IStartingWorkflowInformation startingWorkflowInformation, string[] parameterNames, object[] parameterValues)
        {
            int count = parameterNames == null ? 0 : parameterNames.Length;
            StartingWorkflowParameter[] startingParameters = new StartingWorkflowParameter[count];
            for (int i = 0; i < count; i++)
            {
                startingParameters[i] = new StartingWorkflowParameter() { Name = parameterNames[i], Value = parameterValues[i] };
            }
            return new WorkflowStarter(startingWorkflowInformation, startingParameters).StartWorkflow((ProcessInformation)this.StartingWorkflowInformation);
        }

        /// <summary>
        /// The folder path of an entry path: "\A\B\doc" gives "\A\B", "\doc" gives "".
        /// </summary>
        public static string GetPath(string fullPath)
        {
            int index = string.IsNullOrEmpty(fullPath) ? -1 : fullPath.LastIndexOf('\\');
            return index < 0 ? string.Empty : fullPath.Substring(0, index);
        }

        /// <summary>
        /// The last name of a path: "\A\B\doc" gives "doc".
        /// </summary>
        public static string GetName(string path)
        {
            return string.IsNullOrEmpty(path) ? string.Empty : path.Substring(path.LastIndexOf('\\') + 1);
        }

        protected override void ConstructXmlDocument(XmlDocument document)
        {
            XmlElement root = document.CreateElement(XmlElementName);
            document.AppendChild(root);
            root.SetAttribute("Active", this.IsActive);
            root.SetAttribute("IconIndex", this.IconIndex);
            root.AppendElement("Instructions").InnerText = this.Instructions ?? string.Empty;
            this.processes.SaveXml(root, this);
            this.parameters.SaveXml(root, this);
            if (this.EntryFilters != null)
                this.EntryFilters.SaveXml(root, this);
            if (this.MetadataFilters != null)
                this.MetadataFilters.SaveXml(root, this);
        }

        protected override void ParseDocument(XmlDocument document)
        {
            XmlElement root = document[XmlElementName];
            if (root == null)
                throw new XmlException("The xml document was incorrect.");
            this.IsActive = root.GetAttributeAsBoolean("Active", false);
            this.IconIndex = root.GetAttributeAsInt32("IconIndex", 0);
            XmlElement instructions = root["Instructions"];
            this.Instructions = instructions != null ? instructions.InnerText : string.Empty;
            this.processes.ReadXml(root, this);
            this.parameters.ReadXml(root, this);
            this.EntryFilters = new EntryFilters();
            this.EntryFilters.ReadXml(root, this);
            this.MetadataFilters = new MetadataFilters();
            this.MetadataFilters.ReadXml(root, this);
        }
    }
}
