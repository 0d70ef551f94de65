using System;
using IOFile = System.IO.File;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Names the bitmap (icon) resource of an activity; subclasses look the id up in their
    /// assembly's resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class BitmapAttribute : Attribute
    {
        public BitmapAttribute(string resourceId)
        {
            this.ResourceId = resourceId;
        }

        public string ResourceId { get; private set; }

        /// <summary>
        /// The name of the icon resource, as reports refer to it.
        /// </summary>
        public string GetResourceFile()
        {
            return this.ResourceId;
        }

        protected virtual object GetObject()
        {
            return null;
        }
    }

    /// <summary>
    /// Help HTML of a type, read from a file.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class HtmlAttribute : Attribute
    {
        private string file;

        public virtual string File
        {
            get { return this.file; }
            set
            {
                this.file = value;
                if (!string.IsNullOrEmpty(value))
                    this.ExtractHtmlFromFile(value);
            }
        }

        public virtual string Html
        {
            get { return this.HtmlString; }
        }

        protected string HtmlString { get; set; }

        protected virtual void ExtractHtmlFromFile(string file)
        {
            this.HtmlString = IOFile.ReadAllText(file);
        }
    }

    /// <summary>
    /// Search metadata (keywords) of a type, given inline or one a line in a file.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class MetadataAttribute : Attribute
    {
        private string file;

        public MetadataAttribute()
        {
            this.MetadataValues = new string[0];
        }

        public MetadataAttribute(params string[] metadata)
        {
            this.MetadataValues = metadata ?? new string[0];
        }

        public virtual string File
        {
            get { return this.file; }
            set
            {
                this.file = value;
                if (!string.IsNullOrEmpty(value))
                    this.ExtractMetadataFromFile(value);
            }
        }

        public virtual string[] Metadata
        {
            get { return this.MetadataValues; }
        }

        protected string[] MetadataValues { get; set; }

        protected virtual void ExtractMetadataFromFile(string file)
        {
            this.MetadataValues = IOFile.ReadAllLines(file);
        }
    }
}
