/*
 * Holds the settings for one briefcase export task (output file, entries, profile, export flags
 * and cipher) and names ExportBriefcaseModule as the module that runs them. WriteXml and ReadXml
 * round-trip these values through a single element. ReadXml expects the children in exactly the
 * order WriteXml writes them: Profile, then Entries, then ExportFilePath.
 */
using System;
using System.Workflow.ComponentModel;
using System.Xml;
using System.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using System.Collections.Generic;
using Obnevio.Workflow;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Briefcases.Runtime
{
    /// <summary>
    /// Task options for exporting briefcases
    /// </summary>
    public sealed class ExportBriefcaseTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "ExportBriefcaseTaskOptions";
        public const string XmlAttributeEntryOptions = "EntryOptions";
        public const string XmlElementEntries = "Entries";
        public const string XmlAttributeCipher = "Cipher";

        /// <summary>
        /// Every reference-typed property except BriefcaseCipher starts non-null, so ReadXml can
        /// fill these objects in place and the module can use them without null checks.
        /// </summary>
        public ExportBriefcaseTaskOptions()
        {
            ExportFilePath = new WorkflowFileData();
            Entries = new List<ObnevioTaskEntry>();
            Profile = new ObnevioTaskProfile();
        }

        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        public WorkflowFileData ExportFilePath
        {
            get;
            set;
        }

        public List<ObnevioTaskEntry> Entries
        {
            get;
            set;
        }

        public ObnevioTaskProfile Profile
        {
            get;
            set;
        }

        public EntryExportOptions ExportOptions
        {
            get;
            set;
        }

        public string BriefcaseCipher
        {
            get;
            set;
        }


        /// <summary>
        /// Returns the module assembly qualified type name
        /// </summary>
        public Type GetModule()
        {
            return typeof(ExportBriefcaseModule);
        }
        /// <summary>
        /// Writes the options to xml
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Both attributes belong on the start tag, so they are written before any child
            // element.
            writer.WriteAttributeString(XmlAttributeCipher, BriefcaseCipher);
            XmlUtility.WriteAttributeString(writer, XmlAttributeEntryOptions, ExportOptions);
            Profile.WriteXml(writer, provider);
            writer.WriteStartElement(XmlElementEntries);
            foreach (var entry in Entries)
            {
                entry.WriteXml(writer, provider);
            }
            writer.WriteEndElement(); // end XmlElementEntries
            ExportFilePath.WriteXml(writer, provider);
            writer.WriteEndElement(); // end ModuleName
        }

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read while the reader still sits on the start tag;
                // ReadStartElement then moves it to the first child, the profile.
                this.BriefcaseCipher = reader.GetAttribute(XmlAttributeCipher);
                this.ExportOptions = XmlUtility.GetAttributeAsEnum<EntryExportOptions>(reader, XmlAttributeEntryOptions);
                reader.ReadStartElement(XmlElementName);
                this.Profile.ReadXml(reader, null, provider);
                // Emptiness must be checked before Read moves past the Entries start tag; a
                // self-closing Entries element has no end tag, so the loop and ReadEndElement are
                // both skipped.
                bool isEmptyElement = reader.IsEmptyElement;
                reader.Read();
                if (!isEmptyElement)
                {
                    // Each ObnevioTaskEntry.ReadXml is expected to leave the reader on the next
                    // node; the loop stops on the Entries end tag, which ReadEndElement then
                    // consumes.
                    do
                    {
                        ObnevioTaskEntry entry = new ObnevioTaskEntry();
                        entry.ReadXml(reader, null, provider);
                        // Entries are appended to the existing list, so reading into an instance
                        // that already has entries keeps them.
                        Entries.Add(entry);
                    }
                    while (reader.Name != XmlElementEntries);
                    reader.ReadEndElement();
                }
                ExportFilePath.ReadXml(reader, provider);
                reader.ReadEndElement();
            }
            else
            {
                // Any other element name is passed to ThrowUnexpectedElementError instead of being
                // skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
    }
}
