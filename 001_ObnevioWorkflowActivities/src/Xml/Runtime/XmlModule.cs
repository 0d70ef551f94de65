/*
 * Runs the read-XML task and builds a ReadXmlTaskResult. The input text is used directly, or read
 * from a file when the options mark it as a file token. It is then validated, and each parsing
 * option is evaluated against it. Invalid input does not throw: it adds a warning, which suggests
 * JSON when the text parses as JSON, and one empty result per parsing option. Each result's item
 * name comes from the surrogate token name when token generation is off and that name holds a
 * token.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Xml.Runtime
{
    /// <summary>
    /// Defines methods called when this activity is executed.
    /// </summary>
    public class XmlModule
    {
        // The constructor must be public for WIDCR to work correctly.
        public XmlModule()
        {
        }

        public ReadXmlTaskResult ExecuteRead(ReadXmlTaskOptions options)
        {
            var parsingManager = new XmlParsingManager();
            var task = new ReadXmlTaskResult()
            {
                ParsingResults = new List<XmlParsingResults>()
            };

            string inputXml;
            if (options.Options.InputXmlIsFileToken)
            {
                try
                {
                    inputXml = Workflow.ComponentModel.IO.WFFile.ReadAllText(options.Options.InputXml);
                }
                catch (Exception ex)
                {
                    // Records the file token on the exception's data before wrapping, so the
                    // failing input stays visible to whoever catches the wrapped exception.
                    ex.Data["InputXML"] = options.Options.InputXml;
                    throw new Exception(ActivityWarnings.ReadXml_FailedToReadFile, ex);
                }

            }
            else
            {
                inputXml = options.Options.InputXml;
            }

            if (!XmlParsingManager.ValidateParsingXml(inputXml, out string validationError))
            {
                var isValidJson = Activities.Json.JsonParsingManager.ValidateParsingJson(inputXml);
                // Only Error counts as failure, so any other JSON parsing result produces the JSON
                // hint instead of the XML validation error.
                if (isValidJson.Item1 != Json.ParsingResult.Error)
                {
                    task.AddWarning(ActivityWarnings.TryJSON);
                }
                else
                {
                    task.AddWarning(ActivityWarnings.Validation_ReadXmlXmlFieldInvalid + " : " + validationError);
                }

                foreach (var option in options.Options.ParsingOptionsList)
                {
                    task.ParsingResults.Add(new XmlParsingResults()
                    {
                        ItemName = option.Name,
                        Values = new string[] { },
                    });
                }
                return task;
            }

            foreach (var option in options.Options.ParsingOptionsList)
            {
                var result = parsingManager.ParseXml(inputXml, option, options.Options.NamespaceOptions);
                // Stores a clone of the option on the result rather than the task's own instance.
                result.ParsingOptions = option.Clone();
                if (option.GenerateToken == false && !string.IsNullOrWhiteSpace(option.SurrogateTokenName)
                    && TokenParser.HasTokens(option.SurrogateTokenName))
                {
                    //Strip out the square brackets from the token
                    result.ItemName = GetTokenName(option.SurrogateTokenName);
                }
                else
                {
                    result.ItemName = option.Name;
                }
                task.ParsingResults.Add(result);

            }
            return task;
        }

        /// <summary>
        /// Returns the token without braces. Example: [test.token] becomes test.token
        /// </summary>
        /// <param name="token">Full token with brackets</param>
        private string GetTokenName(string token)
        {
            var match = TokenParser.RetrieveTokens(token);
            if (match != null && match.Count > 0)
            {
                // Only the first token found is used; when none is found, the input is returned
                // unchanged.
                return match[0].TokenName;
            }
            return token;
        }
    }
}
