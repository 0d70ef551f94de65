using Obnevio.Workflow;
using System;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach
{
    #region ForEachFileObjectType Enum
    /// <summary>
    /// Only FileCollection and WindowsDirectory are shown in the designer; the rest are hidden but
    /// keep fixed values.
    /// </summary>
    public enum ForEachFileObjectType
    {
        [CommonWorkflowDisplayName("FileCollection")]
        FileCollection = 0,
        [Browsable(false)]
        WindowsFile = 1,
        [CommonWorkflowDisplayName("WindowsDirectory")]
        WindowsDirectory = 2,
        [Browsable(false)]
        WindowsDirectoryOrFile = 3,
        [Browsable(false)]
        WorkflowFile = 4,
        [Browsable(false)]
        WorkflowDirectory = 5,
        [Browsable(false)]
        WorkflowDirectoryOrFile = 6,
        FolderCollection = 8,

        /// <summary>
        /// Unknown is 7, after all the real kinds.
        /// </summary>
        [Browsable(false)]
        Unknown = 7,

        /// <summary>
        /// The token value is a textual filter that names a file collection (the proxy asks for a file
        /// collection when it is blank); the runtime loop has no case for it.
        /// </summary>
        [Browsable(false)]
        Filter = 9,
    }

    #endregion
}
