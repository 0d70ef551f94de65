/*
 * Extends a keyed collection of file-manager elements with two collection-level attributes that
 * say where file-manager paths are rooted: a special-folder name defaulting to
 * CommonApplicationData, and a base path. Both properties read through ConfigurationProperty
 * objects that the constructor builds for each instance.
 */
using Obnevio.Configuration;
using System;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    public class FileManagerCollection : ElementCollection<FileManagerElement>
    {
        private ConfigurationProperty baseRoot;
        private ConfigurationProperty basePath;

        public FileManagerCollection()
            : base()
        {
            // The default is the enum member's name as a string, not a resolved folder path.
            baseRoot = new ConfigurationProperty("baseSpecialPath", typeof(string), Environment.SpecialFolder.CommonApplicationData.ToString(), ConfigurationPropertyOptions.None);
            basePath = new ConfigurationProperty("basePath", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
        }

        [ConfigurationProperty("baseSpecialPath")]
        public string BaseSpecialPath
        {
            get
            {
                return (string)this[baseRoot];
            }
            set
            {
                this[baseRoot] = value;
            }
        }

        [ConfigurationProperty("basePath")]
        public string BasePath
        {
            get
            {
                string path = (string)this[basePath];
                if (string.IsNullOrWhiteSpace(path))
                {
                    //default
                    path = @"Obnevio\WF";
                }
                return path;
            }
            set
            {
                this[basePath] = value;
            }
        }

        /// <summary>
        /// Unlike BasePath, this returns the stored value with no fallback, so it can be null or
        /// blank and shows whether a base path was actually configured.
        /// </summary>
        public string BasePathRaw
        {
            get
            {
                return (string)this[basePath];
            }
        }

    }
}
