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
    public class WorkflowUserParameter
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
        }

        public WorkflowUserParameter(string tokenName, string[] value, bool isMultivalued, TokenMetaTypes tokenTags, bool isOutput)
        {
            this.TokenName = tokenName;
            this.Value.AddRange(value);
            this.IsMultivalued = isMultivalued;
            this.TokenTags = tokenTags;
            this.Style = isOutput ? ParameterStyle.Out : ParameterStyle.In;
        }

        public TokenMetaTypes TokenTags { get; set; }

        public string TokenName { get; set; }

        public List<string> Value { get; set; } = new List<string>();

        public bool IsMultivalued { get; set; }

        public ParameterStyle Style { get; set; }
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
