using System;
using System.Linq;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.BusinessProcess.Filters;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// An entry as the conditions of starting rules and activities are evaluated against it, described as the server's
    /// client rules describe a starting entry (ClientRuleRequirementsCheck): its type, template name, and a document's
    /// electronic file extension, MIME type and page count; its field values and tags (a shortcut's: those of the entry it
    /// points to) read when a condition asks.
    /// </summary>
    public static class EntryConditionData
    {
        /// <summary>The path and user that <paramref name="data"/> holds, with what the entry tells.</summary>
        public static MetadataFilterData Describe(ILFEntry entry, EntryFilterData data)
        {
            EntryTypeChoices type;
            Enum.TryParse(entry.EntryType.ToString(), out type);
            data.EntryType = type;
            ILFHasTemplate withFields = entry as ILFHasTemplate;
            if (withFields != null && withFields.FieldData.Template != null)
                data.EntryTemplateName = withFields.FieldData.Template.Name;
            ILFDocument document = entry as ILFDocument;
            if (document != null)
            {
                using (LFElectFile file = document.ElectFile)
                {
                    data.Extension = file.Extension;
                    data.Mimetype = file.Mimetype;
                }
                data.PageCount = document.Pages.Count;
            }
            // Field values and tags are read from the entry a shortcut points to, as the client rules read them.
            Lazy<ILFEntry> target = new Lazy<ILFEntry>(() => entry.IsShortcut ? ((ILFShortcut)entry).EntryReferenced : entry);
            return new MetadataFilterData(data,
                field => target.Value is ILFHasTemplate ? ((ILFHasTemplate)target.Value).FieldData.GetFieldValue(field) : null,
                tag => target.Value.TagData.Any(set => string.Equals(set.Name, tag, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
