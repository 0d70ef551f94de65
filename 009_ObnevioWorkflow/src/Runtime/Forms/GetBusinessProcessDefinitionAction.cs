/*
 * Fetches one business process definition by id from the forms web service, parses the XML reply
 * and flattens it into a list of ObnevioFormAttributeData rows. The reply's Forms and Attributes
 * sections are first indexed by ID. Each Field element is then joined to its attribute definition
 * and form name, typed, and kept unless its type maps to Unknown. Every attribute id a Field names
 * is struck from a set seeded with all attribute ids, and the attributes left over are appended as
 * rows with blank field data. ExtractType reads the complex flag that the attribute step sets, so
 * attribute data must be read before the type.
 */
using FormSchemaFieldType = Obnevio.Workflow.Activities.Forms.FormFieldType;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Reads one business process's schema and flattens its fields, plus any attributes no field
    /// references, into ObnevioFormAttributeData rows.
    /// </summary>
    public class GetBusinessProcessDefinitionAction : FormActionBase
    {
        /// <summary>
        /// The process id fills the {0} slot of this relative path, for example
        /// "api/BusinessProcess/Listing/42".
        /// </summary>
        private const string APIPath = "api/BusinessProcess/Listing/{0}";

        public GetBusinessProcessDefinitionAction(WebServiceProperties webService)
            : base(webService)
        {
        }

        /// <summary>
        /// Returns an empty list when the reply has no Response element, no child named by its Type
        /// attribute, or no Fields element. In the last case even unused attributes are not
        /// emitted, because that loop sits inside the Fields check.
        /// </summary>
        public List<ObnevioFormAttributeData> RetrieveProcessFields(string processId)
        {
            List<ObnevioFormAttributeData> results = new List<ObnevioFormAttributeData>();

            using (HttpWebResponse response = this.GetResponse(string.Format(APIPath, processId)))
            {
                using (StreamReader readerStream = new StreamReader(response.GetResponseStream()))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With the resolver cleared, Load does not fetch external resources that the
                    // reply refers to.
                    xmlDoc.XmlResolver = null;
                    try
                    {
                        xmlDoc.Load(readerStream);
                    }
                    catch (XmlException ex)
                    {
                        // A parse error whose message mentions DOCTYPE becomes
                        // FormsServerNotConfiguredException carrying Host; any other XML error is
                        // rethrown unchanged.
                        if (ex.Message.Contains("DOCTYPE"))
                        {
                            throw new FormsServerNotConfiguredException(Host, ex);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    // Only a document element named Response is read; any other root yields an
                    // empty result.
                    XmlElement responseElement = xmlDoc["Response"];
                    if (responseElement != null)
                    {
                        string type = responseElement.GetAttribute("Type");

                        // The element to read is chosen by the Response's own Type attribute, so a
                        // reply with Type="X" is read from its X child.
                        XmlElement businessProcessElement = responseElement[type];
                        if (businessProcessElement != null)
                        {
                            Dictionary<string, string> formMap = RetrieveFormMap(businessProcessElement["Forms"]);
                            Dictionary<string, XmlElement> attributeMap = RetrieveAttributeMap(businessProcessElement["Attributes"]);
                            // Starts with every attribute id. ExtractAttribute removes each id a
                            // Field refers to, leaving the ids that become extra rows after the
                            // fields.
                            HashSet<string> unusedAttributeIds = new HashSet<string>(attributeMap.Keys);

                            XmlElement fieldsElement = businessProcessElement["Fields"];
                            if (fieldsElement != null)
                            {
                                // GetElementsByTagName matches Field elements at any depth below
                                // Fields, not only direct children, in document order.
                                XmlNodeList fieldElements = fieldsElement.GetElementsByTagName("Field");
                                foreach (XmlElement fieldElement in fieldElements)
                                {
                                    ObnevioFormAttributeData data = new ObnevioFormAttributeData();

                                    // Must run before ExtractType: it copies the attribute's name,
                                    // type, parent and flags, and a complex flag set here makes
                                    // ExtractType choose Complex whatever the field's own Type
                                    // says.
                                    ExtractAttribute(attributeMap, unusedAttributeIds, fieldElement, data);

                                    // extract the type
                                    ExtractType(data, fieldElement.GetAttribute("Type"));

                                    // End markers and unsupported types are all mapped to Unknown
                                    // and dropped. Their attribute ids have still been removed
                                    // from the unused set by ExtractAttribute above.
                                    if (data.FieldType != (int)FormSchemaFieldType.Unknown)
                                    {
                                        data.MemberPath = fieldElement.GetAttribute("MemberPath");
                                        data.FieldId = fieldElement.GetAttribute("FieldID");
                                        ExtractFormName(formMap, fieldElement, data);
                                        data.Label = fieldElement.GetAttribute("Label");
                                        data.ToolTip = fieldElement.GetAttribute("Tooltip");
                                        data.Position = XmlUtility.GetAttributeAsInt32(fieldElement, "Position", int.MaxValue);
                                        if (XmlUtility.GetAttributeAsBoolean(fieldElement, "IsValueUsed", false))
                                            data.Flags |= ObnevioFormAttributeData.ATTRIBUTE_IDENTIFIER;

                                        // Flags are only ever OR-ed in here, so ExtractChoices
                                        // adding the other-value flag and the primary-option flag
                                        // set next give the same result in either order.
                                        ExtractChoices(data, fieldElement);
                                        if (XmlUtility.GetAttributeAsBoolean(fieldElement, "HasPrimaryOption", false))
                                        {
                                            data.Flags |= ObnevioFormAttributeData.PRIMARY_ATTRIBUTE_IDENTIFIER;
                                        }

                                        results.Add(data);
                                    }
                                }

                                // Attributes that no Field named become rows too, and unlike field
                                // rows they are added even when their type maps to Unknown.
                                foreach (string unusedAttribute in unusedAttributeIds)
                                {
                                    ObnevioFormAttributeData data = new ObnevioFormAttributeData();
                                    data.AttributeId = unusedAttribute;
                                    XmlElement attributeDefinition;
                                    // The lookup always succeeds, since the set was seeded from
                                    // this map's keys and has only lost entries.
                                    if (attributeMap.TryGetValue(unusedAttribute, out attributeDefinition))
                                    {
                                        // fill in all the properties
                                        ReadObnevioFormAttributeDataFromElement(attributeMap, data, attributeDefinition);

                                        // extract the type
                                        ExtractType(data, data.AttributeType);

                                        // These rows have no field, form or choices, so the field
                                        // values are blanked and the attribute name stands in as
                                        // the label.
                                        data.FieldId = String.Empty;
                                        data.Label = data.AttributeName;
                                        data.ToolTip = String.Empty;
                                        data.Position = Int32.MaxValue;
                                        data.FormName = String.Empty;
                                        data.Choices = new string[] { };
                                        data.ChoiceValues = new string[] { };

                                        // FieldType has already been derived from the original
                                        // type above, so only the reported AttributeType changes
                                        // from checkbox to text.
                                        if (data.AttributeType == "checkbox")
                                        {
                                            data.AttributeType = "text";
                                        }

                                        results.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Leaves FormName untouched when the field's FormID is absent or names no entry in
        /// formMap.
        /// </summary>
        private static void ExtractFormName(Dictionary<string, string> formMap, XmlElement fieldElement, ObnevioFormAttributeData data)
        {
            string formId = fieldElement.GetAttribute("FormID");
            string formName;
            if (formMap.TryGetValue(formId, out formName))
            {
                data.FormName = formName;
            }
        }

        /// <summary>
        /// When the field's AttributeID matches no definition, only that id is copied, nothing else
        /// is filled and no id leaves the unused set. A second field naming the same attribute
        /// finds its id already removed, and Remove then does nothing.
        /// </summary>
        private static void ExtractAttribute(Dictionary<string, XmlElement> attributeMap, HashSet<String> unusedAttributes, XmlElement fieldsElement, ObnevioFormAttributeData data)
        {
            data.AttributeId = fieldsElement.GetAttribute("AttributeID");
            XmlElement attributeDefinition;
            if (attributeMap.TryGetValue(data.AttributeId, out attributeDefinition))
            {
                unusedAttributes.Remove(data.AttributeId);
                ReadObnevioFormAttributeDataFromElement(attributeMap, data, attributeDefinition);
            }
        }

        /// <summary>
        /// Shared by field rows and leftover attribute rows. Flags are OR-ed in and never cleared,
        /// and the parent-based flags are set only when the attribute names a Parent.
        /// </summary>
        private static void ReadObnevioFormAttributeDataFromElement(Dictionary<string, XmlElement> attributeMap, ObnevioFormAttributeData data, XmlElement attributeElement)
        {
            data.AttributeName = attributeElement.GetAttribute("Name");
            data.AttributeType = attributeElement.GetAttribute("Type");
            data.ParentCollectionId = attributeElement.GetAttribute("Parent");

            // VType is compared ignoring case, so "Complex" and "COMPLEX" both set the complex
            // flag.
            if (string.Equals(attributeElement.GetAttribute("VType"), "complex", StringComparison.OrdinalIgnoreCase))
            {
                data.Flags |= ObnevioFormAttributeData.COMPLEX_IDENTIFIER;
            }

            if (!String.IsNullOrEmpty(data.ParentCollectionId))
            {
                SetDataFlags(attributeMap, data);
            }
        }

        /// <summary>
        /// Chooses between REPEATING_IDENTIFIER and FORM_IDENTIFIER from the parent attribute. An
        /// unknown parent id gives FORM only. A parent typed table (any case) or collection (lower
        /// case only) also gives FORM only. Any other parent type gives REPEATING, plus FORM only
        /// when that parent itself has a non-empty Parent. For example, a parent of type "group"
        /// with Parent="7" gives both flags, and without a Parent it gives just REPEATING.
        /// </summary>
        private static void SetDataFlags(Dictionary<string, XmlElement> attributeMap, ObnevioFormAttributeData data)
        {
            // Set data's flags based on parent's attributes.
            XmlElement parentAttribute;
            bool topLevel = true; // initial value, should be overwritten, if the parent attribute was found.
            if (attributeMap.TryGetValue(data.ParentCollectionId, out parentAttribute))
            {
                // update flags depending on whether the parent attribute is part of a table.
                string parentAttributeType = parentAttribute.GetAttribute("Type");
                if (!String.Equals(parentAttributeType, "table", StringComparison.OrdinalIgnoreCase) &&
                    !String.Equals(parentAttributeType, "collection"))
                {
                    // maybe something is part of a repeating something that's not actually in a formal "table".
                    topLevel = !String.IsNullOrEmpty(parentAttribute.GetAttribute("Parent"));
                    data.Flags |= ObnevioFormAttributeData.REPEATING_IDENTIFIER;
                }
            }

            if (topLevel)
            {
                data.Flags |= ObnevioFormAttributeData.FORM_IDENTIFIER;
            }
        }

        /// <summary>
        /// Indexes Attribute elements found at any depth by their ID. A repeated ID keeps the later
        /// element, and a missing ID is stored under the empty string.
        /// </summary>
        private Dictionary<string, XmlElement> RetrieveAttributeMap(XmlElement attributesElement)
        {
            Dictionary<string, XmlElement> attributeMap = new Dictionary<string, XmlElement>();
            if (attributesElement != null)
            {
                XmlNodeList attributeElements = attributesElement.GetElementsByTagName("Attribute");
                foreach (XmlElement attributeElement in attributeElements)
                {
                    string id = attributeElement.GetAttribute("ID");
                    attributeMap[id] = attributeElement;
                }
            }
            return attributeMap;
        }

        /// <summary>
        /// Maps form ID to a display name, using Title when Name is empty. A form with neither maps
        /// to the empty string, and a repeated ID keeps the later form.
        /// </summary>
        private Dictionary<string, string> RetrieveFormMap(XmlElement formsElement)
        {
            var formMap = new Dictionary<string, string>();
            if (formsElement != null)
            {
                XmlNodeList formElements = formsElement.GetElementsByTagName("Form");
                foreach (XmlElement formElement in formElements)
                {
                    string title = formElement.GetAttribute("Title");
                    string name = formElement.GetAttribute("Name");
                    string id = formElement.GetAttribute("ID");
                    if (String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(title))
                        name = title;
                    formMap[id] = name;
                }
            }

            return formMap;
        }

        /// <summary>
        /// Builds Choices and ChoiceValues as parallel arrays of equal length, where index i in one
        /// matches index i in the other. Without a Choices element both are left as they were, and
        /// IsOtherAllowed has no effect.
        /// </summary>
        private void ExtractChoices(ObnevioFormAttributeData data, XmlElement fieldElement)
        {
            bool isOtherAllowed = XmlUtility.GetAttributeAsBoolean(fieldElement, "IsOtherAllowed", false);
            string otherChoice = fieldElement.GetAttribute("OtherChoice");
            XmlElement choicesElement = fieldElement["Choices"];
            if (choicesElement != null)
            {
                List<string> tempChoice = new List<string>();
                List<string> tempChoiceValues = new List<string>();

                XmlNodeList choiceElements = choicesElement.GetElementsByTagName("Choice");
                foreach (XmlElement choiceElement in choiceElements)
                {
                    string label = choiceElement.GetAttribute("Label");
                    string value = choiceElement.GetAttribute("Value");
                    // A choice with no Value uses its label made into an XML-name-safe token by
                    // EscapeXmlName.
                    if (String.IsNullOrEmpty(value))
                    {
                        value = EscapeXmlName(label);
                    }
                    tempChoice.Add(label);
                    tempChoiceValues.Add(value);
                }

                // The other option goes last in both arrays, with the same text as label and
                // value; an absent OtherChoice adds an empty entry to each.
                if (isOtherAllowed)
                {
                    data.Flags |= ObnevioFormAttributeData.ALLOWS_OTHER_VALUE_IDENTIFIER;
                    tempChoice.Add(otherChoice);
                    tempChoiceValues.Add(otherChoice);
                }

                data.Choices = tempChoice.ToArray();
                data.ChoiceValues = tempChoiceValues.ToArray();
            }
        }

        /// <summary>
        /// Returns empty for null or empty input. Otherwise each character not allowed in an NCName
        /// becomes '_', and "V_" is prepended when the first character cannot start one. The first
        /// character is still kept after that prefix, so "9 lives" becomes "V_9_lives".
        /// </summary>
        private static string EscapeXmlName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            StringBuilder result = new StringBuilder(name.Length);
            if (!XmlConvert.IsStartNCNameChar(name[0]))
            {
                // must be a letter, _ or :. add a prefix
                result.Append("V_");
            }

            foreach (char c in name)
            {
                result.Append(XmlConvert.IsNCNameChar(c) ? c : '_');
            }
            return result.ToString();
        }

        /// <summary>
        /// The order of the checks matters: an end marker is Unknown even for a complex attribute,
        /// and the complex flag wins over every listed type name.
        /// </summary>
        private void ExtractType(ObnevioFormAttributeData field, string fieldType)
        {
            if (fieldType.EndsWith("-end"))
            {
                field.FieldType = (int)FormSchemaFieldType.Unknown;
                return;
            }

            if ((field.Flags & ObnevioFormAttributeData.COMPLEX_IDENTIFIER) == ObnevioFormAttributeData.COMPLEX_IDENTIFIER)
            {
                field.FieldType = (int)FormSchemaFieldType.Complex;
                return;
            }

            // Only names listed here are mapped. Any unknown type name falls to Unknown and is
            // dropped by the caller.
            field.FieldType = (int)FormSchemaFieldType.Text;
            // Names are matched exactly, so "Text" or "NUMBER" fall to the default and become
            // Unknown.
            switch (fieldType)
            {
                case "text":
                case "longtext":
                    field.FieldType = (int)FormSchemaFieldType.Text;
                    break;
                case "number":
                    field.FieldType = (int)FormSchemaFieldType.Number;
                    break;
                case "date":
                    field.FieldType = (int)FormSchemaFieldType.Date;
                    break;
                case "time":
                    field.FieldType = (int)FormSchemaFieldType.Time;
                    break;
                case "select":
                    field.FieldType = (int)FormSchemaFieldType.Select;
                    break;
                case "checkbox":
                    field.FieldType = (int)FormSchemaFieldType.Checkbox;
                    break;
                case "address":
                    field.FieldType = (int)FormSchemaFieldType.Address;
                    break;
                case "doc":
                    field.FieldType = (int)FormSchemaFieldType.Document;
                    break;
                case "radio":
                    field.FieldType = (int)FormSchemaFieldType.Radio;
                    break;
                case "email":
                    field.FieldType = (int)FormSchemaFieldType.Email;
                    break;
                case "currency":
                    field.FieldType = (int)FormSchemaFieldType.Currency;
                    break;
                case "collection":
                    field.FieldType = (int)FormSchemaFieldType.Collection;
                    break;
                case "table":
                    field.FieldType = (int)FormSchemaFieldType.Table;
                    break;
                case "signature":
                    field.FieldType = (int)FormSchemaFieldType.Signature;
                    break;
                case "richtext":
                    field.FieldType = (int)FormSchemaFieldType.RichText;
                    break;
                case "geolocation-end":
                case "collection-end":
                case "table-end":
                case "custom":
                case "pagebreak":
                case "section":
                    field.FieldType = (int)FormSchemaFieldType.Unknown;
                    break;
                default:
                    field.FieldType = (int)FormSchemaFieldType.Unknown;
                    break;
            }
        }
    }
}
