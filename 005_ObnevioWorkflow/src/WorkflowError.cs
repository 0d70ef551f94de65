/*
 * Holds the details of a failed workflow operation as a data contract: message, trace, help link,
 * numeric error code, exception type name and description, each exposed through a plain get/set
 * property with no validation.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Both attributes are needed: [Serializable] serializes every field except those marked
    /// NonSerialized, while the data contract serializer writes only the fields marked DataMember.
    /// </summary>
    [Serializable]
    [DataContract] public class WorkflowError : IExtensibleDataObject
	{
        [DataMember] private string errorMessage;
        [DataMember] private string trace;
        [DataMember] private string helpLink;
        [DataMember] private int errorNumber;
        [DataMember] private string exceptionType;
        [DataMember] private string description;
        public WorkflowError() { }

        public string Message
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        public string Trace
        {
            get { return trace; }
            set { trace = value; }
        }

        public string HelpLink
        {
            get { return helpLink; }
            set { helpLink = value; }
        }


        public int ErrorNumber
        {
            get { return errorNumber; }
            set { errorNumber = value; }
        }

        public string ExceptionType
        {
            get { return exceptionType; }
            set { exceptionType = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Keeps members from an incoming contract that this class does not declare, so they can be
        /// written back out; binary and XML serialization both skip it.
        /// </summary>
        [NonSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtensionDataObject theData;
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public ExtensionDataObject ExtensionData
        {
            get { return theData; }
            set { theData = value; }
        }
    }
}
