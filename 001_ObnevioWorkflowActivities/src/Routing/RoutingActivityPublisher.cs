using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// This class contains static methods that provides designer support for a <see cref="RoutingActivity"/>.
    /// </summary>
    internal static class RoutingActivityPublisher
    {
        /// <summary>
        /// Publishes a proxy for an activity with the specified name.
        /// </summary>
        /// <typeparam name="T">The type of the activity proxy class</typeparam>
        /// <param name="publisher">The <see cref="IWorkflowProxyPublisher"/></param>
        /// <param name="activityName">The display name of the activity</param>
        public static T PublishActivity<T>(IWorkflowProxyPublisher publisher, string activityName) where T : IActivityProxyEx, new()
        {
            // The name is checked before the publisher, so a call with both missing reports
            // activityName.
            if (string.IsNullOrEmpty(activityName))
                throw WER.NewArgumentNullException("activityName");
            if (publisher == null)
                throw WER.NewArgumentNullException("publisher");

            // The proxy's publishing context is pushed on the publisher for the duration of Publish.
            IWorkflowProxyPublisher serializationManager = publisher;

            T proxy = new T();
            // Validation stays suspended while the display name is set and the proxy publishes
            // itself; it resumes before the context is popped.
            proxy.SuspendValidation();
            proxy.DisplayName = activityName;
            serializationManager.Context.Push(GetActivityContext(proxy));
            proxy.Publish(publisher);
            proxy.ResumeValidation();
            // Pop must follow every Push; if Publish throws, the context stays on the stack and
            // validation stays suspended.
            serializationManager.Context.Pop();
            return proxy;
        }

        /// <summary>
        /// Initialize a proxy for an activity with the specified name.
        /// </summary>
        /// <typeparam name="T">The type of the activity proxy class.</typeparam>
        /// <param name="parentProxy">The parent <see cref="IActivityProxyEx"/></param>
        /// <param name="activityName">The display name of the activity</param>
        public static T StartPublishActivity<T>(IActivityProxyEx parentProxy, string activityName) where T : IActivityProxyEx, new()
        {
            // parentProxy is not checked here, so a null parent fails with a
            // NullReferenceException when RootActivity is read.
            if (string.IsNullOrEmpty(activityName))
                throw WER.NewArgumentNullException("activityName");

            T proxy = new T();
            // Validation is left suspended on return; StopPublishActivity resumes it, so the two
            // calls must be paired, with sub-step setup done between them.
            proxy.SuspendValidation();
            proxy.InitializeDynamicActivity(parentProxy.RootActivity, activityName);
            return proxy;
        }

        /// <summary>
        /// Completes publish of a proxy.
        /// </summary>
        /// <typeparam name="T">The type of the target activity proxy instance.</typeparam>
        /// <param name="publisher">The <see cref="IWorkflowProxyPublisher"/></param>
        /// <param name="proxy">The <see cref="IActivityProxyEx"/> that is published successfully.</param>
        public static void StopPublishActivity<T>(IWorkflowProxyPublisher publisher, T proxy) where T : IActivityProxyEx
        {
            if (publisher == null)
                throw WER.NewArgumentNullException("publisher");

            IWorkflowProxyPublisher serializationManager = publisher;

            // The step runs as the next child of the activity being published (the context on top).
            publisher.AddDynamicActivity((IActivityProxyEx)serializationManager.Context.Peek(), proxy);
            // Same push, publish, resume, pop order as PublishActivity, for a proxy that
            // StartPublishActivity created.
            serializationManager.Context.Push(GetActivityContext(proxy));
            proxy.Publish(publisher);
            proxy.ResumeValidation();
            serializationManager.Context.Pop();
        }

        /// <summary>
        /// Binds a ConnectionProfile from a Routing activity proxy to bound proxy.
        /// </summary>
        /// <param name="publisher">The <see cref="IWorkflowProxyPublisher"/></param>
        /// <param name="routingActivity">The <see cref="RoutingActivityProxy"/>.</param>
        /// <param name="boundProxy">The bound <see cref="IActivityProxyEx"/>.</param>
        public static void BindConnectionProfile(IWorkflowProxyPublisher publisher, RoutingActivityProxy routingActivity, IActivityProxyEx boundProxy)
        {
            publisher.AddBinding(boundProxy, "ConnectionProfile", typeof(ProfileTaskObnevioActivityBase), routingActivity, "ConnectionProfile");
        }

        /// <summary>
        /// Binds an EntryInformation from a Routing activity proxy to bound proxy.
        /// </summary>
        /// <param name="publisher">The <see cref="IWorkflowProxyPublisher"/></param>
        /// <param name="routingActivity">The <see cref="RoutingActivityProxy"/>.</param>
        /// <param name="boundProxy">The bound <see cref="IActivityProxyEx"/>.</param>
        public static void BindEntryInformation(IWorkflowProxyPublisher publisher, RoutingActivityProxy routingActivity, IActivityProxyEx boundProxy)
        {
            publisher.AddBinding(boundProxy, "EntryInformation", typeof(EntryInformation82), routingActivity, "EntryInformation");
        }

        /// <summary>
        /// Binds an EntryInformation from MoveEntry activity proxy to bound proxy.
        /// </summary>
        /// <param name="publisher">The <see cref="IWorkflowProxyPublisher"/></param>
        /// <param name="proxy">The <see cref="Activities.MoveEntry.MoveEntryTaskActivityProxy"/>.</param>
        /// <param name="boundProxy">The bound <see cref="IActivityProxyEx"/>.</param>
        public static void BindEntryInformation(IWorkflowProxyPublisher publisher, Activities.MoveEntry.MoveEntryTaskActivityProxy proxy, IActivityProxyEx boundProxy)
        {
            // A moved document's output is exposed as "OutputEntry", so the bound proxy's
            // EntryInformation follows the move result instead of the routing activity's own
            // entry.
            publisher.AddBinding(boundProxy, "EntryInformation", typeof(EntryInformation82), proxy, "OutputEntry");
        }

        /// <summary>
        /// Binds an EntryInformation from CreateEntry activity proxy to bound proxy.
        /// </summary>
        /// <param name="publisher">The <see cref="IWorkflowProxyPublisher"/></param>
        /// <param name="proxy">The <see cref="Activities.CreateEntry.CreateEntryActivityProxy"/>.</param>
        /// <param name="boundProxy">The bound <see cref="IActivityProxyEx"/>.</param>
        public static void BindEntryInformation(IWorkflowProxyPublisher publisher, Activities.CreateEntry.CreateEntryActivityProxy proxy, IActivityProxyEx boundProxy)
        {
            // As with MoveEntry, the created document's "OutputEntry" becomes the bound proxy's
            // EntryInformation.
            publisher.AddBinding(boundProxy, "EntryInformation", typeof(EntryInformation82), proxy, "OutputEntry");
        }

        #region Helper Method
        /// <summary>
        /// The publishing context of the proxy, as composites push it around their children.
        /// </summary>
        private static object GetActivityContext(IActivityProxyEx proxy)
        {
            return AdvancedPublishing.CreateActivityPublishingContext(proxy);
        }
        #endregion
    }
}
