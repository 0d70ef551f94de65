using System;
using System.Configuration;
using System.IO;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a section of configuration in a Workflow configuration file that allows
    /// the service to run a collection of <see cref="ISubsystem" />s. Each Subsystem is
    /// responsible for a certain service-level function, running as a single thread unless
    /// otherwise specified.
    /// </summary>
    public class SubsystemSection : ConfigurationSection
    {
        private ConfigurationProperty workflowSubsystems;

        /// <summary>
        /// Initializes a new instance of the SubsystemSection class.
        /// </summary>
        public SubsystemSection()
        {
            this.workflowSubsystems = new ConfigurationProperty("workflowSubsystems", typeof(SubsystemCollection), null,
                ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Gets a collection of Workflow Subsystems.
        /// </summary>
        [ConfigurationProperty("workflowSubsystems")]
        public SubsystemCollection WorkflowSubsections
        {
            get
            {
                return (SubsystemCollection)base[this.workflowSubsystems];
            }
        }

        /// <summary>
        /// Returns the <see cref="SubsystemSection" /> object in the application configuration file.
        /// </summary>
        /// <returns>A <see cref="SubsystemSection" /> object in the application configuration file.</returns>
        public static SubsystemSection GetSection()
        {
            return GetSection(string.Empty);
        }

        /// <summary>
        /// Reads a specified configuration file and returns the <see cref="SubsystemSection" /> object found in the file.
        /// </summary>
        /// <param name="file">The configuration file to read. To return the <see cref="SubsystemSection" />, this file should have
        /// a configuration section of type <see cref="SubsystemSection" />. Note: this file must be in the same directory as the application
        /// executable.</param>
        /// <returns>A <see cref="SubsystemSection" /> instance corresponding to the section of the configuration file with
        /// type <see cref="SubsystemSection" />. If no section can be located, null is returned.</returns>
        public static SubsystemSection GetSection(string file)
        {
            // Returns the first section of this type in file order, whatever its section name, or
            // null when there is none.
            foreach( ConfigurationSection configSection in OpenConfigFile( file ).Sections )
            {
                if( configSection is SubsystemSection )
                {
                    return (SubsystemSection)configSection;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a <see cref="SubsystemSection" /> instance starting from the specified <see cref="System.Configuration.Configuration" />.
        /// </summary>
        /// <param name="configuration">A Configuration object.</param>
        /// <returns>The first <see cref="SubsystemSection" /> found, or null if none exists.</returns>
        public static SubsystemSection GetSection(System.Configuration.Configuration configuration)
        {
            foreach (ConfigurationSection configSection in configuration.Sections)
            {
                if (configSection is SubsystemSection)
                {
                    return (SubsystemSection)configSection;
                }
            }
            return null;
        }

        private static System.Configuration.Configuration OpenConfigFile(string file)
        {
            System.Configuration.Configuration config = null;

            // A null or empty file selects the running executable's own configuration.
            if (string.IsNullOrEmpty(file))
            {
                config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            else
            {
                // OpenExeConfiguration takes an executable path and reads that path plus
                // ".config". For example, "conf\Subsystems.config" becomes the full directory plus
                // "Subsystems", whose configuration is "Subsystems.config" in that directory.
                string fileName = System.IO.Path.GetFileNameWithoutExtension(file);

                // Add config extension file format
                string filePath = Path.GetFullPath(file).Replace(Path.GetFileName(file),string.Empty) + fileName;

                // Create empty file
                bool createdFile = !File.Exists(filePath);
                if (createdFile)
                {
                    File.Create(filePath).Close();
                }

                // The executable path has to exist for this call, so when none exists an empty file
                // is created just before it and deleted right after.
                config = ConfigurationManager.OpenExeConfiguration(filePath);

                // Delete the empty file
                if (createdFile)
                {
                    File.Delete(filePath);
                }
            }

            // Remove 'Read Only" attribute
            if (File.Exists(config.FilePath) && (File.GetAttributes(config.FilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // XOR clears the flag here because the check above proved it is set, which leaves
                // the file writable for a later Save.
                File.SetAttributes(config.FilePath, File.GetAttributes(config.FilePath) ^ FileAttributes.ReadOnly);
            }

            return config;
        }
    }
}
