using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Obnevio.Workflow.ComponentModel.Parser
{
    /// <summary>
    /// The parser of a workflow's designer source (.wfx) that a publish carries
    /// (WorkflowPublisherContext.Parser): reads the source as XML, without loading its activities.
    /// The workflow's parameters stand in the root activity's element as
    /// &lt;Parameters&gt;&lt;Parameter Name="token" Type="Single|Multivalued" Style="In|Out|InOut" TokenTags="None"&gt;
    /// &lt;Value&gt;default&lt;/Value&gt;...&lt;SourceName&gt;name&lt;/SourceName&gt;...&lt;/Parameter&gt;&lt;/Parameters&gt;
    /// (Name, Type and Value as in the instances' parameter documents, WorkflowUserParameters).
    /// </summary>
    public class WfxParser
    {
        private readonly XElement root;

        private WfxParser(XElement root)
        {
            this.root = root;
        }

        public static WfxParser CreateFromSource(string source)
        {
            if (string.IsNullOrEmpty(source))
                throw new ArgumentNullException(nameof(source));
            return new WfxParser(XElement.Parse(source));
        }

        /// <summary>The parameters the workflow declares, in the order of its source.</summary>
        public IEnumerable<Parameter> GetParameters()
        {
            XElement parameters = this.root.Element("Parameters");
            return parameters == null ? Enumerable.Empty<Parameter>() : parameters.Elements("Parameter").Select(element => new Parameter(element));
        }
    }

    /// <summary>A parameter of a workflow as its source declares it.</summary>
    public class Parameter
    {
        private readonly XElement element;

        internal Parameter(XElement element)
        {
            this.element = element;
            this.TokenName = (string)element.Attribute("Name");
            this.IsMultivalued = string.Equals((string)element.Attribute("Type"), "Multivalued", StringComparison.OrdinalIgnoreCase);
            string style = (string)element.Attribute("Style");
            this.Style = style == null ? ParameterStyle.In : (ParameterStyle)Enum.Parse(typeof(ParameterStyle), style, true);
            string tags = (string)element.Attribute("TokenTags");
            this.TokenTags = tags == null ? TokenMetaTypes.None : (TokenMetaTypes)Enum.Parse(typeof(TokenMetaTypes), tags, true);
        }

        public string TokenName { get; }

        public bool IsMultivalued { get; }

        public ParameterStyle Style { get; }

        public TokenMetaTypes TokenTags { get; }

        /// <summary>The default values (token expressions).</summary>
        public IEnumerable<string> GetValues()
        {
            return this.element.Elements("Value").Select(value => value.Value);
        }

        /// <summary>The names the parameter had before (the tokens it stands for).</summary>
        public IEnumerable<string> GetSourceNames()
        {
            return this.element.Elements("SourceName").Select(name => name.Value);
        }
    }
}
