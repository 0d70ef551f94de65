/*
 * Runs a workflow step that updates an item through IExchangeActivityTaskService. It follows the
 * same path as the delete step: service checks, reference check, server lookup, web service setup,
 * and then either a pending task or inline completion. Before the call, CreateTaskOptions clones
 * the designer-configured CreateExchangeItemOptions and replaces the values of each in-use field
 * with their token-resolved strings, so the service receives text and not token expressions.
 * Queued execution is also forced when IsLongRunning is set. ProcessResults publishes the boolean
 * "was updated" token that the designer proxy lists among its managed tokens.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    using Obnevio.Workflow;
    using Obnevio.Workflow.Runtime;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime;
    using System.Workflow.ComponentModel;
    using Obnevio.Workflow.Activities.Exchange.Runtime;
    using Obnevio.Serialization;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.Objects;

    public class UpdateExchangeItemActivity : TaskActivityBase
    {
        public const string ExchangeItemReferencePropertyName = "ExchangeItemReference";
        public const string ServerNamePropertyName = "ServerName";
        public static string OptionsPropertyName;
        public static DependencyProperty ServerNameProperty;
        public static DependencyProperty OptionsProperty;
        public static DependencyProperty ExchangeItemReferenceProperty;

 
        static UpdateExchangeItemActivity()
        {
            OptionsPropertyName = "Options";
            // Options uses the CreateExchangeItemOptions type, the same type the designer proxy
            // edits with its Action set to Update.
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(CreateExchangeItemOptions), typeof(UpdateExchangeItemActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
            ServerNameProperty = DependencyProperty.Register(ServerNamePropertyName, typeof(string), typeof(UpdateExchangeItemActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
            ExchangeItemReferenceProperty = DependencyProperty.Register(ExchangeItemReferencePropertyName, typeof(ExchangeItemReference), typeof(UpdateExchangeItemActivity));
        }

        public ExchangeItemReference ExchangeItemReference
        {
            get
            {
                return ((ExchangeItemReference)(base.GetValue(ExchangeItemReferenceProperty)));
            }
            set
            {
                base.SetValue(ExchangeItemReferenceProperty, value);
            }
        }
        
        public CreateExchangeItemOptions Options
        {
            get
            {
                return ((CreateExchangeItemOptions)(base.GetValue(OptionsProperty)));
            }
            set
            {
                base.SetValue(OptionsProperty, value);
            }
        }

        protected override System.Workflow.ComponentModel.ActivityExecutionStatus ExecuteTask(System.Workflow.ComponentModel.ActivityExecutionContext executionContext)
        {
            IExchangeActivityTaskService service = ActivityUtils.GetService<IExchangeActivityTaskService>(executionContext);
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            // Missing services close the activity with a warning that names the first missing one.
            // The service is checked before the token service.
            if (service == null || (tokenService == null))
            {
                TrackWarning(WER.NewInvalidOperationException(WER.Error.ServiceNotRegistered, new object[] { (service == null) ? "IExchangeActivityTaskService" : "ITokenService" }));
                Unsubscribe(executionContext, this);
                return System.Workflow.ComponentModel.ActivityExecutionStatus.Closed;
            }

            // A null reference, or a blank item id, throws and fails the activity.
            if (this.ExchangeItemReference == null || string.IsNullOrWhiteSpace(this.ExchangeItemReference.ExchangeItemId))
            {
                throw new Exception(WER.FormatErrorMessage(WER.Error.ExchangeItemReferenceNotSpecified));
            }
            // Field tokens are resolved here, at execution time, against this activity's token
            // service and before the server lookup.
            UpdateExchangeItemTaskOptions options = CreateTaskOptions(executionContext, tokenService);

            // An empty or whitespace definition for the reference's server name throws, with the
            // name in the message.
            string xml = ServerApplication.GetOptions().GetExternalObjectXml(this.ExchangeItemReference.ServerName, WorkflowExternalObjectType.ServiceReference);
            if (string.IsNullOrWhiteSpace(xml))
            {
                throw WER.NewInvalidOperationException(WER.Error.WebServiceNotFound, new object[] { this.ExchangeItemReference.ServerName });
            }

            WebServiceProperties ws = new WebServiceProperties();
            ws.LoadXml(xml, WebServiceProperties.XmlElementName);

            ExecuteTaskOptions executeTaskOptions = CreateExecuteOptions(executionContext);
            executeTaskOptions.NeverExecuteDirectly = ws.RunActivitiesAsTasks;

            options.SetWebService(ws);
            // This assignment replaces the one above, so the value the service sees is true when
            // the server runs activities as tasks or the activity is long running.
            executeTaskOptions.NeverExecuteDirectly = ws.RunActivitiesAsTasks || IsLongRunning;

            ExecuteTaskResult result = service.Execute(executeTaskOptions, options);

            // The token is kept on both paths; only a Pending status leaves the activity
            // Executing.
            TaskToken = result.TaskToken;
            if (result.Status == ExecuteTaskStatus.Pending)
            {
                return System.Workflow.ComponentModel.ActivityExecutionStatus.Executing;
            }

            return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }

        protected override ITaskServiceBase GetTaskService(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            return context.GetService<IExchangeActivityTaskService>();
        }

        protected override void ProcessResults(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults results)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            bool wasUpdated = false;

            // Any result other than SuccessWithResults leaves the token false.
            if (results.SuccessWithResults)
            {
                wasUpdated = true;
            }

            tokenService.SetTokenValue(executionContext.Activity, "was updated", wasUpdated);
        }

        /// <summary>
        /// Resolved values are written through the Clone() of Options and not through Options
        /// itself. A null Options, or a null ExchangeItem on the clone, raises
        /// NullReferenceException here.
        /// </summary>
        private UpdateExchangeItemTaskOptions CreateTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            UpdateExchangeItemTaskOptions options = new UpdateExchangeItemTaskOptions();

            options.ProxyOptions = this.Options.Clone();  
            options.ExchangeItemReference = this.ExchangeItemReference;

            foreach (ExchangeItemFieldData fieldData in options.ProxyOptions.ExchangeItem.GetFieldsInUse())
            {
                // Fields with no data or no values array are passed on without change.
                if (fieldData != null && fieldData.Values != null)
                {
                    fieldData.Values = GetResolvedTokens(tokenService, fieldData.Values).ToArray();
                }
            }

            return options;
        }
        /// <summary>
        /// Resolves each raw value with the InvariantTranslatedString method and collects every
        /// result in one list. A single ResolveTokenOptions instance is reused, and only its Text
        /// changes from one value to the next. An empty input array gives an empty list.
        /// </summary>
        private List<string> GetResolvedTokens(ITokenService tokenService, string[] values)
        {
            ResolveTokenOptions options = new ResolveTokenOptions();

            List<object> resolvedValues = new List<object>();
            for (int i = 0; i < values.Length ; i++)
            {
                options.Text = values[i];
                options.ResolveMethod = ResolveTokenMethod.InvariantTranslatedString;
                ResolveTokenResults results = tokenService.ResolveTokens(options);
                // true is passed for every input value.
                results.AddResultValuesToList(resolvedValues, true);
            }
            // Only string entries are kept, so any non-string value added for an input is dropped
            // from the field's new values.
            return resolvedValues.OfType<string>().ToList();
        }
    }
}
