/*
 * Holds the plain entry attributes that filter conditions test: path, template name, entry type,
 * extension, MIME type, page count and user. MetadataFilterData copies them and UserCondition
 * reads User.
 */
using System;
using BP = Obnevio.Workflow.BusinessProcess;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(true),
     System.Runtime.InteropServices.Guid("2DC72F47-47F7-4224-B14A-4B2572E2D53D")]
    public class EntryFilterData: IEntryFilterData
    {
        public string EntryFullPath { get; set; }
        public string EntryTemplateName { get; set; }
        public EntryTypeChoices EntryType { get; set; }
        public string Extension { get; set; }
        public string Mimetype { get; set; }
        public int PageCount { get; set; }
        public string User { get; set; }
    }
}
