using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// How an instance reports its end to whoever started it: Method "Workflow" (a queue of the
    /// invoking instance at Address), "Web"/"WebService" (a request to Address) or a handler type name.
    /// </summary>
    [Serializable]
    public class InstanceCallbackInformation
    {
        public static readonly DependencyProperty InstanceCallbackProperty = DependencyProperty.RegisterAttached("InstanceCallback", typeof(InstanceCallbackInformation), typeof(InstanceCallbackInformation));

        /// <summary>True on the root once an End Workflow activity ended the invoking (parent) workflow.</summary>
        public static readonly DependencyProperty EndedParentProperty = DependencyProperty.RegisterAttached("EndedParent", typeof(bool), typeof(InstanceCallbackInformation));

        public string Method { get; set; } = "Workflow";

        public string Address { get; set; }

        public int WorkflowId { get; set; }

        public Guid InvokingInstanceId { get; set; }

        public string ActivityName { get; set; }

        public string QueueName { get; set; }

        public string Data { get; set; }

        public Dictionary<string, string> CustomHeaders { get; set; }

        public bool UseDefaultAuthentication { get; set; }

        public string AuthHeaderValue { get; set; }

        public string UserName { get; set; }

        /// <summary>The cipher of the salt's text followed by the password.</summary>
        public string Password { get; set; }

        public int Salt { get; set; }
    }
}
