/*
 * Two tag kinds, User as 0, which an unset field takes, and Secured as 1.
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

namespace Obnevio.Workflow.Activities.AssignTag
{
    #region TagType
    public enum TagType
    {
        User = 0,
        /// <summary>
        /// Explicit values keep the stored numbers stable if members are reordered.
        /// </summary>
        Secured = 1
    }
    #endregion
}
