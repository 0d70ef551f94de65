/*
 * Describes how an edited document is saved: a target file name, an output format, and switches
 * for overwriting the input, renaming, generating an e-mail token and reporting serialization
 * warnings. Every setting is a string, enum or bool. It is therefore persisted as one XML element
 * with one attribute per setting, and Clone is a plain memberwise copy. The private attribute
 * class applied to the type turns an instance into a bulleted summary.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    [Serializable]
    [PrimitiveSerializable]
    [SaveDocumentOptionsSummary]
    public class SaveDocumentOptions : ICloneable, IEquatable<SaveDocumentOptions>, ILfSerializable
    {
        #region Constants

        /// <summary>
        /// Element name checked by ReadXml and written by WriteXml.
        /// </summary>
        public const string XmlElementName = "SaveDocumentOptions";

        #endregion

        #region Fields

        private string fileName;
        private SaveDocumentFormat format;
        private bool overwriteInputDocument;
        private bool renameFile;
        private bool saveEmailToken;
        private bool reportSerializationWarnings;
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves all fields at their defaults: a null file name, the enum's default format and
        /// every switch off.
        /// </summary>
        public SaveDocumentOptions()
            : base()
        {

        }

        #endregion

        #region Public properties

        public bool ReportSerializationWarnings
        {
            get { return this.reportSerializationWarnings; }
            set { this.reportSerializationWarnings = value; }
        }

        public String FileName
        {
            get
            {
                return this.fileName;
            }

            set
            {
                this.fileName = value;
            }
        }

        public SaveDocumentFormat Format
        {
            get
            {
                return this.format;
            }

            set
            {
                this.format = value;
            }
        }

        public bool OverwriteInputDocument
        {
            get
            {
                return this.overwriteInputDocument;
            }

            set
            {
                this.overwriteInputDocument = value;
            }
        }

        public bool RenameFile
        {
            get
            {
                return this.renameFile;
            }

            set
            {
                this.renameFile = value;
            }
        }

        public bool SaveEmailToken
        {
            get
            {
                return this.saveEmailToken;
            }

            set
            {
                this.saveEmailToken = value;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// All fields are strings, enums or bools, so a memberwise copy shares no mutable state
        /// with the original.
        /// </summary>
        public SaveDocumentOptions Clone()
        {
            return (SaveDocumentOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            if (reader.Name == SaveDocumentOptions.XmlElementName)
            {
                // GetAttribute returns null when the attribute is missing. The other settings fall
                // back to KeepSame or false, so an element with no attributes still reads.
                this.fileName = reader.GetAttribute("Filename");
                this.format = reader.GetAttributeAsEnum<SaveDocumentFormat>("Format", SaveDocumentFormat.KeepSame);
                this.overwriteInputDocument = reader.GetAttributeAsBoolean("Overwrite", false);
                this.renameFile = reader.GetAttributeAsBoolean("RenameFile", false);
                this.saveEmailToken = reader.GetAttributeAsBoolean("SaveEmailToken", false);
                this.reportSerializationWarnings = reader.GetAttributeAsBoolean("ReportSerializationWarnings", false);
                // WriteXml writes no child content, so reading finishes by consuming the element
                // as an empty one.
                reader.ReadEmptyElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, SaveDocumentOptions.XmlElementName);
            }
        }

        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(SaveDocumentOptions.XmlElementName);
            // These attribute names must match the ones ReadXml reads. OverwriteInputDocument is
            // stored under "Overwrite" and the file name under "Filename".
            writer.WriteAttributeString("Filename", this.fileName);
            writer.WriteAttributeString("Format", this.format);
            writer.WriteAttributeString("Overwrite", this.overwriteInputDocument);
            writer.WriteAttributeString("RenameFile", this.renameFile);
            writer.WriteAttributeString("SaveEmailToken", this.saveEmailToken);
            writer.WriteAttributeString("ReportSerializationWarnings", this.reportSerializationWarnings);
            writer.WriteEndElement();
        }

        #endregion

        #region IEquatable<SaveDocumentOptions> Members

        /// <summary>
        /// Compares all six settings. The file name uses the static string.Equals, so two null
        /// names count as equal.
        /// </summary>
        public bool Equals(SaveDocumentOptions other)
        {
            if (other == null)
            {
                return false;
            }

            return this.format == other.format
                && this.renameFile == other.renameFile
                && this.overwriteInputDocument == other.overwriteInputDocument
                && this.saveEmailToken == other.saveEmailToken
                && this.reportSerializationWarnings == other.reportSerializationWarnings
                && string.Equals(this.fileName, other.fileName);
        }

        #endregion

        /// <summary>
        /// Used through the [SaveDocumentOptionsSummary] attribute on the class. It casts
        /// context.Value to SaveDocumentOptions, so it expects to be given an instance of this
        /// type.
        /// </summary>
        private class SaveDocumentOptionsSummary : SummaryGenerationAttribute
        {
            public override string GetSummary(ActivitySummaryContext context)
            {
                var saveOptions = (SaveDocumentOptions)context.Value;

                var summaryBuilder = new StringBuilder();
                summaryBuilder.AppendSummaryLine(Summaries.SaveOptions);

                // Overwriting takes precedence: when OverwriteInputDocument is true, the rename
                // and PDF lines are never shown, even if RenameFile is set or the format is PDF.
                if (saveOptions.OverwriteInputDocument)
                {
                    summaryBuilder.AppendBulletLine(Summaries.SaveOptions_Overwrite);
                }
                else
                {
                    summaryBuilder.AppendBulletLine(Summaries.SaveOptions_CreateNew);
                    if (saveOptions.RenameFile)
                    {
                        // A rename with no file name set shows CommonWorkflowStrings.Unknown in
                        // place of the name.
                        summaryBuilder.AppendBulletLine(string.Format(Summaries.SaveOptions_RenameFile, saveOptions.FileName ?? CommonWorkflowStrings.Unknown));
                    }
                    // Only the PDF format adds a line; every other format adds nothing to the
                    // summary.
                    if (saveOptions.Format == SaveDocumentFormat.PDF)
                    {
                        summaryBuilder.AppendBulletLine(Summaries.SaveOptions_ConvertToPDF);
                    }
                }
                // The e-mail token and warning lines are added in both branches, whether the input
                // is overwritten or not.
                if (saveOptions.SaveEmailToken)
                {
                    summaryBuilder.AppendBulletLine(Summaries.SaveOptions_GenerateEmailToken);
                }
                if (saveOptions.ReportSerializationWarnings)
                {
                    summaryBuilder.AppendBulletLine(Summaries.SaveOptions_SerializationWarnings);
                }

                return summaryBuilder.ToString();
            }
        }
    }
}
