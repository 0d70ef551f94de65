/*
 * Workflow activity that deletes one SharePoint list item through the SharePoint task service.
 * ExecuteTask checks for the services and the item reference, then looks up the named server's web
 * service settings. It then builds task options from a copy of Options plus ListItem and passes
 * them to the service. If the service is still running the task, the activity stays Executing.
 * Otherwise the direct results are processed at once. ProcessResults stores whether the item was
 * deleted in the DeletedItemToken token.
 */
using System;
using System.Diagnostics;
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.SharePoint.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// Deletes a SharePoint list item
    /// </summary>
    public class DeleteSharePointListItemActivity : TaskActivityBase
    {
        /// <summary>
        /// Name of the property.
        /// </summary>
        public const string ListItemPropertyName = "ListItem";
        /// <summary>
        /// Name of the property.
        /// </summary>
        public const string ServerNamePropertyName = "ServerName";
        /// <summary>
        /// Name of the property.
        /// </summary>
        public static string OptionsPropertyName = "Options";
        /// <summary>
        /// Dependecy property definition.
        /// </summary>
        public static DependencyProperty ServerNameProperty;
        /// <summary>
        /// Dependency property definition.
        /// </summary>
        public static DependencyProperty OptionsProperty;
        /// <summary>
        /// Dependency property definition.
        /// </summary>
        public static DependencyProperty ListItemProperty;

        /// <summary>
        /// List item to delete.
        /// </summary>
        public SharePointListItemReference ListItem
        {
            get { return (SharePointListItemReference)GetValue(ListItemProperty); }
            set { SetValue(ListItemProperty, value); }
        }

        /// <summary>
        /// Options to configure activity.
        /// </summary>
        public DeleteSharePointListItemOptions Options
        {
            get { return (DeleteSharePointListItemOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        /// <summary>
        /// Options and ServerName are registered as NonSerialized; ListItem is registered without
        /// that option.
        /// </summary>
        static DeleteSharePointListItemActivity()
        {
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(DeleteSharePointListItemOptions), typeof(DeleteSharePointListItemActivity), new PropertyMetadata(DependencyPropertyOptions.NonSerialized));
            ServerNameProperty = DependencyProperty.Register(ServerNamePropertyName, typeof(string), typeof(DeleteSharePointListItemActivity), new PropertyMetadata(DependencyPropertyOptions.NonSerialized));
            ListItemProperty = DependencyProperty.Register(ListItemPropertyName, typeof(SharePointListItemReference), typeof(DeleteSharePointListItemActivity));
        }

        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            ISharePointActivityTaskService sharepointService = ActivityUtils.GetService<ISharePointActivityTaskService>(executionContext);
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            if (sharepointService == null || tokenService == null)
            {
                // If either service is missing, a warning is tracked and the activity closes
                // without deleting anything or throwing.
                TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, new object[1] { "ISharePointActivityTaskService" }));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            // The reference must name both a list and an item id; whitespace-only values count as
            // missing.
            if (this.ListItem == null || string.IsNullOrWhiteSpace(this.ListItem.ListItemId) || string.IsNullOrWhiteSpace(this.ListItem.List))
            {
                throw new SharePointActivityException(WER.FormatErrorMessage(WFErr.SharePointListItemCouldNotBeFound), WFErr.SharePointListItemCouldNotBeFound);
            }

            // An item id of "-1" is rejected with its own error rather than being sent to the
            // server.
            if (this.ListItem.ListItemId == "-1")
            {
                throw new SharePointActivityException(WER.FormatErrorMessage(WFErr.SharePointListItemCouldNotBeDeleted), WFErr.SharePointListItemCouldNotBeDeleted);
            }

            // The task gets a clone of Options and the same ListItem reference held by this
            // activity.
            DeleteSharePointListItemTaskOptions taskOptions = CreateTaskOptions(executionContext, tokenService);

            // retrieve server info by server name
            string webServiceXml = ServerApplication.GetOptions().GetExternalObjectXml(taskOptions.ListItem.ServerName, WorkflowExternalObjectType.ServiceReference, true);
            // An unknown server name yields an empty XML string, which raises an error carrying
            // that name.
            if (string.IsNullOrWhiteSpace(webServiceXml))
            {
                throw WER.NewInvalidOperationException(WFErr.SharePointServerNotFound, new object[] { taskOptions.ListItem.ServerName });
            }
            WebServiceProperties webService = new WebServiceProperties();
            webService.LoadXml(webServiceXml, "WebService", null, null, true);

            ExecuteTaskOptions executeOptions = CreateExecuteOptions(executionContext);
            executeOptions.NeverExecuteDirectly = webService.RunActivitiesAsTasks;

            // Attaches the resolved server settings to the task options before they are executed.
            taskOptions.SetWebService(webService);

            // A long-running step also runs as a task, whatever RunActivitiesAsTasks says.
            executeOptions.NeverExecuteDirectly = webService.RunActivitiesAsTasks || this.IsLongRunning;
            // The status Executing leaves the activity open; any other status means the service
            // already ran the task, and its results are handled right away.
            ExecuteTaskResult result = sharepointService.Execute(executeOptions, taskOptions);
            // The token returned by the service is kept on the activity.
            this.TaskToken = result.TaskToken;
            if (result.Status == ExecuteTaskStatus.Executing)
            {
                return ActivityExecutionStatus.Executing;
            }
            else
            {
                return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
            }
        }

        /// <summary>
        /// Supplies the service the base class uses for task handling.
        /// </summary>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return context.GetService<ISharePointActivityTaskService>();
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            // deleted stays false unless the task succeeded with results. The token is set in
            // every case, so later steps read false after a failure.
            bool deleted = false;
            if (results.SuccessWithResults)
            {
                DeleteSharePointListItemTaskResult result = results.GetFirstResult<DeleteSharePointListItemTaskResult>();
                deleted = result.DeletedItem;
            }
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "DeletedItemToken", deleted);
        }

        private DeleteSharePointListItemTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            DeleteSharePointListItemTaskOptions executeOptions = new DeleteSharePointListItemTaskOptions();
            // Cloning gives the task its own copy, so later changes to this activity's Options do
            // not affect it.
            executeOptions.ProxyOptions = this.Options.Clone();
            executeOptions.ListItem = this.ListItem;

            return executeOptions;
        }
    }
}
