using Obnevio.Configuration;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Enumerates Workflow configuration files. Useful for retrieving configuration files
    /// in the same directory as a service or application. By enumerating values of this enumeration, <see cref="TypeConfigurationFile" /> objects can be 
    /// created.
    /// </summary>
    public class WorkflowConfigurationFileEnumerator : IEnumerator<TypeConfigurationFile>
    {
        private string typeString;
        private WorkflowConfigurationFileType fileType;
        private List<TypeConfigurationFile> items;
        private IEnumerator<TypeConfigurationFile> enumerator;

        #region Constructors

        /// <overloads>
        /// Initializes a new instance of the WorkflowConfigurationFileEnumerator class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the WorkflowConfigurationFileEnumerator class of a certain <see cref="WorkflowConfigurationFileType" />.
        /// </summary>
        /// <param name="type">The type of Workflow configuration file.</param>
        public WorkflowConfigurationFileEnumerator( WorkflowConfigurationFileType type )
        {
            this.RecursiveSearch = true;
            this.fileType = type;

            // The search string is mapped as follows: ActivityAssembly keeps its casing,
            // DataSource becomes "datasource", Custom becomes empty, and every other value is its
            // name lowercased.
            switch (this.fileType)
            {
                case WorkflowConfigurationFileType.ActivityAssembly:
                    this.typeString = "ActivityAssembly";
                    break;
                case WorkflowConfigurationFileType.DataSource:
                    this.typeString = "datasource";
                    break;
                case WorkflowConfigurationFileType.Custom:
                    this.typeString = string.Empty;
                    break;
                default:
                    this.typeString = type.ToString().ToLowerInvariant();
                    break;
            }
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowConfigurationFileEnumerator class using a custom string as the configuration file type.
        /// </summary>
        /// <param name="customType">The custom configuration file type.</param>
        public WorkflowConfigurationFileEnumerator(string customType)
        {
            this.RecursiveSearch = true;
            // FileType is set to Custom to match, but the search uses only TypeString.
            this.fileType = WorkflowConfigurationFileType.Custom;
            this.typeString = customType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the directory in which to search for configuration files.
        /// </summary>
        public string SearchDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the configuration file type to search for. If the type is Custom, the
        /// value of <see cref="TypeString" /> is used. Default value is dependent upon constructor
        /// used to create this object.
        /// </summary>
        public WorkflowConfigurationFileType FileType
        {
            get { return this.fileType; }
            // Setting FileType recomputes TypeString unless the value is Custom, and only
            // TypeString is passed to the search.
            set
            {
                this.fileType = value;
                if (value != WorkflowConfigurationFileType.Custom)
                {
                    this.typeString = value == WorkflowConfigurationFileType.ActivityAssembly
                        ? "ActivityAssembly"
                        : value.ToString().ToLowerInvariant();
                }
            }
        }

        /// <summary>
        /// Gets or sets the configuration file type as a string. Default value is dependent upon constructor
        /// used to create this object.
        /// </summary>
        public string TypeString
        {
            get { return this.typeString; }
            set { this.typeString = value; }
        }

        /// <summary>
        /// Gets or sets the configuration file format to allow for. Default value is <see langword="null" />.
        /// </summary>
        public string FileFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not to search the directory recursively. Default value
        /// is <see langword="true" />.
        /// </summary>
        public bool RecursiveSearch
        {
            get;
            set;
        }
        #endregion

        #region IEnumerator<TypeConfigurationFile> Members

        /// <summary>
        /// Gets the current configuration file.
        /// </summary>
        public TypeConfigurationFile Current
        {
            get
            {
                // Loading is lazy. The first call to Current, MoveNext or Reset runs the search
                // with the property values at that moment, and later changes to the search
                // properties have no effect until Dispose clears the results.
                this.EnsureLoaded();
                // Before the first MoveNext, this returns the list enumerator's default, which is
                // null.
                return this.enumerator.Current;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this <see cref="WorkflowConfigurationFileEnumerator" />.
        /// </summary>
        public void Dispose()
        {
            if (this.enumerator != null)
            {
                // Both fields are cleared, so the next call after Dispose repeats the search from
                // scratch.
                this.enumerator.Dispose();
                this.enumerator = null;
                this.items = null;
            }
        }
        #endregion

        #region IEnumerator Members

        /// <summary>
        /// Gets the current configuration file as an object.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }

        /// <summary>
        /// Moves to the next configuration file found in the search directory.
        /// </summary>
        /// <returns><see langword="true" /> if there is another configuration file, <see langword="false" /> otherwise.</returns>
        public bool MoveNext()
        {
            this.EnsureLoaded();
            return this.enumerator.MoveNext();
        }

        /// <summary>
        /// Resets this enumerator back to the first item in the collection.
        /// </summary>
        public void Reset()
        {
            this.EnsureLoaded();
            this.enumerator.Reset();
        }
        
        private void EnsureLoaded()
        {
            if (this.items == null)
            {
                // The search covers local locations only.
                ConfigurationFileManager configManager = new ConfigurationFileManager(TypeConfigurationLocation.Local);
                // The results are copied into a list once, so Reset replays the same files without
                // searching again.
                this.items = new List<TypeConfigurationFile>(configManager.RetrieveTypeConfigurations(
                    this.SearchDirectory, this.RecursiveSearch, this.FileFormat, TypeString));
            }
            
            if (this.enumerator == null)
            {
                this.enumerator = this.items.GetEnumerator();
            }
        }
        #endregion
    }
}
