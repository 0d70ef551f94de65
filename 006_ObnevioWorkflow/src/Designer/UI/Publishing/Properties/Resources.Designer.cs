namespace Obnevio.Workflow.Designer.UI.Publishing.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. (the publishing wizard's own texts and pictures).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obnevio.Workflow.Designer.UI.Publishing.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap: the picture the publishing pages show while publishing.
        /// </summary>
        internal static System.Drawing.Bitmap progress2 {
            get {
                object obj = ResourceManager.GetObject("progress2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The workflow server has version {0} of the workflow &quot;{1}&quot;, and this document was last published as version {2}. Do you want to update the workflow on the server?.
        /// </summary>
        internal static string PublishWorkflowDifferentVersion {
            get {
                return ResourceManager.GetString("PublishWorkflowDifferentVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The rule name cannot be empty..
        /// </summary>
        internal static string RuleNameEmpty {
            get {
                return ResourceManager.GetString("RuleNameEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A starting rule with this name already exists..
        /// </summary>
        internal static string RuleNameExists {
            get {
                return ResourceManager.GetString("RuleNameExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A workflow with this name already exists on the workflow server. Do you want to update it?.
        /// </summary>
        internal static string UpdateSinceWorkflowExists {
            get {
                return ResourceManager.GetString("UpdateSinceWorkflowExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The repeat duration must not be shorter than the repeat interval..
        /// </summary>
        internal static string Warning_ScheduleBadDuration {
            get {
                return ResourceManager.GetString("Warning_ScheduleBadDuration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The end date must not be earlier than the start date..
        /// </summary>
        internal static string Warning_ScheduleBadStopDate {
            get {
                return ResourceManager.GetString("Warning_ScheduleBadStopDate", resourceCulture);
            }
        }
    }
}
