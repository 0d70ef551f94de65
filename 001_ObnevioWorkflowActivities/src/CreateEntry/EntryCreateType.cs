/*
 * Picks folder or document for a new entry; Document is the declared default, None is hidden from
 * browsers, and a custom converter handles conversion.
 */
using System.ComponentModel;
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    [DefaultValue(Document)]
    [TypeConverter(typeof(CreateEntryTypeConverter))]
    public enum EntryCreateType
    {
        [Browsable(false)]
        None = 0,

        [CommonWorkflowDisplayName("ObnevioFolder")]
        Folder = 0x1,

        [CommonWorkflowDisplayName("ObnevioDocument")]
        Document = 0x2
    }
}
