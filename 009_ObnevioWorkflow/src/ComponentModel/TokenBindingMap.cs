using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The tokens of a workflow that stand for a bound value, by token name: the binding path
    /// each one reads (for example "Loop1_Name" reads "Loop1.CurrentItem[Name]"). The map is kept
    /// on the workflow's root activity.
    /// </summary>
    [Serializable]
    public class TokenBindingMap : Dictionary<string, string>
    {
        public static readonly DependencyProperty TokenBindingMapProperty =
            DependencyProperty.RegisterAttached("TokenBindingMap", typeof(TokenBindingMap), typeof(TokenBindingMap));

        public TokenBindingMap()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected TokenBindingMap(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.IsUpdated = info.GetBoolean("IsUpdated");
        }

        /// <summary>Set once the bindings of a newer version of the workflow were merged in.</summary>
        public bool IsUpdated { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("IsUpdated", this.IsUpdated);
        }
    }
}
