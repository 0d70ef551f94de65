/*
 * Lists form field kinds with implicit values from Text = 0 through Group = 17, with Unknown
 * pinned at int.MaxValue. Display-name keys can differ from member names, for example Select shows
 * as DropDown and Document as FileUpload.
 */
namespace Obnevio.Workflow.Activities.Forms
{
    public enum FormFieldType
    {
        [Obnevio.Workflow.CommonWorkflowDisplayName("Text")]
        Text,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Date")]
        Date,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Number")]
        Number,
        [Obnevio.Workflow.CommonWorkflowDisplayName("DropDown")]
        Select,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Checkbox")]
        Checkbox,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Address")]
        Address,
        [Obnevio.Workflow.CommonWorkflowDisplayName("FileUpload")]
        Document,
        [Obnevio.Workflow.CommonWorkflowDisplayName("RadioButton")]
        Radio,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Email")]
        Email,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Currency")]
        Currency,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Table")]
        Table,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Collection")]
        Collection,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Complex")]
        Complex,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Signature")]
        Signature,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Time")]
        Time,
        [Obnevio.Workflow.CommonWorkflowDisplayName("RichText")]
        RichText,
        /// <summary>
        /// Transaction and Group carry no display-name attribute, unlike every other member.
        /// </summary>
        Transaction,
        Group,
        /// <summary>
        /// 0x7fffffff is int.MaxValue, so Unknown stays above any value added after Group.
        /// </summary>
        [Obnevio.Workflow.CommonWorkflowDisplayName("Unknown")]
        Unknown = 0x7fffffff
    }
}
