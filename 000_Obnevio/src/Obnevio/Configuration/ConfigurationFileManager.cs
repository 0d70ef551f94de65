using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Obnevio.Configuration
{
    /// <summary>
    /// Where type configuration files are looked for.
    /// </summary>
    public enum TypeConfigurationLocation
    {
        /// <summary>
        /// In the directories of this machine given to the search.
        /// </summary>
        Local
    }

    /// <summary>
    /// One type configuration file: an XML file whose root element names the kind of
    /// configuration and the assembly it adds, for example
    /// <c>&lt;typeConfiguration type="WorkflowReference" assemblyPath="Lib\Custom.dll" /&gt;</c>.
    /// A relative assembly path is taken from the file's directory.
    /// </summary>
    public class TypeConfigurationFile
    {
        public TypeConfigurationFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            this.Type = root.GetAttribute("type");
            string assemblyPath = root.GetAttribute("assemblyPath");
            this.AssemblyPath = assemblyPath.Length == 0 ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), assemblyPath);
        }

        public string Type { get; private set; }

        public string AssemblyPath { get; private set; }
    }

    /// <summary>
    /// Finds the type configuration files of a directory. Files that cannot be read are skipped
    /// and their errors kept in <see cref="LoadErrors"/>.
    /// </summary>
    public class ConfigurationFileManager
    {
        private readonly List<Exception> loadErrors = new List<Exception>();

        public ConfigurationFileManager()
            : this(TypeConfigurationLocation.Local)
        {
        }

        public ConfigurationFileManager(TypeConfigurationLocation location)
        {
        }

        public List<Exception> LoadErrors
        {
            get { return this.loadErrors; }
        }

        /// <summary>
        /// The configuration files in the directory (and below it when recursive) whose names
        /// match the file format (a pattern such as "*.xml"; null for any) and whose type is the
        /// one asked for (ignoring case; null or empty for any). A missing directory gives none.
        /// </summary>
        public List<TypeConfigurationFile> RetrieveTypeConfigurations(string directory, bool recursive, string fileFormat, string type)
        {
            List<TypeConfigurationFile> files = new List<TypeConfigurationFile>();
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                return files;
            foreach (string fileName in Directory.GetFiles(directory, string.IsNullOrEmpty(fileFormat) ? "*" : fileFormat, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                try
                {
                    TypeConfigurationFile file = new TypeConfigurationFile(fileName);
                    if (string.IsNullOrEmpty(type) || string.Equals(file.Type, type, StringComparison.OrdinalIgnoreCase))
                        files.Add(file);
                }
                catch (Exception ex)
                {
                    this.loadErrors.Add(ex);
                }
            }
            return files;
        }
    }
}
