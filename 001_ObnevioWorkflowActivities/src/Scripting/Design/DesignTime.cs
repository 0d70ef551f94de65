using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Runtime.Scripting;

using WorkflowActivity.Scripting;

namespace Obnevio.Workflow.Activities.Scripting.Design
{
    /// <summary>
    /// Class that provides runtime utilities during design time testing.
    /// </summary>
    class DesignTimeTools : MarshalByRefObject, IDesignTools
    {
        /// <summary>
        /// Read on each call, so changing ShowDesignMessageBoxes on the shared instance takes
        /// effect at once.
        /// </summary>
        private TestParameters parameters;
        /// <summary>
        /// Every Watch call appends to this run's watch list. Nothing is ever removed here.
        /// </summary>
        private WatchItemRun currentWatch;

        /// <summary>
        /// Constructor for DesignTimeTools.
        /// </summary>
        internal DesignTimeTools(TestParameters parameters, WatchItemRun watchRun)
        {
            this.parameters = parameters;
            this.currentWatch = watchRun;
        }

        #region IDesignTools Members

        /// <summary>
        /// True if in design time mode.
        /// </summary>
        public bool DesignMode
        {
            // Always true here. It lets a script branch between design-time testing and a real
            // run.
            get { return true; }
        }

        /// <summary>
        /// Displays a message to the user during design time testing.
        /// </summary>
        /// <param name="message"></param>
        public void MessageBox(string message)
        {
            // With message boxes turned off, the call returns without showing anything.
            if (this.parameters.ShowDesignMessageBoxes)
            {
                using (Obnevio.UI.MessageBoxPrompt prompt =
                    new Obnevio.UI.MessageBoxPrompt(String.Empty, String.Empty, DialogResult.OK, true,
                    MessageBoxIcon.None, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1))
                {
                    // The "do not show again" box is hidden so every call shows its prompt, and a
                    // test run never suppresses later messages.
                    prompt.HideDoNotShowAgainCheckbox = true;

                    // Parented to the script manager form with the project name as caption, so the
                    // dialog is modal to the editor.
                    prompt.Show(Obnevio.Project.Script.UI.ScriptManager.Instance.Form, message, Obnevio.Project.BaseProject.Name);
                }
            }
        }

        /// <summary>
        /// Display an error to the user during design time testing.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        public bool ShowError(string message, string caption)
        {
            // When boxes are hidden, this returns false, the same as a Cancel, so a script that
            // continues only on OK will stop.
            if (this.parameters.ShowDesignMessageBoxes)
            {
                using (Obnevio.UI.MessageBoxPrompt prompt =
                    new Obnevio.UI.MessageBoxPrompt(String.Empty, String.Empty, DialogResult.OK, true,
                    MessageBoxIcon.Error, MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1))
                {
                    prompt.HideDoNotShowAgainCheckbox = true;

                    Obnevio.UI.PromptResult result = prompt.Show(Obnevio.Project.Script.UI.ScriptManager.Instance.Form, message, caption);

                    // Only OK counts as true. Cancel or closing the dialog gives false.
                    return (result.Result == DialogResult.OK);
                }
            }
            // Reached only when message boxes are turned off.
            return false;
        }

        /// <summary>
        /// Display a warning to the user during design time testing.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        public bool ShowWarning(string message, string caption)
        {
            if (this.parameters.ShowDesignMessageBoxes)
            {
                using (Obnevio.UI.MessageBoxPrompt prompt =
                    new Obnevio.UI.MessageBoxPrompt(String.Empty, String.Empty, DialogResult.OK, true,
                    MessageBoxIcon.Warning, MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1))
                {
                    prompt.HideDoNotShowAgainCheckbox = true;

                    Obnevio.UI.PromptResult result = prompt.Show(Obnevio.Project.Script.UI.ScriptManager.Instance.Form, message, caption);

                    return (result.Result == DialogResult.OK);
                }
            }
            // Same as ShowError: with boxes turned off, the answer is false.
            return false;
        }

        /// <summary>
        /// Log the exception to the design time output window. 
        /// This replaces all ShowErrorMessage calls from the script, since they will
        /// no longer be the same as at runtime.
        /// </summary>
        /// <param name="error"></param>
        public void LogException(Exception error)
        {
            // Passing true to ShowErrorMessage sends the error to the design-time error display
            // instead of the runtime error path.
            Obnevio.Project.BaseProject.ShowErrorMessage(error, true);
        }

        /// <summary>
        /// Creates an object to watch during design time testing.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Watch(string name, object value)
        {
            // The overload without a type leaves WatchItem.Create to work out the type from the
            // value.
            WatchItem watchItem = WatchItem.Create(name, value);

            this.currentWatch.AddWatchItem(watchItem);
        }

        /// <summary>
        /// Creates an object to watch during design time testing.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Watch(string name, object value, Type valueType, string key)
        {
            // The explicit type and key are passed on, and the final argument is always null.
            WatchItem watchItem = WatchItem.Create(name, value, valueType, key, null);

            this.currentWatch.AddWatchItem(watchItem);
        }

        #endregion
    }

    /// <summary>
    /// Class that provides utilies to get token values and perform design tools during design time testing.
    /// </summary>
    internal class DesignWorkflowApi : MarshalByRefObject, IWorkflowApi
    {
        /// <summary>
        /// Below are the class and token variables.
        /// </summary>
        private TestParameters testParameters;
        /// <summary>
        /// Given by the caller rather than read from testParameters, which holds no version.
        /// </summary>
        private int workflowVersion;
        /// <summary>
        /// Built once per instance, so tokens set by the script last only as long as this test run.
        /// </summary>
        private WorkflowTokenManager tokenManager = new WorkflowTokenManager();
        private string scriptAssemblyName;

        #region Class Constructor
        /// <summary>
        /// Internal constructor for WorkflowApi.
        /// </summary>
        internal DesignWorkflowApi(TestParameters parameters, int workflowVersion, string scriptAssemblyName)
        {

            this.testParameters = parameters;
            this.workflowVersion = workflowVersion;
            // Loaded in list order. A later enabled token with the same name replaces an earlier
            // one, and disabled tokens never reach the manager.
            this.scriptAssemblyName = scriptAssemblyName;

            // Stuff the token collections
            foreach (TestToken tt in this.testParameters.Tokens)
            {
                if (tt.Enabled)
                {
                    this.tokenManager.SetTokenValue(tt.Name, tt.Value);
                }
            }
        }
        #endregion

        #region IWorkflowApi Members

        /// <summary>
        /// Gets the token manager of the currently executing workflow.
        /// </summary>
        public WorkflowTokenManager Tokens
        {
            get { return this.tokenManager; }
        }

        /// <summary>
        /// Gets the initiator of the workflow created. 
        /// </summary>
        public string Initiator
        {
            // Test values are read live, so editing the shared TestParameters during a run changes
            // what the script sees.
            get { return this.testParameters.Initiator; }
        }

        /// <summary>
        /// Gets the version number of the workflow being executed
        /// </summary>
        public int WorkflowVersion
        {
            get { return this.workflowVersion; }
        }

        /// <summary>
        /// Gets the instance ID of the workflow being executed.
        /// </summary>
        public Guid InstanceId
        {
            get { return this.testParameters.InstanceId; }
        }

        /// <summary>
        /// Gets the ID of the workflow being executed.
        /// </summary>
        public int WorkflowId
        {
            get { return this.testParameters.WorkflowId; }
        }

        /// <summary>
        /// Gets the name of the workflow being executed.
        /// </summary>
        public string WorkflowName
        {
            get { return this.testParameters.WorkflowName; }
        }

        /// <summary>
        /// Executes a script callback command and returns the result.
        /// </summary>
        public object ExecuteCommand(object command)
        {
            IScriptCallbackCommand scriptCommand = command as IScriptCallbackCommand;
            if (scriptCommand != null)
            {
                // Callback commands are recognised but cannot run at design time, so a script that
                // uses them fails with not-implemented here, while other objects get not-supported
                // as at runtime.
                throw WER.NewNotImplementedException();
            }
            else
            {
                throw WER.NewNotSupportedException();
            }
        }

        /// <summary>
        /// Resolves a text containing tokens and returns the resolved string.
        /// </summary>
        public string ResolveToken(string textToResolve, bool makeBlank)
        {
            // make sure the token map exists
            if (this.tokenManager.TokenMap == null)
            {
                // The token map is created lazily here, but only on this path. The value and array
                // methods guard against a null map instead of creating one.
                this.tokenManager.TokenMap = new TokenMap();
            }

            // Make sure we have an Initiator token if there is one
            this.tokenManager.TokenMap.TokenValues["initiator"] = Initiator;

            // Ask tokenizer if there are tokens in the text
            List<TokenParserMatch> matchStack = Obnevio.TokenParser.RetrieveTokens(textToResolve);

            // Check if any of the match have a token that doesn't exist in our token list
            HashSet<string> missingTokens = new HashSet<string>();
            foreach (TokenParserMatch match in matchStack)
            {
                // Names are collected in a set, so a token used several times in the text is asked
                // for only once.
                if (this.tokenManager.TokenMap == null || !this.tokenManager.TokenMap.ContainsToken(match.TokenName))
                {
                    missingTokens.Add(match.TokenName);
                }
            }

            // Display the request to the user
            if (missingTokens.Count > 0)
            {
                // Prompts the author for values before resolving, so the result below uses
                // whatever was typed in.
                this.MissingTokenRequest(missingTokens);
            }


            // Null passed for both leading arguments, so resolution uses the token manager alone,
            // with no entry or profile.
            return this.tokenManager.ResolveTokens(null, null, textToResolve, makeBlank);

        }

        /// <summary>
        /// Resolves a text containing a single token and returns the resolved value.
        /// If the result is an array an array will be returned.
        /// </summary>
        public object ResolveTokenToValue(string textToResolve)
        {
            // Ask tokenizer if there are tokens in the text
            List<TokenParserMatch> matchStack = Obnevio.TokenParser.RetrieveTokens(textToResolve);

            // Check if any of the match have a token that doesn't exist in our token list
            HashSet<string> missingTokens = new HashSet<string>();
            foreach (TokenParserMatch match in matchStack)
            {
                // Unlike ResolveToken, this path does not create a map or set the initiator, so
                // with no map every token counts as missing and is prompted for.
                if (this.tokenManager == null || this.tokenManager.TokenMap == null || 
                    !this.tokenManager.TokenMap.ContainsToken(match.TokenName))
                {
                    missingTokens.Add(match.TokenName);
                }
            }

            // Display the request to the user
            if (missingTokens.Count > 0)
            {
                this.MissingTokenRequest(missingTokens);
            }

            // ResolveToken method returns the raw value, which may be an array or null, rather
            // than a joined string.
            ResolveTokenOptions options = new ResolveTokenOptions();
            options.ResolveMethod = ResolveTokenMethod.ResolveToken;
            options.Text = textToResolve;
            ResolveTokenResults tokenResults = this.tokenManager.ResolveTokens(options);
            return tokenResults.ResultValue;
        }

        /// <summary>
        /// Resolves a text containing an array of tokens and returns an array of resolved values that are positionally 
        /// interspersed with static text.
        /// </summary>
        public object ResolveArrayToken(string textToResolve)
        {
            // Ask tokenizer if there are tokens in the text
            List<TokenParserMatch> matchStack = Obnevio.TokenParser.RetrieveTokens(textToResolve);

            // Check if any of the match have a token that doesn't exist in our token list
            HashSet<string> missingTokens = new HashSet<string>();
            foreach (TokenParserMatch match in matchStack)
            {
                if (this.tokenManager == null || this.tokenManager.TokenMap == null ||
                    !this.tokenManager.TokenMap.ContainsToken(match.TokenName))
                {
                    missingTokens.Add(match.TokenName);
                }
            }

            // Display the request to the user
            this.MissingTokenRequest(missingTokens);

            ResolveTokenOptions options = new ResolveTokenOptions();
            // ResolveArray method returns the static text and token values in their text
            // positions.
            options.ResolveMethod = ResolveTokenMethod.ResolveArray;
            options.Text = textToResolve;
            ResolveTokenResults tokenResults = this.tokenManager.ResolveTokens(options);
            return tokenResults.ResultValue;
        }

        /// <summary>
        /// Gets the value of a token as a multi-value (e.g. {tokenname[0]}..{tokenname[n]}). 
        /// This method will return a list of objects containing the multi-values. 
        /// If it is not a multi-value, the list will contain a single object with the value of the token.
        /// </summary>
        /// <param name="tokenName">String that can contain letters, numbers and the underscore character</param>
        /// <returns>List of objects containing the multi-values</returns>
        public List<object> GetTokenAsMultiValue(string tokenName)
        {
            // Goes through ResolveTokenToValue, so a missing token prompts the author before the
            // list is built.
            object value = this.GetTokenValueFromName(tokenName);

            if (value == null)
            {
                return new List<object>();
            }

            TypeConverter converter = TypeDescriptor.GetConverter(value);

            // Same rules as the runtime version: null gives an empty list, arrays are copied,
            // ICollection<object> is copied, and anything else is wrapped as one element.
            if ((converter is ArrayConverter) || (value is Array))
            {
                Array arrayValue = value as Array;
                List<object> toReturn = new List<object>();
                foreach (object o in arrayValue)
                {
                    toReturn.Add(o);
                }
                return toReturn;
            }
            else if (value is ICollection<object>)
            {
                return new List<object>((ICollection<object>)value);
            }

            return new List<object>() { value };
        }

        /// <summary>
        /// Gets the value of the token as an object.
        /// If it is a multi-value token, it will return one of the multi-values as an object. 
        /// The multiple-values are zero based. If it is a multi-value token it will return 
        /// zeroth multi-value (e.g. {tokenname[0]})
        /// Similarly, to get the nth multivalue the tokenName parameter need to be passed to the method as: 
        /// GetTokenValueFromName(tokenName + "[n - 1]")       
        /// </summary>
        /// <param name="tokenName"></param>
        /// <returns>Object containing the token value</returns>
        public object GetTokenValueFromName(string tokenName)
        {
            string token = TokenParser.CreateToken(tokenName, true);
            return this.ResolveTokenToValue(token);
        }

        /// <summary>
        /// Gets the value of specified token as string using the specified index.
        /// This method is a wrapper around Obnevio.TokenParser.CreateToken and
        /// WorkflowActivity.ResolveToken.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetTokenValueFromNameAsString(string tokenName, int index)
        {
            return this.GetTokenValueFromNameAsString(tokenName, null, index.ToString(CultureInfo.InvariantCulture), null);
        }

        /// <summary>
        /// Gets the value of specified token as string using the specified regExp.
        /// This method is a wrapper around Obnevio.TokenParser.CreateToken and
        /// WorkflowActivity.ResolveToken.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="regExp"></param>
        /// <returns></returns>
        public string GetTokenValueFromNameAsString(string tokenName, string regExp)
        {
            return this.GetTokenValueFromNameAsString(tokenName, regExp, null, null);
        }

        /// <summary>
        /// Gets the value of specified token as string using the specified regExp and index.
        /// This method is a wrapper around Obnevio.TokenParser.CreateToken and
        /// WorkflowActivity.ResolveToken.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="regExp"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetTokenValueFromNameAsString(string tokenName, string regExp, string index)
        {
            return this.GetTokenValueFromNameAsString(tokenName, regExp, index, null);
        }

        /// <summary>
        /// Gets the value of specified token as string using the specified regExp, index and format.
        /// This method is a wrapper around Obnevio.TokenParser.CreateToken and
        /// WorkflowActivity.ResolveToken.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="regExp"></param>
        /// <param name="index"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public string GetTokenValueFromNameAsString(string tokenName, string regExp, string index, string format)
        {
            string tokenText = TokenParser.CreateToken(tokenName, regExp, index, format, null, true, null, false);
            return this.ResolveToken(tokenText, true);
        }

        /// <summary>
        /// Sets the value of a token to a new value. If the token is not found, it will be added.
        /// </summary>
        public void SetTokenValue(string tokenName, object tokenValue)
        {
            this.tokenManager.SetTokenValue(tokenName, tokenValue);
            // Design time writes straight to the local token manager, with no controller or
            // runtime fallback.
            return;
        }

        /// <summary>
        /// Creates a List out of the passed in collection and stores that list under the specified name. Existing tokens will be overwritten.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="collection"></param>
        /// <param name="convertToString"></param>
        public void SetMultiValueToken(string tokenName, ICollection collection, bool convertToString)
        {
            List<object> tokenList = ScriptRuntimeUtils.ConvertTokenList(collection, convertToString);

            this.SetTokenValue(tokenName, tokenList);
        }

        /// <summary>
        /// Creates a List out of the passed in collection and stores that under the specified activity token name. Existing tokens will be overwritten.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="collection"></param>
        /// <param name="convertToString"></param>
        public void SetMultiValueActivityToken(string tokenName, ICollection collection, bool convertToString)
        {
            List<object> tokenList = ScriptRuntimeUtils.ConvertTokenList(collection, convertToString);

            this.SetActivityTokenValue(tokenName, tokenList);
        }

        /// <summary>
        /// Sets the value of a token to a new value. If the token is not found, it will be added.
        /// </summary>
        public void SetTokenValue(string tokenName, object tokenValue, bool convertToString)
        {
            if (convertToString)
            {
                this.SetTokenValue(tokenName, Convert.ToString(tokenValue));
            }
            else
            {
                this.SetTokenValue(tokenName, tokenValue);
            }
        }

        /// <summary>
        /// Sets the value of an activity token to a new value. If the token is not found, it will be added.
        /// </summary>
        public void SetActivityTokenValue(string tokenName, object tokenValue, bool convertToString)
        {
            if (convertToString)
            {
                this.SetActivityTokenValue(tokenName, Convert.ToString(tokenValue));
            }
            else
            {
                this.SetActivityTokenValue(tokenName, tokenValue);
            }
        }

        /// <summary>
        /// Sets the value of a named workflow token (non-entry/profile) to a new value.
        /// If the token is not found, it will be added.
        /// </summary>
        public void SetActivityTokenValue(string tokenName, object tokenValue)
        {
            // The activity name comes from the test parameters and is combined by the token
            // manager, so design-time activity tokens land in the same map as plain tokens under
            // the formatted name.
            string fullName = this.tokenManager.FormatActivityToken(
                this.testParameters.ActivityName, tokenName );

            this.SetTokenValue(fullName, tokenValue);
        }

        /// <summary>
        /// Sends a error message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackError(string message)
        {
            this.TrackMessage("{20}", message, null);
        }

        /// <summary>
        /// Sends a formatted error message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackError(string message, params object[] formatArgs)
        {
            this.TrackMessage("{20}", message, formatArgs);
        }

        /// <summary>
        /// Sends a message from an exception to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="error"></param>
        public void TrackError(Exception error)
        {
            this.Track("{20}", error);
        }

        /// <summary>
        /// Sends a warning message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackWarning(string message)
        {
            this.TrackMessage("{21}", message, null);
        }

        /// <summary>
        /// Sends a formatted warning message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackWarning(string message, params object[] formatArgs)
        {
            this.TrackMessage("{21}", message, formatArgs);
        }

        /// <summary>
        /// Sends a warning message from an exception to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="error"></param>
        public void TrackWarning(Exception error)
        {
            this.Track("{21}", error);
        }

        /// <summary>
        /// Sends an informational message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackInformation(string message)
        {
            this.TrackMessage("{22}", message, null);
        }

        /// <summary>
        /// Sends a formatted informational message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackInformation(string message, params object[] formatArgs)
        {
            this.TrackMessage("{22}", message, formatArgs);
        }

        /// <summary>
        /// Sends entry data to either the audit trail and job tracker.
        /// </summary>
        public void TrackEntry(int entryId, string entryFullpath, string entryRepository, string entryServer, Guid entryGUID)
        {
            EntryInformation82 info = new EntryInformation82(entryFullpath, entryId, entryRepository, entryServer, entryGUID);
            this.Track("{11}", info);
        }

        /// <summary>
        /// Sends additional data with a key integer to either the audit trail and/or the job tracker.
        /// </summary>
        public void Track(string trackingKey, object trackingData)
        {
            // Design level, just track it to the output window
            Project.Script.ScriptErrorSeverity severity = Project.Script.ScriptErrorSeverity.Information;
            string message = null;

            // The keys are compared as exact strings, so only "{20}" and "{21}" raise severity.
            // Every other key, including entry tracking, is reported as information.
            if (trackingKey == "{20}")
            {
                severity = Project.Script.ScriptErrorSeverity.Error;
                // Errors and warnings use ToString, so an exception shows its full text, stack
                // trace included.
                message = trackingData == null ? null : trackingData.ToString();
            }
            else if (trackingKey == "{21}")
            {
                severity = Project.Script.ScriptErrorSeverity.Warning;
                message = trackingData == null ? null : trackingData.ToString();
            }
            else
            {
                // Else convert the whole thing to a string.
                // We don't know about actual data types for E-mail and Document Tracking.
                if (trackingData != null)
                {
                    // Convert.ToString is used here, so an object with no useful ToString shows
                    // its type name.
                    message = Convert.ToString(trackingData);
                }
            }

            // Everything is reported under the fixed source "Track" in the script error list.
            // Nothing leaves the designer.
            Project.Script.UI.ScriptManager.Instance.ErrorList.ReportError("Track", severity, message);
        }

        /// <summary>
        /// Terminates the workflow.
        /// </summary>
        public void TerminateWorkflow()
        {
            this.TerminateWorkflow(String.Empty);
        }

        /// <summary>
        /// Terminates the workflow using a reason.
        /// </summary>
        public void TerminateWorkflow(string reason)
        {
            // Ending the run is only simulated. It is logged as a warning with the test instance
            // ID, and the script keeps running after the call.
            string messageToTrack = string.Format(Resources.TerminateRequest, InstanceId);
            if (!string.IsNullOrEmpty(reason))
            {
                // The reason is appended after a space, and only when it is not empty.
                messageToTrack = string.Format("{0} {1}", messageToTrack, reason);
            }

            this.Track("{21}", messageToTrack);
        }

        /// <summary>
        /// Completes the workflow.
        /// </summary>
        public void CompleteWorkflow()
        {
            this.CompleteWorkflow(String.Empty);
        }

        /// <summary>
        /// Completes the workflow using a reason.
        /// </summary>        
        public void CompleteWorkflow(string reason)
        {
            // Completion is simulated the same way, using its own resource text, also at warning
            // level.
            string messageToTrack = string.Format(Resources.TerminateCompleteRequest, InstanceId);
            if (!string.IsNullOrEmpty(reason))
            {
                messageToTrack = string.Format("{0} {1}", messageToTrack, reason);
            }

            this.Track("{21}", messageToTrack);
        }

        #endregion

        #region Helper methods

        private void TrackMessage(string trackingKey, string message, object[] formatArgs)
        {
            if (formatArgs != null && formatArgs.Length > 0)
            {
                try
                {
                    // Same swallow-on-failure rule as the runtime TrackMessage, so design and
                    // runtime log the same text.
                    message = string.Format(message, formatArgs);
                }
                catch
                {
                }
            }

            this.Track(trackingKey, message);
        }

        private void MissingTokenRequest(HashSet<string> missingTokens)
        {
            try
            {
                // Maps each missing name to its current value (or null) for the request dialog,
                // which edits the entries in place.
                Dictionary<string, object> missingTokenValues = new Dictionary<string, object>();

                foreach (string missingToken in missingTokens)
                {
                    // Some local tokens we put in here need to be serialized to strings
                    object tokenValue = null;
                    if(this.tokenManager != null && this.tokenManager.TokenMap != null)
                    {
                        // A token may be in the value table without being found by ContainsToken.
                        // Such a value is used to prefill the dialog.
                        this.tokenManager.TokenMap.TokenValues.TryGetValue(missingToken, out tokenValue);
                    }

                    // Arrays are shown as one string joined by "; ", for example {"a","b"} becomes
                    // "a; b". This matches the split on ';' when the answers are read back.
                    Array tokenArray = tokenValue as Array;
                    if (tokenArray != null)
                    {
                        List<string> arrayStrings = new List<string>();
                        foreach (object o in tokenArray)
                        {
                            arrayStrings.Add(Convert.ToString(o));
                        }

                        tokenValue = string.Join("; ", arrayStrings);
                    }


                    missingTokenValues.Add(missingToken, tokenValue);
                }

                // If the same name appeared twice the Add above would throw, but the HashSet input
                // means each name appears once.
                using (UI.TokenRequestDialog dlg = new UI.TokenRequestDialog(missingTokenValues))
                {
                    IWin32Window parent = Project.Script.UI.ScriptManager.Instance != null ? Project.Script.UI.ScriptManager.Instance.Form : null;

                    // Answers are written back only on OK. On cancel, the tokens stay missing and
                    // resolution goes ahead without them.
                    if (dlg.ShowDialogRtl(Project.Script.UI.ScriptManager.Instance.Form) == DialogResult.OK)
                    {
                        foreach (string key in missingTokenValues.Keys)
                        {
                            object value = missingTokenValues[key];
                            if (value is string && value != null)
                            {
                                
                                // Any ';' in an answer makes it multi-valued. "a; b" becomes
                                // {"a","b"}, dropping the space left by the join, and text with no
                                // ';' stays a single string.
                                string[] stringArray = ((string)value).Split(new string[] { "; ", ";" }, StringSplitOptions.None);
                                if (stringArray.Length > 1)
                                {
                                    value = stringArray;
                                }
                            }

                            this.tokenManager.SetTokenValue(key, value);
                        }
                    }
                }

            }
            catch(Exception ex)
            {
                // Any failure while asking is shown to the author and swallowed, so resolution
                // still goes ahead with whatever values exist.
                ShortErrorDialog.ShowDialog(ex, Project.Script.UI.ScriptManager.Instance.Form);
            }
        }

        /// <summary>
        /// Check if the assembly is a script runtime assembly.
        /// </summary>
        public bool IsScriptAssembly(string assemblyName)
        {
            return string.Equals(assemblyName, this.scriptAssemblyName);
        }
        #endregion
    }

    /// <summary>
    /// This class is created by the TestDialog to collect information from the user and pass it back to the TestDialog.
    /// </summary>
    public class TestParameters
    {
        public TestParameters()
        {
            // Tokens starts as an empty list, so a fresh instance can be iterated without a null
            // check.
            this.Tokens = new List<TestToken>();

            // Defaults: the bound entry follows the starting entry, and design message boxes are
            // shown.
            this.BoundEntryIsSameAsStarting = true;
            this.ShowDesignMessageBoxes = true;
        }

        public string ActivityName
        {
            get;
            set;
        }

        public string WorkflowName
        {
            get;
            set;
        }

        public int WorkflowId
        {
            get;
            set;
        }

        public string Initiator
        {
            get;
            set;
        }

        public Guid InstanceId
        {
            get;
            set;
        }

        public bool ShowDesignMessageBoxes
        {
            get;
            set;
        }

        public bool BoundEntryIsSameAsStarting
        {
            get;
            set;
        }

        public ObnevioTaskEntry StartingEntry
        {
            get;
            set;
        }

        public ObnevioTaskEntry BoundEntry
        {
            get;
            set;
        }

        public ObnevioTaskProfile Profile
        {
            get;
            set;
        }

        public List<TestToken> Tokens
        {
            get;
            set;
        }

        public string BoundEntryValue
        {
            get;
            set;
        }

        public string StartingEntryValue
        {
            get;
            set;
        }

        public TimeSpan ScriptExecutionTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a deep clone of this TestParameters instance.
        /// </summary>
        /// <returns>A clone of this TestParameters instance.</returns>
        public TestParameters Clone()
        {
            // MemberwiseClone copies all fields first. The steps below replace the shared
            // references that a test run could change.
            TestParameters clone = (TestParameters)this.MemberwiseClone();
            if (this.StartingEntry != null)
            {
                // The entries are cloned separately so the clone and the original never share an
                // entry.
                clone.StartingEntry = this.StartingEntry.Clone();

                //Make sure that the StartingEntry and BoundEntry is not the same object reference
                if(this.BoundEntryIsSameAsStarting)
                {
                    // When the bound entry mirrors the starting one, it gets its own second clone,
                    // so the two never share a reference and a change to one does not show in the
                    // other.
                    clone.BoundEntry = this.StartingEntry.Clone();
                }
            }

            // A bound entry that was set apart from the starting one is cloned on its own. When it
            // mirrors a null starting entry, it stays as MemberwiseClone left it.
            if(!this.BoundEntryIsSameAsStarting && this.BoundEntry != null)
            {
                clone.BoundEntry = this.BoundEntry.Clone();
            }
            
            // A profile with no inner Profile becomes null in the clone, not an empty shell.
            clone.Profile = this.CloneProfile(this.Profile);
            clone.Tokens = this.CloneTokens();

            return clone;
        }

        private ObnevioTaskProfile CloneProfile(ObnevioTaskProfile profile)
        {
            if (profile == null || profile.Profile == null)
            {
                return null;
            }

            ObnevioTaskProfile clone = new ObnevioTaskProfile();

            clone.Profile = new Obnevio.Connection.ConnectionProfile(profile.Profile);
            clone.ProfileId = profile.ProfileId;

            return clone;
        }

        private List<TestToken> CloneTokens()
        {
            List<TestToken> toReturn = new List<TestToken>();
            if (this.Tokens != null)
            {
                foreach (TestToken token in this.Tokens)
                {
                    // Each token is cloned shallowly, so a reference Value such as an array is
                    // still shared with the original.
                    toReturn.Add(token.Clone());
                }
            }

            return toReturn;
        }
    }

    /// <summary>
    /// One named sample value for design-time tests. Only enabled tokens are loaded by
    /// DesignWorkflowApi.
    /// </summary>
    public class TestToken
    {
        public TestToken()
        {
            // New tokens start enabled and typed as strings, so ConvertValue leaves their text
            // unchanged.
            this.Enabled = true;
            this.Type = TestTokenType.String;
        }


        public string Name
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public TestTokenType Type
        {
            get;
            set;
        }

        public TestToken Clone()
        {
            return (TestToken)this.MemberwiseClone();
        }

        /// <summary>
        /// Only string values and the string elements of arrays are converted. Other values keep
        /// their type.
        /// </summary>
        internal void ConvertValue()
        {
            if (this.Value is string)
            {
                this.Value = this.ConvertValueFromString((string)this.Value);
            }
            else if(this.Value is Array)
            {
                List<object> mciList = new List<object>();
                foreach(object o in (Array)this.Value)
                {
                    if (o is string)
                    {
                        mciList.Add(this.ConvertValueFromString((string)o));
                    }
                    else
                    {
                        mciList.Add(o);
                    }
                }

                // The result is always an object[], even if the original was a typed array such as
                // string[].
                this.Value = mciList.ToArray();
            }
        }

        private object ConvertValueFromString(string value)
        {
            switch (this.Type)
            {
                case TestTokenType.Integer:
                    {
                        int x;
                        // TryParse uses the current culture, so "1,5" may parse differently on
                        // different machines for decimal and date types.
                        if (int.TryParse(value, out x))
                        {
                            return x;
                        }
                    }
                    break;
                case TestTokenType.Decimal:
                    {
                        decimal d;
                        if (decimal.TryParse(value, out d))
                        {
                            return d;
                        }
                    }
                    break;
                case TestTokenType.Bool:
                    {
                        bool b;
                        if (bool.TryParse(value, out b))
                        {
                            return b;
                        }
                    }
                    break;
                case TestTokenType.DateTime:
                    {
                        DateTime dt;
                        if (DateTime.TryParse(value, out dt))
                        {
                            return dt;
                        }
                    }
                    break;
                case TestTokenType.Long:
                    {
                        long l;
                        if (long.TryParse(value, out l))
                        {
                            return l;
                        }
                    }
                    break;
            }

            // Text that does not parse for its type, and the String type itself, is returned as
            // the original string instead of failing.
            return value;
        }
    }
}
