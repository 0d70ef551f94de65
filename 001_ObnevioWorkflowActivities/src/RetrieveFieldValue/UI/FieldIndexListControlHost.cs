/*
 * Hosts a FieldIndexListControl as the editor for an int array value through GenericControlHost,
 * adding nothing of its own.
 */
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow;
using Obnevio.UI.ControlHost;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue.UI
{
    public class FieldIndexListControlHost : GenericControlHost<FieldIndexListControl, int[]>
    {
        public FieldIndexListControlHost()
        {
        }
    }
}
