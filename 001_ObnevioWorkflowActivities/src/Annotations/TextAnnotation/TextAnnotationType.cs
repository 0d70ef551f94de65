/*
 * Lists the kinds of text markup an annotation can apply, each tagged with a display-name key for
 * designer lists.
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

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    #region TextAnnotationType enum
    public enum TextAnnotationType
    {
        /// <summary>
        /// Only Redaction is set, to 0, making it the default; the others follow as 1 to 3, so
        /// reordering them changes stored values.
        /// </summary>
        [CommonWorkflowDisplayName("Redaction")]
        Redaction = 0,
        [CommonWorkflowDisplayName("Highlight")]
        Highlight,
        [CommonWorkflowDisplayName("Strikethrough")]
        Strikethrough,
        [CommonWorkflowDisplayName("Underline")]
        Underline,
    }
    #endregion
}
