/*
 * COM-visible bundle of an entry's attributes that MatchesEntryFilterEx receives: path, template
 * name, kind flags, extension, MIME type, page count and user.
 */
namespace Obnevio.Workflow.BusinessProcess.Filters
{
    using System.Runtime.InteropServices;

    [Guid("CA6776A6-5438-4955-9A00-58D8B7B75965")]
    [ComVisible(true)]
    public interface IEntryFilterData
    {
        string EntryFullPath { get; set; }
        string EntryTemplateName { get; set; }
        EntryTypeChoices EntryType { get; set; }
        string Extension { get; set; }
        string Mimetype { get; set; }
        int PageCount { get; set; }
        string User { get; set; }
    }
}
