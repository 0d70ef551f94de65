using System;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// Represents the Starting Task information that Trust Agents or ASD clients should provide 
    /// Obnevio Workflow when starting a new workflow instance.
    /// </summary>
    [Guid("7D89EAA8-79B4-419A-8296-5B5C41C44BFE")]
    [ComVisible(true)]
    public class StartingWorkflowInformation : IStartingWorkflowInformation
    {
        /// <summary>
        /// Represents an ID that uniquely identifies the business process during its creation time.
        /// </summary>
        public int BusinessProcessId { get; set; }

        /// <summary>
        /// SQL ID of the business process that started the process.
        /// </summary>
        public long BusinessProcessEntityId { get; set; }

        /// <summary>
        /// Id of the server process that started the Process.
        /// </summary>
        public string ObnevioServer { get; set; }

        /// <summary>
        /// Id of the repository that triggered the starting task action, which is the repository of the 
        /// entity that is passed back to the starting task service.
        /// </summary>
        public string ObnevioRepository { get; set; }

        /// <summary>
        /// The RepositoryUniqueidentifier of <see cref="ObnevioRepository"/>.
        /// </summary>
        public string ObnevioRepositoryGuid { get; set; }
        
        /// <summary>
        /// Specifies the user that has started the current process.
        /// </summary>
        public string InitiatorName { get; set; }

        /// <summary>
        /// The Security Identifier of the user that started the current process.
        /// </summary>
        public string InitiatorSID { get; set; }

        /// <summary>
        /// The ID of the first entity associated with the starting task property provider.
        /// </summary>
        public int EntryID { get; set; }

        /// <summary>
        /// The GUID of the first entity associated with the starting task property provider.
        /// </summary>
        public string EntryGuid { get; set; }

        /// <summary>
        /// The full path of the document of the idea or document that started the starting task. 
        /// QL Documents do not provide a path.
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// The name of the application which started the starting task.
        /// </summary>
        public string ApplicationName { get; set; }
    }
}
