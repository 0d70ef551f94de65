/*
 * COM-visible record describing a workflow start request. It holds the business process ids, the
 * repository server, name and GUID, the initiator's name and SID, and the entry's id, GUID and
 * full path, plus the application name.
 */
namespace Obnevio.Workflow.BusinessProcess
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("52A17531-F162-4256-AE6C-C9E7939DA7F4")]
    public interface IStartingWorkflowInformation
    {
        int BusinessProcessId { get; set; }

        long BusinessProcessEntityId { get; set; }

        string ObnevioServer { get; set; }

        string ObnevioRepository { get; set; }

        string ObnevioRepositoryGuid { get; set; }

        string InitiatorName { get; set; }

        string InitiatorSID { get; set; }

        int EntryID { get; set; }

        string EntryGuid { get; set; }

        string FullPath { get; set; }

        string ApplicationName { get; set; }
    }
}
