/*
 * One participant on a step, identified by account name and SID, together with a role name.
 */
namespace Obnevio.Workflow.BusinessProcess.Instructions
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("CB4563C4-4B6B-42FD-BA34-7C4BCA046947")]
    public interface IStepParticipant
    {
        string AccountName { get; set; }
        string SID { get; set; }
        string RoleName { get; set; }        
    }
}
