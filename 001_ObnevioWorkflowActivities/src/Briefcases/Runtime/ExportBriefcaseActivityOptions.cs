using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.Briefcases.Runtime
{
    /// <summary>
    /// Serializable activity-level options for a briefcase export: the targets, the destination
    /// file, an optional password cipher and the include/exclude flags.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [DesignerSerializerAttribute(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class ExportBriefcaseActivityOptions
    {
        /// <summary>
        /// List of targets to be exported.
        /// </summary>
        public List<MultipleEntryTarget> Targets
        {
            get { return this.targets; }
            set { this.targets = value; }
        }

        private List<MultipleEntryTarget> targets = new List<MultipleEntryTarget>();

        /// <summary>
        /// WorkflowFile path for the destination briefcase file.
        /// </summary>
        public WorkflowFileData ExportPath
        {
            get { return this.exportPath; }
            set { this.exportPath = value; }
        }

        /// <summary>
        /// Starts with a null path and no flags, so ExportPath is never null until a caller assigns
        /// one.
        /// </summary>
        private WorkflowFileData exportPath = new WorkflowFileData(null, WorkflowFileFlags.None);

        /// <summary>
        /// Cipher for the destination briefcase file. Used when the briefcase is encrypted with a password.
        /// </summary>
        public string BriefcaseCipher
        {
            get { return this.cipher; }
            set { this.cipher = value; }
        }

        /// <summary>
        /// Stored in encrypted form. It is decrypted with SecureString only when the export runs;
        /// null or empty means no password.
        /// </summary>
        private string cipher;

        /// <summary>
        /// Briefcase export options specifying what types of data/metadata to include or omit when creating a briefcase. 
        /// </summary>
        public EntryExportOptions ExportOptions
        {
            get { return this.exportOptions; }
            set { this.exportOptions = value; }
        }

        /// <summary>
        /// Defaults to no flags set, so nothing is excluded and no optional data is included.
        /// </summary>
        private EntryExportOptions exportOptions;
    }
}
