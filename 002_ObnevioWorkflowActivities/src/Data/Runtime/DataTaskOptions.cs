/*
 * Carries what a data task needs to run a query: command type, data source, criteria, optional
 * update columns, result-set size, timeout options and output file paths. WriteXml and ReadXml
 * serialize it as one element whose children appear in a fixed order. The reader depends on that
 * order and treats the update columns, result-set size, additional-results path and query options
 * as optional.
 */
using System.Xml;
using Obnevio.Project.Data;
using System;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Data.Runtime
{
    public class DataTaskOptions : ITaskOptionsSerialize, IExternalProcessOptions
    {
        /// <summary>
        /// This value tells the serializer what XmlElement this object parses.
        /// </summary>
        public const string XmlElementTag = "DataTaskOptions";
        /// <summary>
        /// Written as the Version attribute; ReadXml does not read it back.
        /// </summary>
        private const byte XmlVersion = 0x00;

        #region ITaskOptionsSerialize Members

        public string ElementName
        {
            get { return XmlElementTag; }
        }

        public DataQueryType CommandType
        {
            get;
            set;
        }

        public string ResultPath
        {
            get;
            set;
        }

        public string AdditionalResultPath
        {
            get;
            set;
        }

        /// <summary>
        /// Lets external-process code set the storage location, which is the same value as
        /// ResultPath.
        /// </summary>
        string IExternalProcessOptions.StoragePath
        {
            get
            {
                return this.ResultPath;
            }
            set
            {
                this.ResultPath = value;
            }
        }

        public SourceInformation SourceInfo
        {
            get;
            set;
        }

        public Criteria Criteria
        {
            get;
            set;
        }

        public ResultSetSize ResultSetSize
        {
            get;
            set;
        }

        /// <summary>
        /// A second set of criteria, passed only to the update command as the columns to set.
        /// </summary>
        public Criteria UpdateColumns
        {
            get;
            set;
        }

        public QueryOptionsData QueryOptions
        {
            get;
            set;
        }
        #endregion

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementTag);
            XmlUtility.WriteAttributeString(writer, "Version", XmlVersion);
            // Written as the enum name, which ReadXml parses back with GetAttributeAsEnum.
            writer.WriteAttributeString("Command", CommandType.ToString());
            writer.WriteElementString("ResultPath", ResultPath);
            // SourceInfo and Criteria are written unconditionally, so both must be set before
            // serializing.
            SourceInfo.WriteXml(writer, provider);
            Criteria.WriteXml(writer, provider);
            if (UpdateColumns != null)
            {
                writer.WriteStartElement("UpdateColumns");
                UpdateColumns.WriteXml(writer, provider);
                writer.WriteEndElement();
            }
            if (ResultSetSize != null)
            {
                ResultSetSize.WriteXml(writer, provider);
            }

            // Always written, as an empty element when no path is set.
            writer.WriteElementString("AdditionalResultsPath", AdditionalResultPath);
            if (QueryOptions != null)
            {
                QueryOptions.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementTag)
            {
                CommandType = XmlUtility.GetAttributeAsEnum<DataQueryType>(reader, "Command");
                // Moves past the start tag to the ResultPath element, which must come first.
                reader.Read();
                ResultPath = reader.ReadElementContentAsString();
                SourceInfo = new SourceInformation();
                SourceInfo.ReadXml(reader, null, provider);
                Criteria = new Criteria();
                Criteria.ReadXml(reader, null, provider);
                // Each optional child is recognized by name at the reader's current position, so
                // the children must stay in the order WriteXml emits them.
                if (reader.Name == "UpdateColumns")
                {
                    reader.Read();
                    UpdateColumns = new Criteria();
                    UpdateColumns.ReadXml(reader, null, provider);
                    // UpdateColumns is a wrapper element around a Criteria element, so its end tag
                    // is consumed here.
                    reader.ReadEndElement();
                }
                if (reader.Name == "ResultSetSize")
                {
                    ResultSetSize = new ResultSetSize();
                    ResultSetSize.ReadXml(reader, null, provider);
                }
                if (reader.Name == "AdditionalResultsPath")
                {
                    AdditionalResultPath = reader.ReadElementContentAsString();
                }
                if (reader.Name == QueryOptionsData.XmlElementName)
                {
                    QueryOptions = new QueryOptionsData();
                    QueryOptions.ReadXml(reader, null, provider);
                }
                // Consumes the DataTaskOptions end tag. If the reader is not on a DataTaskOptions
                // element, nothing is read and all properties stay as they were.
                reader.ReadEndElement();
            }
        }
    }
}
