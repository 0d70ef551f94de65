namespace Obnevio.Workflow
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;
    using Obnevio.Workflow.Activities;

    /// <summary>
    /// A process-wide holder for one ResourceManager over this assembly's embedded resources, plus
    /// shared string constants used across the designer.
    /// </summary>
    internal sealed partial class SR
    {
        private static SR instance;
        /// <summary>
        /// The base name resolves to "Obnevio.Workflow.Resources". It must match the embedded
        /// resource name, so moving SR to another namespace makes every lookup throw
        /// MissingManifestResourceException.
        /// </summary>
        private string resourceClass = typeof(SR).Namespace + ".Resources";
        private ResourceManager resources;

        private SR()
        {
            // The ResourceManager is created once and reused, which keeps its per-culture resource
            // sets cached for later calls.
            resources = new ResourceManager(resourceClass, GetType().Assembly);
        }

        private static SR Instance
        {
            get
            {
                // Created on first use, so nothing is loaded until a lookup happens.
                if (instance == null)
                    instance = new SR();
                return instance;
            }
        }

        /// <summary>
        /// Gets the underlying <see cref="ResourceManager"/> instance used by this class.
        /// </summary>
        public static ResourceManager Resources
        {
            get { return Instance.resources; }
        }

        /// <summary>
        /// Returns the resource with the specified name.
        /// </summary>
        public static object GetObject(string name)
        {
            if (Instance == null)
                return null;

            return Instance.resources.GetObject(name);
        }

        /// <summary>
        /// Returns the localized string with the specified name.
        /// </summary>
        public static string GetString(string name)
        {
            if (Instance == null)
                return null;

            // Uses the current UI culture, and returns null when the name exists in no culture in
            // the fallback chain.
            return Instance.resources.GetString(name);
        }

        /// <summary>
        /// Returns the localized string with the specified name.
        /// </summary>
        public static string GetString(string name, CultureInfo cultureInfo)
        {
            if (Instance == null)
                return null;

            // A null cultureInfo means the current UI culture, as ResourceManager defines it.
            return Instance.resources.GetString(name, cultureInfo);
        }

        internal static char[] EmailAddressDelimiters
        {
            // A new array is returned on each read, so a caller that changes its copy does not
            // affect other callers.
            get { return new char[] { ';', ',' }; }
        }

        internal const string Script = "Script";
        internal const string CommentSummary = "<summary>";
        internal const string CommentSummaryEnd = "</summary>";
        internal const string Folders = "Folders";
        internal const string CSharpFolder = "CSharpFolder";
        internal const string VBFolder = "VBFolder";
        internal const string CSharpCompilerErrors = "CSharpCompilerErrors";
        internal const string VBCompilerErrors = "VBCompilerErrors";
        internal const string CompilerErrors = "CompilerErrors";
        internal const string ScriptTokens = "ScriptTokens";
        /// <summary>
        /// Example: with "Foo" as the argument this gives "WorkflowActivity.Scripting.Foo". The C#
        /// and VB forms below add the language keyword in front of the same name.
        /// </summary>
        internal const string NamespaceFormat_Invariant = "WorkflowActivity.Scripting.{0}";
        internal const string NamespaceFormat_CSharp = "namespace WorkflowActivity.Scripting.{0}";
        internal const string NamespaceFormat_VB = "Namespace WorkflowActivity.Scripting.{0}";
        internal const string NamespaceLFSO80Lib = "LFSO80Lib";
        internal const string NamespaceRepositoryAccess = "Obnevio.RepositoryAccess";
        internal const string ScriptActivitySummary_FolderFormat = "[{0}]";
        internal const string InvokeWFID = "InvokeWorkflowID";
        internal const string InvokeWFName = "InvokeWorkflowName";
        internal const string ArithmeticSumString = "SUM";
        internal const string ArithmeticAverageString = "AVERAGE";
        /// <summary>
        /// The trailing space is part of the constant. Matching or concatenation that relies on it
        /// breaks if it is trimmed.
        /// </summary>
        internal const string WebURL_LFMobileToken = "LFMobileURL ";
        internal const string WebURL_LFMobileUri = "LFMobile";
        internal const string WebURL_LFMobileUriSecure = "LFMobileS";
        internal const string InvalidPathChars = "\\ / : * ? \" < > |";
        internal const string WorkflowNotFound = "WorkflowNotFound";
        internal const string EmailAtSign = "@";
        internal const string MultiEmailAddressBoxFormat = "{0}; {1}";
        internal const string Trustee = "Trustee";
        internal const string AllowedRights = "Allowed Rights";
        internal const string DeniedRights = "Denied Rights";
        internal const string Scope = "Scope";
        internal const string TokenName = "TokenName";
        internal const string Date = "Date";
        internal const string Time = "Time";
        internal const string Adjustments = "Adjustments";
        internal const string Adjustment = "Adjustment";
        internal const string DateStyle = "DateStyle";
        internal const string TimeStyle = "TimeStyle";
        internal const string TokenDate = "TokenDate";
        internal const string NextInterval = "NextInterval";
        internal const string NextIntervalDate = "NextIntervalDate";
        internal const string ComponentsDateMonth = "ComponentsDateMonth";
        internal const string ComponentsDateDay = "ComponentsDateDay";
        internal const string ComponentsDateYear = "ComponentsDateYear";
        internal const string TokenTime = "TokenTime";
        internal const string ComponentsTimeHours = "ComponentsTimeHours";
        internal const string ComponentsTimeMinutes = "ComponentsTimeMinutes";
        internal const string ComponentsTimeSeconds = "ComponentsTimeSeconds";
        internal const string ComponentsTimeHourStyle = "ComponentsTimeHourStyle";
        internal const string ComponentsTimeHourStyleText = "ComponentsTimeHourStyleText";
        internal const string SubscriptionId = "SubscriptionId";
        internal const string Group = "Group";
        internal const string User = "User";
        internal const string Destination = "Destination";
        internal const string Action = "Action";
        internal const string Fields = "Fields";
        internal const string Tags = "Tags";
        internal const string Email = "Email";
        internal const string BindingChangedFormat = "BindingChanged: {0}";
        /// <summary>
        /// The trailing space separates the prefix from the name that follows it.
        /// </summary>
        internal const string DisabledPrefix = "[Disabled] ";
        internal const string Contents = "Contents";
        internal const string Image = "Image";
        internal const string HeaderToLinesGap = "HeaderToLinesGap";
        internal const string SpaceAboveChildren = "SpaceAboveChildren";
        internal const string SpaceBelowChildren = "SpaceBelowChildren";
    }
    
    /// <summary>
    /// Token localized string.
    /// </summary>
    internal sealed class SRManagedTokenAttribute : ManagedTokenAttribute
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SRManagedTokenAttribute(string tokenName, string typeName, bool appendActivityName) : base(tokenName, typeName, appendActivityName) { }
        /// <summary>
        /// Ctor
        /// </summary>
        public SRManagedTokenAttribute(string tokenName, Type type, bool appendActivityName) : base(tokenName, type.FullName, appendActivityName) { }
        /// <summary>
        /// Localize
        /// </summary>
        protected override string LocalizeString(string value, CultureInfo cultureInfo)
        {
            // A non-empty value is treated as a resource key and looked up in the given culture.
            // Null or empty values go to the base localizer instead.
            if (!string.IsNullOrEmpty(value))
                return SR.GetString(value, cultureInfo);

            return base.LocalizeString(value, cultureInfo);
        }
    }

	/// <summary>
    /// Property token localized string.
    /// </summary>
    internal sealed class SRPropertyTokenAttribute : PropertyTokenAttribute
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SRPropertyTokenAttribute(string tokenName) : base(tokenName) { }
        /// <summary>
        /// Ctor
        /// </summary>
        public SRPropertyTokenAttribute(string tokenName, Type tokenType, string bindingPath) : base(tokenName) { Type = tokenType; BindingPath = bindingPath; }
        /// <summary>
        /// Localize
        /// </summary>
        protected override string LocalizeString(string value, CultureInfo cultureInfo)
        {
            // The same rule as the managed token attribute: only non-empty values are looked up as
            // keys.
            if (!string.IsNullOrEmpty(value))
                return SR.GetString(value, cultureInfo);

            return base.LocalizeString(value, cultureInfo);
        }
    }

    /// <summary>
    /// This class uses the SR to get the localized string at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SRCategoryAttribute(string stringId)
            : base(stringId)
        {
        }

        private readonly bool fromResources;

        /// <summary>
        /// Ctor: the text under <paramref name="id"/> in the resources of <paramref name="resourceType"/>, else <paramref name="category"/>.
        /// </summary>
        public SRCategoryAttribute(string category, string id, Type resourceType)
            : base(new ResourceManager(resourceType).GetString(id) ?? category)
        {
            fromResources = true;
        }

        /// <summary>
        /// Ctor: the text under <paramref name="id"/> in the resources of <paramref name="resourceType"/>, else the id.
        /// </summary>
        public SRCategoryAttribute(string id, Type resourceType)
            : this(id, id, resourceType)
        {
        }

        /// <summary>
        /// Overriden. See <see cref="CategoryAttribute"/>.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            // CategoryAttribute keeps the original category text when this returns null, so an
            // unknown key shows the key itself.
            return fromResources ? null : SR.GetString(value);
        }
    }

    /// <summary>
    /// This class uses the SR to get the localized Instructions at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRInstructionsAttribute : Obnevio.ComponentModel.InstructionsAttribute
    {
        bool replaced;
        bool secondaryReplaced;

        /// <summary>
        /// Ctor
        /// </summary>
        public SRInstructionsAttribute(string stringId)
            : base(stringId)
        {
        }
        /// <summary>
        /// Ctor
        /// </summary>
        public SRInstructionsAttribute(string stringId, string secondaryId)
            : base(stringId, secondaryId)
        {
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        public override string Instructions
        {
            get
            {
                // The stored key is swapped for its localized text on first read and never looked
                // up again. A key missing at that moment leaves null for good.
                if (!replaced) { InstructionsValue = SR.GetString(base.Instructions); replaced = true; }
                return base.Instructions;
            }
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        public override string SecondaryInstructions
        {
            get
            {
                // The secondary text follows the same one-time replacement, tracked by its own
                // flag so the two texts localize independently.
                if (!secondaryReplaced) { SecondaryInstructionsValue = SR.GetString(base.SecondaryInstructions); secondaryReplaced = true; }
                return base.SecondaryInstructions;
            }
        }
    }

    /// <summary>
    /// This class uses the SR to get the localized bitmap at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRBitmapAttribute : Obnevio.ComponentModel.BitmapAttribute
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SRBitmapAttribute(string id)
            : base(id)
        {
        }
        /// <summary>
        /// Overriden.
        /// </summary>
        protected override object GetObject()
        {
            // Resolved on each call through SR, using the current UI culture. A missing id gives
            // null.
            return SR.GetObject(ResourceId);
        }
    }

    /// <summary>
    /// This class uses the SR to get the localized Name at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute
    {
        bool replaced = false;
        /// <summary>
        /// Ctor
        /// </summary>
        public SRDisplayNameAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Ctor: the text under <paramref name="id"/> in the resources of <paramref name="resourceType"/>, else <paramref name="displayName"/>.
        /// </summary>
        public SRDisplayNameAttribute(string displayName, string id, Type resourceType)
            : base(new ResourceManager(resourceType).GetString(id) ?? displayName)
        {
            replaced = true;
        }

        /// <summary>
        /// Ctor: the text under <paramref name="id"/> in the resources of <paramref name="resourceType"/>, else the id.
        /// </summary>
        public SRDisplayNameAttribute(string id, Type resourceType)
            : this(id, id, resourceType)
        {
        }
        /// <summary>
        /// Overriden.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Replaces the key with the localized name once. Later culture changes are not
                // reflected, and a missing key leaves null.
                if (!replaced) { DisplayNameValue = SR.GetString(base.DisplayName); replaced = true; }
                return base.DisplayName;
            }
        }
    }
    
    /// <summary>
    /// This class uses the SR to get the localized Description at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        bool replaced;
        /// <summary>
        /// Ctor
        /// </summary>
        public SRDescriptionAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Ctor: the text under <paramref name="id"/> in the resources of <paramref name="resourceType"/>, else <paramref name="description"/>.
        /// </summary>
        public SRDescriptionAttribute(string description, string id, Type resourceType)
            : base(new ResourceManager(resourceType).GetString(id) ?? description)
        {
            replaced = true;
        }

        /// <summary>
        /// Ctor: the text under <paramref name="id"/> in the resources of <paramref name="resourceType"/>, else the id.
        /// </summary>
        public SRDescriptionAttribute(string id, Type resourceType)
            : this(id, id, resourceType)
        {
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        public override string Description
        {
            get
            {
                // The same one-time replacement as the display name. After the first read,
                // Description returns the cached localized text or null.
                if (!replaced) { DescriptionValue = SR.GetString(base.Description); replaced = true; }
                return base.Description;
            }
        }        
    }
}
