namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Publishing steps that proxies share beyond plain property assignment.</summary>
    public static class AdvancedPublishing
    {
        /// <summary>How a type name is turned into its type.</summary>
        public enum GetTypeMethod
        {
            /// <summary>Obnevio.TypeGetter: the loaded assemblies are searched as well.</summary>
            TypeGetter
        }

        /// <summary>The publishing context of an activity whose children are published under it: the activity itself.</summary>
        public static object CreateActivityPublishingContext(IActivityProxyEx proxy)
        {
            return proxy;
        }

        /// <summary>Assigns the type that typeName names (null when none is found) to the published activity's property.</summary>
        public static void AssignTypeNameToTypeProperty(IActivityProxyEx proxy, IWorkflowProxyPublisher publisher, GetTypeMethod method, string propertyName, string typeName)
        {
            publisher.AssignToProperty(proxy, propertyName, TypeGetter.GetType(typeName));
        }
    }
}
