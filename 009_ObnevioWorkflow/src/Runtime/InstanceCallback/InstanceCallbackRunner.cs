using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Workflow.Runtime;
using System.Globalization;
using System.IO;
using System.Net;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using System.Text.RegularExpressions;
using System.Reflection;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime.InstanceCallback
{
    using Obnevio.Workflow.ComponentModel.BusinessProcess;
    using Obnevio.Workflow.Objects;

    /// <summary>
    /// Notifies the caller when an instance finishes. The callback method is "Workflow", "Web" or
    /// "WebService" (case-insensitive); any other value is treated as a handler type name.
    /// </summary>
    internal class InstanceCallbackRunner
    {
        //Instance to be selected to determine the callback mechanism
        private InstanceCallbackInformation instanceCallbackInformation;

        //To send out parameter xml
        private string outputParameters;

        /// <summary>
        /// Constructor to initialize instance callback runner
        /// </summary>
        /// <param name="instanceCallbackInformation">callback information</param>
        /// <param name="outputParameters">output parameters</param>
        public InstanceCallbackRunner(InstanceCallbackInformation instanceCallbackInformation, string outputParameters)
        {
            this.instanceCallbackInformation = instanceCallbackInformation;
            this.outputParameters = outputParameters;
        }

        /// <summary>
        /// Process the instance based on the callback mechanism works up on
        /// </summary>
        /// <returns>Callback Results element</returns>
        internal Exception Execute(WorkflowCompletionHandlerContext completionContext)
        {
            // Every failure is returned rather than thrown, so a broken callback never propagates
            // into the completion path. A null return means success.
            try
            {
                //If callback mechanism is "Workflow" then send data to the instance callback input parameter
                if (string.Equals(instanceCallbackInformation.Method, "Workflow", StringComparison.OrdinalIgnoreCase))
                {
                    using (WorkflowActivityEventNotifier notifier = WorkflowActivityEventNotifier.CreateFromQueueAddress(instanceCallbackInformation.Address, null))
                    {
                        WorkflowActivityToken token = new WorkflowActivityToken(
                            instanceCallbackInformation.WorkflowId,
                            instanceCallbackInformation.InvokingInstanceId,
                            new Guid(instanceCallbackInformation.QueueName));

                        Dictionary<string, object> tokenValues = new Dictionary<string, object>();
                        // The flag is true only for Completed; terminated or suspended instances
                        // report false.
                        tokenValues["$SyncWorkflowSuccess"] = (completionContext.Status == WorkflowStatus.Completed);
                        notifier.SendData(
                            token,
                            this.outputParameters,
                            tokenValues,
                            completionContext.SuspendOrTerminateMessage,
                            "InvokeWorkflowCallback");
                    }
                }
                //If callback mechanism is "Web" then send results to the web address mentioned in the instance callback
                else if (string.Equals(instanceCallbackInformation.Method, "WebService", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(instanceCallbackInformation.Method, "Web", StringComparison.OrdinalIgnoreCase))
                {
                    // The address is rewritten before any other use, and the rewritten value is
                    // stored back into the callback information.
                    instanceCallbackInformation.Address = ConvertWebInstanceCallbackAddress(instanceCallbackInformation.Address);

                    UriBuilder address = new UriBuilder(instanceCallbackInformation.Address);

                    //Append data to the query if not null or empty since the result types are of string type
                    if (!String.IsNullOrEmpty(instanceCallbackInformation.Data))
                    {
                        // Data goes through EscapeDataString, with or without an existing query. For
                        // example, "a=1" becomes "a=1&data=x".
                        if (String.IsNullOrWhiteSpace(address.Query))
                        {
                            address.Query = String.Format("data={0}", Uri.EscapeDataString(instanceCallbackInformation.Data));
                        }
                        else
                        {
                            // The UriBuilder.Query getter includes a leading '?' and the setter
                            // adds one, so it is trimmed here to avoid "??".
                            address.Query = String.Format("{0}&data={1}", address.Query.TrimStart('?'), Uri.EscapeDataString(instanceCallbackInformation.Data));
                        }
                    }

                    //Instance status and type
                    WebRequest request = WebRequest.Create(address.Uri);
                    request.Method = "POST";
                    ProcessAuthentication(request, instanceCallbackInformation);

                    request.ContentType = "text/xml";
                    request.Headers["LFWF-Instance-Status"] = completionContext.Status.ToString();
                    // Header values cannot contain line breaks, and WebHeaderCollection throws on
                    // them, so CR and LF are replaced with spaces.
                    request.Headers["LFWF-Instance-Status-Reason"] = StripCRLF(completionContext.SuspendOrTerminateMessage);
                    request.Headers["LFWF-Instance-ID"] = completionContext.InstanceId.ToString();
                    // The end time is sent in UTC round-trip format ("o"), for example
                    // 2000-01-01T00:00:00.0000000Z.
                    request.Headers["LFWF-Instance-EndTime"] = completionContext.TimeStamp.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
                    request.Headers["LFWF-Workflow-Name"] = completionContext.WorkflowDisplayName;
                    request.Headers["LFWF-Workflow-ID"] = Convert.ToString(completionContext.WorkflowId, CultureInfo.InstalledUICulture);
                    request.Headers["LFWF-Workflow-Host"] = Environment.MachineName;
                    request.Headers["LFWF-Workflow-Node"] = ServerApplication.Instance.NodeId;
                    request.Headers["LFWF-Workflow-Instance-URL"] = ServerApplication.GetUrlToInstance(completionContext.WorkflowDisplayName, completionContext.InstanceId);

                    //add defined custom headers
                    try
                    {
                        if (instanceCallbackInformation.CustomHeaders != null)
                        {
                            foreach (KeyValuePair<string, string> customHeader in instanceCallbackInformation.CustomHeaders)
                            {
                                request.Headers[customHeader.Key] = StripCRLF(customHeader.Value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.DiagnosticException(ex);
                    }

                    //get business process if associated
                    BusinessProcessEntityReference bpRef = completionContext.GetWorkflowProperty<BusinessProcessEntityReference>(BusinessProcessEntityReference.EntityReferenceProperty);
                    //return originating Query Item for cases where it exists
                    if (bpRef != null && bpRef.EntityId > 0)
                    {
                        request.Headers["LFWF-Workflow-Instance-BPURL"] = ServerApplication.GetUrlToBPInstance(
                            completionContext.WorkflowDisplayName, 
                            completionContext.InstanceId,
                            true/* useQueryItem */);
                    }

                    // The registration is scoped to this request's host and is released when the
                    // post and the response finish.
                    using (InvalidCertificateManager.AddRegistration(request.RequestUri.Host))
                    {
                        // The request stream must be closed before GetResponse. Disposing the
                        // writer here sends the body.
                        using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                        {
                            streamWriter.Write(outputParameters);
                        }

                        //Get Response from the web address mentioned in the instance callback
                        using (WebResponse response = request.GetResponse())
                        {
                            // No callback postback result needed
                        }
                    }
                }
                //Check for user defined instance callback handler
                else
                {
                    ICustomInstanceCallbackHandler handler = null;
                    Type handlerType = TypeGetter.GetType(instanceCallbackInformation.Method);
                    // An unresolvable type name does nothing and returns null. A type that does
                    // not implement the interface leaves handler null, so ProcessCallback throws
                    // and that error is returned.
                    if (handlerType != null)
                    {
                        if (typeof(ICustomInstanceCallbackHandler).IsAssignableFrom(handlerType))
                        {
                            handler = (ICustomInstanceCallbackHandler)Activator.CreateInstance(handlerType);
                        }

                        CustomInstanceCallbackContext callbackContext = new CustomInstanceCallbackContext();

                        callbackContext.CompletedInstanceId = completionContext.InstanceId;
                        callbackContext.CompletedSuccessfully = (completionContext.Status == WorkflowStatus.Completed);
                        callbackContext.OutputParameterXml = outputParameters;
                        callbackContext.TerminationReason = completionContext.SuspendOrTerminateMessage;
                        callbackContext.UserData = instanceCallbackInformation.Data;
                        callbackContext.WorkflowDisplayName = completionContext.WorkflowDisplayName;
                        callbackContext.WorkflowId = completionContext.WorkflowId;

                        handler.ProcessCallback(callbackContext);
                        // The handler reports its own failure through callbackContext.Error
                        // instead of throwing.
                        return callbackContext.Error;
                    }
                }
            }
            catch (Exception e)
            {
                return e;
            }

            //if no exception occured during the instance process
            return null;
        }

        /// <summary>
        /// Replaces each line-break form with one space. "\r\n" is handled first so it becomes a
        /// single space, not two.
        /// </summary>
        private string StripCRLF(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Replace("\r\n", " ");
                value = value.Replace("\n", " ");
                value = value.Replace("\r", " ");
            }
            return value;
        }

        /// <summary>
        /// Adds authentication credentials, if any, associated with the instance to the request
        /// </summary>
        /// <param name="request">Query request</param>
        /// <param name="instanceCallbackInformation">Callback information</param>
        private void ProcessAuthentication(WebRequest request, InstanceCallbackInformation instanceCallbackInformation)
        {
            // Default authentication
            request.UseDefaultCredentials = instanceCallbackInformation.UseDefaultAuthentication;

            // Authorization header value
            if (!string.IsNullOrEmpty(instanceCallbackInformation.AuthHeaderValue))
            {
                // Adding a header causes an exception only when it is the Authorization header and using Basic authentication
                // http://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.authorization.aspx
                request.Headers["Authorization"] = instanceCallbackInformation.AuthHeaderValue;
            }

            // Namedd credentials
            if (instanceCallbackInformation.UserName != null)
            {
                // Only set the password if one was specified
                string passwordPlainText = null;
                if (instanceCallbackInformation.Password != null)
                {
                    // The decrypted text has the salt's string form as a prefix, which is removed
                    // here. For example, salt 42 with stored "42secret" yields "secret".
                    passwordPlainText = new SecureString(instanceCallbackInformation.Password, true).Decrypt()
                        .Substring(instanceCallbackInformation.Salt.ToString().Length);
                }
                // A null password is passed through when none was stored.
                request.Credentials = new NetworkCredential(instanceCallbackInformation.UserName, passwordPlainText);
            }
        }

        /// <summary>
        /// Manages the translation of the instance callback URL based on the rules in a configuration file.
        /// </summary>
        /// <param name="initialAddress">The original instance callback URL.</param>
        /// <returns>The web instance callback URL after any replacements were done.</returns>
        private string ConvertWebInstanceCallbackAddress(string initialAddress)
        {
            // Find the config file that applies now and determine if we have any rules to apply.
            string configFilePath = FindFile("remap_callback_url.txt");
            // With no mapping file the address is returned unchanged.
            if (File.Exists(configFilePath))
            {
                try
                {
                    // Loop through every line from the file.
                    foreach (string aLine in File.ReadLines(configFilePath, System.Text.Encoding.UTF8))
                    {
                        // Parse this line's mapping.
                        string[] tokens = aLine.Split(',');
                        // Splitting on every comma means a comma inside the regex truncates it.
                        string regex = tokens[0];
                        string replacementValue = tokens[1];

                        // Does this line apply to this URL?
                        if (RegExUtility.IsMatch(
                            initialAddress, 
                            regex,
                            false /* caseSensitive */))
                        {
                            // Replace the regex in the callback URL.
                            return Regex.Replace(initialAddress, regex, replacementValue);
                        }
                    }
                }
                // If there is any exception, leave the original URL alone.
                catch
                {
                    return initialAddress;
                }
            }

            return initialAddress;
        }

        /// <summary>
        /// Attempts to find a specified file.  First check the current working directory, and then 
        /// the directory in which this executable resides.
        /// </summary>
        /// <param name="file">The filename.</param>
        /// <returns>The path if found.</returns>
        private static string FindFile(string file)
        {
            // Lookup order is the working directory, then this assembly's directory, then the
            // entry assembly's directory. If none exists, the bare name is returned so File.Exists
            // fails.
            if (File.Exists(file))
            {
                return file;
            }

            // Check the directory of the assembly we're in.
            Assembly assembly = typeof(InstanceCallbackRunner).Assembly;

            if (assembly != null)
            {
                string expectedPath = Path.Combine(Path.GetDirectoryName(assembly.Location), file);
                if (File.Exists(expectedPath))
                {
                    return expectedPath;
                }
            }

            // Last, try the directory of the entry assembly.
            assembly = Assembly.GetEntryAssembly();
            if (assembly != null)
            {
                string expectedPath = Path.Combine(Path.GetDirectoryName(assembly.Location), file);
                if (File.Exists(expectedPath))
                {
                    return expectedPath;
                }
            }

            return file;
        }
    }


}
