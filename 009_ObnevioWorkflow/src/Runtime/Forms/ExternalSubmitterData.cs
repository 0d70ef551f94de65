/*
 * Data contract for an external submitter, serialized under the contract name ExternalSubmitter.
 */
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Runtime.Forms
{
    [DataContract( Name = "ExternalSubmitter" )]
    public class ExternalSubmitterData
    {
        [DataMember]
        public string SID { get; set; }

        /// <summary>
        /// Email is left out of serialized output when null, unlike SID and FullName, which are
        /// always written.
        /// </summary>
        [DataMember( EmitDefaultValue = false )]
        public string Email { get; set; }

        [DataMember]
        public string FullName { get; set; }
    }
}
