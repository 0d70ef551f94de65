/*
 * Extends the plain entry attributes with metadata field and tag lookups, fetched on demand
 * through callbacks the caller supplies and cached per name. The constructor copies each attribute
 * from an existing EntryFilterData.
 */
using System;
using System.Collections.Generic;
using BP = Obnevio.Workflow.BusinessProcess;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MetadataFilterData : EntryFilterData
    {
        /// <summary>
        /// Both caches ignore case, so "Amount" and "AMOUNT" share one lookup.
        /// </summary>
        private Dictionary<string, object> fieldData = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, bool> tagData = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        public MetadataFilterData(EntryFilterData filterData, Func<string, object> fieldCallback, Func<string, bool> tagCallback)
        {
            this.EntryFullPath = filterData.EntryFullPath;
            this.EntryTemplateName = filterData.EntryTemplateName;
            this.EntryType = filterData.EntryType;
            this.Extension = filterData.Extension;
            this.Mimetype = filterData.Mimetype;
            this.PageCount = filterData.PageCount;
            this.User = filterData.User;
            this.FieldCallback = fieldCallback;
            this.TagCallback = tagCallback;
        }

        private Func<string, object> FieldCallback { get; set; }
        private Func<string, bool> TagCallback { get; set; }

        /// <summary>
        /// The first request for a name calls FieldCallback and caches the result, even when it is
        /// null, so the callback runs at most once per name. Without a callback the result is null
        /// and nothing is cached.
        /// </summary>
        public object GetFieldValue(string field)
        {
            object value = null;
            if (!fieldData.TryGetValue(field, out value))
            {
                if (FieldCallback != null)
                {
                    value = FieldCallback(field);
                    fieldData[field] = value;
                }
            }

            return value;
        }

        /// <summary>
        /// Tags use the same caching; without a callback, every tag reads as unset.
        /// </summary>
        public bool IsTagSet(string tagName)
        {
            bool value = false;
            if (!tagData.TryGetValue(tagName, out value))
            {
                if (TagCallback != null)
                {
                    value = TagCallback(tagName);
                    tagData[tagName] = value;
                }
            }
            return value;
        }
    }
}
