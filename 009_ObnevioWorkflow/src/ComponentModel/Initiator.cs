using System;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The user who started a workflow instance, as the root activity of the instance keeps it.
    /// </summary>
    [Serializable]
    public class Initiator
    {
        public static readonly DependencyProperty InitiatorProperty =
            DependencyProperty.RegisterAttached("Initiator", typeof(Initiator), typeof(Initiator));

        public Initiator()
        {
        }

        public Initiator(string name, string sid)
        {
            this.Name = name;
            this.SID = sid;
        }

        public string Name { get; set; }

        public string SID { get; set; }

        public string Email { get; set; }
    }
}
