namespace Obnevio.Workflow {
    using System;
    using System.ComponentModel;
    
    
    /// <summary>
    ///    Strongly-typed and parameterized string resources.
    /// </summary>
    internal sealed partial class SR {
        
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
    }
}
