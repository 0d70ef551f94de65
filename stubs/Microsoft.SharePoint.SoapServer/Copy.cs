// Stands in for the SharePoint Copy web service (Copy.asmx) and its client proxy
// (Obnevio.Workflow.Activities.SharePoint.Server.CopyService): a document copied into a library of the site
// folder of SiteStore, with the item of its fields.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obnevio.Workflow.Activities.SharePoint.Server;

namespace Obnevio.Workflow.Activities.SharePoint.Server.CopyService
{
    public enum FieldType
    {
        Invalid, Integer, Text, Note, DateTime, Counter, Choice, Lookup, Boolean, Number, Currency, URL, Computed, Threading,
        Guid, MultiChoice, GridChoice, Calculated, File, Attachments, User, Recurrence, CrossProjectLink, ModStat, AllDayEvent, Error
    }

    public enum CopyErrorCode { Success, DestinationInvalid, DestinationMWS, SourceInvalid, DestinationCheckedOut, InvalidUrl, Unknown }

    public class FieldInformation
    {
        public FieldType Type { get; set; }

        public string DisplayName { get; set; }

        public string InternalName { get; set; }

        public Guid Id { get; set; }

        public string Value { get; set; }
    }

    public class CopyResult
    {
        public CopyErrorCode ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public string DestinationUrl { get; set; }
    }

    public class Copy : SharePointServiceClient
    {
        /// <summary>
        /// Writes the document to each destination URL (site/library[/folder]/file); the library must exist. The
        /// item of the document gets the fields (the File field names the document) and an existing one is replaced.
        /// </summary>
        public uint CopyIntoItems(string SourceUrl, string[] DestinationUrls, FieldInformation[] Fields, byte[] Stream, out CopyResult[] Results)
        {
            SiteStore store = Store;
            Lists lists = new Lists { Url = Url };
            // SourceUrl is never read here, whereas SharePoint's Copy service records it on the
            // new item as the link back to the copy's source. The return value is always 0, and
            // each destination's outcome shows only in Results.
            Results = DestinationUrls.Select(destination =>
            {
                CopyResult result = new CopyResult { DestinationUrl = destination };
                string relative = destination.StartsWith(SiteUrl, StringComparison.OrdinalIgnoreCase) ? destination.Substring(SiteUrl.Length).Trim('/') : null;
                string listName = relative == null ? null : relative.Split('/')[0];
                if (listName == null || !store.ListExists(listName) || relative.IndexOf('/') < 0)
                {
                    result.ErrorCode = CopyErrorCode.DestinationInvalid;
                    result.ErrorMessage = "The Copy web service method must be called on the same domain that contains the destination url.";
                    return result;
                }
                string fileRef = lists.ListPath(listName, relative);
                string file = Path.Combine(store.ListFolder(listName), "files", fileRef.Substring(listName.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, Stream);
                XElement items = store.LoadItems(listName);
                XElement item = SiteStore.FindItem(items, "FileRef", fileRef) ?? SiteStore.AddItem(items);
                item.SetAttributeValue("ows_FileRef", fileRef);
                item.SetAttributeValue("ows_FileLeafRef", fileRef.Split('/').Last());
                item.SetAttributeValue("ows_FileDirRef", fileRef.Substring(0, fileRef.LastIndexOf('/')));
                item.SetAttributeValue("ows_ContentType", "Document");
                foreach (FieldInformation field in Fields.Where(f => f.Type != FieldType.File))
                    item.SetAttributeValue("ows_" + field.InternalName, field.Value);
                store.SaveItems(listName, items);
                result.ErrorCode = CopyErrorCode.Success;
                return result;
            }).ToArray();
            return 0;
        }
    }
}
