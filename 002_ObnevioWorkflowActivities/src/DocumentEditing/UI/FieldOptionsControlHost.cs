using System.Windows.Forms;
using Obnevio.UI.ControlHost;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    /// <summary>
    /// Control host for the MailMergeFieldOptions control.
    /// </summary>
    public class FieldOptionsControlHost :
        GenericControlHost<MailMergeFieldOptionsControl, MailMergeFieldOptions>
    {
    }
}
