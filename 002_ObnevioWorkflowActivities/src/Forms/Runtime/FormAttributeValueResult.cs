/*
 * Carries one form attribute's posted values as a string array, together with the attribute name
 * and a field type, and moves them between XML and a workflow token service. ReadXml and WriteXml
 * are mirror images that use the same element and attribute name constants, so XML written by one
 * can be read back by the other. SetTokenValue chooses a conversion by the stored Type. Checkbox
 * entries are parsed as small XML fragments into per-choice boolean lists and checked-value lists.
 * Date and time strings are reformatted for a culture, document strings are loaded into bookmark
 * collections, and other values pass through, reduced to their first element when the attribute is
 * not repeatable.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    [Serializable]
    public class FormAttributeValueResult : ILfSerializable
    {
        /// <summary>
        /// These names are shared by ReadXml and WriteXml, so renaming one changes the XML format
        /// and stops previously written data from being read.
        /// </summary>
        public const string XmlElementName = "AttributeValue";
        public const string XmlElementValues = "Values";
        public const string XmlElementValue = "Value";

        public const string XmlAttributeAttributeName = "AttributeName";
        public const string XmlAttributeTypeName = "Type";
        public const string XmlAttributeId = "Id";

        public FormAttributeValueResult()
        {
            // Value starts as an empty array rather than null, so an instance filled only partly
            // by ReadXml, or never filled, can still be enumerated by SetCheckboxToken, which
            // loops over Value with no null check.
            Value = new string[0];
        }

        /// <summary>
        /// The array reference is stored as given. A Checkbox result built with a null array would
        /// throw as soon as SetCheckboxToken enumerates Value.
        /// </summary>
        public FormAttributeValueResult(string attributeName, string[] value, FormFieldType type)
        {
            AttributeName = attributeName;
            Value = value;
            Type = type;
        }

        public FormFieldType Type { get; set; }

        public string AttributeName { get; set; }

        public string[] Value { get; set; }

        /// <summary>
        /// The reader must be positioned on the AttributeValue start element. The attributes are
        /// read before ReadStartElement because that call moves the reader past the start tag. A
        /// missing Type attribute falls back to FormFieldType.Text. Any other element name is
        /// passed to ThrowUnexpectedElementError and nothing is assigned.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                AttributeName = reader.GetAttribute(XmlAttributeAttributeName);
                Type = XmlUtility.GetAttributeAsEnum<FormFieldType>(reader, XmlAttributeTypeName, FormFieldType.Text);

                reader.ReadStartElement(XmlElementName);
                // The Values list is read through XmlUtility and turned into an array.
                // ReadEndElement then consumes the closing AttributeValue tag, so the reader ends
                // just after this element.
                this.Value = XmlUtility.ReadStringList(reader, XmlElementValues, version, provider).ToArray();
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the same shape that ReadXml expects: an AttributeValue element with AttributeName
        /// and Type attributes, and a Values list in which each string becomes a Value element.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeAttributeName, AttributeName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTypeName, Type);

            XmlUtility.WriteStringList(writer, Value, XmlElementValues, XmlElementValue, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The branch is chosen by this result's own Type, not by attributeInfo.FieldType. Each
        /// non-checkbox branch writes one token named AttributeName, while the checkbox branch can
        /// write several tokens.
        /// </summary>
        internal void SetTokenValue(ITokenService tokenService, ActivityExecutionContext executionContext, FormAttributeInfo attributeInfo)
        {
            switch (this.Type)
            {
                case FormFieldType.Checkbox:
                    this.SetCheckboxToken(tokenService, executionContext, attributeInfo);
                    break;
                case FormFieldType.Time:
                    {
                        // A time value becomes a culture-formatted string. A non-repeatable
                        // attribute with at least one value gets a single string, and otherwise
                        // the whole list is stored, including an empty list when there were no
                        // values.
                        List<string> parsedTimes = ParseTimeToken(this.Value, true);
                        object tokenValue = parsedTimes;
                        if (!attributeInfo.IsRepeatable && parsedTimes.Count > 0)
                        {
                            tokenValue = parsedTimes[0];
                        }
                        tokenService.SetTokenValue(executionContext.Activity, AttributeName, tokenValue);
                        break;
                    }
                case FormFieldType.Date:
                    {
                        // Dates are reformatted using the current culture. Whether the combined
                        // date-and-time format is tried first depends on
                        // attributeInfo.HasPrimaryOptionSet. The first-element rule is the same as
                        // in the time branch.
                        List<string> parsedDates = ParseDateToken(this.Value, attributeInfo.HasPrimaryOptionSet, true);
                        object tokenValue = parsedDates;
                        if (!attributeInfo.IsRepeatable && parsedDates.Count > 0)
                        {
                            tokenValue = parsedDates[0];
                        }
                        tokenService.SetTokenValue(executionContext.Activity, AttributeName, tokenValue);
                    }
                    break;
                case FormFieldType.Document:
                    {
                        // Each non-empty string is loaded as FileBookmarkCollection XML. An empty
                        // or null string still adds an empty collection, so position n in the
                        // token list matches position n in Value. A null or empty Value is passed
                        // through unchanged.
                        object tokenValue = this.Value;
                        if (this.Value != null && this.Value.Length > 0)
                        {
                            List<FileBookmarkCollection> fileBookmarkCollections = new List<FileBookmarkCollection>();
                            foreach (string s in this.Value)
                            {
                                FileBookmarkCollection fileBookmarkCollection = new FileBookmarkCollection();
                                if (!string.IsNullOrEmpty(s))
                                {
                                    fileBookmarkCollection.LoadXml(s, "FileBookmarkCollection", null, null, false);
                                    tokenValue = fileBookmarkCollection;
                                }
                                fileBookmarkCollections.Add(fileBookmarkCollection);
                            }
                            tokenValue = fileBookmarkCollections;
                        }
                        tokenService.SetTokenValue(executionContext.Activity, AttributeName, tokenValue);
                    }
                    break;
                default:
                    {
                        // For example, Value {"a","b"} on a non-repeatable attribute stores "a",
                        // while on a repeatable attribute it stores the whole array. A null or
                        // empty Value is stored as it is.
                        object tokenValue = this.Value;
                        if (!attributeInfo.IsRepeatable && this.Value != null && this.Value.Length > 0)
                        {
                            tokenValue = this.Value[0];
                        }
                        tokenService.SetTokenValue(executionContext.Activity, AttributeName, tokenValue);
                    }
                    break;
            }


        }

        /// <summary>
        /// Returns exactly one output string per input, in the same order. Inputs are always parsed
        /// with the invariant culture, and the output culture is current or invariant depending on
        /// convertToCurrentCulture. Empty or unparseable inputs are copied through verbatim, and
        /// null input gives an empty list.
        /// </summary>
        internal static List<string> ParseDateToken(IEnumerable<string> values, bool hasPrimaryOptionSet, bool convertToCurrentCulture)
        {
            List<string> parsedValues = new List<string>();
            CultureInfo cultureInfo = convertToCurrentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
            if (values != null)
            {
                DateTime parsedDate;
                bool parsed;
                foreach (string dateTimeString in values)
                {
                    parsed = false;
                    if (!string.IsNullOrEmpty(dateTimeString))
                    {
                        // With hasPrimaryOptionSet, an input in the "yyyy-MM-dd HH:mm:ss" format
                        // gives the short date plus the long time. If that fails, or the flag is
                        // false, the "yyyy-MM-dd" format is tried and only the short date is
                        // produced. AllowWhiteSpaces lets surrounding spaces through.
                        if (hasPrimaryOptionSet && DateTime.TryParseExact(dateTimeString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out parsedDate))
                        {
                            parsed = true;
                            parsedValues.Add(parsedDate.ToString(cultureInfo.DateTimeFormat.ShortDatePattern) + " " + CommonWorkflowSR.Convert.GetLongTimeString(parsedDate, cultureInfo));
                        }
                        if (!parsed && DateTime.TryParseExact(dateTimeString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out parsedDate))
                        {
                            parsed = true;
                            parsedValues.Add(parsedDate.ToString(cultureInfo.DateTimeFormat.ShortDatePattern));
                        }
                    }
                    if (!parsed)
                    {
                        parsedValues.Add(dateTimeString);
                    }
                }
            }
            return parsedValues;
        }

        /// <summary>
        /// Follows the same one-in, one-out contract as ParseDateToken. An exact "HH:mm:ss" string
        /// is tried first, then a general invariant-culture DateTime.TryParse. Every successful
        /// parse is rendered by GetLongTimeString in the chosen culture, and anything unparsed is
        /// kept as it is.
        /// </summary>
        internal static List<string> ParseTimeToken(IEnumerable<string> values, bool convertToCurrentCulture)
        {
            List<string> parsedValues = new List<string>();
            CultureInfo cultureInfo = convertToCurrentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
            if (values != null)
            {
                DateTime parsedDate;
                bool parsed;
                foreach (string dateTimeString in values)
                {
                    parsed = false;
                    if (!string.IsNullOrEmpty(dateTimeString))
                    {
                        if (DateTime.TryParseExact(dateTimeString, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out parsedDate))
                        {
                            parsed = true;
                            parsedValues.Add(CommonWorkflowSR.Convert.GetLongTimeString(parsedDate, cultureInfo));
                        }
                        else if (DateTime.TryParseExact(dateTimeString, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out parsedDate))
                        {
                            parsed = true;
                            parsedValues.Add(CommonWorkflowSR.Convert.GetLongTimeString(parsedDate, cultureInfo));
                        }
                        else if (DateTime.TryParse(dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out parsedDate))
                        {
                            parsed = true;
                            parsedValues.Add(CommonWorkflowSR.Convert.GetLongTimeString(parsedDate, cultureInfo));
                        }
                    }
                    if (!parsed)
                    {
                        parsedValues.Add(dateTimeString);
                    }
                }
            }
            return parsedValues;
        }

        /// <summary>
        /// Each Value entry is the Checkbox XML for one row of the field. The loop builds three
        /// things: a map from choice value to one bool per row, a list of checked strings per row,
        /// and the "other" flag and text per row. Tokens are written only after all rows have been
        /// processed.
        /// </summary>
        private void SetCheckboxToken(ITokenService tokenService, ActivityExecutionContext executionContext, FormAttributeInfo fieldInfo)
        {
            List<bool> isOtherSetValues = new List<bool>();
            List<string> otherValues = new List<string>();
            List<List<string>> checkedValuesList = new List<List<string>>();

            // The keys of this map are the choice values, and a lookup returns the label used when
            // choice values are not shown.
            IDictionary<string, string> indexValuesMap = fieldInfo.CreateChoiceValueLabelMap();
            Dictionary<string, List<bool>> valueIsSetMap = new Dictionary<string, List<bool>>(); //between field value and checkbox result.
            
            foreach (string strValue in this.Value)
            {
                var checkedValuesOutput = new List<string>();

                CheckboxResult checkboxResult = ParseCheckboxResult(strValue);

                // Choices absent from the posted XML are appended as unchecked, so every choice
                // gets one bool per row. For example, with choices A, B and C and a row that posts
                // only A as checked, this adds A:true, B:false and C:false.
                HashSet<string> allFieldValues = new HashSet<string>(checkboxResult.AllValues);
                //add unchecked values to checkbox result
                foreach (string fieldValue in indexValuesMap.Keys)
                {
                    if (!allFieldValues.Contains(fieldValue))
                    {
                        checkboxResult.AllValues.Add(fieldValue);
                        checkboxResult.UncheckedValues.Add(fieldValue);   //set to unchecked
                    }
                }


                //Go through all the values for this FormFieldItem - FormFieldItem will be <INDEX FIELD NAME>.Value
                foreach (string checkboxValue in checkboxResult.AllValues)
                {
                    string fieldValue = checkboxValue;
                    bool isSet = checkboxResult.CheckedValues.Contains(fieldValue);

                    List<bool> result;
                    if (!valueIsSetMap.TryGetValue(fieldValue, out result))
                    {
                        result = new List<bool>();
                        valueIsSetMap[fieldValue] = result;
                    }

                    string label = null;
                    // When AreChoiceValuesUsed is false, the label replaces the value in the
                    // output. valueIsSetMap stays keyed by the raw value because it was looked up
                    // before this substitution.
                    if (!fieldInfo.AreChoiceValuesUsed && indexValuesMap.TryGetValue(fieldValue, out label))
                    {
                        fieldValue = label;
                    }

                    if (isSet)
                    {
                        checkedValuesOutput.Add(fieldValue);
                    }
                    result.Add(isSet);

                    if (isSet)
                    {
                        checkboxResult.CheckedValues.Add(fieldValue);
                    }
                }

                // The other text is added to the output only when the posted XML has an
                // IsOtherChecked attribute whose value is true.
                if (checkboxResult.IsOtherChecked.HasValue)
                {
                    if (checkboxResult.IsOtherChecked.Value)
                        checkedValuesOutput.Add(checkboxResult.OtherValue);
                    isOtherSetValues.Add(checkboxResult.IsOtherChecked.Value);
                    otherValues.Add(checkboxResult.OtherValue);
                }

                checkedValuesList.Add(checkedValuesOutput);
            }

            // Tokens are written only when fieldInfo also reports Checkbox, although the dispatch
            // in SetTokenValue used this.Type.
            if (fieldInfo.FieldType == FormFieldType.Checkbox)
            {
                foreach (FormAttributeFieldChoice choice in fieldInfo.Choices)
                {

                    bool isValueSet = false;
                    string tokenName = choice.GetIsSetTokenName(fieldInfo, false);


                    List<bool> isSetResults;
                    // A choice with recorded results gets its per-row bool list. Otherwise it gets
                    // an empty list when repeatable, or a single false when not repeatable, so a
                    // token always exists for every choice.
                    if (valueIsSetMap.TryGetValue(choice.ChoiceValue, out isSetResults) && isSetResults != null && isSetResults.Count > 0)
                    {
                        tokenService.SetTokenValue(executionContext.Activity, tokenName, isSetResults);
                        isValueSet = true;
                    }
                    if (!isValueSet)
                    {
                        isSetResults = new List<bool>();
                        //add isSetResults false when there are not form results for the choices
                        if (!fieldInfo.IsRepeatable)
                            isSetResults.Add(false);
                        tokenService.SetTokenValue(executionContext.Activity, tokenName, isSetResults);
                    }

                }

                // The formatted name is used when UseFormattedAttributeName is set. The same name
                // is also the base for the other-choice token names.
                string tokenFieldName = fieldInfo.UseFormattedAttributeName ? fieldInfo.FormattedAttributeName : fieldInfo.AttributeName;

                // Other-choice tokens are written only when at least one row carried
                // IsOtherChecked and the field allows an other choice.
                if (isOtherSetValues.Count > 0 && fieldInfo.IsOtherChoiceAllowed)
                {
                    string isSetTokenName = FormAttributeFieldChoice.GetOtherIsSetTokenName(tokenFieldName);
                    string valueTokenName = FormAttributeFieldChoice.GetOtherValueTokenName(tokenFieldName);

                    tokenService.SetTokenValue(executionContext.Activity, isSetTokenName, isOtherSetValues);
                    tokenService.SetTokenValue(executionContext.Activity, valueTokenName, otherValues);

                    if (fieldInfo.Choices.Count > 0 && fieldInfo.IsOtherChoiceAllowed) //set other choice token for backwards compatibility
                    {
                        // The last entry in Choices is treated as the other choice, and its is-set
                        // token receives the same per-row list as the other-is-set token.
                        FormAttributeFieldChoice otherChoice = fieldInfo.Choices[fieldInfo.Choices.Count - 1];
                        string isSetTokenName2 = otherChoice.GetIsSetTokenName(fieldInfo, false);
                        tokenService.SetTokenValue(executionContext.Activity, isSetTokenName2, isOtherSetValues);
                    }
                }

                // Zero rows store an empty string, and one row stores its list of checked strings.
                // With several rows, each row is joined with ";", so rows {A,B} and {C} become
                // "A;B" and "C".
                if (checkedValuesList.Count == 0)
                {
                    tokenService.SetTokenValue(executionContext.Activity, tokenFieldName, string.Empty);
                }
                else if (checkedValuesList.Count == 1)
                {
                    tokenService.SetTokenValue(executionContext.Activity, tokenFieldName, checkedValuesList[0]);
                }
                else if(checkedValuesList.Count > 1) //We shouldn't really reach this step
                {
                    List<string> repeatedValuesString = new List<string>();
                    foreach(var item in checkedValuesList)
                        repeatedValuesString.Add(String.Join(";", item));
                    tokenService.SetTokenValue(executionContext.Activity, tokenFieldName, repeatedValuesString);
                }
            }
        }

       

        /// <summary>
        /// Expects a fragment with a Checkbox root element, optional IsOtherChecked and OtherValue
        /// attributes, and Items containing Item elements whose text is the value and whose Checked
        /// attribute marks selection. Null or empty input, or a different root element, returns an
        /// empty result. Malformed XML makes LoadXml throw.
        /// </summary>
        internal static CheckboxResult ParseCheckboxResult(string value)
        {
            CheckboxResult checkboxResult = new CheckboxResult();
            if (!string.IsNullOrEmpty(value))
            {
                XmlDocument checkboxDoc = new XmlDocument();
                // A null XmlResolver means LoadXml resolves no external resources while parsing
                // the posted fragment.
                checkboxDoc.XmlResolver = null;
                checkboxDoc.LoadXml(value);
                XmlElement rootElement = checkboxDoc["Checkbox"];
                if (rootElement != null)
                {
                    checkboxResult.IsOtherChecked = XmlUtility.GetAttributeAsNullableBoolean(rootElement, "IsOtherChecked");
                    checkboxResult.OtherValue = rootElement.GetAttribute("OtherValue");

                    XmlElement itemsNode = rootElement["Items"];
                    if (itemsNode != null)
                    {
                        // GetElementsByTagName searches all descendants of Items, not only its
                        // direct children. Every Item lands in AllValues and in exactly one of
                        // CheckedValues or UncheckedValues.
                        foreach (XmlElement itemElement in itemsNode.GetElementsByTagName("Item"))
                        {
                            string value2 = itemElement.InnerText;
                            checkboxResult.AllValues.Add(value2);
                            bool isSet = XmlUtility.GetAttributeAsBoolean(itemElement, "Checked");
                            if (isSet)
                                checkboxResult.CheckedValues.Add(value2);
                            else
                                checkboxResult.UncheckedValues.Add(value2);
                        }
                    }
                }
            }
            return checkboxResult;
        }

        /// <summary>
        /// For each culture name in the list, builds a token name from the localized resource
        /// string for valueName and sets the value under that name. An exception for one culture,
        /// such as an unknown culture name, is swallowed and the loop moves on to the next culture.
        /// </summary>
        private void SetChoiceToken(ITokenService tokenService, ActivityExecutionContext executionContext, string tokenName, string valueName, object value, CultureList list, ResourceManager resourceManager)
        {
            if (list != null)
            {
                foreach (string cultureString in (List<string>)list)
                {
                    try
                    {
                        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(cultureString);
                        tokenName = string.Format("{0} {1}", tokenName, resourceManager.GetString(valueName, cultureInfo));
                        if (tokenName != null)
                        {
                            tokenService.SetTokenValue(executionContext.Activity, tokenName, value);
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Holds the parsed state of one posted row. AllValues keeps document order and any
        /// duplicates, while the two sets give fast membership tests. IsOtherChecked is null when
        /// the attribute was absent, which is different from false.
        /// </summary>
        internal class CheckboxResult
        {
            public CheckboxResult()
            {
                this.CheckedValues = new HashSet<string>();
                this.UncheckedValues = new HashSet<string>();
                this.AllValues = new List<string>();
            }

            public HashSet<string> CheckedValues { get; private set; }
            public HashSet<string> UncheckedValues { get; private set; }
            public List<string> AllValues { get; private set; }

            public bool? IsOtherChecked { get; set; }
            public string OtherValue { get; set; }
        }
    }
}
