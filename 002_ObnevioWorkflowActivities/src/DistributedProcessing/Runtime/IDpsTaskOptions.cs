using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.DistributedProcessing.Runtime
{
    /// <summary>
    /// The task options of a distributed-processing activity, as its base fills them before the task is sent:
    /// the repository profile, the server's name and its settings.
    /// </summary>
    public interface IDpsTaskOptions : ITaskOptionsSerialize
    {
        ObnevioTaskProfile Profile { get; set; }

        string ServerName { get; set; }

        DistributedProcessingServerProperties DpsServer { get; }

        void SetDpsServer(DistributedProcessingServerProperties dpsServer);
    }

    /// <summary>The task options of a distributed-processing activity over several entries.</summary>
    public interface IDpsMultiEntryTaskOptions : IDpsTaskOptions
    {
        List<WorkflowFileData> TargetEntryFiles { get; set; }

        EntryInformationCollection Targets { get; set; }

        bool IncludeEntriesInSubFolders { get; set; }
    }
}
