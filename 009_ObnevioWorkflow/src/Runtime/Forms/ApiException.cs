using System.Runtime.Serialization;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Model used for XML response of the Workflow API Error.
    /// </summary>    
    [DataContract( Name = "exception" )]
    public class ApiException
    {
        /// <summary>
        /// HTTP Status code.
        /// </summary>        
        [DataMember( Order = 0, Name = "status" )]
        public int Status { get; set; }

        /// <summary>
        /// Error details.
        /// </summary>        
        [DataMember( Order = 1, Name = "detail" )]
        public string Detail { get; set; }
    }
}
