using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Defines the types of options for Workflow definitions.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum WorkflowOptionType
    {
        /// <summary>
        /// The type of options describes the behavior of Workflow Server globally.
        /// </summary>
        [EnumMember]
        Server = 0,

        /// <summary>
        /// The type of options describes the behavior of Workflow Server for a specific Workflow.
        /// </summary>
        [EnumMember]
        Workflow = 1,

        /// <summary>
        /// The type of options describes the behavior of subscribing repositories.
        /// </summary>
        [EnumMember]
        SubscriberRepository = 2
    }
}
