using System;
using System.IO;
using System.Configuration;
namespace Obnevio.Workflow.Configuration
{
	/// <summary>
	/// Provide access to configure Obnevio Workflow file managers.
	/// </summary>
	public class WorkflowFileRuntimeProviderElement : ConfigurationElement
	{
		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public WorkflowFileRuntimeProviderElement()
		{
			//just need to initialize the properties.
			fileManager = new ConfigurationProperty("manager", typeof(string), "Activities", ConfigurationPropertyOptions.None);
			// There is no default provider type, so ProviderType is null when the attribute is
			// absent.
			providerType = new ConfigurationProperty("type", typeof(string), null, ConfigurationPropertyOptions.None);
		}
		#endregion  Constructors

		#region Public Members

		/// <summary>
		/// Type of activity runtime file provider.
		/// </summary>
		[ConfigurationProperty("type")]
		public string ProviderType
		{
			get { return (string)this[providerType]; }
			set { this[providerType] = value; }
		}

		/// <summary>
		/// Type of file manager path
		/// </summary>
		[ConfigurationProperty("manager")]
		public string FileManager
		{
			get { return (string)this[fileManager]; }
			set { this[fileManager] = value; }
		}
		#endregion  Public Members

		#region Private Members

		/// <summary>
		/// Configuration property containing the file manager.
		/// </summary>
		private ConfigurationProperty fileManager;

		/// <summary>
		/// Configuration property containing the runtime file provider
		/// </summary>
		private ConfigurationProperty providerType;
		#endregion  Private Members
	}

    /// <summary>
    /// Provide access to configure Obnevio Workflow file managers.
    /// </summary>
    public sealed class WorkflowFileSection : ConfigurationSection
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public WorkflowFileSection()
        {
            //just need to initialize the properties.
            runtimeFileProvider = new ConfigurationProperty("runtimeFileProvider", typeof(WorkflowFileRuntimeProviderElement), null, ConfigurationPropertyOptions.None);
            // IsRequired means a "workflowFiles" section in the file without a "managers" element
            // fails when it is read.
            fileManagers = new ConfigurationProperty("managers", typeof(FileManagerCollection), null, ConfigurationPropertyOptions.IsRequired);
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Runtime file provider.
        /// </summary>
        [ConfigurationProperty("runtimeFileProvider")]
        public WorkflowFileRuntimeProviderElement RuntimeFileProvider
        {
            get { return (WorkflowFileRuntimeProviderElement)this[runtimeFileProvider]; }
            set { this[runtimeFileProvider] = value; }
        }

        /// <summary>
        /// Group of configuration collection file manager information.
        /// </summary>
        [ConfigurationProperty("managers")]
        public FileManagerCollection FileManagers
        {
            get { return (FileManagerCollection)this[fileManagers]; }
            // The setter is internal so that only GetSection can attach an empty collection to a
            // newly created section.
            internal set { this[fileManagers] = value; }
        }

        #region Get Sections
        /// <summary>
        /// Gets the WorkflowFilesSection from the current file.
        /// </summary>
        public static WorkflowFileSection GetSection()
        {
            // An empty file name opens the running executable's own .config.
            return GetSection(string.Empty, false);
        }

        /// <summary>
        /// If not configuration section is found, a new one will be created.
        /// To save the configuration, pass the saveConfiguration flag.
        /// </summary>
        /// <param name="file">The file containing the WorkflowFilesSection.</param>
        /// <param name="saveConfiguration">Flag to indicate whether this configuration change should be saved.</param>
        public static WorkflowFileSection GetSection(string file, bool saveConfiguration = false)
        {
            // OpenConfigFile may clear the file's read-only attribute as a side effect, even when
            // nothing is saved.
            System.Configuration.Configuration configFile = OpenConfigFile(file);

            WorkflowFileSection returnSection = GetSection(configFile);

            if (saveConfiguration)
            {
                // The save happens after GetSection, so a section that GetSection has just added
                // is written to the file.
                configFile.Save(ConfigurationSaveMode.Modified);
            }

            return returnSection;
        }

        /// <summary>
        /// Gets the configuration section using the passed Configuration object.
        /// </summary>
        /// <param name="configuration">The configuration file to access the section from. It should be opened.</param>
        public static WorkflowFileSection GetSection(System.Configuration.Configuration configuration)
        {
            // The "as" cast returns null when the name is registered with a different section
            // type. The code then takes the Add branch, which throws because the name already
            // exists.
            WorkflowFileSection returnSection = configuration.Sections[CONFIG_SECTION_NAME] as WorkflowFileSection;

            if (returnSection != null)
            {
                return returnSection;
            }
            else
            {
                returnSection = new WorkflowFileSection();
                // A new section has no managers collection yet, so an empty one is attached so
                // that FileManagers never returns null to the path resolution code.
                returnSection.FileManagers = new FileManagerCollection();
                configuration.Sections.Add(CONFIG_SECTION_NAME, returnSection);

                return returnSection;
            }
        }
        #endregion
        #region Get File Managers

        /// <summary>
        /// Gets the default path for the common application data.
        /// </summary>
        /// <returns>The %commonapplicationdata%/Obnevio/WF"</returns>
        public static string GetDefaultPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obnevio\WF");
        }

        /// <summary>
        /// Gets the default path for service used in version 8.3 and later for the common application data.
        /// </summary>
        /// <returns>The %commonapplicationdata%/Obnevio/Workflow 8.3"</returns>
        public static string GetDefaultPath83()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obnevio\Workflow 8.3");
        }

        /// <summary>
        /// Gets the file manager name for the runtime file provider
        /// </summary>
        public static WorkflowFileRuntimeProviderElement GetWorkflowFileRuntimeProvider()
        {

            // GetSection never returns null because it creates a missing section, so the null
            // check below never triggers.
            WorkflowFileSection section = WorkflowFileSection.GetSection(string.Empty, false);

            //Make sure we found the section.
            if (section == null)
            {
                return null;
            }

            return section.RuntimeFileProvider;
        }

        /// <summary>
        /// Gets the full path for a workflow file manager.
        /// </summary>
        /// <param name="fileManager">Workflow configuration file manager whose path is returned.</param>
        public static string GetFileManagerPath(string fileManager)
        {
            return GetFileManagerPath(fileManager, String.Empty);
        }

        /// <summary>
        /// Gets the full path for a workflow file manager.
        /// </summary>
        /// <param name="fileManager">Workflow configuration file manager whose path is returned.</param>
        /// <param name="configFile">Configuration file containing workflow configuration file manager.</param>
        public static string GetFileManagerPath(string fileManager, string configFile)
        {
            return GetFileManagerPath(fileManager, GetSection(configFile, false));
        }

        /// <summary>
        /// Gets the full path for a workflow file manager.
        /// </summary>
        /// <param name="fileManager">Workflow configuration file manager whose path is returned.</param>
        /// <param name="configFile">Configuration file containing workflow configuration file manager.</param>
        public static string GetFileManagerPath(string fileManager, System.Configuration.Configuration configFile)
        {
            return GetFileManagerPath(fileManager, GetSection(configFile));
        }

        /// <summary>
        /// Gets the full path for a workflow file manager.
        /// </summary>
        /// <param name="fileManager">Workflow configuration file manager whose path is returned.</param>
        /// <param name="configFile">Configuration file containing workflow configuration file manager.</param>
        /// <param name="defaultPath">If no base path is set, looks in the specified path.</param>
        public static string GetFileManagerPath(string fileManager, System.Configuration.Configuration configFile, string defaultPath)
        {
            return GetFileManagerPath(fileManager, GetSection(configFile), defaultPath);
        }

        /// <summary>
        /// Gets the full path for a workflow file manager.
        /// </summary>
        /// <param name="fileManager">Workflow configuration file manager whose path is returned.</param>
        /// <param name="section">Workflow configuration file section.</param>
        public static string GetFileManagerPath(string fileManager, WorkflowFileSection section)
        {
            // This path configured to be correct for Workflow Server 8.3 and earlier, where the user chooses.
            return GetFileManagerPath(fileManager, section, @"Obnevio\WF");
        }

        /// <summary>
        /// Gets the full path for a workflow file manager.
        /// </summary>
        /// <param name="fileManager">Workflow configuration file manager whose path is returned.</param>
        /// <param name="section">Workflow configuration file section.</param>
        /// <param name="defaultPath">Default path for the workflow server</param>
        public static string GetFileManagerPath(string fileManager, WorkflowFileSection section, string defaultPath)
        {
            // The section must not be null, because FileManagers is read without a check.
            FileManagerCollection fileCollection = section.FileManagers;
            string currentManager = string.Empty;

            if (!string.IsNullOrEmpty(fileManager))
            {
                FileManagerElement fileElement = fileCollection.Get(fileManager);

                if (fileElement != null)
                {
                    string filePath = fileElement.Path;
                    string specialFolder = fileElement.SpecialFolder;

                    // A rooted manager path is returned as it is, and the base path and special
                    // folder settings are ignored.
                    if (Path.IsPathRooted(fileElement.Path))
                    {
                        return fileElement.Path;
                    }
                    else if (!string.IsNullOrEmpty(specialFolder))
                    {
                        // The special folder name is resolved relative to the manager itself, not
                        // to the collection's base path.
                        specialFolder = ParseSpecialFolder(specialFolder);

                        if (string.IsNullOrEmpty(filePath))
                        {
                            // When a special folder is set but no path is given, the manager's
                            // name is used as the subfolder, for example
                            // CommonApplicationData\Activities.
                            return Path.Combine(specialFolder, fileManager);
                        }
                        else
                        {
                            return Path.Combine(specialFolder, filePath);
                        }

                    }
                    else if (!string.IsNullOrEmpty(filePath))
                    {
                        // A relative manager path is not returned yet. It is appended to the base
                        // path computed below.
                        currentManager = filePath;
                    }
                    else
                    {
                        currentManager = fileManager;
                    }
                }
                else
                {
                    // An unknown manager name is still treated as a subfolder of the base path
                    // instead of failing.
                    currentManager = fileManager;
                }
            }

            // BasePathRaw is checked first so that a blank configured value falls back to
            // defaultPath before falling back to BasePath.
            string path = fileCollection.BasePathRaw;

            if (string.IsNullOrWhiteSpace(path))
            {
                if (string.IsNullOrWhiteSpace(defaultPath))
                {
                    path = fileCollection.BasePath;
                }
                else
                {
                    path = defaultPath;
                }
            }
            // A relative base path is anchored under the collection's special folder when one is
            // configured. Otherwise it stays relative to the current directory.
            if (!Path.IsPathRooted(path))
            {
                string specialFolderPath = fileCollection.BaseSpecialPath;

                if (!string.IsNullOrEmpty(specialFolderPath))
                {
                    specialFolderPath = ParseSpecialFolder(specialFolderPath);

                    if (string.IsNullOrEmpty(path))
                    {
                        path = specialFolderPath;
                    }
                    else
                    {
                        path = Path.Combine(specialFolderPath, path);
                    }
                }
            }

            // This is the last fallback. Because defaultPath is combined under
            // CommonApplicationData, a rooted defaultPath replaces it, since Path.Combine returns
            // the second path when it is rooted.
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                path = Path.Combine(path, defaultPath);
            }

            // With a null or empty fileManager, only the resolved base folder is returned.
            if (!string.IsNullOrEmpty(currentManager))
            {
                path = Path.Combine(path, currentManager);
            }

            return path;
        }
        #endregion
        #endregion

        #region Private Members

        /// <summary>
        /// Name of the configuration section.
        /// </summary>
        private const string CONFIG_SECTION_NAME = "workflowFiles";

        /// <summary>
        /// Configuration property containing the file managers.
        /// </summary>
        private ConfigurationProperty fileManagers;

        /// <summary>
        /// Configuration property containing the runtime file provider.
        /// </summary>
        private ConfigurationProperty runtimeFileProvider;

        /// <summary>
        /// An unrecognized folder name does not throw. The empty catch falls back to
        /// CommonApplicationData.
        /// </summary>
        static string ParseSpecialFolder(string specialPath)
        {
            Environment.SpecialFolder specialFolder = Environment.SpecialFolder.CommonApplicationData;

            try
            {
                // Enum.Parse also accepts numeric strings, so a number that is not a defined
                // folder value passes here and goes straight to GetFolderPath.
                specialFolder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), specialPath);
            }
            catch
            {
            }

            return Environment.GetFolderPath(specialFolder);
        }

        static System.Configuration.Configuration OpenConfigFile(string file)
        {
            System.Configuration.Configuration configFile = null;

            if (string.IsNullOrEmpty(file))
            {
                configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            else
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                // OpenExeConfiguration expects an executable path and appends ".config" to it. The
                // extension is stripped so that "x.config" maps back to "x", and an empty
                // placeholder file is created when none exists because the method requires the executable to exist.
                string fileMap = Path.GetFullPath(file).Replace(Path.GetFileName(file), string.Empty) + fileName;
                bool placeholderCreated = !File.Exists(fileMap);
                if (placeholderCreated)
                {
                    File.Create(fileMap).Close();
                }

                configFile = ConfigurationManager.OpenExeConfiguration(fileMap);
                // The placeholder is deleted right after opening. Only the path is needed from
                // this point on.
                if (placeholderCreated)
                {
                    File.Delete(fileMap);
                }
            }

            // The read-only flag is cleared so that a later Save does not fail. The XOR only
            // removes it because the check above guarantees the bit is set.
            if (File.Exists(configFile.FilePath) && (File.GetAttributes(configFile.FilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(configFile.FilePath, File.GetAttributes(configFile.FilePath) ^ FileAttributes.ReadOnly);
            }

            return configFile;
        }


        #endregion
    }
}
