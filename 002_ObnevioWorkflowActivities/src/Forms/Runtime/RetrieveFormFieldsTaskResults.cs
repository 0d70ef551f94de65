using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    /// <summary>
    /// Object containing the result of the RetrieveFormFields Task
    /// </summary>
    [Serializable()]
    public class RetrieveFormFieldsTaskResults : ILfSerializable
    {
        /// <summary>
        /// Xml element name
        /// </summary>
        public const string XmlElementName = "RetrieveFormFieldsTaskResults";

        /// <summary>
        /// Xml element name
        /// </summary>
        public const string XmlElementFieldData = "FieldData";
        private string submissionId;
        private string formName;

        /// <summary>
        /// Xml element for FormName
        /// </summary>
        public const string XmlAttributeFormName = "FormName";

        /// <summary>
        /// Xml element for SubmissionID
        /// </summary>
        public const string XmlAttributeSubmission = "Submission";

        /// <summary>
        /// Xml element name for SystemTokens
        /// </summary>
        public const string XmlElementSystemTokens = "SystemTokens";

        /// <summary>
        /// Xml element name for token Initiator
        /// </summary>
        public const string XmlAttributeInitiator = "Initiator";

        /// <summary>
        /// Xml element name for token Status
        /// </summary>
        public const string XmlAttributeStatus = "Status";

        /// <summary>
        /// Xml element name for token Action
        /// </summary>
        public const string XmlAttributeAction = "Action";

        /// <summary>
        /// Xml element name for token Comment
        /// </summary>
        public const string XmlAttributeComment = "Comment";

        /// <summary>
        /// Xml element name for token Submitter
        /// </summary>
        public const string XmlAttributeSubmitter = "Submitter";

        /// <summary>
        /// Xml element name for token CreationDate
        /// </summary>
        public const string XmlAttributeCreationDate = "CreationDate";

        /// <summary>
        /// Xml element name for token StartDate
        /// </summary>
        public const string XmlAttributeStartDate = "StartDate";

        /// <summary>
        /// Xml element name for token BPTimeZone
        /// </summary>
        public const string XmlAttributeTimeZone = "BPTimeZone";
        private string intitiator;
        private string action;
        private string comment;
        private string submitter;
        private string creationDate;
        private string startDate;
        private string bptimeZone;

        private List<FormAttributeValueResult> results = new List<FormAttributeValueResult>();

        #region Properties
        /// <summary>
        /// String that contains the Initiator
        /// </summary>
        public string Initiator { get { return intitiator; } set { intitiator = value; } }

        /// <summary>
        /// String that contains the Action
        /// </summary>
        public string Action { get { return action; } set { action = value; } }

        /// <summary>
        /// String that contains the Comment
        /// </summary>
        public string Comment { get { return comment; } set { comment = value; } }

        /// <summary>
        /// String that contains the Submitter
        /// </summary>
        public string Submitter { get { return submitter; } set { submitter = value; } }

        /// <summary>
        /// String that contains the CreationDate
        /// </summary>
        public string CreationDate { get { return creationDate; } set { creationDate = value; } }

        /// <summary>
        /// String that contains the StartDate
        /// </summary>
        public string StartDate { get { return startDate; } set { startDate = value; } }

        /// <summary>
        /// String that contains the FormName
        /// </summary>
        public string FormName { get { return formName; } set { formName = value; } }

        /// <summary>
        /// String that contains the submissionID
        /// </summary>
        public string Submission { get { return submissionId; } set { submissionId = value; } }

        /// <summary>
        /// Object containing a list of the results
        /// </summary>
        public List<FormAttributeValueResult> Results { get { return results; } set { results = value; } }

        /// <summary>
        /// String that Contains the TimeZone
        /// </summary>
        public string BPTimeZone { get { return bptimeZone; } set { bptimeZone = value; } }
        #endregion
        #region ILfSerializable Members

        /// <summary>
        /// Read from Xml
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read while the reader is still on the start tag. A missing
                // attribute leaves the field null.
                this.formName = reader.GetAttribute(XmlAttributeFormName);
                this.submissionId = reader.GetAttribute(XmlAttributeSubmission);
                reader.ReadStartElement(XmlElementName);

                // SystemTokens is optional when reading. If it is absent, the token fields keep
                // their previous values and the reader moves straight to the field list.
                if (reader.Name == XmlElementSystemTokens)
                {
                    this.Initiator = reader.GetAttribute(XmlAttributeInitiator);
                    this.creationDate = reader.GetAttribute(XmlAttributeCreationDate);
                    this.comment = reader.GetAttribute(XmlAttributeComment);
                    this.action = reader.GetAttribute(XmlAttributeAction);
                    this.submitter = reader.GetAttribute(XmlAttributeSubmitter);
                    this.startDate = reader.GetAttribute(XmlAttributeStartDate);
                    this.bptimeZone = reader.GetAttribute(XmlAttributeTimeZone);
                    // Consumes the SystemTokens element, which holds only attributes and no child
                    // content.
                    XmlUtility.ReadEmptyElement(reader, XmlElementSystemTokens);
                }

                // The list replaces Results entirely instead of being appended to it.
                this.results = XmlUtility.ReadList<FormAttributeValueResult>(reader, RetrieveFormFieldsTaskResults.XmlElementFieldData, version,provider);

                reader.ReadEndElement();
                return;
            }

            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        /// <summary>
        /// Write To Xml
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Submission is written before FormName here, but the reader looks them up by name, so
            // attribute order does not matter.
            writer.WriteAttributeString(XmlAttributeSubmission, this.submissionId);
            writer.WriteAttributeString(XmlAttributeFormName, this.formName);
            // SystemTokens is always written, even when every token value is null, so a write
            // followed by a read always restores the tokens.
            writer.WriteStartElement(XmlElementSystemTokens);
            writer.WriteAttributeString(XmlAttributeInitiator, this.Initiator);
            writer.WriteAttributeString(XmlAttributeCreationDate, this.creationDate);
            writer.WriteAttributeString(XmlAttributeComment, this.comment);
            writer.WriteAttributeString(XmlAttributeAction, this.action);
            writer.WriteAttributeString(XmlAttributeSubmitter, this.submitter);
            writer.WriteAttributeString(XmlAttributeStartDate, this.startDate);
            writer.WriteAttributeString(XmlAttributeTimeZone, this.bptimeZone);
            writer.WriteEndElement();
            // The field list has to come after SystemTokens, because ReadXml checks for
            // SystemTokens first and then reads the list.
            XmlUtility.WriteList<FormAttributeValueResult>(writer, results, XmlElementFieldData,provider);
            writer.WriteEndElement();
        }

        #endregion
    }
}
