namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Publishes the steps that an activity adds to its own runtime activity (a download before a send,
    /// a cleanup after it): each is a design-time activity made for publishing only, set up between
    /// StartPublishActivity and StopPublishActivity, and runs as the next child of its owner.
    /// </summary>
    public static class ActivityPublisher
    {
        /// <summary>Makes the step, named safeName, and places it as the owner's last runtime child.</summary>
        public static T StartPublishActivity<T>(IWorkflowProxyPublisher publisher, IActivityProxyEx owner, string safeName) where T : IActivityProxyEx, new()
        {
            T proxy = new T();
            proxy.SuspendValidation();
            proxy.InitializeDynamicActivity(owner.RootActivity, safeName);
            publisher.AddDynamicActivity(owner, proxy);
            return proxy;
        }

        /// <summary>Publishes the step's values and bindings once they are set.</summary>
        public static void StopPublishActivity<T>(IWorkflowProxyPublisher publisher, T proxy) where T : IActivityProxyEx
        {
            proxy.Publish(publisher);
            proxy.ResumeValidation();
        }
    }
}
