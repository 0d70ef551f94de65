/*
 * Flags choosing which parts of a step task an update touches; 1 and 2 are separate bits, so 3
 * means both instructions and due date.
 */
using System;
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

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    [Flags]
    public enum EntityStepTaskUpdateFlags
    {
        None = 0,
        UpdateInstructions = 1,
        UpdateDueDate = 2
    }
}
