/*
 * Describes one named file-manager entry with an optional special-folder name and an optional
 * path. It exposes its name as the key through an explicit IObjectWithKey implementation, so a
 * keyed collection can look it up. All three attributes read and write through
 * ConfigurationProperty objects created for each instance.
 */
using Obnevio.Configuration;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    public class FileManagerElement : ConfigurationElement, IObjectWithKey
    {
        ConfigurationProperty name;
        ConfigurationProperty specialFolder;
        ConfigurationProperty path;

        public FileManagerElement() : base() {
            // Marked as both key and required, so every entry must carry a name and the name
            // identifies it; special and path default to null when absent.
            name = new ConfigurationProperty("name", typeof(string), null,
                ConfigurationPropertyOptions.IsKey | ConfigurationPropertyOptions.IsRequired);
            specialFolder = new ConfigurationProperty("special", typeof(string), null,
                ConfigurationPropertyOptions.None);
            path = new ConfigurationProperty("path", typeof(string), null,
                ConfigurationPropertyOptions.None);
        }
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)base[name]; }
            set { base[name] = value; }
        }

        [ConfigurationProperty("special")]
        public string SpecialFolder
        {
            get { return (string)base[specialFolder]; }
            set { base[specialFolder] = value; }
        }

        [ConfigurationProperty("path")]
        public string Path
        {
            get { return (string)base[path]; }
            set { base[path] = value; }
        }

        //
        // Interface
        //
        string IObjectWithKey.Key { get { return Name; } }

    }
}
