namespace Obnevio.Connection.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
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
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Obnevio.Connection.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static byte[] @_ {
            get {
                return (byte[])ResourceManager.GetObject("_", resourceCulture);
            }
        }
        
        internal static byte[] BindingKey {
            get {
                return (byte[])ResourceManager.GetObject("BindingKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the object is not of the expected library type.
        /// </summary>
        internal static string BadLFSOType {
            get {
                return ResourceManager.GetString("BadLFSOType", resourceCulture);
            }
        }
        
        internal static string ChooseTrustee_Title_Trustee {
            get {
                return ResourceManager.GetString("ChooseTrustee_Title_Trustee", resourceCulture);
            }
        }
        
        internal static string ChooseTrustee_OnlyObnevio_Trustee {
            get {
                return ResourceManager.GetString("ChooseTrustee_OnlyObnevio_Trustee", resourceCulture);
            }
        }
        
        internal static string ChooseTrustee_Search_Trustee {
            get {
                return ResourceManager.GetString("ChooseTrustee_Search_Trustee", resourceCulture);
            }
        }
        
        internal static string LoadingServers {
            get {
                return ResourceManager.GetString("LoadingServers", resourceCulture);
            }
        }
        
        internal static string NoRepositoriesFound {
            get {
                return ResourceManager.GetString("NoRepositoriesFound", resourceCulture);
            }
        }
        
        internal static string ValidationFail {
            get {
                return ResourceManager.GetString("ValidationFail", resourceCulture);
            }
        }
        
        internal static string ValidationSuccess {
            get {
                return ResourceManager.GetString("ValidationSuccess", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap FolderClosed16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("FolderClosed16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap FolderOpen16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("FolderOpen16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap RecordFolder16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("RecordFolder16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap RecordFolderOpen16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("RecordFolderOpen16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap RecordSeries16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("RecordSeries16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap RecordSeriesOpen16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("RecordSeriesOpen16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap RecordSeriesShort {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("RecordSeriesShort", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap recordSeriesOpenShort {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("recordSeriesOpenShort", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap recordFolderShort {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("recordFolderShort", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap recordFolderOpenShort {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("recordFolderOpenShort", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap FolderClosedShort16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("FolderClosedShort16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap folderOpenShort16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("folderOpenShort16", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap feedback {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("feedback", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon document {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("document", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon docShortcut {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("docShortcut", resourceCulture);
            }
        }
    }
}
