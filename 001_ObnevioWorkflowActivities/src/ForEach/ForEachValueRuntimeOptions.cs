using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Runtime Options for ForEachValueActivityProxy.
    /// </summary>
    [Serializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class ForEachValueRuntimeOptions
    {
        /// <summary>
        /// Starts empty; the setter replaces the list reference instead of copying it.
        /// </summary>
        private List<object> values = new List<object>();

        /// <summary>
        /// Initializes a new instance of the <c>ForEachValueRuntimeOptions</c> class.
        /// </summary>
        public ForEachValueRuntimeOptions() { }

        /// <summary>
        /// Gets or sets the collection of values to iterate over.
        /// </summary>
        public List<object> Values
        {
            get { return values; }
            set { values = value; }
        }
    }
}
