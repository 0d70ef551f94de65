/*
 * Exceptions for distributed processing activities that carry a string error code. The code comes
 * from a service fault's detail or is set directly, and it survives binary serialization through a
 * named entry written in GetObjectData and read back in the serialization constructor.
 */
using System;
using System.ServiceModel;
using Obnevio.DistributedProcessing.Common;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    [Serializable]
    public class DPSException : ActivityException
    {
        /// <summary>
        /// Null unless it was filled from a fault, the setter or deserialization.
        /// </summary>
        private string errorCode;

        public DPSException()
        {
        }

        /// <summary>
        /// Uses the fault detail's message and keeps the whole fault as the inner exception, so the
        /// fault and its Detail must be non-null.
        /// </summary>
        public DPSException(FaultException<DpsFault> fault)
            : base(fault.Detail.Message, fault)
        {
            this.errorCode = fault.Detail.ErrorCode.ToString();
        }

        public DPSException(string message)
            : base(message)
        {

        }

        public DPSException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        public DPSException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            // The key must match the one GetObjectData writes, or GetValue throws on
            // deserialization.
            this.errorCode = info.GetValue("DPSErrorCode", typeof(string)) as string;
        }

        public string ErrorCode
        {
            get
            {
                return this.errorCode;
            }
            set
            {
                this.errorCode = value;
            }
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("DPSErrorCode", errorCode);
        }
    }

    [Serializable]
    public sealed class DPSEndpointNotFoundException : DPSException
    {
        public DPSEndpointNotFoundException()
        {
        }

        public DPSEndpointNotFoundException(string message)
            : base(message)
        {
        }

        public DPSEndpointNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The base constructor restores the error code.
        /// </summary>
        public DPSEndpointNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
