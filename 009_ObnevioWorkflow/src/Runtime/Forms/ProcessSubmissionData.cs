/*
 * Data contract named ProcessSubmission that carries the submitted attribute values together with
 * the submitter's details for serialization.
 */
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Runtime.Forms
{
    [DataContract(Name = "ProcessSubmission")]
    public class ProcessSubmissionData
    {
        public ProcessSubmissionData()
        {
        }

        [DataMember]
        public SubmissionAttributeData[] SubmissionAttributeData { get; set; }

        [DataMember]
        public ExternalSubmitterData Submitter { get; set; }

    }
}
