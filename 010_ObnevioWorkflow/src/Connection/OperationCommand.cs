using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// A client's request to run an operation on the workflow server. A command whose operation
    /// waits for uploads is sent again with the same <see cref="OperationId"/> and the upload in
    /// <see cref="Upload"/>.
    /// </summary>
    [DataContract]
    public class OperationCommand : ParameterContainer
    {
        public OperationCommand()
        {
        }

        public OperationCommand(KnownOperation operation)
        {
            Operation = operation;
        }

        [DataMember]
        public KnownOperation Operation { get; set; }

        [DataMember]
        public Guid OperationId { get; set; }

        [DataMember]
        public MissingParameterData Upload { get; set; }
    }

    /// <summary>
    /// The server's answer to an <see cref="OperationCommand"/>.
    /// </summary>
    [DataContract]
    public class OperationResult
    {
        [DataMember]
        public Guid OperationId { get; set; }

        /// <summary>True once the operation ran; false while it waits for <see cref="PendingUploads"/>.</summary>
        [DataMember]
        public bool Executed { get; set; }

        [DataMember]
        public List<MissingParameterData> PendingUploads { get; set; }

        /// <summary>The download that the operation left for the client, if any.</summary>
        [DataMember]
        public Guid? PendingDownload { get; set; }

        public ParameterSet Results { get; set; }

        [DataMember]
        private List<string[]> Wire
        {
            get { return Results == null ? null : Results.ToWire(); }
            set
            {
                if (value != null)
                {
                    Results = new ParameterSet();
                    Results.FromWire(value);
                }
            }
        }

        public object Value
        {
            get { return Results == null ? null : Results.GetParameter<object>(WcfOperationResult.ValueName); }
        }
    }

    /// <summary>
    /// A downloaded item.
    /// </summary>
    [DataContract]
    public class TransferData
    {
        [DataMember]
        public KnownTransfer ItemType { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public byte[] Content { get; set; }
    }
}
