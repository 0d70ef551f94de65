using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A parameter that a published workflow takes, as the server reads it from the workflow's source
    /// (<see cref="PublishedWorkflow.GetAllParameters"/>).
    /// </summary>
    public class PublishedWorkflowParameter
    {
        /// <summary>Whether a starter passes the parameter in or gets it out.</summary>
        public enum ParameterStyle
        {
            Input,
            Output,
        }

        internal PublishedWorkflowParameter(WorkflowParameterData data)
        {
            this.TokenName = data.TokenName;
            this.SourceNames = new List<string>(data.SourceNames ?? new string[0]);
            this.IsMultivalued = data.IsMultivalued;
            this.TokenTags = data.TokenTags;
            // A parameter both in and out is offered as an input.
            this.Style = data.Style is Obnevio.Workflow.ComponentModel.ParameterStyle && (Obnevio.Workflow.ComponentModel.ParameterStyle)data.Style == Obnevio.Workflow.ComponentModel.ParameterStyle.Out
                ? ParameterStyle.Output
                : ParameterStyle.Input;
        }

        public string TokenName { get; private set; }

        /// <summary>The names the parameter had before.</summary>
        public List<string> SourceNames { get; private set; }

        public bool IsMultivalued { get; private set; }

        /// <summary>The token's meta types, as the names of TokenMetaTypes members.</summary>
        public string TokenTags { get; private set; }

        public ParameterStyle Style { get; private set; }
    }
}
