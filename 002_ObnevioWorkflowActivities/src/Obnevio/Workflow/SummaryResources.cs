using System.Reflection;
using System.Resources;

namespace Obnevio.Workflow
{
    /// <summary>
    /// A resources class that is only applicable inside the Obnevio Workflow assembly.
    /// </summary>
    internal sealed class SummaryResources
    {
        /// <summary>
        /// A wrapper for the resources. This is only accessible to classes within the Obnevio.Workflow namespace of the
        /// assembly containing this class. The name of the .resx file is Summaries.resx.
        /// </summary>
        private static SummaryResources instance = null;
        /// <summary>
        /// The ResourceManager object used to get string resources from the Summaries.resx resource.
        /// </summary>
        private ResourceManager resources;

        /// <summary>
        /// Private constructor for the resources providing access to resource strings.
        /// </summary>
        private SummaryResources()
        {
            // Resource names must be unique in the namespace and must follow the following pattern:
            // Namespace.Summaries.resources
            string resourceName = this.GetType().Namespace + ".Summaries";
            // The name resolves to "Obnevio.Workflow.Summaries" and must match the embedded
            // resource's manifest name, or lookups throw MissingManifestResourceException.
            resources = new ResourceManager(resourceName, GetType().Assembly);
        }

        /// <summary>
        /// Internal static property providing access to the resource singleton.
        /// </summary>
        private static SummaryResources Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SummaryResources();
                }
                return instance;
            }
        }

        /// <summary>
        /// Gets the <see cref="ResourceManager" /> object used to get string resources from Summaries.resx.
        /// </summary>
        public static ResourceManager Resources
        {
            get
            {
                return SummaryResources.Instance.resources;
            }
        }

        /// <summary>
        /// Gets the specified object from the assembly resources.
        /// </summary>
        /// <param name="name">Name of the resource file to get.</param>
        /// <returns>The requested object.</returns>
        public static object GetObject(string name)
        {
            if (Instance == null)
            {
                return null;
            }

            return Instance.resources.GetObject(name);
        }

        /// <summary>
        /// Gets the text of the specified resource.
        /// </summary>
        /// <param name="name">The resource name to get a string of.</param>
        /// <returns>The text of the string requested in the native language.</returns>
        public static string GetString(string name, bool useCommonResources = false)
        {
            // Null or empty names yield an empty string before any lookup, even when
            // useCommonResources is set.
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            else if (useCommonResources)
                return CommonWorkflowSR.GetString(name);

            if (Instance == null)
            {
                return null;
            }

            // Looks up in the current UI culture, falling back to neutral resources; a name absent
            // from every resource set returns null.
            return Instance.resources.GetString(name);
        }
    }
}
