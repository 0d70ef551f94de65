/*
 * Runs a read-JSON task. It loads the JSON text, either from a file when the input is flagged as a
 * file token or directly from the options, and validates it. It then evaluates each parsing option
 * against that text, giving one result per option. Invalid JSON yields a warning and an empty
 * result for each option instead of an exception. Each result is named after its option, or after
 * the token in its surrogate token string.
 */
using System;
using System.Collections.Generic;
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Json.Runtime;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.ComponentModel.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Activities.Xml;

namespace Obnevio.Workflow.Activities.Json.Runtime
{
    /// <summary>
	/// This is the tasking module that supports ReadJsonTask.
	/// </summary>
	public class JsonModule
	{

        public ReadJsonTaskResult ExecuteRead(ReadJsonTaskOptions options)
        {
            JsonParsingManager jsonParsingManager = new JsonParsingManager();
            ReadJsonTaskResult taskResult = new ReadJsonTaskResult() { ParsingResults = new List<JsonParsingResults>() };
            string inputJsonContents;
            if (options.ReadJsonOptions.InputJsonIsFileToken)
            {
                try
                {
                    // A read failure is rethrown wrapped in a localized message, and the input
                    // path is stored in the inner exception's Data.
                    inputJsonContents = WFFile.ReadAllText(options.ReadJsonOptions.InputJson);
                }
                catch (Exception e)
                {
                    e.Data["InputJSON"] = options.ReadJsonOptions.InputJson;
                    throw new Exception(ActivityWarnings.ReadJson_FailedToReadFile, e);
                }
            }
            else
            {
                inputJsonContents = options.ReadJsonOptions.InputJson;
            }

            // On error, Item2 carries the parser's message, which the warning text below casts to
            // string.
            Tuple<ParsingResult, object> validationResult = JsonParsingManager.ValidateParsingJson(inputJsonContents);
            if (validationResult.Item1 == ParsingResult.Error)
            {
                string tempResultString;
                // If the text parses as XML, the warning suggests XML; otherwise it quotes the
                // JSON error.
                taskResult.AddWarning(XmlParsingManager.ValidateParsingXml(inputJsonContents, out tempResultString) ? ActivityWarnings.TryXml : string.Format(ActivityWarnings.Validation_ReadJson_JsonFieldInvalid, (string)validationResult.Item2));
                foreach (JsonParsingOptions option in options.ReadJsonOptions.ParsingOptionsList)
                {
                    // Each option still gets a result with no values under its plain Name, so
                    // three options give three empty results.
                    taskResult.ParsingResults.Add(new JsonParsingResults() { ItemName = option.Name, Values = new string[] { } });
                }
                return taskResult;
            }
            foreach (JsonParsingOptions parsingOptions in options.ReadJsonOptions.ParsingOptionsList)
            {
                JsonParsingResults parsingResult = jsonParsingManager.ParseJson(inputJsonContents, parsingOptions);
                // Each result keeps its own copy of the options that produced it.
                parsingResult.ParsingOptions = parsingOptions.Clone();
                // When the option stores into an existing token instead of generating one, and its
                // surrogate string contains a token, the result is named after that token.
                if (!parsingOptions.GenerateToken && !string.IsNullOrWhiteSpace(parsingOptions.SurrogateTokenName) && TokenParser.HasTokens(parsingOptions.SurrogateTokenName))
                {
                    parsingResult.ItemName = GetTokenName(parsingOptions.SurrogateTokenName);
                }
                else
                {
                    parsingResult.ItemName = parsingOptions.Name;
                }
                taskResult.ParsingResults.Add(parsingResult);
            }

            return taskResult;
        }

        /// <summary>
        /// Returns the name of the first token found, or the input string unchanged when no token
        /// is found.
        /// </summary>
        private string GetTokenName(string token)
        {
            var tokenMatches = TokenParser.RetrieveTokens(token);
            if (tokenMatches != null && tokenMatches.Count > 0)
            {
                return tokenMatches[0].TokenName;
            }
            return token;
        }
    }
}
