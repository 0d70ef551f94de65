namespace Obnevio.Workflow {
    using System;
    using System.ComponentModel;
    
    
    /// <summary>
    ///    Strongly-typed and parameterized string resources.
    /// </summary>
    internal sealed class SR {
        
        /// <summary>
        ///   Looks up a localized string similar to Server = {0} Repository = {1} User = {2} InstanceId = {3}..
        /// </summary>
        internal const string TraceConnectionDetails = "Server = {0} Repository = {1} User = {2} InstanceId = {3}.";
        /// <summary>
        ///   Looks up a localized string similar to Retrieving entry with id = {0}..
        /// </summary>
        internal const string TraceRetrievingEntryById = "Retrieving entry with id = {0}.";
        /// <summary>
        ///   Looks up a localized string similar to Page {0} is {1} bytes. {2} Total..
        /// </summary>
        internal const string TracePageSize = "Page {0} is {1} bytes. {2} Total.";
        /// <summary>
        ///   Looks up a localized string similar to The exported size would be {0} bytes, the size limit is {1}..
        /// </summary>
        internal const string ExportSizeExceeded = "The exported size would be {0} bytes, the size limit is {1}.";
        
        private static SR instance;
        
        private global::System.Resources.ResourceManager resources;

        private string resourceClass = typeof(SR).Namespace + ".Resources";

        private SR() {
            resources = new global::System.Resources.ResourceManager(resourceClass, this.GetType().Assembly);
        }
        
        private static SR Instance {
            get {
                if ((instance == null)) {
                    instance = new SR();
                }
                return instance;
            }
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager Resources {
            get {
                return Instance.resources;
            }
        }
        
        public static object GetObject(string name) {
            if (Instance == null) {
                return null;
            }
            return Instance.resources.GetObject(name);
        }
        
        public static string GetString(string name) {
            if (Instance == null) {
                return null;
            }
            return Instance.resources.GetString(name);
        }
    }
    
    [AttributeUsage(System.AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute {
       
       private bool replaced;
       
       public SRDisplayNameAttribute(string stringId) : 
                base(stringId) {
       }
       
       public override string DisplayName {
           get {
               if ((replaced == false)) {
                   this.DisplayNameValue = SR.GetString(base.DisplayName);
                   replaced = true;
               }
               return base.DisplayName;
           }
       }
   }
    
    [AttributeUsage(System.AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute {
        
        private bool replaced;
        
        public SRDescriptionAttribute(string stringId) : 
                base(stringId) {
        }
        
        public override string Description {
            get {
                if ((replaced == false)) {
                    this.DescriptionValue = SR.GetString(base.Description);
                    replaced = true;
                }
                return base.Description;
            }
        }
    }
}
