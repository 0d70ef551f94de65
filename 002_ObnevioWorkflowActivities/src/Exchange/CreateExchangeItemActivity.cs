/*
 * Runs a workflow step that creates an item on a configured Exchange server through an external
 * task service, then publishes the outcome as tokens and as an ExchangeItemReference. ExecuteTask
 * copies Options, resolves the token text in each field in use, looks up the server's web service
 * settings by ServerName and hands both to IExchangeActivityTaskService. When the service reports
 * the task as started the activity stays Executing; otherwise the direct results go to
 * ProcessTaskDirectlyExecutedEvent. ProcessResults reads the created item's id from the first
 * CreateExchangeItemTaskResult, resolves the raw field text from Options again for the SMTP-list
 * and Subject tokens, and stores the reference together with the server name.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Exchange.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Exchange
{
    public class CreateExchangeItemActivity : TaskActivityBase
    {
        public const string ServerNamePropertyName = "ServerName";
        public const string ExchangeItemPropertyName = "ExchangeItemReference";

        public static string OptionsPropertyName = "Options";
        public static DependencyProperty ServerNameProperty, OptionsProperty, ExchangeItemReferenceProperty;

        /// <summary>
        /// Registers the three dependency properties. ServerName and Options carry the
        /// NonSerialized metadata option, while ExchangeItemReference uses default metadata.
        /// </summary>
        static CreateExchangeItemActivity()
        {
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(CreateExchangeItemOptions), typeof(CreateExchangeItemActivity), new PropertyMetadata(DependencyPropertyOptions.NonSerialized));
            ServerNameProperty = DependencyProperty.Register(ServerNamePropertyName, typeof(string), typeof(CreateExchangeItemActivity), new PropertyMetadata(DependencyPropertyOptions.NonSerialized));
            ExchangeItemReferenceProperty = DependencyProperty.Register(ExchangeItemPropertyName, typeof(ExchangeItemReference), typeof(CreateExchangeItemActivity));
        }

        ///<summary> Identifies the associated <see cref="ExchangeItemReference" />. </summary> 
        public ExchangeItemReference ExchangeItemReference
        {
            get
            {
                return (ExchangeItemReference)this.GetValue(ExchangeItemReferenceProperty);
            }

            set
            {
                this.SetValue(ExchangeItemReferenceProperty, value);
            }
        }

        ///<summary>Identifies the associated <see cref="ServerName" />. Can be resolved with a token.</summary>
        public virtual string ServerName
        {
            get
            {
                return (string)this.GetValue(ServerNameProperty);
            }

            set
            {
                this.SetValue(ServerNameProperty, value);
            }
        }

        public CreateExchangeItemOptions Options
        {
            get
            {
                return (CreateExchangeItemOptions)this.GetValue(OptionsProperty);
            }

            set
            {
                this.SetValue(OptionsProperty, value);
            }
        }

        //// Methods

        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            // Both services are required. If either is missing, the step logs a warning naming the
            // absent one (the task service is checked first), unsubscribes and closes without
            // creating anything.
            IExchangeActivityTaskService taskService = ActivityUtils.GetService<IExchangeActivityTaskService>(executionContext);
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            if (taskService == null || tokenService == null)
            {
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, taskService == null ? "IExchangeActivityTaskService" : "ITokenService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            // Token text in the item's fields is resolved here, on a copy of Options, before the
            // server name is checked.
            CreateExchangeItemTaskOptions createTaskOptions = CreateTaskOptions(executionContext, tokenService);
            // A null ServerName closes the activity with a tracked error. A server name with no
            // stored service XML throws instead, a few lines below.
            if (createTaskOptions.ServerName == null)
            {
                this.TrackError(WER.NewInvalidOperationException(WFErr.ExchangeServerNotFound, this.ServerName));
                return ActivityExecutionStatus.Closed;
            }
            // The server name keys a stored ServiceReference external object whose XML describes
            // the web service to call.
            string webServiceXml = ServerApplication.GetOptions().GetExternalObjectXml(createTaskOptions.ServerName, WorkflowExternalObjectType.ServiceReference, true);
            if (string.IsNullOrWhiteSpace(webServiceXml))
                throw WER.NewInvalidOperationException(WFErr.ExchangeServerNotFound, createTaskOptions.ServerName);
            WebServiceProperties webServiceProperties = new WebServiceProperties();
            webServiceProperties.LoadXml(webServiceXml, "WebService", null, null, true);

            ExecuteTaskOptions executeTaskOptions = CreateExecuteOptions(executionContext);
            // RunActivitiesAsTasks from the server's settings is passed on as NeverExecuteDirectly
            // for this call.
            executeTaskOptions.NeverExecuteDirectly = webServiceProperties.RunActivitiesAsTasks; 
            createTaskOptions.SetWebService(webServiceProperties);

            ExecuteTaskResult startedTaskResults = taskService.Execute(executeTaskOptions, createTaskOptions);
            // The task token is kept whatever status comes back. Started maps to Executing, which
            // leaves the activity open. Any other status processes the direct results immediately.
            this.TaskToken = startedTaskResults.TaskToken;
            return startedTaskResults.Status == ExecuteTaskStatus.Started ? ActivityExecutionStatus.Executing : this.ProcessTaskDirectlyExecutedEvent(executionContext, startedTaskResults.DirectExecuteResults);
        }

        /// <summary>
        /// Builds the service request from a clone of Options. Resolved values are written into the
        /// copy's field arrays, so this.Options keeps the raw token text that ProcessResults
        /// resolves again. Fields whose data or Values are null are left as they are.
        /// </summary>
        private CreateExchangeItemTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            var options = new CreateExchangeItemTaskOptions();
            options.ProxyOptions = this.Options.Clone();
            options.ServerName = this.ServerName;

            //// resolve tokens at workflow runtime
            foreach (ExchangeItemFieldData fieldData in options.ProxyOptions.ExchangeItem.GetFieldsInUse())
            {
                if (fieldData != null && fieldData.Values != null)
                {
                    fieldData.Values = this.GetResolvedTokens(executionContext, tokenService, fieldData.Values).ToArray();
             
                }
            }

            return options;
        }

        /// <summary>
        /// Resolves each value with MergeArrays and collects every result into one list. A value
        /// whose results hold several entries contributes all of them, so the output can be longer
        /// than the input. Each result becomes text through Convert.ToString, which gives an empty
        /// string for null. An empty input array yields an empty list.
        /// </summary>
        private List<string> GetResolvedTokens(ActivityExecutionContext executionContext, ITokenService tokenService, string[] values)
        {
            ResolveTokenOptions options = new ResolveTokenOptions();
            // One options object is reused for every value. Only Text changes between calls; the
            // context activity stays the same for all of them.
            options.ContextActivity = executionContext.Activity;
            var objectList = new List<object>();
            for (int i = 0; i < values.Length; i++)
            {
                options.Text = values[i];
                options.ResolveMethod = ResolveTokenMethod.MergeArrays;

                ResolveTokenResults tokenResults = tokenService.ResolveTokens(options);
                tokenResults.AddResultValuesToList(objectList, true);
            }
           
           
            var resolvedValues = new List<string>();
            foreach (object obj in objectList)
            {
                resolvedValues.Add(Convert.ToString(obj));
            }

            return resolvedValues;
        }

        /// <summary>
        /// The Id token gets the created item's id. When the results carry no
        /// CreateExchangeItemTaskResult it gets an empty string, so the token is set on success and
        /// failure alike.
        /// </summary>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            ExchangeItemReference reference = null;
            bool foundSuccess = false;
            if (results.SuccessWithResults)
            {
                CreateExchangeItemTaskResult result = results.GetFirstResult<CreateExchangeItemTaskResult>();
                if (result != null)
                {
                    reference = result.Reference;
                    tokenService.SetTokenValue(this, CommonWorkflowStrings.Id, reference.ExchangeItemId);
                    foundSuccess = true;
                }
            }

            if (!foundSuccess)
            {
                tokenService.SetTokenValue(this, CommonWorkflowStrings.Id, string.Empty);
            }

            tokenService.SetTokenValue(this, Resources.ExchangeItem_TokenName_ItemType, Options.ExchangeItem.ItemType);

            if (Options.ExchangeItem != null)
            {
                foreach (ExchangeItemFieldData fieldData in Options.ExchangeItem.GetFieldsInUse())
                {
                    // MultipleSmtp fields become list-valued tokens named after the field,
                    // resolved afresh from the raw text in Options. A null value array is replaced
                    // by an empty one, which gives an empty list token.
                    if(fieldData.FieldType == ExchangeItemFieldType.MultipleSmtp)
                    {
                        List<string> tokenValues = this.GetResolvedTokens(executionContext, tokenService, fieldData.Values == null ? new string[0] : fieldData.Values.Clone() as string[]);
                        tokenService.SetTokenValue(this, fieldData.FieldName.ToString(), tokenValues); 
                    }

                    // Subject is published as one string. Only its first value is resolved, and a
                    // missing or empty value array gives an empty subject.
                    if (fieldData.FieldName == ExchangeItemField.Subject)
                    {
                        string valueOrEmpty = (fieldData.Values != null && fieldData.Values.Length > 0) ? fieldData.Values[0] : string.Empty;
                        valueOrEmpty = tokenService.ResolveTokens(executionContext.Activity, valueOrEmpty);
                        tokenService.SetTokenValue(this, ExchangeItemField.Subject.ToString(), valueOrEmpty);
                    }
                }
            }

            // Without a successful result a blank reference is still stored, so
            // ExchangeItemReference is not left null after processing. The server name is set in
            // both cases.
            if (reference == null)
                reference = new ExchangeItemReference();
            reference.ServerName = ServerName;
            this.ExchangeItemReference = reference;

            base.ProcessResults(executionContext, results);
        }

        /// <summary>
        /// Supplies the same service type that ExecuteTask uses, fetched directly from the context.
        /// </summary>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return context.GetService<IExchangeActivityTaskService>();
        }
    }
}
