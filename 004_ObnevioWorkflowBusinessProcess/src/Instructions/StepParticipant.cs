/*
 * A plain data holder for one step participant's account name, SID and role, which
 * StepInstructions writes and reads.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Instructions
{
    [ComVisible(false)]
    public class StepParticipant : IStepParticipant
    {
        public string AccountName { get; set; }

        public string SID { get; set; }

        public string RoleName { get; set; }
    }
}
