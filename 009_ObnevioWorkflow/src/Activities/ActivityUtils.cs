using System;
using System.Collections.Generic;
using System.Globalization;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// What the activities ask of the running workflow: its services, tokens, root, queues and
    /// entries.
    /// </summary>
    public static partial class ActivityUtils
    {
        /// <summary>The tokens of the activity's workflow.</summary>
        public static ITokenService GetTokenService(this ActivityExecutionContext context)
        {
            return WorkflowTokenManager.ForActivity(context.Activity);
        }

        /// <summary>The outermost activity of the activity's workflow.</summary>
        public static Activity GetRootActivity(this Activity activity)
        {
            if (activity == null)
                return null;
            while (activity.Parent != null)
                activity = activity.Parent;
            return activity;
        }

        public static T GetService<T>(ActivityExecutionContext context)
        {
            return (T)context.GetService(typeof(T));
        }

        public static T GetTaskService<T>(ActivityExecutionContext context) where T : ITaskServiceBase
        {
            return GetService<T>(context);
        }

        /// <summary>The activity of the name in the activity's workflow.</summary>
        public static Activity GetActivity(Activity activity, string qualifiedName)
        {
            return GetRootActivity(activity).GetActivityByName(qualifiedName);
        }

        /// <summary>
        /// The id of the published workflow the activity runs in: the name of the root activity's
        /// assembly; 0 for a workflow that was not published.
        /// </summary>
        public static int GetWorkflowId(this Activity activity)
        {
            int workflowId;
            return int.TryParse(GetRootActivity(activity).GetType().Assembly.GetName().Name, NumberStyles.Integer, CultureInfo.InvariantCulture, out workflowId) ? workflowId : 0;
        }

        /// <summary>
        /// Whether the activity's workflow runs with debugging: the instance's debugging
        /// information says so, or the workflow's option does (when a server's options are at hand).
        /// </summary>
        public static bool IsDebuggingEnabled(ActivityExecutionContext context)
        {
            var debugInfo = GetRootActivity(context.Activity).GetValue(Obnevio.Workflow.Runtime.WorkflowDebuggingInformation.WorkflowDebuggingProperty) as Obnevio.Workflow.Runtime.WorkflowDebuggingInformation;
            if (debugInfo != null && debugInfo.Enabled)
                return true;
            var options = ServerApplication.GetOptions();
            return options != null && options.GetWorkflowOption<bool>(GetWorkflowId(context.Activity), WorkflowServerOptionType.WorkflowDebuggingEnabled);
        }

        /// <summary>
        /// Registers the workflow queue with the server's instance queues (null when the runtime
        /// has none); a queue whose record goes when the instance ends is kept on the root activity.
        /// </summary>
        public static InstanceQueueToken RegisterInstanceQueue(ActivityExecutionContext context, Guid queueName, string activityName, string queueType,
                                                               string queueData, DateTime? expirationTime, ActivityQueueServiceFlags flags)
        {
            IInstanceQueueService service = GetService<IInstanceQueueService>(context);
            if (service == null)
                return null;
            Activity root = GetRootActivity(context.Activity);
            InstanceQueueToken token = service.RegisterInstanceQueue(GetWorkflowId(context.Activity), WorkflowEnvironment.WorkflowInstanceId,
                queueName, activityName, queueType, queueData, expirationTime, flags);
            if ((flags & ActivityQueueServiceFlags.RemoveEntryWhenInstanceCompleted) != 0)
            {
                InstanceQueueTokenCollection tokens = (InstanceQueueTokenCollection)root.GetValue(InstanceQueueTokenCollection.InstanceQueueTokenCollectionProperty);
                if (tokens == null)
                {
                    tokens = new InstanceQueueTokenCollection();
                    root.SetValue(InstanceQueueTokenCollection.InstanceQueueTokenCollectionProperty, tokens);
                }
                tokens.Add(token);
            }
            return token;
        }

        /// <summary>Deletes the record of an instance queue (the id RegisterInstanceQueue's token holds); nothing without the service.</summary>
        public static void DeleteInstanceQueue(ActivityExecutionContext context, long queueId)
        {
            GetService<IInstanceQueueService>(context)?.DeleteInstanceQueue(queueId);
        }

        /// <summary>The cultures tokens are named in: the current one, then the invariant one when asked for.</summary>
        public static IEnumerable<CultureInfo> GetEachCultureInfo(ActivityExecutionContext context, bool includeInvariant)
        {
            yield return CultureInfo.CurrentUICulture;
            if (includeInvariant && !CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture))
                yield return CultureInfo.InvariantCulture;
        }

        /// <summary>The folder part of a repository path.</summary>
        public static string GetObnevioDirectoryName(string path)
        {
            return EntryInformation82.GetPath(path);
        }

        /// <summary>Throws when the entry is in another repository than the profile's.</summary>
        public static void VerifyEntry(EntryInformation82 entry, string repository, ActivityExecutionContext context)
        {
            if (entry != null && !string.IsNullOrEmpty(entry.Repository) && !string.Equals(entry.Repository, repository, StringComparison.OrdinalIgnoreCase))
                throw WER.NewInvalidOperationException(WFErr.EntryDoesNotMatchProfile, entry.Repository);
        }

        public static ObnevioTaskEntry ConvertEntryInformationToTaskEntry(EntryInformation82 entry)
        {
            return entry == null ? null : new ObnevioTaskEntry(entry);
        }

        public static EntryInformation82 ConvertTaskEntryToEntryInformation(ObnevioTaskEntry entry)
        {
            return entry == null ? null : entry.ToEntryInformation();
        }

        public static WorkflowQueue GetWorkflowQueue(ActivityExecutionContext context, IComparable queueName)
        {
            return GetWorkflowQueue(context, queueName, true);
        }

        /// <summary>The workflow queue of the name; a missing one is created when asked for, else null.</summary>
        public static WorkflowQueue GetWorkflowQueue(ActivityExecutionContext context, IComparable queueName, bool create)
        {
            WorkflowQueuingService queuing = context.GetService<WorkflowQueuingService>();
            if (queuing.Exists(queueName))
                return queuing.GetWorkflowQueue(queueName);
            return create ? queuing.CreateWorkflowQueue(queueName, true) : null;
        }

        public static void DeleteWorkflowQueue(ActivityExecutionContext context, IComparable queueName)
        {
            DeleteWorkflowQueue(context, queueName, null);
        }

        /// <summary>Deletes the queue, if it is there, after taking the listener off it.</summary>
        public static void DeleteWorkflowQueue(ActivityExecutionContext context, IComparable queueName, IActivityEventListener<QueueEventArgs> listener)
        {
            WorkflowQueuingService queuing = context.GetService<WorkflowQueuingService>();
            if (queueName == null || !queuing.Exists(queueName))
                return;
            if (listener != null)
                queuing.GetWorkflowQueue(queueName).UnregisterForQueueItemAvailable(listener);
            queuing.DeleteWorkflowQueue(queueName);
        }

        public static void DeleteAndUnregisterWorkflowQueue(ActivityExecutionContext context, IComparable queueName, IActivityEventListener<QueueEventArgs> listener)
        {
            DeleteWorkflowQueue(context, queueName, listener);
        }
    }
}
