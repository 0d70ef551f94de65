using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.Activities.Xml;
using Obnevio.Workflow.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Obnevio.Workflow.Activities.Json
{
    public class JsonParsingManager
    {
        /// <summary>
        /// Validates that the content is JSON that can be parsed.
        /// </summary>
        /// <param name="jsonContent">The JSON content to parse.</param>
        /// <returns>If the content is JSON and can be parsed then it returns a Tuple with the parsing result as an ParsingResult enum and JObject or JArray that was parsed else it returns a Tuple of the Error ParsingResult enum and an error message.</returns>
        public static Tuple<ParsingResult, object> ValidateParsingJson(string jsonContent)
        {
            // Whitespace-only input is reported the same way as empty input, and the parser is
            // never called for it.
            if (string.IsNullOrWhiteSpace(jsonContent))
            {
                return Tuple.Create(ParsingResult.Error, (object)ActivityWarnings.EmptyContent);
            }
            // IF the content is not JSON return an error message
            try
            {
                // Checks if the content is a valid JSON content
                object deserializedContent = JsonConvert.DeserializeObject(jsonContent);

                // DeserializeObject returns a JValue or null for a scalar or "null" document.
                // Those fall through to the unknown-format error at the end.
                if (deserializedContent is JObject)
                {
                    return Tuple.Create(ParsingResult.JObject, deserializedContent);
                }
                else if (deserializedContent is JArray)
                {
                    return Tuple.Create(ParsingResult.JArray, deserializedContent);
                }       
            }
            catch (JsonException jsonEx)
            {
                // The input text is attached to the exception so that the logged error shows what
                // failed to parse.
                jsonEx.Data["InputJSON"] = jsonContent;
                WfLog.HandleActivityError(jsonEx);
                return Tuple.Create(ParsingResult.Error, (object)jsonEx.Message);
            }

            return Tuple.Create(ParsingResult.Error, (object)Resources.Unknown_Json_Format);
        }

        /// <summary>
        /// Validates that the content is JSON that can be parsed using the JPathExpression.
        /// </summary>
        /// <param name="jPathExp">The JPathExpresssion to evaluate content.</param>
        /// <param name="jsonContent">The JSON content to parse using the JPathExpression. If this is not set then it uses the JPathExpression's empty JSON.</param>
        /// <returns>If the content is JSON and can be parsed by the JPathExpression then it returns a Tuple with the parsing result as ParsingResult enum and an IEnumerable object that was parsed else it returns a Tuple of the Error ParsingResult enum and an error message.</returns>
        public static Tuple<ParsingResult, object> ValidateJObjectParsingJExpression(string jPathExp, JObject jsonContent = null)
        {
            if (string.IsNullOrWhiteSpace(jPathExp))
            {
                return Tuple.Create(ParsingResult.Error, (object)ActivityWarnings.EmptyContent);
            }
            try
            {
                // With no content, the expression is run against an empty object with
                // errorWhenNoMatch set to true. This acts as a syntax check, but it also reports
                // an error for a valid path that simply finds nothing in "{}". The returned
                // sequence is lazy, so errors from a real document may only be thrown when the
                // caller enumerates it.
                IEnumerable<JToken> lis = jsonContent == null ? ((JObject.Parse("{}")).SelectTokens(jPathExp, true)) : jsonContent.SelectTokens(jPathExp);
                return Tuple.Create(ParsingResult.JArray, (object)lis);
            }
            catch (JsonException jsonEx)
            {
                jsonEx.Data["JPathExpression"] = jPathExp;
                WfLog.HandleActivityError(jsonEx);
                return Tuple.Create(ParsingResult.Error, (object)jsonEx.Message);
            }
        }

        public static Tuple<ParsingResult, object> ValidateJArrayParsingJExpression(string jPathExp, JArray jsonContent = null)
        {
            if (string.IsNullOrWhiteSpace(jPathExp))
            {
                return Tuple.Create(ParsingResult.Error, (object)ActivityWarnings.EmptyContent);
            }
            try
            {
                // The fallback uses an empty object, not an empty array, so the check with no
                // content works the same as in the JObject version.
                IEnumerable<JToken> lis = jsonContent == null ? ((JObject.Parse("{}")).SelectTokens(jPathExp, true)) : jsonContent.SelectTokens(jPathExp);
                return Tuple.Create(ParsingResult.JArray, (object)lis);
            }
            catch (JsonException JsonEx)
            {
                JsonEx.Data["JPathExpression"] = jPathExp;
                WfLog.HandleActivityError(JsonEx);
                return Tuple.Create(ParsingResult.Error, (object)JsonEx.Message);
            }
        }

        /// <summary>
        /// Tries to parse the JSON content using the JPathExpression.
        /// </summary>
        /// <param name="json">The JSON content to parse using the JPathExpression.</param>
        /// <param name="parsingOptions">The parsing options with the JPathExpression to parse the JSON.</param>
        /// <returns>An instance of <see cref="JsonParsingResults"/> that contains values(or Error) and the parsing options.</returns>
        public JsonParsingResults ParseJson(string json, JsonParsingOptions parsingOptions)
        {
            // Every path returns a results object. Values is never null on return, and Error is
            // set only on failure.
            JsonParsingResults results = new JsonParsingResults();

            if (string.IsNullOrWhiteSpace(json))
            {
                results.Error = ActivityWarnings.Validation_ReadJsonJsonFieldInvalid;
                results.Values = new string[0];
                return results;
            }

            if (string.IsNullOrWhiteSpace(parsingOptions.JPathExpression))
            {
                results.Error = ActivityWarnings.ReadJson_InvalidJPathExpression;
                results.Values = new string[0];
                return results;
            }

            try
            {
                // Validating that the input is JSON
                Tuple<ParsingResult, object> JsonCheckResult = ValidateParsingJson(json);
                if (JsonCheckResult.Item1 != ParsingResult.Error)
                {
                    // Only JObject and JArray reach this point, because ValidateParsingJson turns
                    // every other shape into an error.
                    Tuple<ParsingResult, object> validateJPathResult = JsonCheckResult.Item1 == ParsingResult.JObject ? ValidateJObjectParsingJExpression(parsingOptions.JPathExpression, (JObject)JsonCheckResult.Item2) : ValidateJArrayParsingJExpression(parsingOptions.JPathExpression, (JArray)JsonCheckResult.Item2);

                    // Validating the JPATH expression passed by the user
                    if (validateJPathResult.Item1 != ParsingResult.Error)
                    {
                        if (validateJPathResult.Item2 != null)
                        {
                            // The token sequence is enumerated here, so errors raised lazily by
                            // SelectTokens are caught by the handlers below. Each value is the
                            // token's indented JSON text; for example, a string token gives its
                            // raw text without quotes.
                            results.Values = ((IEnumerable<JToken>)validateJPathResult.Item2)
                                .Where(token => token != null).Select(token => token.ToString()).ToArray();
                        }
                    }
                    else
                    {
                        results.Error = string.Format(ActivityWarnings.ReadJson_Invalid_JPathExpression, (string)validateJPathResult.Item2);
                    }
                }
                else
                {
                    // Does a quick check and if the content looks like XML the error message is the corresponding error message, otherwise it is the JSON error message
                    string errorText;
                    // When the content parses as XML, a hint to use XML replaces the JSON parse
                    // message.
                    results.Error = XmlParsingManager.ValidateParsingXml(json, out errorText) ? ActivityWarnings.TryXml : string.Format(ActivityWarnings.ReadJson_UnableToReadJson, (string)JsonCheckResult.Item2);
                }
            }
            catch (ArgumentException argsEx)
            {
                WfLog.HandleActivityError(argsEx);
                results.Error = string.Format(ActivityWarnings.ReadJson_Invalid_JPathExpression, argsEx.Message);
            }
            catch (Exception ex)
            {
                WfLog.HandleActivityError(ex);
                results.Error = string.Format(ActivityWarnings.ReadJson_UnableToReadJson, ex.Message);
            }

            // Sets the values to an empty array by default.
            if (results.Values == null)
            {
                results.Values = new string[0];
            }
            return results;
        }
    }

    /// <summary>
    /// Options for whether a Read JSON should generate a token and how the value should be parsed
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [FormatSummary("{0}", nameof(SummaryValue))]
    public class JsonParsingOptions : ILfSerializable, ICloneable, IEquatable<JsonParsingOptions>, IProxyToken
    {

        #region Private Fields


        /// <summary>
        /// The element name used to serialize the <see cref="JsonParsingOptions"/>.
        /// </summary>
        public const string XmlElementJson = "ParsingOptions";

        /// <summary>
        /// The name of the attribute used to serialize the AppendIfMultivalue property.
        /// </summary>
        private const string XmlAttributeJsonAppendIfMultivalue = "AppendIfMultivalue";

        /// <summary>
        /// The name of the attribute used to serialize the GenerateToken property.
        /// </summary>
        private const string XmlAttributeJsonGenerateToken = "GenerateToken";

        /// <summary>
        /// The name of the attribute used to serialize the ItemName.
        /// </summary>
        private const string XmlAttributeJsonItem = "ItemName";

        /// <summary>
        /// The name of the attribute used to serialize the MatchType.
        /// </summary>
        private const string XmlAttributeJsonMatchType = "MatchType";

        /// <summary>
        /// The name of the attribute used to serialize the target SurrogateTokenName.
        /// </summary>
        private const string XmlAttributeJsonSurrogateToken = "SurrogateTokenName";

        /// <summary>
        /// The name of the XML element used to serialize the <see cref="JPathExpression"/>.
        /// </summary>
        private const string XmlAttributeJsonXPathExpression = "JPathExpression";




        /// <summary>
        /// The name of the attribute used to serialize the KeyId.
        /// </summary>
        private const string XmlAttributeId = "TokenId";


        /// <summary>
        /// Specifies whether a token should be generated for a found JSON token.
        /// </summary>
        private bool generateToken = true;




        /// <summary>
        /// This setting is written out only together with a surrogate token name. On read it
        /// defaults to false.
        /// </summary>
        private bool appendIfMultivalue;

        /// <summary>
        /// Determines whether the value will be appended if substituting a token with multiple values. False means the value will be replaced.
        /// </summary>
        public bool AppendIfMultivalue
        {
            get { return appendIfMultivalue; }
            set { appendIfMultivalue = value; }
        }

        private string itemName;

        /// <summary>
        /// The field used to track if the token will be generated.
        /// </summary>
        public bool GenerateToken
        {
            get { return generateToken; }
            set { generateToken = value; }
        }


        /// <summary>
        /// Validate if the Token is a global token.
        /// </summary>
        public bool GlobalToken
        {
            get { return false; }
        }

        private PatternMatchingMatchType matchType;

        /// <summary>
        /// Determines how regexs will match. 
        /// </summary>
        public PatternMatchingMatchType MatchType
        {
            get { return matchType; }
            set { matchType = value; }
        }

        /// <summary>
        /// The meta types of the Tokens.
        /// </summary>
        public TokenMetaTypes MetaTypes
        {
            get { return TokenMetaTypes.Value; }
        }

        /// <summary>
        /// The name displayed in the summary.
        /// </summary>
        public string Name
        {
            get { return itemName; }
            set { itemName = value; }
        }

        /// <summary>
        /// Gets the generated token name.
        /// </summary>
        public string SummaryValue
        {
            get
            {
                // GenerateToken picks the summary format. When it is false, the surrogate token's
                // name is shown too.
                var matchTypeString = Obnevio.AttributeHelper.GetEnumDisplayName(matchType);

                if (GenerateToken)
                {
                    return string.Format(Summaries.JsonParsingOptions_SummaryWithoutSubstitute, Name, JPathExpression, matchTypeString);
                }
                else
                {
                    return string.Format(Summaries.JsonParsingOptions_SummaryWithSubstitute, Name, JPathExpression, SurrogateTokenName, matchTypeString);
                }
            }
        }

        private string surrogateTokenName;
        /// <summary>
        /// The surrogate token id whose value will be parsed for values in a JSON.
        /// </summary>
        public string SurrogateTokenName
        {
            get { return surrogateTokenName; }
            set { surrogateTokenName = value; }
        }

        private Guid tokenId;
        /// <summary>
        /// The token id that parsed results are referenced by.
        /// </summary>
        public Guid TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }

        private string jPathExpression;
        /// <summary>
        /// The expression used to parse the content source.
        /// </summary>
        public string JPathExpression
        {
            get { return jPathExpression; }
            set { jPathExpression = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="JsonParsingOptions"/>.
        /// </summary>
        public JsonParsingOptions()
        {
            // Every new instance gets its own id. Clone copies the id, so a copy that needs a
            // distinct identity must be given a new one.
            tokenId = Guid.NewGuid();
        }

        #endregion

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public JsonParsingOptions Clone()
        {
            return (JsonParsingOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// TokenId is left out on purpose, so two options with different ids but the same settings
        /// count as equal. A null argument throws.
        /// </summary>
        public bool Equals(JsonParsingOptions other)
        {
            return (JPathExpression == other.JPathExpression
                && Name == other.Name
                && SurrogateTokenName == other.SurrogateTokenName
                && GenerateToken == other.GenerateToken
                && MatchType == other.MatchType
                && AppendIfMultivalue == other.AppendIfMultivalue);
        }

        /// <summary>
        /// Clones the <see cref="JsonParsingOptions"/> object.
        /// </summary>
        /// <returns>Clone of the <see cref="JsonParsingOptions"/> object.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #region ILfSerializable Members

        /// <summary>
        /// Reads the <see cref="JsonParsingOptions"/> object.
        /// </summary>
        /// <param name="reader">The XmlReader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The <see cref="IServiceProvider"/>.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementJson)
            {
                itemName = reader.GetAttribute(XmlAttributeJsonItem);
                surrogateTokenName = reader.GetAttribute(XmlAttributeJsonSurrogateToken);

                generateToken = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeJsonGenerateToken, true);
                matchType = Serialization.XmlUtility.GetAttributeAsEnum<PatternMatchingMatchType>(reader, XmlAttributeJsonMatchType, PatternMatchingMatchType.FirstMatch);
                appendIfMultivalue = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeJsonAppendIfMultivalue, false);

                // A missing or empty id is replaced with a new one, so a loaded instance never has
                // Guid.Empty. That new id is not stable across repeated loads until the options
                // are saved again.
                tokenId = Serialization.XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId, Guid.Empty);
                if (tokenId == Guid.Empty)
                {
                    // legacy patterns added the GUID later. If they did not set it add it now.
                    tokenId = Guid.NewGuid();
                }

                if (!reader.IsEmptyElement)
                {
                    // Only one child element is expected. If it is not JPathExpression, the
                    // expression is left unchanged and ReadEndElement will fail on the unexpected
                    // content.
                    reader.Read(); // read element
                    if (reader.Name == XmlAttributeJsonXPathExpression)
                    {
                        jPathExpression = reader.ReadElementContentAsString();
                    }
                    reader.ReadEndElement(); // read element
                }
                else
                {
                    Serialization.XmlUtility.ReadEmptyElement(reader, null);
                }
            }
            else
            {
                Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementJson, false);
            }
        }

        /// <summary>
        /// Writes the <see cref="JsonParsingOptions"/> object.
        /// </summary>
        /// <param name="writer">The XmlWriter.</param>
        /// <param name="provider">The IServiceProvider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementJson);

            // Write Attributes
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeId, tokenId);


            if (itemName != null)
            {
                writer.WriteAttributeString(XmlAttributeJsonItem, itemName);
            }

            // GenerateToken, the surrogate name and AppendIfMultivalue are written only when a
            // surrogate is really in use. ReadXml defaults them to true, null and false, so
            // omitting them reads back as generating a token.
            if ((generateToken == false) && (!string.IsNullOrWhiteSpace(surrogateTokenName)))
            {
                Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeJsonGenerateToken, generateToken);
                writer.WriteAttributeString(XmlAttributeJsonSurrogateToken, surrogateTokenName);
                Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeJsonAppendIfMultivalue, appendIfMultivalue);
            }
            writer.WriteAttributeString(XmlAttributeJsonMatchType, matchType.ToString());

            // The element is always written, even when empty, so the reader always finds a child
            // element. A null expression reads back as an empty string.
            writer.WriteElementString(XmlAttributeJsonXPathExpression, jPathExpression ?? string.Empty);

            writer.WriteEndElement(); // </ParsingOptions>
        }
        #endregion
    }

    /// <summary>
    /// Represents the results of parsing some JSON
    /// </summary>
    public class JsonParsingResults : ILfSerializable
    {
        private JsonParsingOptions parsingOptions = new JsonParsingOptions();

        #region ILfSerializable Members

        /// <summary>
        /// The element name used to serialize the <see cref="JsonParsingResults"/>.
        /// </summary>
        public const string XmlElementJson = "ParsingResults";

        /// <summary>
        /// The name for the JSON element.
        /// </summary>
        private const string XmlElementJsonValue = "Value";

        /// <summary>
        /// The name of the XML element that indecates the encountered an error while parsing the JSON file.
        /// </summary>
        private const string XmlElementNameJsonError = "Error";

        /// <summary>
        /// The name of the attribute that holds the value of the item name.
        /// </summary>
        private const string XmlAttributeJsonItem = "ItemName";
        /// <summary>
        /// Gets or sets the item name for this JSON output.
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// Gets or sets the values for this JSON output.
        /// </summary>
        public string[] Values { get; set; }
        /// <summary>
        /// Gets or sets the error for this JSON output.
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// Get or sets the <see cref="JsonParsingOptions"/> for this JSON output.
        /// </summary>
        public JsonParsingOptions ParsingOptions { get { return parsingOptions; } set { parsingOptions = value; } }
        /// <summary>
        /// Gets if this output has errors not.
        /// </summary>
        public bool HasError { get { return !string.IsNullOrEmpty(Error); } }


        /// <summary>
        /// Reads the <see cref="JsonParsingResults"/> object.
        /// </summary>
        /// <param name="reader">The XmlReader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The <see cref="IServiceProvider"/>.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            List<string> values = new List<string>();
            // Error is reset before reading, so a result that is reused does not keep an error
            // from an earlier read.
            Error = null;

            if (reader.Name == XmlElementJson)
            {
                ItemName = Serialization.XmlUtility.GetAttributeAsString(reader, XmlAttributeJsonItem, string.Empty);

                if (!reader.IsEmptyElement)
                {
                    reader.Read(); // read item
                                   // Read all the values
                    while (reader.Name == XmlElementJsonValue)
                    {
                        values.Add(reader.ReadElementContentAsString() ?? string.Empty);
                    }
                    // READ all Errors
                    if (reader.Name == XmlElementNameJsonError)
                    {
                        Error = reader.ReadElementContentAsString();
                    }


                    // Read the Parsing Options
                    ParsingOptions.ReadXml(reader, version, provider);

                    reader.ReadEndElement(); // read item

                }
                else
                {
                    Serialization.XmlUtility.ReadEmptyElement(reader, null);
                }

            }
            // Values is always set, to an empty array if nothing was read, even when the element
            // name did not match.
            Values = values.ToArray();
        }

        /// <summary>
        /// Writes the <see cref="JsonParsingResults"/> object.
        /// </summary>
        /// <param name="writer">The XmlWriter.</param>
        /// <param name="provider">The IServiceProvider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementJson);

            // A null ItemName is not written. ReadXml then reads it back as an empty string, not
            // null.
            if (ItemName != null)
            {
                writer.WriteAttributeString(XmlAttributeJsonItem, ItemName);
            }

            if (Values != null)
            {
                foreach (string value in Values)
                {
                    writer.WriteElementString(XmlElementJsonValue, value);
                }
            }

            if (Error != null)
            {
                writer.WriteElementString(XmlElementNameJsonError, Error);
            }

            // write options
            ParsingOptions.WriteXml(writer, provider);

            writer.WriteEndElement();

        }

        #endregion
    }
}
