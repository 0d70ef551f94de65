/*
 * Search return scope, Siblings or Children, each with a display-name key; Siblings is 0 and also
 * the declared default.
 */
using System.ComponentModel;
using System.Workflow.ComponentModel.Design;
using Obnevio.Project;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [DefaultValue(Siblings)]
    public enum FindEntriesReturnOptions
    {
        [SRDisplayName("FindEntriesOptions_Siblings")]
        Siblings,
        [SRDisplayName("FindEntriesOptions_Children")]
        Children
    }
}
