using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DistributedProcessing.Runtime
{
    /// <summary>
    /// Dps multi entry activity options.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializableAttribute, Obnevio.ComponentModel.MemberwiseSerializableAttribute]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class DpsMultiEntryActivityOptions
    {
        /// <summary>
        /// new MultipleEntryTarget.
        /// </summary>
        private List<MultipleEntryTarget> targets = new List<MultipleEntryTarget>();
        /// <summary>
        /// The include entries in sub folders.
        /// </summary>
        private bool includeEntriesInSubFolders = true;
        /// <summary>
        /// Gets or sets the targets.
        /// </summary>
        /// <value>The targets.</value>
        public List<MultipleEntryTarget> Targets
        {
            // Starts as an empty list, so this returns null only after null is assigned. The list
            // is handed out as is, so changes made through it change these options.
            get { return this.targets; }
            set { this.targets = value; }
        }
        /// <summary>
        /// Determine whether the child entry will contain the subfolder. 
        /// </summary>
        /// <value>The include entries in sub folders.</value>
        public bool IncludeEntriesInSubFolders
        {
            // Defaults to true, the same default DpsMultiEntryTaskOptionsBase uses in code and
            // when its XML attribute is missing.
            get { return this.includeEntriesInSubFolders; }
            set { this.includeEntriesInSubFolders = value; }
        }

    }
}
