using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Remoting.Lifetime;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Scripting;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.Scripting.Runtime
{
    /// <summary>
    /// Provides method for interaction between a user script and the workflow.
    /// </summary>
    public class WorkflowApi : MarshalByRefObject, WorkflowActivity.Scripting.IWorkflowApi
    {
        /// <summary>
        /// The workflow task entry
        /// </summary>
        [NonSerialized]
        private TaskExecutorContext context;

        /// <summary>
        /// Kept so the scripted path can pass the activity name to ScriptController, which can then
        /// resolve and set tokens against the running activity.
        /// </summary>
        private string activityName;

        /// <summary>
        /// Identifies the workflow queue on every runtime call. Clear sets it to null, so calls
        /// made after Clear pass a null queue.
        /// </summary>
        private IComparable queueName;

        private string initiator;

        private int workflowVersion;

        /// <summary>
        /// Compared by IsScriptAssembly with ordinal string equality, so the name must match
        /// exactly, including case.
        /// </summary>
        private string scriptAssemblyName;

        /// <summary>
        /// Used only by InitializeLifetimeService, where the same span becomes the initial lease,
        /// the renewal on each call and the sponsor timeout.
        /// </summary>
        private TimeSpan leaseTime;

        /// <summary>
        /// Internal constructor for WorkflowApi.
        /// </summary>
        internal WorkflowApi(TaskExecutorContext context, IComparable queueName,
            ScriptTaskOptions options, string scriptAssemblyName, TimeSpan leaseTime)
        {
            // Options are read once here. Initiator, version and activity name are fixed for the
            // life of this object, while instance ID, workflow ID and name are read live from the
            // context on each access.
            this.context = context;
            this.queueName = queueName;
            this.initiator = options.Initiator;
            this.workflowVersion = options.WorkflowVersion;
            this.scriptAssemblyName = scriptAssemblyName;
            this.activityName = options.ActivityName;
            this.leaseTime = leaseTime;
        }

        #region IWorkflowApi Members

        /// <summary>
        /// Gets the initiator of the workflow created.
        /// </summary>
        public string Initiator
        {
            get { return this.initiator; }
        }

        /// <summary>
        /// Gets the version number of the workflow being executed.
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
            // Reads through the context, so after Clear this throws instead of returning a stale
            // ID.
            get { return this.context.InstanceId; }
        }

        /// <summary>
        /// Gets the ID of the workflow being executed.
        /// </summary>
        public int WorkflowId
        {
            get { return this.context.WorkflowId; }
        }

        /// <summary>
        /// Gets the name of the workflow being executed.
        /// </summary>
        public string WorkflowName
        {
            get { return this.context.WorkflowName; }
        }

        /// <summary>
        /// Executes a script callback command and returns the result.
        /// </summary>
        public object ExecuteCommand(object command)
        {
            // Only IScriptCallbackCommand instances are handled. Any other object, including null,
            // ends in a not-supported exception rather than a null result.
            IScriptCallbackCommand scriptCommand = command as IScriptCallbackCommand;
            if (scriptCommand != null)
            {
                return ScriptRuntimeUtils.ExecuteCommand(this.context, this.queueName, scriptCommand);
            }
            else
            {
                throw WER.NewNotSupportedException();
            }
        }

        /// <summary>
        /// Resolves a text containing tokens and returns the resolved string.
        /// If the result is not a string, null is returned.
        /// </summary>
        public string ResolveToken(string textToResolve, bool makeBlank)
        {
            // See if this is a fancy variant (which could return non string values, also could return null). 
            object result;
            // The ScriptController path runs first. Only when it declines does resolution fall
            // back to the plain runtime utilities, so a value it handles never reaches
            // ScriptRuntimeUtils.
            if(ScriptController.TryResolveToken(this.context, this.queueName, this.activityName, textToResolve, ResolveTokenMethod.ResolveString, makeBlank, out result))
            {
                // A non-string result, such as an array or number, becomes null here, as the
                // summary promises.
                return result as string;
            }

            object value = ScriptRuntimeUtils.ResolveToken(context, queueName, textToResolve, ResolveTokenMethod.ResolveString, makeBlank);
            return value as string;
        }

        /// <summary>
        /// Resolves a text containing a single token and returns the resolved value.
        /// If the result is an array an array will be returned.
        /// </summary>
        public object ResolveTokenToValue(string textToResolve)
        {
            // See if this is a fancy variant (which could return non string values, also could return null). 
            object result;
            // Same controller-first order as ResolveToken, but the value is returned uncast and
            // blanks are always allowed, so arrays and null come back as they are.
            if (ScriptController.TryResolveToken(this.context, this.queueName, this.activityName, textToResolve, ResolveTokenMethod.ResolveToken, true, out result))
            {
                return result;
            }

            return ScriptRuntimeUtils.ResolveToken(this.context, this.queueName, textToResolve, ResolveTokenMethod.ResolveToken, true);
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
            // A token that resolves to null yields an empty list, not a list holding one null.
            object value = this.GetTokenValueFromName(tokenName);

            if (value == null)
            {
                return new List<object>();
            }

            TypeConverter converter = TypeDescriptor.GetConverter(value);

            // The converter test can be true for a non-Array value. In that case the as-cast gives
            // null and the foreach throws, so the Array check is the one that guarantees the copy.
            if ((converter is ArrayConverter) || (value is Array))
            {
                var arrayValue = value as Array;
                var toReturn = new List<object>();
                // Elements are copied into a new list, so changes to the returned list never reach
                // the resolved array.
                foreach (object o in arrayValue)
                {
                    toReturn.Add(o);
                }
                return toReturn;
            }
            else if (value is ICollection<object>)
            {
                // Only collections typed as ICollection<object> are expanded. A List<string>, for
                // example, is not one, so it falls through and is wrapped whole as a single
                // element.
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
            // The token text is built by TokenParser and then resolved as a value, so a name like
            // "x[2]" reaches the parser as given.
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
            // The index is formatted with the invariant culture so the token text carries plain
            // digits whatever the thread culture.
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
            // All string overloads end here. Null regExp, index or format are passed on unchanged
            // for TokenParser to leave out.
            string tokenText = TokenParser.CreateToken(tokenName, regExp, index, format, null, true, null, false);
            // Resolved with makeBlank set to true, so an unresolved token is blanked rather than
            // left as literal token text.
            return this.ResolveToken(tokenText, true);
        }

        /// <summary>
        /// Sets the value of a token to a new value. If the token is not found, it will be added.
        /// </summary>
        public void SetTokenValue(string tokenName, object tokenValue)
        {
            // The last argument, false, marks this as a plain token. SetActivityTokenValue passes
            // true for an activity-scoped token. The runtime utilities are used only when the
            // controller declines.
            if(!ScriptController.TrySetToken(context, queueName, activityName,
                tokenName, tokenValue, false))
            {
                ScriptRuntimeUtils.SetToken(this.context, queueName, tokenName, tokenValue, false);
            }
        }

        /// <summary>
        /// Sets the value of a token to a new value. If the token is not found, it will be added.
        /// </summary>
        public void SetTokenValue(string tokenName, object tokenValue, bool convertToString)
        {
            if (convertToString)
            {
                // Convert.ToString turns null into an empty string, so a null value stored this
                // way becomes "" rather than null.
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
            // Same controller-first order as SetTokenValue, but with the activity flag set to
            // true.
            if (!ScriptController.TrySetToken(context, queueName, activityName,
                tokenName, tokenValue, true))
            {
                ScriptRuntimeUtils.SetToken(this.context, this.queueName, tokenName, tokenValue, true);
            }
        }

        /// <summary>
        /// Sends a error message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackError(string message)
        {
            // Error messages use key "{20}". The design-time Track maps this key to Error
            // severity, so both implementations must keep the same key.
            this.TrackMessage("{20}", message, null );
        }

        /// <summary>
        /// Sends a formatted error message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackError(string message, params object[] formatArgs)
        {
            // A format that fails is swallowed in TrackMessage, and the unformatted message is
            // tracked instead.
            this.TrackMessage("{20}", message, formatArgs);
        }

        /// <summary>
        /// Sends a message from an exception to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="error"></param>
        public void TrackError(Exception error)
        {
            // The exception object itself is handed to Track with no conversion to text. How it is
            // rendered depends on the tracking path.
            this.Track("{20}", error);
        }

        /// <summary>
        /// Sends a warning message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="message"></param>
        public void TrackWarning(string message)
        {
            // Warnings use key "{21}". The design-time Track maps this key to Warning severity.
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
            // Informational messages use key "{22}", which the design-time Track reports at
            // Information severity with the data converted to a string.
            this.TrackMessage("{22}", message, null );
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
            // The constructor takes the path before the ID, which is not the order of this
            // method's parameters.
            EntryInformation82 info = new EntryInformation82(entryFullpath, entryId, entryRepository, entryServer, entryGUID);
            // Entry data goes out under key "{11}" as an EntryInformation82 object, not as text.
            Track("{11}", info);
        }

        /// <summary>
        /// Sends additional data with a key integer to either the audit trail and/or the job tracker.
        /// </summary>
        public void Track(string trackingKey, object trackingData)
        {
            // The controller may take the tracking. Otherwise the data goes straight to the
            // runtime utilities, so each call is tracked by exactly one of the two.
            if (!ScriptController.TryTrack(this.context, this.queueName, this.activityName, trackingKey, trackingData))
            {
                ScriptRuntimeUtils.TrackData(this.context, this.queueName, trackingKey, trackingData);
            }
        }

        /// <summary>
        /// Terminates the workflow.
        /// </summary>
        public void TerminateWorkflow()
        {
            // No reason is passed as an empty string, not null.
            this.TerminateWorkflow(String.Empty);
        }

        /// <summary>
        /// Terminates the workflow using a reason.
        /// </summary>
        public void TerminateWorkflow(string reason)
        {
            // The false flag distinguishes terminating from CompleteWorkflow, which calls the same
            // utility with true.
            ScriptRuntimeUtils.TerminateWorkflow(this.context, false, reason);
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
            // Completion is the same TerminateWorkflow call with the flag set to true.
            ScriptRuntimeUtils.TerminateWorkflow(this.context, true, reason);
        }

        /// <summary>
        /// Check if the assembly is a script runtime assembly.
        /// </summary>
        public bool IsScriptAssembly(string assemblyName)
        {
            // string.Equals is ordinal and null-safe, so two null names compare equal.
            return string.Equals(assemblyName, this.scriptAssemblyName); 
        }

        #endregion

        public override object InitializeLifetimeService()
        {
            // The base lease is adjusted only while it is still returned by
            // InitializeLifetimeService. The lease times must be set here, before remoting
            // activates the lease.
            object leaseObject = base.InitializeLifetimeService();

            ILease leaseInterface = leaseObject as ILease;
            // A null lease means the object lives indefinitely. It is returned unchanged in that
            // case.
            if (leaseInterface != null)
            {
                // All three times share the same span. A remote script that goes idle longer than
                // this lets the proxy expire, and later calls fail.
                leaseInterface.InitialLeaseTime = this.leaseTime;
                leaseInterface.RenewOnCallTime = this.leaseTime;
                leaseInterface.SponsorshipTimeout = this.leaseTime;
            }

            return leaseObject;
        }

        /// <summary>
        /// Clears the references to the workflow context and queue.
        /// </summary>
        internal void Clear()
        {
            // Drops the workflow references so this proxy no longer holds the context. Any member
            // that reads the context after this throws.
            this.context = null;
            this.queueName = null;
        }

        /// <summary>
        /// Sends a message to either the audit trail and/or the job tracker.
        /// </summary>
        /// <param name="trackingKey">Tracking key to use</param>
        /// <param name="message"></param>
        /// <param name="formatArgs">array of arguments to use</param>
        private void TrackMessage(string trackingKey, string message, object[] formatArgs)
        {
            // Formatting happens only when arguments are given, so a message with literal braces
            // and no arguments is tracked as is.
            if (formatArgs != null && formatArgs.Length > 0)
            {
                try
                {
                    // A mismatched format string or bad argument leaves the original message
                    // untouched instead of failing the script.
                    message = string.Format(message, formatArgs);
                }
                catch
                {
                }
            }

            this.Track(trackingKey, message);
        }

        /// <summary>
        /// Creates a List out of the passed in collection and stores that list under the specified name. Existing tokens will be overwritten.
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="collection"></param>
        /// <param name="convertToString"></param>
        public void SetMultiValueToken(string tokenName, ICollection collection, bool convertToString)
        {
            // The collection is copied into a new list (converted to strings if requested) before
            // storing, so later changes to the caller's collection do not affect the token.
            List<object> tokenList = ScriptRuntimeUtils.ConvertTokenList(collection, convertToString);

            SetTokenValue(tokenName, tokenList);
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

            SetActivityTokenValue(tokenName, tokenList);
        }
    }
}
