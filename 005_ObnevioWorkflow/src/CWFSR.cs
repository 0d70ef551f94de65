namespace Obnevio.Workflow
{
    using System;
    using System.Resources;

    /// <summary>
    /// Encapsulates the implementation of embeded resource files for this assembly.
    /// This Class provides some static method to acces the resources manager.
    /// </summary>
    internal sealed class CWFSR
    {
        /// <summary>
        /// The instance of the class.
        /// </summary>
        private static CWFSR instance;

        /// <summary>
        /// The resource manager.
        /// </summary>
        private ResourceManager resources;

        /// <summary>
        /// This is the resourceClass for Common Workflow Strings.
        /// </summary>
        private string resourceClass = typeof(CommonWorkflowStrings).Namespace + ".CommonWorkflowStrings";

        /// <summary>
        /// Initializes a new instance of the CWFSR class.
        /// </summary>
        private CWFSR()
        {
            // The base name must equal the embedded resource's namespace-qualified name, or every
            // lookup fails with a missing-resource error.
            this.resources = new ResourceManager(this.resourceClass, this.GetType().Assembly);
        }

        /// <summary>
        /// Gets the instance of this class.
        /// </summary>
        private static CWFSR Instance
        {
            // The manager is built on first use, not when the type loads.
            get
            {
                if (instance == null)
                {
                    instance = new CWFSR();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the inner resource manager.
        /// </summary>
        public static ResourceManager Resources
        {
            // Exposes the shared manager so callers can pass an explicit culture, which GetObject
            // and GetString do not.
            get { return Instance.resources; }
        }

        /// <summary>
        /// Gets an Object from the resources.
        /// </summary>
        /// <param name="name">Type: A string. The name identifier that was given in the construction.</param>
        /// <returns>Type: object. An object that is identify for this class.</returns>
        public static object GetObject(string name)
        {
            if (Instance == null)
            {
                return null;
            }

            // No culture is passed, so the lookup follows the calling thread's CurrentUICulture.
            return Instance.resources.GetObject(name);
        }

        /// <summary>
        /// Gets a String from the resources.
        /// </summary>
        /// <param name="name">Type: A string. The name identifier that was given in the construction.</param>
        /// <returns>Type: String. A string that is identify for this class.</returns>
        public static string GetString(string name)
        {
            if (Instance == null)
            {
                return null;
            }

            // An unknown name returns null rather than the name itself.
            return Instance.resources.GetString(name);
        }
    }

    /// <summary>
    /// Represents localized DisplayName attribute using.
    /// resource strings as arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CommonWorkflowDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        /// <summary>
        /// The display name is replated.
        /// </summary>
        private bool replaced;

        /// <summary>
        /// Sets a boolean for to Lower The invariant.
        /// </summary>
        private bool toLowerInvariant;

        /// <summary>
        /// Initializes a new instance of the CommonWorkflowDisplayNameAttribute class.
        /// </summary>
        /// <param name="stringId">Type: A string.</param>
        public CommonWorkflowDisplayNameAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Gets the display name of a member of this class.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The first read swaps the stringId for the localized text. Later reads return
                // that text, so the culture seen on the first read sticks for this instance.
                if (!this.replaced)
                {
                    string name = CWFSR.GetString(base.DisplayName);
                    // Lowercasing happens only on the first read, so setting ToLowerInvariant
                    // after it has no effect.
                    if (this.ToLowerInvariant && name != null)
                    {
                        name = name.ToLowerInvariant();
                    }

                    // A missing resource stores null, and DisplayName then returns null instead of
                    // the stringId.
                    this.DisplayNameValue = name;
                    this.replaced = true;
                }

                return base.DisplayName;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether they wansted to convert to lower invariant.
        /// </summary>
        public bool ToLowerInvariant
        {
            get
            {
                return this.toLowerInvariant;
            }

            set
            {
                this.toLowerInvariant = value;
            }
        }
    }

    /// <summary>
    /// Represents localized Description attribute using.
    /// resource strings as arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CommonWorkflowDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// The boolean for replace Description.
        /// </summary>
        private bool replaced;

        /// <summary>
        /// Initializes a new instance of the CommonWorkflowDescriptionAttribute class.
        /// </summary>
        /// StringId is the name to be indexed in the resource file, being pass down to the base class.
        /// <param name="stringId">Type: A string.</param>
        public CommonWorkflowDescriptionAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Gets the description of a member of this class.
        /// <returns> A string, the class member description.</returns>
        /// </summary>
        public override string Description
        {
            get
            {
                if (!this.replaced)
                {
                    // Lookup runs once per instance. A missing resource leaves the description
                    // null rather than the stringId.
                    this.DescriptionValue = CWFSR.GetString(base.Description);
                    this.replaced = true;
                }

                return base.Description;
            }
        }
    }

    /// <summary>The resource ids of the toolbox categories (<see cref="CommonWorkflowCategoryAttribute"/>).</summary>
    public static class CommonCategories
    {
        public const string FlowControl = "CategoryFlowControl";
        public const string Workflow = "CategoryWorkflow";
    }

    /// <summary>
    /// Represents localized Category attribute using.
    /// resource strings as arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class CommonWorkflowCategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        /// <summary>
        /// Initializes a new instance of the CommonWorkflowCategoryAttribute class.
        /// </summary>
        /// StringId is the name to be indexed in the resource file, being pass down to the base class.
        /// <param name="stringId">Type: A string value.</param>
        public CommonWorkflowCategoryAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// This method gets a string from CWFSR (Common Work Flow Strings and Resource) class.
        /// </summary>
        /// <param name="value">Type: A string value.</param>
        /// <returns>A string value that has been gotton from the CWFSR class.</returns>
        protected override string GetLocalizedString(string value)
        {
            // The base class calls this once and keeps the stringId when null comes back.
            return CWFSR.GetString(value);
        }
    }
}
