using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.ComponentModel
{
    public enum ParameterStyle
    {
        In,
        Out,
        InOut,
        Output = Out,
        Input = In,
        OutputRuntime = Out,
        InputVariable = In
    }

    /// <summary>A workflow (root activity) that declares parameters of its own.</summary>
    public interface IWorkflowUserParameters
    {
        WorkflowUserParameters UserDefinedParameters { get; }
    }

    /// <summary>A parameter of a workflow: a token and its values (token expressions).</summary>
    [Serializable]
    public class WorkflowUserParameter : IWorkflowParameter, ICloneable
    {
        public WorkflowUserParameter()
        {
        }

        /// <summary>The parameter as an activity designed it.</summary>
        public WorkflowUserParameter(IWorkflowParameter parameter)
        {
            this.TokenName = parameter.TokenName;
            this.Value.AddRange(parameter.Value ?? new string[0]);
            this.IsMultivalued = parameter.IsMultivalued;
            this.TokenTags = parameter.TokenTags;
            this.Style = parameter.Style;
            this.SourceNames = parameter.SourceNames ?? new string[0];
        }

        /// <summary>An input parameter that stands for the tokens of those names.</summary>
        public WorkflowUserParameter(string tokenName, string[] value, bool isMultivalued, TokenMetaTypes tokenTags, string[] sourceNames)
            : this(tokenName, value, isMultivalued, tokenTags, true)
        {
            this.SourceNames = sourceNames;
        }

        /// <summary>A parameter a starter passes in (isInput) or gets out (the invoke step's edit control gives false for an output).</summary>
        public WorkflowUserParameter(string tokenName, string[] value, bool isMultivalued, TokenMetaTypes tokenTags, bool isInput)
        {
            this.TokenName = tokenName;
            this.Value.AddRange(value);
            this.IsMultivalued = isMultivalued;
            this.TokenTags = tokenTags;
            this.Style = isInput ? ParameterStyle.In : ParameterStyle.Out;
        }

        public TokenMetaTypes TokenTags { get; set; }

        public string TokenName { get; set; }

        public List<string> Value { get; set; } = new List<string>();

        public bool IsMultivalued { get; set; }

        public ParameterStyle Style { get; set; }

        /// <summary>The names the parameter had before (the tokens it stands for).</summary>
        public string[] SourceNames { get; set; } = new string[0];

        string IProxyToken.Name
        {
            get { return this.TokenName; }
        }

        bool IProxyToken.GlobalToken
        {
            get { return false; }
        }

        TokenMetaTypes IProxyToken.MetaTypes
        {
            get { return this.TokenTags; }
        }

        string[] IWorkflowParameter.Value
        {
            get { return this.Value.ToArray(); }
        }

        public object Clone()
        {
            WorkflowUserParameter copy = (WorkflowUserParameter)this.MemberwiseClone();
            copy.Value = new List<string>(this.Value);
            copy.SourceNames = (string[])this.SourceNames.Clone();
            return copy;
        }

        public IWorkflowParameter Clone(string propertyName, object value)
        {
            WorkflowUserParameter copy = (WorkflowUserParameter)this.Clone();
            if (propertyName == "Value")
                copy.Value = new List<string>((string[])value);
            else if (propertyName == "TokenName")
                copy.TokenName = (string)value;
            return copy;
        }
    }

    [Serializable]
    public class WorkflowUserParameters : List<WorkflowUserParameter>
    {
        public enum PopulateStyle
        {
            /// <summary>The parameters of the style asked for, and those both in and out.</summary>
            ParameterOrGlobal
        }

        /// <summary>Adds the parameters of the style to the map under their token names; a later one replaces an earlier one of the same name.</summary>
        public void PopulateParameterMap(IDictionary<string, WorkflowUserParameter> map, ParameterStyle style, PopulateStyle populateStyle)
        {
            foreach (WorkflowUserParameter parameter in this)
            {
                if (parameter.Style == style || (populateStyle == PopulateStyle.ParameterOrGlobal && parameter.Style == ParameterStyle.InOut))
                    map[parameter.TokenName] = parameter;
            }
        }

        /// <summary>
        /// The parameters with their values as &lt;Parameters&gt;&lt;Parameter Name="" Type="Multivalued|Single"&gt;&lt;Value/&gt;...:
        /// one Value element per value (an array gives one each).
        /// </summary>
        /// <summary>
        /// Reads a document of CreateXmlDocument back: one item per parameter, its value the text
        /// of its Value (Single) or the list of them (Multivalued).
        /// </summary>
        public static void ParseXmlDocumentForDownload(string parametersXml, List<ServerDataItem> items)
        {
            foreach (XElement parameter in XElement.Parse(parametersXml).Elements("Parameter"))
            {
                string type = (string)parameter.Attribute("Type");
                List<string> values = parameter.Elements("Value").Select(value => value.Value).ToList();
                items.Add(new ServerDataItem
                {
                    Key = (string)parameter.Attribute("Name"),
                    Type = type,
                    Value = type == "Multivalued" ? (object)values : values.FirstOrDefault(),
                });
            }
        }

        /// <summary>
        /// Sets the token of each output parameter to the value an invoked instance gave it in its parameters
        /// document (CreateXmlDocument's form); a parameter the document lacks keeps its value.
        /// </summary>
        public static void SetOutputParameters(System.Workflow.ComponentModel.ActivityExecutionContext context, Obnevio.Workflow.Activities.ITokenService tokenService, WorkflowUserParameters parameters, string parametersXml)
        {
            if (parameters == null || string.IsNullOrEmpty(parametersXml))
                return;
            List<ServerDataItem> items = new List<ServerDataItem>();
            ParseXmlDocumentForDownload(parametersXml, items);
            foreach (WorkflowUserParameter parameter in parameters)
            {
                ServerDataItem item = items.Find(i => i.Key == parameter.TokenName);
                if (parameter.Style == ParameterStyle.Out && item != null)
                    tokenService.SetTokenValue(context.Activity, parameter.TokenName, item.Value);
            }
        }

        public static string CreateXmlDocument(IDictionary<string, WorkflowUserParameter> map, IDictionary<string, object> values)
        {
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    writer.WriteStartElement("Parameters");
                    foreach (WorkflowUserParameter parameter in map.Values)
                    {
                        writer.WriteStartElement("Parameter");
                        writer.WriteAttributeString("Name", parameter.TokenName);
                        writer.WriteAttributeString("Type", parameter.IsMultivalued ? "Multivalued" : "Single");
                        object value;
                        if (values.TryGetValue(parameter.TokenName, out value))
                        {
                            IEnumerable items = value is string ? null : value as IEnumerable;
                            foreach (object item in items ?? new[] { value })
                                writer.WriteElementString("Value", Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture));
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return text.ToString();
            }
        }
    }
}
