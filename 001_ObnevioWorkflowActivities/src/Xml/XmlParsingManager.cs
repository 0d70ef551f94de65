using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Obnevio.Workflow.Activities.Json;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Xml
{

    /// <summary>
    /// An XML Parsing Manger
    /// </summary>
    public class XmlParsingManager
    {
        private XmlNamespaceManager instanceNamespaceManager;
        private XmlNamespaceOptions instanceNamespaceOptions;
        private XPathNavigator instanceXmlNavigator;

        /// <summary>
        /// Validates that given XML can be parsed.
        /// <param name="xmlContent">The XML string.</param>
        /// <param name="error">The error message if the XML string is invalid</param>
        /// <returns>True if the XML string is valid</returns> 
        /// </summary>
        public static bool ValidateParsingXml(string xmlContent, out string error)
        {
            // Null, empty and whitespace-only input fail with EmptyContent before any parsing.
            if (string.IsNullOrWhiteSpace(xmlContent))
            {
                error = ActivityWarnings.EmptyContent;
                return false;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps LoadXml from fetching external entities or DTDs named in
                // the XML.
                doc.XmlResolver = null;
                doc.LoadXml(xmlContent);
                error = String.Empty;
                return true;
            }
            catch (Exception e)
            {
                // The rejected XML is attached to the exception so the logged error carries it.
                e.Data["InputXML"] = xmlContent;
                WfLog.HandleActivityError(e);
                error = e.Message;
                return false;
            }
        }


        /// <summary>
        /// Validates that given XPath can be parsed.
        /// <param name="xPathExp">The XPath string.</param>
        /// <param name="error">The error message if the XPath string is invalid</param>
        /// <returns>True if the XPath string is valid</returns> 
        /// </summary>
        public static bool ValidateParsingXPathExpression(string xPathExp,out string error)
        {
            // Compile checks syntax only; namespace prefixes are not resolved here, so an unknown
            // prefix passes this check.
            if (string.IsNullOrWhiteSpace(xPathExp))
            {
                error = ActivityWarnings.EmptyContent;
                return false;
            }
            try
            {
                XPathExpression.Compile(xPathExp);
                error = string.Empty;
                return true;
            }
            catch (Exception e)
            {
                e.Data["JPathExpression"] = xPathExp;
                WfLog.HandleActivityError(e);
                error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Parse the xml given the parsing options
        /// </summary>
        /// <param name="xml">The xml string to parse</param>
        /// <param name="parsingOptions">The parsing options for xpath field.</param>
        /// <returns>The xml parsing results</returns>
        public XmlParsingResults ParseXml(string xml, XmlParsingOptions parsingOptions, XmlNamespaceOptions namespaceOptions = null)
        {
            // Always returns a result with non-null Values; errors are reported in Error rather
            // than thrown.
            XmlParsingResults result = new XmlParsingResults();

            try
            {
                // A blank expression yields an empty result with no error.
                if (!String.IsNullOrWhiteSpace(parsingOptions.XPathExpression))
                {
                    // These represent the local instances created
					
                    XPathNavigator localNavigator = instanceXmlNavigator;
                    // Instance state from SetXml or SetNamespaceOptions takes precedence; only
                    // missing pieces are built for this call.
                    XmlNamespaceManager localManager = instanceNamespaceManager;
                    
                    // If the locals are null, then we create instances for this parse only.
                    // This provides a way for the stateless client to call the parse, without having to 
                    // worry about state.  Note that if the user provides a different set of namespaceOptions 
                    // to parse, then that takes precedence.
                    if (localNavigator == null)
                    {
                        localNavigator = CreateNewNavigator(xml, parsingOptions, namespaceOptions);
                    }
                    if (localManager == null)
                    {
                        // If the XML failed to load, both navigators are null and this returns
                        // null.
                        localManager = GetNamespaceManager(namespaceOptions ?? instanceNamespaceOptions, localNavigator ?? instanceXmlNavigator);
                    }
                    result = ParseXml(parsingOptions, localNavigator, localManager);
                }
            }
            catch (ArgumentException ae)
            {
                WfLog.HandleActivityError(ae);
                result.Error = ActivityWarnings.ReadXml_InvalidXPathExpression;
            }
            catch (XPathException xe)
            {
                WfLog.HandleActivityError(xe);
                result.Error = ActivityWarnings.ReadXml_InvalidXPathExpression;
            }
            catch (Exception e)
            {
                WfLog.HandleActivityError(e);
                Tuple<ParsingResult, object> jPathResult = JsonParsingManager.ValidateParsingJson(xml);
                // When the input does parse as JSON, the error suggests JSON instead of reporting
                // the XML failure.
                result.Error = (jPathResult.Item1 != default(ParsingResult) ? ActivityWarnings.TryJSON : String.Format(ActivityWarnings.ReadXml_UnableToReadXml, e.Message));
            }
            if (result.Values == null)
            {
                result.Values = new string[0];
            }
            return result;
        }

        /// <summary>
        /// Parse the xml given the parsing options.  This function uses this instance's class members to parse.
        /// </summary>
        /// <param name="parsingOptions">The parsing options for xpath field.</param>
        /// <returns>The xml parsing results</returns>
        public XmlParsingResults ParseXml(XmlParsingOptions parsingOptions)
        {
            return ParseXml(parsingOptions, instanceXmlNavigator, instanceNamespaceManager);
        }

        /// <summary>
        /// Sets the namespace options for this parsing manager instance.
        /// </summary>
        public void SetNamespaceOptions(XmlNamespaceOptions namespaceOptions)
        {
            // The manager is rebuilt against the current navigator; it stays null until SetXml has
            // supplied one.
            this.instanceNamespaceOptions = namespaceOptions;
            this.instanceNamespaceManager = GetNamespaceManager(namespaceOptions, instanceXmlNavigator);
        }

        /// <summary>
        /// Sets the xml document for this parsing manager instance.
        /// </summary>
        /// <param name="xml">The Xml string that we are going to be parsing.</param>
        /// <param name="parsingOptions">The parsing options associated with this string.</param>
        public void SetXml(string xml, XmlParsingOptions parsingOptions)
        {
            // Namespace options passed here are ignored; only the instance options decide whether
            // default namespaces are cleared.
            this.instanceXmlNavigator = CreateNewNavigator(xml, parsingOptions, null);
            // Rebuilt because a namespace manager is tied to the NameTable of the navigator it was
            // created for.
            this.instanceNamespaceManager = GetNamespaceManager(instanceNamespaceOptions, instanceXmlNavigator);
        }

        /// <summary>
        /// Creates a new xml navigator.
        /// </summary>
        private XPathNavigator CreateNewNavigator(string xml, XmlParsingOptions parsingOptions, XmlNamespaceOptions namespaceOptions)
        {
            // Explicit options take precedence over the instance options.
            XmlNamespaceOptions options = namespaceOptions ?? instanceNamespaceOptions;
            if (options != null && options.ClearDefaultNamespaces)
            {
                // Clearing default namespaces lets unprefixed XPath names match elements that
                // declared xmlns="...".
                xml = RemoveDefaultNameSpaces(xml);
            }
            try
            {
                using (StringReader sr = new StringReader(xml))
                {
                    // DTDs are ignored rather than processed, so input containing a DOCTYPE still
                    // loads.
                    XmlReader xreader = XmlReader.Create(sr, new XmlReaderSettings() { DtdProcessing = System.Xml.DtdProcessing.Ignore });
                    XPathDocument doc = new XPathDocument(xreader);
                    return doc.CreateNavigator();
                }
            }
            catch (Exception ex)
            {
                string message = String.Format(ActivityWarnings.ReadXml_UnableToReadXml, ex.Message);
                // Load errors are rethrown with the formatted message; ParseXml's general catch
                // reports them.
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Gets the xml namespace manager based on the namespace options, and navigator.
        /// </summary>
        private XmlNamespaceManager GetNamespaceManager(XmlNamespaceOptions namespaceOptions, XPathNavigator navigator)
        {
            // Null means no prefixes, so XPath is evaluated without a namespace context.
            if (namespaceOptions == null || navigator == null || navigator.NameTable == null)
                return null;
            XmlNamespaceManager result = new System.Xml.XmlNamespaceManager(navigator.NameTable);

            // Add the namespaces
            if (namespaceOptions != null && namespaceOptions.Namespaces.Count > 0)
            {
                foreach (XmlNamespace ns in namespaceOptions.Namespaces)
                {
                    // Duplicate prefixes are redefined rather than rejected.
                    result.AddNamespace(ns.NamespacePrefix, ns.NamespaceValue);
                }
            }
            return result;
        }

        /// <summary>
        /// Parse an xml file with the given options.  If the namespace manager is null, then we will 
        /// fall back on the instance used in this parsing manager.
        /// </summary>
        /// <param name="parsingOptions">Object containing the xpath string to search for</param>
        /// <param name="navigator">Xpath navigator used for parsing</param>
        /// <param name="namespaceManager">The xpath namespace manager used for parsing</param>
        private XmlParsingResults ParseXml(XmlParsingOptions parsingOptions, XPathNavigator navigator, XmlNamespaceManager namespaceManager)
        {
            XmlParsingResults result = new XmlParsingResults();

            // Need to do this to satisfy the compiler.  Which allows us to
            // set a function default to a class member
            XmlNamespaceManager localManager = namespaceManager ?? instanceNamespaceManager;

            // Gets all elements specified by the xpath expression. This is much faster than 
            // going through all the elements.
            object xpath = localManager == null ? navigator.Evaluate(parsingOptions.XPathExpression) : navigator.Evaluate(parsingOptions.XPathExpression, localManager);

            // Node-set expressions yield one value per node, in document order; the string value
            // of an element includes all its descendant text.
            if (xpath is XPathNodeIterator)
            {
                XPathNodeIterator iterator = xpath as XPathNodeIterator;
                List<string> values = new List<string>();
                while (iterator.MoveNext())
                {
                    values.Add(iterator.Current.Value);
                }
                result.Values = values.ToArray();
            }
            else
            {
                // Scalar expressions such as count() or boolean() yield a single value, e.g.
                // count(//a) with three matches gives "3".
                result.Values = new string[] { Convert.ToString(xpath) };
            } 

            return result;
        }

        /// <summary>
        /// Idea from http://stackoverflow.com/questions/3538635/csharp-xpathnavigator-move-to-identical-tagids/3539015#3539015
        /// </summary>
        private string RemoveDefaultNameSpaces(string xml)
        {
            // Empties every default namespace declaration, e.g. <r xmlns="urn:x"> becomes <r
            // xmlns="">; prefixed declarations are left untouched.
            return Regex.Replace(xml, @"(<[^>]*?)(xmlns=""[^""]+"")([^>]*?>)", @"$1xmlns=""""$3");
        }
    }

    /// <summary>
    /// Serializable result of one XPath expression: its values, any error, and the options that
    /// produced it.
    /// </summary>
    public class XmlParsingResults : Obnevio.Serialization.ILfSerializable
    {
        public const string XmlElementName = "ParsingResults";
        private const string XmlValueElementName = "Value";
        private const string XmlErrorElementName = "Error";
        private const string XmlItemNameAttributeName = "ItemName";

        string itemName;
        string[] values;
        string error;
        private XmlParsingOptions parsingOptions = new XmlParsingOptions();

        public string ItemName
        {
            get
            {
                return itemName;
            }
            set
            {
                itemName = value;
            }
        }

        public string[] Values
        {
            get
            {
                return values;
            }
            set
            {
                values = value;
            }
        }

        public string Error
        {
            get
            {
                return error;
            }
            set
            {
                error = value;
            }
        }

        public XmlParsingOptions ParsingOptions
        {
            get
            {
                return parsingOptions;
            }
            set
            {
                parsingOptions = value;
            }
        }

        public bool HasError
        {
            get
            {
                // An empty string counts as no error.
                return !String.IsNullOrEmpty(Error);
            }
        }

        /// <summary>
        /// Expects the reader on a ParsingResults element; for any other element the item is left
        /// with no values and no error.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            List<string> values = new List<string>();
            this.Error = null;
            if (reader.Name == XmlElementName)
            {
                ItemName = Obnevio.Serialization.XmlUtility.GetAttributeAsString(reader, XmlItemNameAttributeName, String.Empty);
                if (reader.IsEmptyElement)
                {
                    Obnevio.Serialization.XmlUtility.ReadEmptyElement(reader);
                }
                else
                {
                    reader.Read();
                    // Values must come before Error and then the parsing options, matching the
                    // order WriteXml emits.
                    while (reader.Name == XmlValueElementName)
                    {
                        values.Add(reader.ReadElementContentAsString() ?? string.Empty);
                    }
                    if (reader.Name == XmlErrorElementName)
                    {
                        Error = reader.ReadElementContentAsString();
                    }
                    parsingOptions.ReadXml(reader, version, provider);
                    reader.ReadEndElement();
                }
            }
            Values = values.ToArray();
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            if (ItemName != null)
            {
                writer.WriteAttributeString(XmlItemNameAttributeName, ItemName);
            }
            if (Values != null)
            {
                foreach (string s in Values)
                {
                    writer.WriteElementString(XmlValueElementName, s);
                }
            }
            if (Error != null)
            {
                writer.WriteElementString(XmlErrorElementName, Error);
            }
            // Options are always written, so the reader can always read them back after Values and
            // Error.
            parsingOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
