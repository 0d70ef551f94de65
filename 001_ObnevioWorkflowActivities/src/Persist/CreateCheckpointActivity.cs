using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Persist
{
    /// <summary>
    /// An activity that persists the workflow when it closes.
    /// </summary>
    [PersistOnClose]
    public class CreateCheckpointActivity : Activity
    {
        /// <summary>
        /// The PersistOnClose attribute makes the workflow persist when this activity closes.
        /// </summary>
        public CreateCheckpointActivity() : base() { }
    }
}
