using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Obnevio.Serialization
{
    /// <summary>Progress of a reader or writer over a document whose element count is known beforehand.</summary>
    public interface IXmlProgress
    {
        int TotalNodeCount { get; set; }
    }

    /// <summary>The file a document comes from and the version it was written with.</summary>
    public interface IXmlFileInformation
    {
        string FilePath { get; set; }

        Version Version { get; set; }
    }

    /// <summary>An error met while reading a document; a fatal one means the document could not be loaded.</summary>
    public class SerializationError
    {
        public SerializationError(Exception error, bool? isFatal, int lineNumber, int linePosition)
        {
            this.Error = error;
            this.IsFatal = isFatal;
            this.LineNumber = lineNumber;
            this.LinePosition = linePosition;
        }

        public Exception Error { get; private set; }

        public bool? IsFatal { get; private set; }

        public int LineNumber { get; private set; }

        public int LinePosition { get; private set; }

        /// <summary>Appends one line for this error: where it happened and its message.</summary>
        public void GenerateErrorReport(StringBuilder report)
        {
            report.AppendFormat(CultureInfo.CurrentCulture, "({0},{1}) {2}{3}", this.LineNumber, this.LinePosition,
                this.IsFatal == true ? "Fatal: " : string.Empty, this.Error == null ? string.Empty : this.Error.Message);
            report.AppendLine();
        }
    }

    /// <summary>
    /// A text reader that collects the non-fatal errors of a load (XmlUtility.AddError) and reports
    /// each element it reads, for progress display.
    /// </summary>
    public class LfXmlTextReader : XmlTextReader, IXmlProgress
    {
        private readonly List<SerializationError> errors = new List<SerializationError>();
        private int totalNodeCount;

        public LfXmlTextReader(string url)
            : base(url)
        {
        }

        public LfXmlTextReader(TextReader reader)
            : base(reader)
        {
        }

        public IList<SerializationError> Errors
        {
            get { return this.errors; }
        }

        int IXmlProgress.TotalNodeCount
        {
            get { return this.totalNodeCount; }
            set
            {
                this.totalNodeCount = value;
                this.OnTotalCountChanged();
            }
        }

        public override bool Read()
        {
            bool read = base.Read();
            if (read && this.NodeType == XmlNodeType.Element)
                this.OnElementRead();
            return read;
        }

        protected virtual void OnTotalCountChanged()
        {
        }

        protected virtual void OnElementRead()
        {
        }
    }

    /// <summary>A text writer that reports each element it writes, for progress display.</summary>
    public class LfXmlTextWriter : XmlTextWriter, IXmlProgress
    {
        private int totalNodeCount;

        public LfXmlTextWriter(TextWriter writer)
            : base(writer)
        {
        }

        public LfXmlTextWriter(string filename, Encoding encoding)
            : base(filename, encoding)
        {
        }

        int IXmlProgress.TotalNodeCount
        {
            get { return this.totalNodeCount; }
            set
            {
                this.totalNodeCount = value;
                this.OnTotalCountChanged();
            }
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            base.WriteStartElement(prefix, localName, ns);
            this.OnElementWritten();
        }

        protected virtual void OnTotalCountChanged()
        {
        }

        protected virtual void OnElementWritten()
        {
        }
    }
}
