using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Options for the ForEachValueProxy.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class ForEachValueProxyOptions
    {
        /// <summary>
        /// Starts as an empty list so a default-constructed instance never yields null until the
        /// setter assigns one.
        /// </summary>
        private List<string> unresolvedValues = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <c>ForEachValueProxyOptions</c> class.
        /// </summary>
        public ForEachValueProxyOptions() { }
        /// <summary>
        /// Initializes a new instance of the <c>ForEachValueProxyOptions</c> class.
        /// </summary>
        /// <param name="values">Collection of values to be iterated over.</param>
        public ForEachValueProxyOptions(IEnumerable<string> values)
        {
            // Values are copied into the list, so later changes to the source sequence are not
            // seen; a null sequence throws.
            this.unresolvedValues.AddRange(values);
        }

        /// <summary>
        /// A collection of values that are iterated over.
        /// </summary>
        public List<string> UnresolvedValues
        {
            get { return unresolvedValues; }
            set { unresolvedValues = value; }
        }
    }
}
