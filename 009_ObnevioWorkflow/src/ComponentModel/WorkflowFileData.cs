using System;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// What a workflow file path stands for and how it is handled. Names that callers use for the
    /// same thing share one value.
    /// </summary>
    [Flags]
    public enum WorkflowFileFlags : long
    {
        None = 0,
        /// <summary>A path in the workflow file system.</summary>
        Workflow = 1L << 0,
        /// <summary>A path on the server's disk.</summary>
        WindowsFile = 1L << 1,
        Windows = WindowsFile,
        WindowsPath = WindowsFile,
        IsWindowsPath = WindowsFile,
        LocalWindowsFile = WindowsFile,
        Local = WindowsFile,
        LocalPath = WindowsFile,
        IsLocalPath = WindowsFile,
        IsFilePath = WindowsFile,
        DirectFileSystemAccess = WindowsFile,
        /// <summary>A workflow attachment, named by the path.</summary>
        Attachment = 1L << 2,
        IsAttachment = Attachment,
        AttachedFile = Attachment,
        AttachmentName = Attachment,
        AttachmentPath = Attachment,
        WorkflowAttachment = Attachment,
        IsServerAttachment = Attachment,
        /// <summary>A workflow attachment, the path holding its id.</summary>
        IsAttachmentId = 1L << 3,
        ProcessInstanceAttachment = 1L << 4,
        ReadOnly = 1L << 5,
        Backup = 1L << 6,
        Temporary = 1L << 7,
        TemporaryFile = Temporary,
        FileMustExist = 1L << 8,
        MustExist = FileMustExist,
        CSVFormat = 1L << 9,
        /// <summary>A listing of repository entries.</summary>
        Entry = 1L << 10,
        /// <summary>A data table.</summary>
        Data = 1L << 11,
        DataListing = Data,
        ActivityData = Data,
        FlatFile = 1L << 12,
        Folder = 1L << 13,
        Container = 1L << 14,
        IsXmlFile = 1L << 15,
        /// <summary>A listing the workflow may change: find entries' entry listing, which the for-each-entry loop reads as an Entry listing.</summary>
        AllowChangeable = 1L << 16 | Entry,
        Compress = 1L << 17,
        Secure = 1L << 18,
        Stream = 1L << 19,
        InMemoryFile = Stream,
        SourceIsBookmark = 1L << 20,
        HasMultiple = 1L << 21,
        FromTokenEditor = 1L << 22,
        TokenizedPath = 1L << 23,
        ExplicitlySpecified = 1L << 24,
        /// <summary>The table of entries an outside query found (the search's results): the for-each loops read it as an Entry listing and as Data rows.</summary>
        ExternalData = 1L << 25 | Entry | Data,
        OutputFile = 1L << 26,
        Output = OutputFile,
        EnableEmail = 1L << 27,
        ConvertWinToLf = 1L << 28,
        CurrentFile = 1L << 29,
        UseDefault = 1L << 30,
        IsInternal = 1L << 31,
        IsLFSO = 1L << 32,
        Loaded = 1L << 33,
        Serializable = 1L << 34,
        SerializeData = Serializable,
        PublicAccess = 1L << 35,
        TokenAccess = PublicAccess,
        ResolvedPath = 1L << 36,
        /// <summary>The path is complete rather than relative to the instance.</summary>
        FullPath = 1L << 37,
        AbsolutePath = FullPath,
        ServerPath = 1L << 38,
        Path = 1L << 39,
        IsNative = 1L << 40,
        RegularFile = 1L << 41
    }

    /// <summary>
    /// A file a workflow passes between activities: its path and what the path stands for.
    /// Activities publish files in the numbered slots (<see cref="GetFileDataPropertyName(int)"/>).
    /// </summary>
    [Serializable]
    public class WorkflowFileData : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "WorkflowFileData";
        public const string PropertyNameFormat = "WorkflowFileData{0}";
        private const int SlotCount = 20;

        public static readonly DependencyProperty WorkflowFileDataProperty = DependencyProperty.RegisterAttached("WorkflowFileData", typeof(WorkflowFileData), typeof(WorkflowFileData));

        public static readonly DependencyProperty ResultFileDataProperty = DependencyProperty.RegisterAttached("ResultFileData", typeof(WorkflowFileData), typeof(WorkflowFileData));

        public static readonly DependencyProperty WorkflowFileData0Property = Slot(0);
        public static readonly DependencyProperty WorkflowFileData1Property = Slot(1);
        public static readonly DependencyProperty WorkflowFileData2Property = Slot(2);
        public static readonly DependencyProperty WorkflowFileData3Property = Slot(3);
        public static readonly DependencyProperty WorkflowFileData4Property = Slot(4);
        public static readonly DependencyProperty WorkflowFileData5Property = Slot(5);
        public static readonly DependencyProperty WorkflowFileData6Property = Slot(6);
        public static readonly DependencyProperty WorkflowFileData7Property = Slot(7);
        public static readonly DependencyProperty WorkflowFileData8Property = Slot(8);
        public static readonly DependencyProperty WorkflowFileData9Property = Slot(9);
        public static readonly DependencyProperty WorkflowFileData10Property = Slot(10);
        public static readonly DependencyProperty WorkflowFileData11Property = Slot(11);
        public static readonly DependencyProperty WorkflowFileData12Property = Slot(12);
        public static readonly DependencyProperty WorkflowFileData13Property = Slot(13);
        public static readonly DependencyProperty WorkflowFileData14Property = Slot(14);
        public static readonly DependencyProperty WorkflowFileData15Property = Slot(15);
        public static readonly DependencyProperty WorkflowFileData16Property = Slot(16);
        public static readonly DependencyProperty WorkflowFileData17Property = Slot(17);
        public static readonly DependencyProperty WorkflowFileData18Property = Slot(18);
        public static readonly DependencyProperty WorkflowFileData19Property = Slot(19);

        public WorkflowFileData()
        {
        }

        public WorkflowFileData(string workflowPath)
            : this(workflowPath, WorkflowFileFlags.None)
        {
        }

        public WorkflowFileData(string workflowPath, WorkflowFileFlags flags)
        {
            this.WorkflowPath = workflowPath;
            this.Flags = flags;
        }

        /// <summary>The path: in the workflow file system, on disk, or an attachment's name or id, as the flags say.</summary>
        public string WorkflowPath { get; set; }

        public WorkflowFileFlags Flags { get; set; }

        public bool HasFlag(WorkflowFileFlags flag)
        {
            return (this.Flags & flag) == flag;
        }

        public void SetFlag(WorkflowFileFlags flag, bool value)
        {
            this.Flags = value ? this.Flags | flag : this.Flags & ~flag;
        }

        public WorkflowFileData Clone()
        {
            return (WorkflowFileData)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>The name of the numbered file slot.</summary>
        public static string GetFileDataPropertyName(int index)
        {
            return GetFileDataPropertyName(index, SlotCount);
        }

        /// <summary>The name of the numbered file slot, of the first count ones.</summary>
        public static string GetFileDataPropertyName(int index, int count)
        {
            if (index < 0 || index >= Math.Min(count, SlotCount))
                throw WER.NewArgumentOutOfRangeException("index", index);
            return string.Format(PropertyNameFormat, index);
        }

        public virtual void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "Flags", (long)this.Flags);
            writer.WriteString(this.WorkflowPath ?? string.Empty);
            writer.WriteEndElement();
        }

        /// <summary>Reads the element the reader is on, if it is this one, and moves past it.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            this.ReadXml(reader, provider);
        }

        public virtual void ReadXml(XmlReader reader, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                return;
            this.Flags = (WorkflowFileFlags)XmlUtility.GetAttributeAsInt64(reader, "Flags");
            this.WorkflowPath = reader.ReadElementContentAsString();
        }

        /// <summary>The file data of the element the reader is on; null when it is on another one and allowMissing is set.</summary>
        public static WorkflowFileData ReadWorkflowFileData(XmlReader reader, Version version, IServiceProvider provider, bool allowMissing)
        {
            if (reader.Name != XmlElementName)
            {
                if (allowMissing)
                    return null;
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
            WorkflowFileData data = new WorkflowFileData();
            data.ReadXml(reader, provider);
            return data;
        }

        public override string ToString()
        {
            return this.WorkflowPath;
        }

        private static DependencyProperty Slot(int index)
        {
            return DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, index), typeof(WorkflowFileData), typeof(WorkflowFileData));
        }
    }
}
