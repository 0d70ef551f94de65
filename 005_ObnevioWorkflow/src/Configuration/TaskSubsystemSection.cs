using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a section of configuration in a Workflow configuration file that allows
    /// the service to run a collection of Task Runtimes. Each Task Runtime is
    /// responsible for managing a group of configured tasks.
    /// </summary>
    public class TaskSubsystemSection : ConfigurationSection
    {
        private ConfigurationProperty runtimes;
        private ConfigurationProperty serializer;

        /// <summary>
        /// Initializes a new instance of the TaskSubsystemSection class.
        /// </summary>
        public TaskSubsystemSection()
        {
            // Both child elements are optional. When they are missing, the framework still
            // supplies empty element instances rather than null.
            this.runtimes = new ConfigurationProperty("runtimes", typeof(TaskRuntimeCollection), null,
                ConfigurationPropertyOptions.None);
            
            this.serializer = new ConfigurationProperty("serializer", typeof(TaskServiceSerializationElement), null,
                ConfigurationPropertyOptions.None);
            
        }

        /// <summary>
        /// Gets the list of Task Runtimes to use for asynchronous job execution.
        /// </summary>
        [ConfigurationProperty("runtimes")]
        public TaskRuntimeCollection Runtimes
        {
            get { return (TaskRuntimeCollection)base[this.runtimes]; }
        }

        /// <summary>
        /// Gets the global serialization directives for persisted task queues.
        /// </summary>
        [ConfigurationProperty("serializer")]
        public TaskServiceSerializationElement Serializer
        {
            get { return (TaskServiceSerializationElement)base[this.serializer]; }
        }

        /// <summary>
        /// Returns the <see cref="TaskSubsystemSection" /> object in the application configuration file.
        /// </summary>
        /// <returns>A <see cref="TaskSubsystemSection" /> object in the application configuration file.</returns>
        public static TaskSubsystemSection GetSection()
        {
            return GetSection(string.Empty);
        }

        /// <summary>
        /// Reads a specified configuration file and returns the <see cref="TaskSubsystemSection" /> object found in the file.
        /// </summary>
        /// <param name="file">The configuration file to read. To return the <see cref="TaskSubsystemSection" />, this file should have
        /// a configuration section of type <see cref="TaskSubsystemSection" />. Note: this file must be in the same directory as the application
        /// executable.</param>
        /// <returns>A <see cref="TaskSubsystemSection" /> instance corresponding to the section of the configuration file with
        /// type <see cref="TaskSubsystemSection" />. If no section can be located, null is returned.</returns>
        public static TaskSubsystemSection GetSection( string file )
        {
            // Returns the first section of this type in file order, whatever its section name, or
            // null when there is none.
            foreach( ConfigurationSection configSection in OpenConfigFile(file).Sections )
            {
                if( configSection is TaskSubsystemSection )
                {
                    return (TaskSubsystemSection)configSection;
                }
            }
            return null;
        }

        private static System.Configuration.Configuration OpenConfigFile(string file)
        {
            System.Configuration.Configuration config = null;

            // A null or empty file selects the running executable's own configuration.
            if( string.IsNullOrEmpty( file ) )
            {
                config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            else
            {    
                // The configuration read is the full directory plus the file name without
                // extension, plus ".config". "tasks\Runtime.config" therefore reads
                // "Runtime.config" in the full "tasks" directory.
                string fileName = System.IO.Path.GetFileNameWithoutExtension( file );

                // Add config extension file format
                string filePath = System.IO.Path.GetFullPath( file ).Replace(
                    System.IO.Path.GetFileName( file ),string.Empty) +fileName;             
                
                // Create empty file
                bool fileExisted = System.IO.File.Exists( filePath );
                if( !fileExisted )
                {
                    System.IO.File.Create( filePath ).Close();
                }

                // The executable path must exist for this call, so when none exists an empty file
                // of that name exists only around it.
                config = ConfigurationManager.OpenExeConfiguration( filePath );

                // Delete the empty file
                if( !fileExisted )
                {
                    System.IO.File.Delete( filePath );
                }
            }

           // Remove 'Read Only" attribute
            if( System.IO.File.Exists( config.FilePath ) &&
                ( System.IO.File.GetAttributes(config.FilePath) & System.IO.FileAttributes.ReadOnly )
                == System.IO.FileAttributes.ReadOnly )
            {
                // XOR clears the flag because the check above proved it is set, which leaves the
                // file writable for a later Save.
                System.IO.File.SetAttributes( config.FilePath ,
                    System.IO.File.GetAttributes( config.FilePath) 
                    ^ System.IO.FileAttributes.ReadOnly );
            }

            return config;
        }

        /// <summary>
        /// Returns a <see cref="TaskSubsystemSection" /> object instance from the main configuration file with regard to the service.
        /// </summary>
        /// <param name="configurationString">The configuration string identifying the configuration section. Typically, this will be the
        /// fully-qualified type name and assembly of the subsystem it configures.</param>
        /// <returns>An instance of <see cref="TaskSubsystemSection" />.</returns>
        public static TaskSubsystemSection GetSectionByName(string configurationString)
        {
            // This always searches the running executable's own configuration.
            foreach( ConfigurationSection configSection in OpenConfigFile( string.Empty ).Sections )
            {
                // A match needs both this type and the exact section name, compared
                // case-sensitively.
                if( configSection is TaskSubsystemSection && configSection.SectionInformation.Name == configurationString )
                {
                    return (TaskSubsystemSection)configSection;
                }
            }
            // With no match, this falls back to the first TaskSubsystemSection in the executable's
            // configuration, which may carry a different name, or to null.
            return GetSection();
        }
        /// <summary>
        /// Returns a <see cref="TaskSubsystemSection" /> object instance from the specified configuration with regard to the service.
        /// </summary>
        /// <param name="configuration">The Configuration object.</param>
        /// <param name="configurationString">The configuration string identifying the configuration section. Typically, this will be the
        /// fully-qualified type name and assembly of the subsystem it configures.</param>
        /// <returns>An instance of <see cref="TaskSubsystemSection" />.</returns>
        public static TaskSubsystemSection GetSectionByName(System.Configuration.Configuration configuration, string configurationString)
        {
            foreach (ConfigurationSection configSection in configuration.Sections)
            {
                if (configSection is TaskSubsystemSection && configSection.SectionInformation.Name == configurationString)
                {
                    return (TaskSubsystemSection)configSection;
                }
            }
            // The fallback ignores the passed configuration and reads the running executable's own
            // file instead.
            return GetSection();
        }
    }
}
