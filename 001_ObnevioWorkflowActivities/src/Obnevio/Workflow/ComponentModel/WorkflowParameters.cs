using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A parameter of a workflow being designed: the token it gives the workflow (its name), its
    /// default values (token expressions), whether starters pass it in, get it out or both, and the
    /// names it had before. As a token (IProxyToken) it is named after the activity that gives it,
    /// with its tags as meta types.
    /// </summary>
    public interface IWorkflowParameter : IProxyToken
    {
        string TokenName { get; }

        string[] Value { get; }

        bool IsMultivalued { get; }

        ParameterStyle Style { get; }

        TokenMetaTypes TokenTags { get; }

        string[] SourceNames { get; }

        /// <summary>A copy whose property of that name (Value or TokenName) holds the value given.</summary>
        IWorkflowParameter Clone(string propertyName, object value);
    }

    /// <summary>A workflow root that declares parameters.</summary>
    public interface IParameterizedWorkflow
    {
        ParameterCollection Parameters { get; set; }
    }

    [Serializable]
    public class WorkflowParameter : IWorkflowParameter, ICloneable
    {
        public WorkflowParameter()
        {
        }

        /// <summary>An input parameter that stands for the tokens of those names (as the invoke step's edit control takes it from the server).</summary>
        public WorkflowParameter(string tokenName, string[] value, bool isMultivalued, TokenMetaTypes tokenTags, string[] sourceNames)
            : this(tokenName, value, isMultivalued, tokenTags, true)
        {
            this.SourceNames = sourceNames;
        }

        /// <summary>A parameter a starter passes in (isInput) or gets out (the invoke step's edit control gives false for an output).</summary>
        public WorkflowParameter(string tokenName, string[] value, bool isMultivalued, TokenMetaTypes tokenTags, bool isInput)
        {
            this.TokenName = tokenName;
            this.Value = value;
            this.IsMultivalued = isMultivalued;
            this.TokenTags = tokenTags;
            this.Style = isInput ? ParameterStyle.In : ParameterStyle.Out;
        }

        public string Name
        {
            get { return this.TokenName; }
        }

        public string TokenName { get; set; }

        public string[] Value { get; set; } = new string[0];

        public bool IsMultivalued { get; set; }

        public ParameterStyle Style { get; set; }

        public TokenMetaTypes TokenTags { get; set; }

        public string[] SourceNames { get; set; } = new string[0];

        bool IProxyToken.GlobalToken
        {
            get { return false; }
        }

        TokenMetaTypes IProxyToken.MetaTypes
        {
            get { return this.TokenTags; }
        }

        public object Clone()
        {
            WorkflowParameter copy = (WorkflowParameter)this.MemberwiseClone();
            copy.Value = (string[])this.Value.Clone();
            copy.SourceNames = (string[])this.SourceNames.Clone();
            return copy;
        }

        public IWorkflowParameter Clone(string propertyName, object value)
        {
            WorkflowParameter copy = (WorkflowParameter)this.Clone();
            if (propertyName == "Value")
                copy.Value = (string[])value;
            else if (propertyName == "TokenName")
                copy.TokenName = (string)value;
            return copy;
        }
    }

    /// <summary>The arguments of a workflow that an activity invokes, by the side they go to.</summary>
    public static class WorkflowParameterExtensions
    {
        /// <summary>
        /// The parameters a starter passes in (In, InOut). A placeholder (one not given any value) is
        /// kept with includePlaceholders; an edge-case placeholder (one whose values are all blank)
        /// with includeEdgeCasePlaceholders.
        /// </summary>
        public static ReadOnlyCollection<IWorkflowParameter> ExtractInputParameters(this ReadOnlyCollection<IWorkflowParameter> parameters, bool includePlaceholders, bool includeEdgeCasePlaceholders)
        {
            return parameters.Where(p => (p.Style == ParameterStyle.In || p.Style == ParameterStyle.InOut)
                && (includePlaceholders || (p.Value != null && p.Value.Length > 0))
                && (includeEdgeCasePlaceholders || p.Value == null || p.Value.Length == 0 || p.Value.Any(v => !string.IsNullOrWhiteSpace(v)))).ToList().AsReadOnly();
        }

        /// <summary>The parameters a starter gets out (Out): the tokens the invoking activity gives them.</summary>
        public static ReadOnlyCollection<IWorkflowParameter> ExtractOutputParameters(this ReadOnlyCollection<IWorkflowParameter> parameters)
        {
            return parameters.Where(p => p.Style == ParameterStyle.Out).ToList().AsReadOnly();
        }
    }

    /// <summary>
    /// The parameters of a workflow, and whether the workflow sets its output parameters through
    /// their tokens. In the workflow file they stand in the root activity's element in the form the
    /// server reads (WfxParser).
    /// </summary>
    public class ParameterCollection : ReadOnlyCollection<IWorkflowParameter>
    {
        private const string XmlElement = "Parameters";

        public ParameterCollection(IEnumerable<IWorkflowParameter> parameters, bool setOutputValuesViaTokens)
            : base(parameters.ToList())
        {
            this.SetOutputValuesViaTokens = setOutputValuesViaTokens;
        }

        public bool SetOutputValuesViaTokens { get; private set; }

        /// <summary>Whether a starter passes any parameter in: one of style In (with includeIn) or InOut (with includeInOut).</summary>
        public bool HasInputParameters(bool includeIn, bool includeInOut)
        {
            return this.Any(p => (includeIn && p.Style == ParameterStyle.In) || (includeInOut && p.Style == ParameterStyle.InOut));
        }

        internal static bool IsXmlElement(XmlReader reader)
        {
            return reader.Name == XmlElement;
        }

        internal static ParameterCollection ReadXml(XmlReader reader)
        {
            bool viaTokens = reader.GetAttribute("SetOutputValuesViaTokens") == "true";
            return new ParameterCollection(ParameterSerializer.ReadParameters(reader, XmlElement), viaTokens);
        }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlElement);
            writer.WriteAttributeString("SetOutputValuesViaTokens", this.SetOutputValuesViaTokens ? "true" : "false");
            ParameterSerializer.WriteParameterElements(writer, this);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Reads and writes a list of parameters as the element elementName holding one Parameter
    /// element each (the form of the workflow file's root, which the server reads).
    /// </summary>
    public static class ParameterSerializer
    {
        public static ReadOnlyCollection<IWorkflowParameter> ReadParameters(XmlReader reader, string elementName)
        {
            var parameters = new List<IWorkflowParameter>();
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement(elementName);
            while (!empty && reader.MoveToContent() == XmlNodeType.Element)
            {
                var parameter = new WorkflowParameter
                {
                    TokenName = reader.GetAttribute("Name"),
                    IsMultivalued = reader.GetAttribute("Type") == "Multivalued",
                    Style = (ParameterStyle)Enum.Parse(typeof(ParameterStyle), reader.GetAttribute("Style") ?? "In"),
                    TokenTags = (TokenMetaTypes)Enum.Parse(typeof(TokenMetaTypes), reader.GetAttribute("TokenTags") ?? "None"),
                };
                var values = new List<string>();
                var sourceNames = new List<string>();
                bool emptyParameter = reader.IsEmptyElement;
                reader.ReadStartElement();
                while (!emptyParameter && reader.MoveToContent() == XmlNodeType.Element)
                    (reader.Name == "SourceName" ? sourceNames : values).Add(reader.ReadElementContentAsString());
                if (!emptyParameter)
                    reader.ReadEndElement();
                parameter.Value = values.ToArray();
                parameter.SourceNames = sourceNames.ToArray();
                parameters.Add(parameter);
            }
            if (!empty)
                reader.ReadEndElement();
            return parameters.AsReadOnly();
        }

        public static void WriteParameters(XmlWriter writer, IEnumerable<IWorkflowParameter> parameters, string elementName)
        {
            if (parameters == null)
                return;
            writer.WriteStartElement(elementName);
            WriteParameterElements(writer, parameters);
            writer.WriteEndElement();
        }

        internal static void WriteParameterElements(XmlWriter writer, IEnumerable<IWorkflowParameter> parameters)
        {
            foreach (IWorkflowParameter parameter in parameters)
            {
                writer.WriteStartElement("Parameter");
                writer.WriteAttributeString("Name", parameter.TokenName);
                writer.WriteAttributeString("Type", parameter.IsMultivalued ? "Multivalued" : "Single");
                writer.WriteAttributeString("Style", parameter.Style.ToString());
                writer.WriteAttributeString("TokenTags", parameter.TokenTags.ToString());
                foreach (string value in parameter.Value ?? new string[0])
                    writer.WriteElementString("Value", value);
                foreach (string name in parameter.SourceNames ?? new string[0])
                    writer.WriteElementString("SourceName", name);
                writer.WriteEndElement();
            }
        }
    }
}
