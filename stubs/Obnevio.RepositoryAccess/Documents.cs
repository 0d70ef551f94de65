// Stands in for the page sets, version history, change reports, word locations and per-object errors of the
// repository's .NET client library, over the repository server stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Core = Obnevio.RepositoryServer;

namespace Obnevio.RepositoryAccess
{
    /// <summary>A set of page numbers, kept as ranges.</summary>
    public class PageSet : IEnumerable<int>
    {
        readonly SortedSet<int> pages = new SortedSet<int>();
        public PageSet() { }
        public PageSet(string ranges) { foreach (string part in ranges.Split(',')) AddRange(part); }
        public void AddPage(int page) => pages.Add(page);
        public void AddRange(string range)
        {
            string[] ends = range.Split('-');
            int first = int.Parse(ends[0].Trim()), last = ends.Length > 1 ? int.Parse(ends[1].Trim()) : first;
            for (int p = first; p <= last; p++) pages.Add(p);
        }
        public int GetTotalPageCount() => pages.Count;
        /// <summary>The number of runs of consecutive pages.</summary>
        public int RangeCount => pages.Count(p => !pages.Contains(p - 1));
        public bool Contains(int page) => pages.Contains(page);
        public IEnumerator<int> GetEnumerator() => pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A version of a document under version control.</summary>
    public class DocumentVersion
    {
        readonly DocumentInfo document;
        readonly Core.VersionRecord version;
        internal DocumentVersion(DocumentInfo document, Core.VersionRecord version) { this.document = document; this.version = version; }
        public int Version => version.Number;
        public string Comment { get => version.Comment; set => version.Comment = value; }
        public DateTime CreateDateUtc => version.Created.ToUniversalTime();
        public DateTime CreateDate => version.Created;
        public string Creator => version.CreatorName;
        public System.Security.Principal.SecurityIdentifier CreatorSid => new System.Security.Principal.SecurityIdentifier(version.CreatorSid);
        public ICollection<string> Labels => version.Labels;
        /// <summary>No certificates sign versions here.</summary>
        public ICollection<string> SignerSubjects => new string[0];
        /// <summary>What changed from the version before this one.</summary>
        public DocumentDifferenceReport ChangeReport => new DocumentDifferenceReport(document.Id, Math.Max(1, version.Number - 1), version.Number);
    }

    /// <summary>The versions of a document, oldest first.</summary>
    public class VersionHistory : List<DocumentVersion>
    {
        internal VersionHistory(DocumentInfo document) : base(document.E.Versions.Select(v => new DocumentVersion(document, v))) { }
    }

    /// <summary>The changes between two versions of a document. The server keeps no contents of old versions, so no change is counted.</summary>
    public class DocumentDifferenceReport
    {
        internal DocumentDifferenceReport(int entryId, int version1, int version2) { EntryId = entryId; Version1 = version1; Version2 = version2; }
        public int EntryId { get; }
        public int Version1 { get; }
        public int Version2 { get; }
        public bool AlternateEdocsChanged => false;
        public bool EdocChanged => false;
        public bool TemplateChanged => false;
        public int AnnotationAddedCount => 0;
        public int AnnotationChangedCount => 0;
        public int AnnotationDeletedCount => 0;
        public int FieldAddedCount => 0;
        public int FieldChangedCount => 0;
        public int FieldDeletedCount => 0;
        public int ImagePageChangedCount => 0;
        public int TextPageChangedCount => 0;
        public int PagesAdded => 0;
        public int PagesDeleted => 0;
    }

    /// <summary>Reads the word locations of a page: one per word of its text, laid out on one line.</summary>
    public class WordLocationsReader : IDisposable
    {
        readonly List<Common.LfRectangle> locations = new List<Common.LfRectangle>();
        int next;
        internal WordLocationsReader(string text)
        {
            int left = 0;
            foreach (System.Text.RegularExpressions.Match word in System.Text.RegularExpressions.Regex.Matches(text ?? "", @"\S+"))
            {
                locations.Add(new Common.LfRectangle { Left = left, Top = 0, Right = left + 8 * word.Length, Bottom = 12 });
                left += 8 * word.Length + 8;
            }
        }
        public int WordLocationCount => locations.Count;
        public bool EndOfStream => next >= locations.Count;
        public Common.LfRectangle Read() => locations[next++];
        public void Dispose() { }
    }

    /// <summary>An error the server reported for one object, such as a field value it refused.</summary>
    public class ObnevioErrorObject
    {
        public ObnevioErrorObject(int errorCode, string message, string objectName) { ErrorCode = errorCode; Message = message; ObjectName = objectName; }
        public int ErrorCode { get; }
        public string Message { get; }
        public string ObjectName { get; }
    }
}

namespace Obnevio.RepositoryAccess
{
    /// <summary>A digital signature of a document. The server stand-in keeps no signatures made through this library.</summary>
    public class DocumentSignatureInfo
    {
        readonly List<DocumentSignatureInfo> counterSignatures = new List<DocumentSignatureInfo>();
        readonly List<DocumentSignatureInfo> targetSignatures = new List<DocumentSignatureInfo>();
        internal DocumentSignatureInfo() { }
        public int Id { get; internal set; }
        public string Comments { get; internal set; }
        public byte[] DigitalTimestamp { get; internal set; }
        public int DocumentVersion { get; internal set; }
        public bool IsCounterSignature => targetSignatures.Count > 0;
        public byte[] Image { get; internal set; }
        public string ImageMimeType { get; internal set; }
        public string SignatureMethod { get; internal set; }
        public SecurityIdentifier SignerSid { get; internal set; }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 SigningCertificate { get; internal set; }
        public byte[] SignatureValue { get; internal set; }
        public DateTime Timestamp { get; internal set; }
        public IList<DocumentSignatureInfo> GetCounterSignatures() => counterSignatures.ToList();
        public IList<DocumentSignatureInfo> GetTargetSignatures() => targetSignatures.ToList();
        /// <summary>No signed contents are kept to check against, so no signature is found.</summary>
        public VerificationStatus Verify(SignatureVerificationFlags flags) => VerificationStatus.NoSignatureFound;
        public VerificationStatus Verify(SignatureVerificationFlags flags, LfCertificateStore store) => Verify(flags);
        public void Delete(bool invalidateCounterSignatures) { if (invalidateCounterSignatures) counterSignatures.Clear(); }
    }
}
