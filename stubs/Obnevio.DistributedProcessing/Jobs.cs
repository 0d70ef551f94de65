// Stands in for the distributed-processing client library (Obnevio.DistributedProcessing.Common and the OCR
// module's interface, Obnevio.DistributedProcessing.Modules.OcrLfEntryModuleInterface), which is not part of this
// product's source and no registry serves: a job is the name of the module that runs it and its arguments as a
// data contract; a job id names the job and its group; a fault tells why the server refused a job.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Obnevio.DistributedProcessing.Common
{
    public enum DpsErrorCode { Unknown, JobRejected, ModuleNotFound, InvalidArguments }

    [DataContract]
    public class DpsFault
    {
        [DataMember]
        public DpsErrorCode ErrorCode { get; set; }

        [DataMember]
        public string Message { get; set; }
    }

    [DataContract]
    public class JobGroupId : IEquatable<JobGroupId>
    {
        public JobGroupId(int groupNum)
        {
            GroupNum = groupNum;
        }

        [DataMember]
        public int GroupNum { get; private set; }

        public bool Equals(JobGroupId other) => other != null && other.GroupNum == GroupNum;

        public override bool Equals(object obj) => Equals(obj as JobGroupId);

        public override int GetHashCode() => GroupNum;
    }

    /// <summary>A job's number within its group; Invalid names no job.</summary>
    [DataContract]
    public class JobId : IEquatable<JobId>
    {
        public static readonly JobId Invalid = new JobId(new JobGroupId(-1), -1);

        public JobId(JobGroupId jobGroupId, int jobNo)
        {
            JobGroupId = jobGroupId;
            JobNo = jobNo;
        }

        [DataMember]
        public JobGroupId JobGroupId { get; private set; }

        [DataMember]
        public int JobNo { get; private set; }

        public bool Equals(JobId other) => other != null && other.JobNo == JobNo && Equals(other.JobGroupId, JobGroupId);

        public override bool Equals(object obj) => Equals(obj as JobId);

        public override int GetHashCode() => JobNo ^ (JobGroupId?.GetHashCode() ?? 0);
    }

    /// <summary>What the server runs: the module's name and its arguments, serialized as XML.</summary>
    [DataContract]
    public class JobArgs
    {
        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public string Arguments { get; set; }

        [DataMember]
        public string ClientUserName { get; set; }

        [DataMember]
        public string ClientApplicationName { get; set; }

        [DataMember]
        public string ClientApplicationHostName { get; set; }

        internal static string Serialize<T>(T arguments)
        {
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                new DataContractSerializer(typeof(T)).WriteObject(writer, arguments);
            }
            return text.ToString();
        }

        /// <summary>The arguments as the module reads them back.</summary>
        public T GetArguments<T>()
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(Arguments)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }
    }
}

namespace Obnevio.DistributedProcessing.Modules.OcrLfEntryModuleInterface
{
    using Obnevio.DistributedProcessing.Common;

    [DataContract]
    public class LfsConnectionArgs
    {
        [DataMember] public string ServerHostName { get; set; }
        [DataMember] public string RepositoryName { get; set; }
        [DataMember] public string DelegatedAccessTokenUserName { get; set; }
        [DataMember] public string DelegatedAccessTokenPassword { get; set; }
        [DataMember] public int Port { get; set; }
        [DataMember] public int SecurePort { get; set; }
    }

    [DataContract]
    public class OcrEngineOptions
    {
        public enum OcrOptimizationMode { Speed, Balanced, Accuracy }

        [DataContract]
        public class ImageCleanupSettings
        {
            [DataMember] public bool Deskew { get; set; }
            [DataMember] public bool Despeckle { get; set; }
            [DataMember] public int SpeckleSizeInPixels { get; set; }
            [DataMember] public bool HorizontalLineRemoval { get; set; }
            [DataMember] public bool VerticalLineRemoval { get; set; }
            [DataMember] public bool Rotate { get; set; }
            [DataMember] public int RotationAmountInDegrees { get; set; }
        }

        [DataMember] public string Language { get; set; }
        [DataMember] public bool Decolumnize { get; set; }
        [DataMember] public bool AutoOrient { get; set; }
        [DataMember] public bool OcrEntriesInSubFolders { get; set; }
        [DataMember] public OcrOptimizationMode OptimizationMode { get; set; }
        [DataMember] public bool PerformImageCleanup { get; set; }
        [DataMember] public ImageCleanupSettings ImageCleanupOptions { get; set; } = new ImageCleanupSettings();
    }

    /// <summary>An OCR job: the repository entries to recognize, where they are and how.</summary>
    [DataContract]
    public class OcrJobArgs
    {
        public const string ModuleName = "OcrLfEntryModule";

        [DataMember] public LfsConnectionArgs LfsConnectionArgs { get; set; }
        [DataMember] public OcrEngineOptions OcrEngineOptions { get; set; }
        [DataMember] public List<int> EntryIds { get; private set; } = new List<int>();
        public string ClientUserName { get; set; }
        public string ClientApplicationName { get; set; }
        public string ClientApplicationHostName { get; set; }

        /// <summary>Adds the entries in order (the caller's list may name one entry twice).</summary>
        public void AddEntry(IEnumerable<int> entryIds)
        {
            EntryIds.AddRange(entryIds);
        }

        public JobArgs ConvertToJobArgs()
        {
            return new JobArgs
            {
                ModuleName = ModuleName,
                Arguments = JobArgs.Serialize(this),
                ClientUserName = ClientUserName,
                ClientApplicationName = ClientApplicationName,
                ClientApplicationHostName = ClientApplicationHostName
            };
        }
    }
}
