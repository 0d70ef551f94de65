using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// A request for an item to download from the workflow server: its kind and its parameters.
    /// </summary>
    [DataContract]
    public class ItemData : ParameterContainer
    {
        public ItemData()
        {
        }

        public ItemData(KnownTransfer itemType)
        {
            ItemType = itemType;
        }

        [DataMember]
        public KnownTransfer ItemType { get; set; }

        /// <summary>
        /// The transfer that a pending download of an operation was stored under.
        /// </summary>
        [DataMember]
        public Guid TransferId { get; set; }
    }
}
