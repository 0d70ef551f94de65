/*
 * Runs a workflow step that deletes the item named by ExchangeItemReference through
 * IExchangeActivityTaskService. ExecuteTask checks that both services exist and that the reference
 * is set. It then looks up the service-reference XML for the reference's ServerName, loads it into
 * WebServiceProperties and passes task options and execute options to the service. A pending
 * result leaves the activity Executing with its TaskToken kept; otherwise the inline results are
 * processed at once. ProcessResults publishes a boolean "was deleted" token, which is true only
 * when the task reported SuccessWithResults.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    using Obnevio.Workflow;
    using Obnevio.Workflow.Runtime;
    using System;
    using System.Runtime;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using Obnevio.Workflow.Activities.Exchange.Runtime;
    using Obnevio.Serialization;
    using Obnevio.Workflow.Common;
    using Obnevio.Workflow.Activities.Exchange.UI;
    using Obnevio.Workflow.Activities.Common;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.Objects;

    public class DeleteExchangeItemActivity : TaskActivityBase
    {
        public const string ExchangeItemPropertyName = "ExchangeItemReference";
        /// <summary>
        /// Assigned in the static constructor rather than declared const, unlike
        /// ExchangeItemPropertyName.
        /// </summary>
        public static string OptionsPropertyName;
        public static DependencyProperty OptionsProperty;
        public static DependencyProperty ExchangeItemReferenceProperty;

 
        static DeleteExchangeItemActivity()
        {
            OptionsPropertyName = "Options";
            // Options is registered with DependencyPropertyOptions.Metadata, while the item
            // reference below uses the default registration.
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(DeleteExchangeItemOptions), typeof(DeleteExchangeItemActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
            ExchangeItemReferenceProperty = DependencyProperty.Register(ExchangeItemPropertyName, typeof(ExchangeItemReference), typeof(DeleteExchangeItemActivity));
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

        public DeleteExchangeItemOptions Options
        {
            get
            {
                return ((DeleteExchangeItemOptions)(base.GetValue(OptionsProperty)));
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

            // The service is tested first, so if both are missing the warning names only
            // IExchangeActivityTaskService. A missing service closes the activity with a tracked
            // warning instead of throwing.
            if (service == null || (tokenService == null))
            {
                TrackWarning(WER.NewInvalidOperationException(WER.Error.ServiceNotRegistered, new object[] { (service == null) ? "IExchangeActivityTaskService" : "ITokenService" }));
                Unsubscribe(executionContext, this);
                return System.Workflow.ComponentModel.ActivityExecutionStatus.Closed;
            }

            // A null reference, or an item id that is empty or only whitespace, fails the activity
            // with an exception, unlike the missing-service case above.
            if (this.ExchangeItemReference == null || string.IsNullOrWhiteSpace(this.ExchangeItemReference.ExchangeItemId))
            {
                throw new Exception(WER.FormatErrorMessage(WER.Error.ExchangeItemReferenceNotSpecified));
            }
            // The task options take a Clone() of the reference, so later changes to this
            // activity's property go through a separate object.
            DeleteExchangeItemTaskOptions options = CreateTaskOptions(executionContext, tokenService);

            // The server name picks the stored service-reference definition; an empty or
            // whitespace result throws with that name in the message.
            string xml = ServerApplication.GetOptions().GetExternalObjectXml(this.ExchangeItemReference.ServerName, WorkflowExternalObjectType.ServiceReference);
            if (string.IsNullOrWhiteSpace(xml))
            {
                throw WER.NewInvalidOperationException(WER.Error.WebServiceNotFound, new object[] { this.ExchangeItemReference.ServerName });
            }

            WebServiceProperties ws = new WebServiceProperties();
            ws.LoadXml(xml, WebServiceProperties.XmlElementName);

            ExecuteTaskOptions executeTaskOptions = CreateExecuteOptions(executionContext);
            // When the server is set to run activities as tasks, the service must queue the work
            // instead of running it inline.
            executeTaskOptions.NeverExecuteDirectly = ws.RunActivitiesAsTasks;

            options.SetWebService(ws);

            ExecuteTaskResult result = service.Execute(executeTaskOptions, options);

            // The token is stored before the status test, so the activity keeps it on both the
            // pending path and the inline path.
            TaskToken = result.TaskToken;
            if (result.Status == ExecuteTaskStatus.Pending)
            {
                return System.Workflow.ComponentModel.ActivityExecutionStatus.Executing;
            }

            // For inline execution, the returned status is whatever
            // ProcessTaskDirectlyExecutedEvent produces for the direct results.
            return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }

        protected override ITaskServiceBase GetTaskService(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            return context.GetService<IExchangeActivityTaskService>();
        }

        protected override void ProcessResults(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults results)
        {
            // The token service is used without a null check here, unlike in ExecuteTask.
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            bool wasDeleted = false;

            if (results.SuccessWithResults)
            {
                wasDeleted = true;
            }

            // Any outcome other than SuccessWithResults gives false, including success that
            // returned no results.
            tokenService.SetTokenValue(executionContext.Activity, "was deleted", wasDeleted);
        }

        private DeleteExchangeItemTaskOptions CreateTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, ITokenService tokenService)
        {
                return new DeleteExchangeItemTaskOptions {ExchangeItemReference = this.ExchangeItemReference.Clone(),
                                                          ProxyOptions = this.Options };
        }
    }
}
