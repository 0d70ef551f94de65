using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.Activities.LookupUser.Runtime
{
    /// <summary>
    /// Contains information about the results of using the LookupTrustee SDK function.
    /// </summary>
    [Serializable]
    public class LookupTrusteeTaskResult : Obnevio.Workflow.ComponentModel.ITaskOptionsSerialize
    {
        public const string XmlElementName = "LookupTrusteeTaskResult";
        private LookupTrustee firstUser = null;
        private LookupTrustee secondUser = null;

        private string resultFile;
        private int resultCount = 0;

        private List<string> warnings = new List<string>();

        /// <summary>
        /// Specifies the <see cref="LookupTrustee"/> object for the first User, as defined
        /// by the <see cref="TrusteePickOptions"/>.
        /// </summary>
        public LookupTrustee FirstUser
        {
            get { return firstUser; }
            set { firstUser = value; }
        }

        /// <summary>
        /// Specifies the <see cref="LookupTrustee"/> object for the round robin user, as defined
        /// by the <see cref="TrusteePickOptions"/>
        /// </summary>
        public LookupTrustee RoundRobinUser
        {
            get { return secondUser; }
            set { secondUser = value; }
        }

        /// <summary>
        /// Specifies the file that contains the result of the Lookup User function.
        /// You must delete this file when you are done using this information to conserve disk space.
        /// </summary>
        public string ResultFile
        {
            get { return resultFile; }
            set { resultFile = value; }
        }

        /// <summary>
        /// Specifies the number of users that are in the result file using the Lookup User function.
        /// </summary>
        public int ResultCount
        {
            get { return resultCount; }
            set { resultCount = value; }
        }

        /// <summary>
        /// Specifies the warnings that the Lookup User function encountered while looking up users.
        /// </summary>
        public List<string> Warnings
        {
            get { return warnings; }
        }

        /// <inheritdoc/>
        public string ElementName
        {
            get { return XmlElementName; }
        }

        #region ITaskOptionsSerialize Members

        /// <inheritdoc/>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            // The element order written here (FirstUser, RoundRobinUser, ResultFile, ResultCount,
            // Warnings) is the exact order ReadXml consumes by position. Changing one method means
            // changing the other.
            writer.WriteStartElement(XmlElementName);
            // The user wrappers are always written, and left empty when the user is null. This
            // lets ReadXml tell absence apart through IsEmptyElement.
            writer.WriteStartElement("FirstUser");
            if (firstUser != null)
            {
                firstUser.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("RoundRobinUser");
            if (secondUser != null)
            {
                secondUser.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteElementString("ResultFile", resultFile);
            XmlUtility.WriteElementString(writer, "ResultCount", resultCount);
            writer.WriteStartElement("Warnings");
            foreach (string warning in warnings)
            {
                writer.WriteElementString("Add", warning);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <inheritdoc/>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already sit on the LookupTrusteeTaskResult start tag. On any other
            // node nothing is read and the reader does not move.
            if (reader.Name == XmlElementName)
            {
                // This moves onto the FirstUser wrapper. Its emptiness has to be captured before
                // the next Read moves past it.
                reader.Read();
                bool isEmpty = reader.IsEmptyElement;
                // For an empty wrapper this Read has already consumed it whole. For a non-empty
                // one it steps into the content, and ReadEndElement then closes the wrapper.
                reader.Read();
                if (!isEmpty)
                {
                    firstUser = new LookupTrustee();
                    firstUser.ReadXml(reader, null, provider);
                    reader.ReadEndElement();
                }
                isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    secondUser = new LookupTrustee();
                    secondUser.ReadXml(reader, null, provider);
                    reader.ReadEndElement();
                }
                // ResultFile and ResultCount carry no name check, so they must directly follow the
                // RoundRobinUser wrapper.
                resultFile = reader.ReadElementContentAsString();
                resultCount = reader.ReadElementContentAsInt();

                isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    // This reads each Add element in turn and appends it to the existing list. It
                    // stops once the reader reaches the Warnings end tag or a node that is not an
                    // element.
                    do
                    {
                        warnings.Add(reader.ReadElementContentAsString());
                    } while (reader.Name != "Warnings" && reader.NodeType == XmlNodeType.Element);
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
        }

        #endregion
    }
}
