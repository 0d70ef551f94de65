/*
 * Template actions numbered 0 to 3 with explicit values; None is 0, so a field left unset holds
 * None rather than one of the three actions.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using System.Workflow.Runtime.Hosting;
using System.Drawing.Design;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.AssignTemplate
{
    public enum AssignTemplateAction
    {
        None = 0,
        AssignByName = 1,
        Remove = 2,
        Apply = 3
    }
}
