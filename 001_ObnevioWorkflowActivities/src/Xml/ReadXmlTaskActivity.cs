/*
 * Runs a workflow step that reads values out of XML with XPath and stores them in workflow tokens.
 * Execute first looks up the token service, then CreateTaskOptions copies the configured
 * ReadXmlOptions and resolves tokens in the XPath expressions, the input XML and the namespace
 * prefixes and values. The resolved options go to XmlModule.ExecuteRead. ProcessResults then turns
 * each parsing result into a token value according to its match type and writes it to a generated
 * token or to an existing one. Parsing errors and module warnings are tracked as activity
 * warnings.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Collections.Generic;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Json;
using Obnevio.Workflow.Activities.Xml.Runtime;
using Obnevio.Workflow.Activities.PatternMatching;

namespace Obnevio.Workflow.Activities.Xml
{
    public sealed class ReadXmlTaskActivity : ActivityBase
    {
        public static string OptionsPropertyName = "Options";
        /// <summary>
        /// Registered with DependencyPropertyOptions.Metadata, so the options are part of the
        /// workflow definition and are not changed per run.
        /// </summary>
        public static System.Workflow.ComponentModel.DependencyProperty OptionsProperty = System.Workflow.ComponentModel.DependencyProperty.Register(OptionsPropertyName, typeof(ReadXmlOptions), typeof(ReadXmlTaskActivity), new System.Workflow.ComponentModel.PropertyMetadata(System.Workflow.ComponentModel.DependencyPropertyOptions.Metadata));

        public ReadXmlOptions Options
        {
            get
            {
                return (ReadXmlOptions)base.GetValue(ReadXmlTaskActivity.OptionsProperty);
            }
            set
            {
                base.SetValue(ReadXmlTaskActivity.OptionsProperty, value);
            }
        }


        private Obnevio.Workflow.Activities.Xml.Runtime.ReadXmlTaskOptions CreateTaskOptions(ActivityExecutionContext context, ITokenService tokenService)
        {
            ReadXmlTaskOptions taskResult = new ReadXmlTaskOptions();
            // All resolved values below are assigned on the object returned by Clone(), not on
            // this.Options.
            taskResult.Options = this.Options.Clone();

            // Without an execution context the activity itself is used for resolving the XPath
            // expressions and namespaces; the input XML below is always resolved against this.
            Activity activity = context != null ? context.Activity : this;
            // Resolve tokens in the task options

            foreach (XmlParsingOptions parsingOptions in taskResult.Options.ParsingOptionsList)
            {
                // XPath expressions can have single marks in them, which can cause problems with Smart Tokens 
                //  so we catch it in the token service
                parsingOptions.XPathExpression = tokenService.ResolveTokens(activity, parsingOptions.XPathExpression);
            }

            // Get the input xml and resolve any file-tokens
            ResolveTokenResults results = tokenService.ResolveTokens(this, taskResult.Options.InputXml ?? string.Empty, ResolveTokenMethod.LastToken, true);
            // When the last token of the input resolves to a file bookmark, the XML is passed on
            // as the bookmark's WorkflowPath with InputXmlIsFileToken set, instead of as literal
            // text.
            if (results.ResultValue is Obnevio.Workflow.ComponentModel.FileBookmark)
            {
                Obnevio.Workflow.ComponentModel.FileBookmark bookmark = (Obnevio.Workflow.ComponentModel.FileBookmark)results.ResultValue;
                taskResult.Options.InputXmlIsFileToken = true;
                taskResult.Options.InputXml = bookmark.WorkflowPath;
            }
            else
            {
                // The flag is reset explicitly because the cloned options may already carry it. A
                // null resolution becomes an empty string.
                taskResult.Options.InputXmlIsFileToken = false;
                // Resolve any tokens in the input xml
                taskResult.Options.InputXml = tokenService.ResolveTokens(this, taskResult.Options.InputXml) ?? string.Empty;
            }

            // Resolve any tokens in the namespace prefixes, and namespaces
            List<XmlNamespace> namespaces = taskResult.Options.NamespaceOptions.Namespaces;
            foreach (XmlNamespace ns in namespaces)
            {
                ns.NamespacePrefix = tokenService.ResolveTokens(activity, ns.NamespacePrefix);
                ns.NamespaceValue = tokenService.ResolveTokens(activity, ns.NamespaceValue);
            }

            return taskResult;
        }

        /// <summary>
        /// Stores results to tokens, if option is set, and stores warnings to activity.
        /// </summary>
        /// <param name="executionContext">Current execution context</param>
        /// <param name="taskResult">The task results</param>
        private void ProcessResults(ActivityExecutionContext executionContext, ReadXmlTaskResult taskResult)
        {
            if (taskResult != null && taskResult.ParsingResults != null)
            {
                foreach (XmlParsingResults parsingResult in taskResult.ParsingResults)
                {
                    ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

                    object tokenValue = string.Empty;
                    // A null Values array is treated as no matches, so the match types below yield
                    // an empty string.
                    string[] parsingValues = parsingResult.Values != null ? parsingResult.Values : new string[0];

                    // For Values {"a","b"}: FirstMatch gives "a", AllMatches gives "ab" (joined
                    // with no separator), AllMatchesMV gives the array itself. Any other match
                    // type leaves the empty string.
                    switch (parsingResult.ParsingOptions.MatchType)
                    {
                        case PatternMatchingMatchType.FirstMatch:
                            tokenValue = parsingValues.Length > 0 ? parsingValues[0] : string.Empty;
                            break;
                        case PatternMatchingMatchType.AllMatches:
                            tokenValue = String.Join("", parsingValues);
                            break;
                        case PatternMatchingMatchType.AllMatchesMV:
                            tokenValue = parsingValues;
                            break;
                    }

                    // Store the tokens
                    if (parsingResult.ParsingOptions.GenerateToken)
                    {
                        tokenService.SetTokenValue(this, parsingResult.ItemName, tokenValue);
                    }
                    else
                    {
                        // Check whether the tokens to which we store are legit.
                        ResolveTokenResults ret = tokenService.ResolveTokens(this, parsingResult.ParsingOptions.SurrogateTokenName, ResolveTokenMethod.LastToken, true);

                        // Appending only happens when the existing value is a collection. Existing
                        // {"x"} with new value "ab" becomes {"x","ab"}, old values first.
                        if (parsingResult.ParsingOptions.AppendIfMultivalue
                            && ret.ResultValue is System.Collections.ICollection)
                        {
                            // append existing value of the token to the value
                            List<object> newValue = new List<object>();

                            ret.AddResultValuesToList(newValue, true);

                            if (tokenValue is String[])
                            {
                                newValue.AddRange(tokenValue as String[]);

                            }
                            else if (tokenValue != null)
                            {
                                newValue.Add(Convert.ToString(tokenValue));
                            }

                            tokenValue = newValue.ToArray();
                        }

                        // A missing token only produces a warning; the value is still written on
                        // the next step.
                        if (ret.ResultValue == null)
                        {
                            // This token does not exist, show a warning
                            this.TrackWarning(String.Format(ActivityWarnings.TokenDoesNotExist, parsingResult.ParsingOptions.SurrogateTokenName));
                        }

                        tokenService.SetTokenValue(parsingResult.ItemName, tokenValue);                        
                    }


                    // Each result's error is tracked after its value has been stored, so a failed
                    // expression still sets an empty token.
                    if (parsingResult.HasError)
                        this.TrackWarning(parsingResult.Error);
                }
            }

            if (taskResult != null)
            {
                // Track taskResult warnings
                foreach (object warnings in taskResult.Warnings)
                {
                    // Exceptions are tracked as exceptions; any other warning object is tracked as
                    // its string form.
                    if (warnings is Exception) TrackWarning((Exception)warnings); else TrackWarning(Convert.ToString(warnings));
                }
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            // Without a token service nothing can be resolved or stored, so the activity closes
            // after a warning and reads nothing.
            if (tokenService == null)
            {
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, "ITokenService"));
                return ActivityExecutionStatus.Closed;
            }

            ReadXmlTaskOptions taskOptions = CreateTaskOptions(executionContext, tokenService);

            XmlModule module = new XmlModule();
            ReadXmlTaskResult taskResults = module.ExecuteRead(taskOptions);
            ProcessResults(executionContext, taskResults);

            // The read is done synchronously, so the activity always reports Closed.
            return ActivityExecutionStatus.Closed;
        }
    }



}
