using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Resources;
using System.Globalization;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.UI;


namespace Obnevio.Workflow
{
    /// <summary>
    /// Lazily created singleton around the assembly's string and object resources.
    /// </summary>
    internal sealed class SR
    {
        private static SR instance;
        private ResourceManager resources;
        private string resourceClass = "Obnevio.Workflow.Resources";

        private SR()
        {
            this.resources = new ResourceManager(resourceClass, this.GetType().Assembly);
        }
        private static SR Instance
        {
            get
            {
                // This lazy creation has no locking, so two threads may each create an instance;
                // each builds an equivalent resource manager, so the result is the same either
                // way.
                if (instance == null)
                {
                    instance = new SR();
                }
                return instance;
            }
        }

        public static ResourceManager Resources { get { return Instance.resources; } }

        public static object GetObject(string name)
        {
            // Instance is never null after the getter runs, so lookups always reach the resource
            // manager.
            if (Instance == null)
            {
                return null;
            }
            return Instance.resources.GetObject(name);
        }

        public static string GetString(string name)
        {
            if (Instance == null)
            {
                return null;
            }
            return Instance.resources.GetString(name);
        }

        public static string GetString(string name, System.Globalization.CultureInfo cultureInfo)
        {
            if (Instance == null)
            {
                return null;
            }
            return Instance.resources.GetString(name, cultureInfo);
        }
    }

    /// <summary>
    /// Serves the same role as the CategoryAttribute, but lazily loads the
    /// text from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {
        public SRCategoryAttribute(string stringId) : base(stringId) { }

        protected override string GetLocalizedString(string value)
        {
            return SR.GetString(value);
        }
    }

    /// <summary>
    /// Serves the same role as the DisplayNameAttribute, but lazily loads the
    /// text from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// The resource lookup runs once, on first read; after that the looked-up text replaces the
        /// resource id, so it must not be looked up again.
        /// </summary>
        bool replaced = false;
        public SRDisplayNameAttribute(string stringId) : base(stringId) { }

        public override string DisplayName
        {
            get
            {
                if (!replaced)
                {
                    // If the id has no resource entry, GetString returns null and the display name
                    // becomes null.
                    DisplayNameValue = SR.GetString(base.DisplayName);
                    replaced = true;
                }
                return base.DisplayName;
            }
        }
    }

    /// <summary>
    /// A display name shown exactly as given, with no resource lookup.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class UnlocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public string ActualName { get; set; }

        public UnlocalizedDisplayNameAttribute(string name)
            : base(name)
        {
            this.ActualName = name;
        }

        public override string DisplayName
        {
            get
            {
                // ActualName is returned instead of the base value, so changing ActualName after
                // construction changes the displayed name.
                return this.ActualName;
            }
        }
    }

    /// <summary>
    /// Serves the same role as the DescriptionAttribute, but lazily loads the
    /// text from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        bool replaced = false;
        public SRDescriptionAttribute(string stringId) : base(stringId) { }

        public override string Description
        {
            get
            {
                if (!replaced)
                {
                    // Same one-time replacement as the display name: the id is swapped for the
                    // localized text on first read only.
                    DescriptionValue = SR.GetString(base.Description);
                    replaced = true;
                }
                return base.Description;
            }
        }
    }

    /// <summary>
    /// Serves the same role as the ManagedTokenAttribute, but lazily loads the
    /// text from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    internal sealed class SRManagedTokenAttribute : ManagedTokenAttribute
    {
        public SRManagedTokenAttribute(string tokenName, string typeName, bool appendActivityName) : base(tokenName, typeName, appendActivityName) { }
        public SRManagedTokenAttribute(string tokenName, Type type, bool appendActivityName) : base(tokenName, type.FullName, appendActivityName) { }

        protected override string LocalizeString(string value, CultureInfo cultureInfo)
        {
            // Empty values skip the resource lookup, since there is no id to resolve, and fall
            // back to the base behaviour.
            if (!string.IsNullOrEmpty(value))
            {
                return SR.GetString(value, cultureInfo);
            }

            return base.LocalizeString(value, cultureInfo);
        }
    }

    /// <summary>
    /// Serves the same role as the PropertyTokenAttribute, but lazily loads the
    /// text from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    internal sealed class SRPropertyTokenAttribute : Activities.PropertyTokenAttribute
    {
        public SRPropertyTokenAttribute(string tokenName) : base(tokenName) { }

        public SRPropertyTokenAttribute(string tokenName, Type tokenType, string bindingPath) : base(tokenName)
        {
            base.Type = tokenType;
            base.BindingPath = bindingPath;
        }

        protected override string LocalizeString(string value, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return SR.GetString(value, cultureInfo);
            }

            return base.LocalizeString(value, cultureInfo);
        }
  }

    /// <summary>
    /// Serves the same role as the BindingPropertiesAttribute, but lazily loads the
    /// text from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    sealed internal class SRBindingPropertiesAttribute : BindingPropertiesAttribute
    {
        public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle)
            : this(propertyName, propertyNotSelectedText, browseDialogTitle, null)
        {
        }

        public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle, string noBindingsText)
            : base(propertyName, propertyNotSelectedText, browseDialogTitle, noBindingsText)
        {
        }

        public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle, bool allAreCommon)
            : this(propertyName, propertyNotSelectedText, browseDialogTitle, null, allAreCommon)
        {
        }

        /// <summary>
        /// One allAreCommon flag is copied to all four "is common" flags, so every string resolves
        /// from the shared resources or none does.
        /// </summary>
        public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle, string noBindingsText, bool allAreCommon)
            : this(propertyName, allAreCommon, propertyNotSelectedText, allAreCommon, browseDialogTitle, allAreCommon, noBindingsText, allAreCommon)
        {
        }

        public SRBindingPropertiesAttribute(string propertyName, bool propertyIsCommon, string propertyNotSelectedText, bool textIsCommon, string browseDialogTitle, bool titleIsCommon)
            : this(propertyName, propertyIsCommon, propertyNotSelectedText, textIsCommon, browseDialogTitle, titleIsCommon, null, false)
        {
        }

        public SRBindingPropertiesAttribute(string propertyName, bool propertyIsCommon, string propertyNotSelectedText, bool textIsCommon, string browseDialogTitle, bool titleIsCommon, string noBindingsText, bool noBindingsTextIsCommon)
            : base(propertyName, propertyNotSelectedText, browseDialogTitle, noBindingsText)
        {
            // Each "is common" flag chooses which resource set resolves the matching string:
            // CommonWorkflowSR when true, this assembly's SR when false.
            PropertyNameIsCommonString = propertyIsCommon;
            PropertyNotSelectedTextIsCommonString = textIsCommon;
            BrowseDialogTitleIsCommonString = titleIsCommon;
            NoBindingsTextIsCommonString = noBindingsTextIsCommon;
        }

        /// <summary>
        /// Used to mark the BrowseDialogTitleString property as being common.
        /// </summary>
        public bool BrowseDialogTitleIsCommonString { get; set; }

        /// <summary>
        /// Used to mark the PropertyNameString property as being common.
        /// </summary>
        public bool PropertyNameIsCommonString { get; set; }

        /// <summary>
        /// Used to mark the PropertyNotSelectedTextString as being common.
        /// </summary>
        public bool PropertyNotSelectedTextIsCommonString { get; set; }

        /// <summary>
        /// Used to mark the NoBindingsTextIsCommonString as being common.
        /// </summary>
        public bool NoBindingsTextIsCommonString { get; set; }

        /// <summary>
        /// The format of the text shown for this binding property and activity.
        /// Use "{0}" where the activity content should appear.
        /// ex. "{0} Rule:" will render as "If Rule:".
        /// </summary>
        /// <remarks>
        /// The PropertyName property is not formatted because the properties
        /// have been moved into the binding dialog.
        /// </remarks>
        public string TextFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Resolved on every read rather than cached, so the text follows the current UI culture.
        /// </summary>
        public override string PropertyName
        {
            get
            {
                string name = base.RawPropertyName;
                if (this.PropertyNameIsCommonString)
                {
                    name = CommonWorkflowSR.GetString(name);
                    // Common names get a trailing colon added when missing, so "Rule" shows as
                    // "Rule:"; names from this assembly's resources are used as stored.
                    if (name != null && !name.EndsWith(":"))
                    {
                        name = string.Format("{0}:", name);
                    }
                }
                else
                {
                    name = SR.GetString(name);
                }

                return name;
            }
        }

        public override string WarningPromptForBindingChange
        {
            get
            {
                // A null raw prompt means no warning is shown, so it returns null without a
                // resource lookup.
                if (base.RawWarningPromptForBindingChange == null)
                {
                    return null;
                }

                return SR.GetString(base.RawWarningPromptForBindingChange);
            }
            set
            {
                base.RawWarningPromptForBindingChange = value;
            }
        }

        public override string PropertyNotSelectedText
        {
            get
            {
                string temp = base.RawPropertyNotSelectedText;
                if (this.PropertyNotSelectedTextIsCommonString)
                {
                    temp = CommonWorkflowSR.GetString(temp);
                }
                else
                {
                    temp = SR.GetString(temp);
                }

                // TextFormat is applied after localization, so the "{0}" placeholder receives the
                // localized text, not the resource id.
                if (!string.IsNullOrEmpty(TextFormat))
                {
                    temp = string.Format(TextFormat, temp);
                }

                return temp;
            }
        }

        public override string BrowseDialogTitle
        {
            get
            {
                string temp = base.RawBrowseDialogTitle;
                if (this.BrowseDialogTitleIsCommonString)
                {
                    temp = CommonWorkflowSR.GetString(temp);
                }
                else
                {
                    temp = SR.GetString(temp);
                }

                return temp;
            }
        }

        public override string NoBindingsText
        {
            get
            {
                string temp = base.RawNoBindingsText;
                if (this.NoBindingsTextIsCommonString)
                {
                    temp = CommonWorkflowSR.GetString(temp);
                }
                else
                {
                    temp = SR.GetString(temp);
                }

                return temp;
            }
        }
    }

    /// <summary>
    /// Serves the same role as the BitmapAttribute, but lazily loads the
    /// bitmap from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRBitmapAttribute : BitmapAttribute
    {
        public SRBitmapAttribute(string id) : base(id) { }

        /// <summary>
        /// The resource id resolves to an object, for example an icon bitmap, on each call; an
        /// unknown id gives null.
        /// </summary>
        protected override object GetObject() { return SR.GetObject(base.ResourceId); }
    }

    /// <summary>
    /// Serves the same role as the MetadataAttribute, but lazily loads the
    /// metadata from the resources.
    /// Used during WF Assembly build.
    /// </summary>
    internal sealed class SRMetadataAttribute : MetadataAttribute
    {
        /// <summary>
        /// A single flag guards both File and Metadata, so once either has been resolved the other
        /// is no longer localized.
        /// </summary>
        bool replaced = false;

        public SRMetadataAttribute()
        {
        }

        public SRMetadataAttribute(params string[] stringIds)
            : base(stringIds)
        {
        }

        public override string File
        {
            get
            {
                return base.File;
            }
            set
            {
                // Only the first assignment is honoured; later sets are ignored, and an id that
                // does not resolve to a string leaves File null.
                if (!replaced)
                {
                    base.File = SR.GetObject(value) as string;
                    replaced = true;
                }
            }
        }

        public override string[] Metadata
        {
            get
            {
                if (!replaced)
                {
                    // Each metadata entry is replaced in place by its localized text; an entry
                    // whose lookup throws becomes empty instead of failing the whole list.
                    for (int i = 0; i < base.MetadataValues.Length; i++)
                    {
                        try
                        {
                            base.MetadataValues[i] = SR.GetString(base.MetadataValues[i]);
                        }
                        catch
                        {
                            base.MetadataValues[i] = string.Empty;
                        }
                    }
                    replaced = true;
                }
                return base.MetadataValues;
            }
        }

        protected override void ExtractMetadataFromFile(string file)
        {
            // Both Windows and Unix line endings split entries, and blank lines are dropped.
            base.MetadataValues = file.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
