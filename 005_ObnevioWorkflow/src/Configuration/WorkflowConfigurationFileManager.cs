using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Obnevio.Configuration;
namespace Obnevio.Workflow.Configuration
{
	/// <summary>
	/// Provides extensions on the ConfigurationFileManager class for specift needs in Obnevio Workflow.
	/// </summary>
	public sealed class WorkflowConfigurationFileManager : ConfigurationFileManager
	{
		#region Constructors

		/// <summary>
		/// Static constructor which initializes the temp directory for configuration files.
		/// </summary>
		static WorkflowConfigurationFileManager()
		{
            // configurationFileFormat is set before the try so the file filter has a value even
            // when the entry assembly lookup below throws.
            configurationFileFormat = "*.xml";
			searchDirectories = new List<string>();

			// GetEntryAssembly returns null when the code is hosted from unmanaged code, so
			// Location would throw. The empty catch then leaves SearchDirectories empty and both
			// Retrieve methods return empty sets.
			try
			{
				string sTempDir;

				// The search directory is the "Config" folder next to the entry executable. For an
				// executable in C:\App this gives C:\App\Config.
				sTempDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
				sTempDir = Path.Combine(sTempDir, "Config");

				searchDirectories.Add(sTempDir);
			}
			catch{}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets/Sets the string format for configuration files in a search directory.
		/// Ex. *.xml
		/// Single files can also be used.
		/// Ex. To get just the file named sample.config, 
		///   the wildcard can be replaced with just the file name.
		///   FileManager.ConfigurationFileFormat = "sample.config"
		/// </summary>
		public static string ConfigurationFileFormat
		{
			get
			{
				return configurationFileFormat;
			}
			// This setter changes the file filter for every later call in the process, because
			// both Retrieve methods read the static field directly.
			set { configurationFileFormat = value; }

		}

		/// <summary>
		/// Gets the list of search directories for configuration files.
		/// </summary>
		public static ICollection<string> SearchDirectories
		{
			get
			{
				// This returns the live list rather than a copy, so callers can add directories
				// that later Retrieve calls will search.
				return searchDirectories;
			}
		}
		#endregion

	    #region Public Methods

		/// <summary>
		/// Gets a copy of the workflow references located in the configuration files in this manager's
		///   configuration directories.
		/// </summary>
		public static HashSet<string> RetrieveWorkflowAssemblies()
		{
			List<Exception> loadErrors;

			return RetrieveWorkflowAssemblies(out loadErrors);
		}

		/// <summary>
		/// Gets a copy of the workflow references located in the configuration files in this manager's
		///   configuration directories.
		/// </summary>
		public static HashSet<string> RetrieveWorkflowAssemblies(out List<Exception> loadErrors)
		{
			// A HashSet drops an assembly path listed in more than one file or directory, so each
			// path appears once. The comparison is case-sensitive, so paths that differ only in
			// letter case are kept as two entries.
			HashSet<string> sAssemblies = new HashSet<string>();
			loadErrors = new List<Exception>();

			foreach(string searchDir in SearchDirectories)
			{
				// A new manager is created for each directory so that its LoadErrors hold only
				// that directory's failures before they are appended.
				ConfigurationFileManager fileManager = new ConfigurationFileManager();

				foreach(TypeConfigurationFile typeConfig in fileManager.RetrieveTypeConfigurations(searchDir, true, WorkflowConfigurationFileManager.configurationFileFormat, WorkflowReferencesCategory))
				{
                    // Entries without an assembly path are skipped rather than added as empty
                    // strings.
                    if (!string.IsNullOrEmpty(typeConfig.AssemblyPath))
                    {
                        sAssemblies.Add(typeConfig.AssemblyPath);
                    }
				}

				// Errors from unreadable files are collected and returned rather than thrown, so
				// one bad file does not stop the others from loading.
				loadErrors.AddRange(fileManager.LoadErrors);
			}

		    return sAssemblies;
		}

        /// <summary>
        /// Gets a copy of the activity assemblies located in the configuration files in this manager's
        ///   configuration directories.
        /// </summary>
        public static HashSet<string> RetrieveActivityAssemblies()
        {
            List<Exception> loadErrors;

            return RetrieveActivityAssemblies(out loadErrors);
        }

        /// <summary>
        /// Gets a copy of the activity assemblies located in the configuration files in this manager's
        ///   configuration directories.
        /// </summary>
        public static HashSet<string> RetrieveActivityAssemblies(out List<Exception> loadErrors)
        {
            HashSet<string> sAssemblies = new HashSet<string>();
            loadErrors = new List<Exception>();

            foreach (string searchDir in SearchDirectories)
            {
                ConfigurationFileManager fileManager = new ConfigurationFileManager();

                // This is the same scan as RetrieveWorkflowAssemblies but filtered on
                // ActivityAssemblyCategory.
                foreach (TypeConfigurationFile typeConfig in fileManager.RetrieveTypeConfigurations(searchDir, true, WorkflowConfigurationFileManager.configurationFileFormat, ActivityAssemblyCategory))
                {
                    if (!string.IsNullOrEmpty(typeConfig.AssemblyPath))
                    {
                        sAssemblies.Add(typeConfig.AssemblyPath);
                    }
                }

                loadErrors.AddRange(fileManager.LoadErrors);
            }

            return sAssemblies;
        }
		#endregion

		#region Private Members

		private static string configurationFileFormat;
		private static List<string> searchDirectories;

        /// <summary>
        /// Configuration Category for Workflow references.
        /// </summary>
        public const string WorkflowReferencesCategory = "WorkflowReference";

        /// <summary>
        /// Configuration Category for Activity Assemblies
        /// </summary>
        public const string ActivityAssemblyCategory = "ActivityAssembly";
		#endregion
	}
}
