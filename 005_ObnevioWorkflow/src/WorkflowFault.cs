using System;
using System.ComponentModel;

using System.ServiceModel;

using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Both attributes are needed: [Serializable] covers binary or runtime serialization, while
    /// [DataContract] decides what is sent in service faults.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WorkflowFault : IExtensibleDataObject
    {
        /// <summary>
        /// Private fields are marked as data members so the contract serializer writes them
        /// directly, without going through the properties.
        /// </summary>
        [DataMember]
        private WorkflowError error;

        [DataMember]
        private FaultCode faultCode;

        /// <summary>
        /// Hold my data.
        /// </summary>
        [NonSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtensionDataObject theData;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WorkflowFault()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkflowFault(WorkflowError error, FaultCode faultCode)
        {
            this.error = error;
            this.faultCode = faultCode;
        }

        /// <summary>
        /// Gets/Sets the extension data
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public ExtensionDataObject ExtensionData
        {
            // The data contract serializer stores members it does not recognise here and writes
            // them back out, so a round trip through an older contract keeps newer data.
            get { return theData; }
            set { theData = value; }
        }

        /// <summary>
        /// Gets/Sets the faultCode
        /// </summary>
        public FaultCode FaultCode
        {
            get { return faultCode; }
            set { faultCode = value; }
        }

        /// <summary>
        /// Generates a FaultException of type WorkflowFault.
        /// </summary>
        public FaultException<WorkflowFault> Generate()
        {
            // Throws NullReferenceException when no error has been set, because the fault reason
            // is taken from the error's message. The whole fault travels as the exception's
            // detail.
            return new FaultException<WorkflowFault>(this, error.Message);
        }

        /// <summary>
        /// Gets/Sets the error description
        /// </summary>
        public WorkflowError Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Returns no fault for the given code.
        /// </summary>
        public static WorkflowFault GenerateFault(FaultCode code)
        {
            return null;
        }

    }
}
