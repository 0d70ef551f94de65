/*
 * Carries everything RetrieveTextTaskModule needs: the profile, the source entry, the page-range
 * options and the path of the text file to write. The constructor creates the nested objects, so
 * ReadXml can fill them directly. WriteXml nests them in one element in a fixed order, and ReadXml
 * reads them back in that same order. GetModule links these options to the module.
 */
namespace Obnevio.Workflow.Activities.RetrieveText
{
    using System;
    using Obnevio.Workflow.ComponentModel;
    using System.Xml;


    /// <summary>
    /// Defines a class that details the options associated with a TaskActivity.
    /// </summary>
    public sealed class RetrieveTextTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region XML Create Names
        public const String XmlElementName = "RetrieveTextTaskOptions";
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RetrieveTextTaskOptions"/> class.
        /// </summary>
        public RetrieveTextTaskOptions()
        {
            // Created here so ReadXml and WriteXml never meet a null nested object on a new
            // instance.
            Profile = new ObnevioTaskProfile();
            Entry = new ObnevioTaskEntry();
            Options = new RetrieveTextOptions();
        }

        /// <summary>
        /// Gets or sets the Obnevio repository profile.
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Obnevio repository entry.
        /// </summary>
        public ObnevioTaskEntry Entry
        {
            get;
            set;
        }

        public RetrieveTextOptions Options
        {
            get;
            set;
        }

        /// <summary>
        /// Target path of the text file. The module creates the file and, if needed, its directory.
        /// </summary>
        public string FilePath
        {
            get;
            set;
        }

        #region IObnevioTaskOptions Members

        public Type GetModule()
        {
            return typeof(RetrieveTextTaskModule);
        }

        #endregion

        #region ITaskOptionsSerialize

        public string ElementName
        {
            get { return XmlElementName; }
        }

        /// <summary>
        /// Write order: profile, entry, options, then FilePath. ReadXml depends on this order.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Profile.WriteXml(writer, provider);
            Entry.WriteXml(writer, provider);
            Options.WriteXml(writer, provider);
            writer.WriteElementString("FilePath", FilePath);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // A different element is ignored without an error and the reader stays where it is.
            if (reader.Name != XmlElementName)
            {
                return;
            }

            reader.Read();
            this.Profile.ReadXml(reader, null, provider);
            this.Entry.ReadXml(reader, null, provider);
            this.Options.ReadXml(reader, null, provider);
            // Reads the next element's text without checking that it is named FilePath.
            this.FilePath = reader.ReadElementContentAsString();
            reader.ReadEndElement();
        }

        #endregion
    }
}
