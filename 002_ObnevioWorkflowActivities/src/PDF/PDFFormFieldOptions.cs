using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Obnevio.DistributedProcessing.Common;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.PDF.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF
{
    public class PDFFormFieldOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Only Universal and FieldWriter options get a summary; any other task type, or a null
        /// value, yields an empty string.
        /// </summary>
        public override string GetSummary(ActivitySummaryContext context)
        {
            PDFFormFieldOptions options = context.Value as PDFFormFieldOptions;
            if (options != null &&
                (options.TaskType == PDFFormFieldTaskType.Universal
                || options.TaskType == PDFFormFieldTaskType.FieldWriter))
            {
                // The writer proxy is detected by type, and this switches headings and line
                // formats between the fill-out and retrieve wordings.
                bool isFiller = context.Activity is PDFFieldWriterActivityProxy;
                
                StringBuilder sb = new StringBuilder();
                // master form name
                string masterFormName = CommonWorkflowStrings.Unknown;
                // The master form name stays Unknown unless the attachment id resolves to a linked
                // property on the root activity.
                if (!string.IsNullOrEmpty(options.AttachmentId))
                {
                    IAttachedPropertyContainer container = context.Activity.RootActivity as IAttachedPropertyContainer;
                    if (container != null)
                    {
                        IAttachedPropertyCollection collection = AttachedPropertyUtils.GetAttachments(container);
                        if (collection != null)
                        {
                            ILinkedProperty linked = collection.GetProperty(options.AttachmentId) as ILinkedProperty;
                            if (linked != null)
                            {
                                masterFormName = linked.ToString();
                            }
                        }
                    }
                }
                sb.AppendPropertySummary(Summaries.MasterForm, masterFormName);

                if (options.FlattenFields)
                {
                    sb.AppendSummaryLine(Resources.PDFFieldActivity_Flatten_Text, false);
                }

                bool hasFields = false;
                
                // This loop only detects whether at least one field is selected, and stops at the
                // first one found.
                if (options.PDFFields != null)
                {
                    foreach (var field in options.PDFFields)
                    {
                        if (field.Selected)
                        {
                            hasFields = true;
                            break;
                        }
                    }
                }

                if (hasFields)
                {
                    // A blank line goes before the fields section only when a groups section
                    // follows, and again before the groups section, so that the two sections are
                    // separated.
                    if (options.PDFGroups != null && options.PDFGroups.Count > 0)
                    {
                        sb.AppendLine();
                    }

                    sb.AppendSummaryLine("{0}:", isFiller ? Summaries.FieldsToFillOut : Summaries.FieldsToRetrieve);

                    foreach (var field in options.PDFFields)
                    {
                        if (field.Selected)
                        {
                            string fieldDisplayValue = PDFUtility.GetFieldDisplayValue(field, !isFiller);

                            if (isFiller)
                            {
                                sb.AppendBulletLine(Summaries.FillOutFieldFormat, field.TokenName, fieldDisplayValue);
                            }
                            else if (string.IsNullOrEmpty(fieldDisplayValue))
                            {
                                sb.AppendBulletLine(field.TokenName, false);
                            }
                            else
                            {
                                sb.AppendBulletLine(Summaries.RetrieveFieldFormat, field.TokenName, fieldDisplayValue);
                            }
                        }
                    }
                    
                }

                if (options.PDFGroups != null && options.PDFGroups.Count > 0)
                {
                    if (hasFields)
                    {
                        sb.AppendLine();
                    }

                    sb.AppendSummaryLine("{0}:", isFiller ? Summaries.GroupsToFillOut : Summaries.GroupsToRetrieve);

                    foreach (var group in options.PDFGroups)
                    {
                        if (isFiller)
                        {
                            sb.AppendBulletLine(Summaries.FillOutFieldFormat, group.Name, group.Value);
                        }
                        else if (string.IsNullOrEmpty(group.Value))
                        {
                            sb.AppendBulletLine(group.Name, false);
                        }
                        else
                        {
                            sb.AppendBulletLine(Summaries.RetrieveFieldFormat, group.Name, group.Value);
                        }

                        // A global group matches on all pages, while other groups show their page
                        // number next to the pattern.
                        if (group.IsGlobal)
                        {
                            string groupMatchSummary = string.Format(Summaries.FieldsToInclude_AllPages, group.Regex);
                            sb.AppendSummaryLine(groupMatchSummary, true);
                        }
                        else
                        {
                            string groupMatchSummary = 
                                string.Format(Summaries.FieldsToInclude_Page, group.Regex, group.Page);
                            sb.AppendSummaryLine(groupMatchSummary, true);
                        }
                    }

                    
                }

                return sb.ToString();
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Class to store options for the Writer and Reader PDF tasks
    /// </summary>
    [Serializable]
    [PDFFormFieldOptionsSummary]
    [PrimitiveSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer))]
    public class PDFFormFieldOptions : ICloneable, ILfSerializable, IEquatable<PDFFormFieldOptions>
    {
        #region Static Fields

        /// <summary>
        /// Standard metadata. 
        /// </summary>
        private static readonly IList<string> StandardMetadata = new List<string>()
        {
            "Author",
            "Producer",
            "Title",
            "Subject",
            "CreationDate",
            "ModDate",
            "Creator",
            "Keywords",
        }.AsReadOnly();

        #endregion // Static Fields

        #region Constant Fields

        /// <summary>
        /// The name of this element.
        /// </summary>
        public const string XmlElementName = "FieldOptions";

        /// <summary>
        /// The value of the attachment id
        /// </summary>
        public const string XmlAttributeAttachment = "Attachment";

        /// <summary>
        /// The value of the flatten boolean
        /// </summary>
        public const string XmlAttributeFlatten = "FlattenFields";

        /// <summary>
        /// The value of the has password boolean
        /// </summary>
        public const string XmlAttributeHasPassword = "HasPassword";

        /// <summary>
        ///  The collection of groups.
        /// </summary>
        public const string XmlElementGroups = "PDFFieldGroups";

        ///<summary>
        ///Gets or sets a value indicating whether this is a generate appearance.
        /// </summary>
        public const string XmlAttributeGenerateAppearances = "GenerateAppearances";

        /// <summary>
        /// The value of the replace non-breaking spaces boolean
        /// </summary>
        public const string XmlAttributeReplaceNonBreaking = "ReplaceNonBreakingSpaces";

        /// <summary>
        /// The value of the embed custom font boolean
        /// </summary>
        public const string XmlAttributeEmbedCustomFont = "EmbedCustomFont";

        /// <summary>
        /// The value of the custom font
        /// </summary>
        public const string XmlAttributeCustomFont = "CustomFont";

        /// <summary>
        /// The value of the read standard metadata boolean
        /// </summary>
        public const string XmlAttributeReadStandardMetadata = "ReadStandardMetadata";

        #endregion // Constant Fields

        #region Private Data Members

        /// <summary>
        /// Adding a field here means updating the constructor, ReadXml, WriteXml and, where needed,
        /// Clone.
        /// </summary>
        private bool flattenFields;
        private bool generateAppearances;
        private string targetPDFFile;
        private Obnevio.SecureString password;
        private PDFFormFieldTaskType type;
        private bool embedFont;
        private string customFont;
        private bool readStandardMetadata;


        /// <summary>
        /// The fields collection
        /// </summary>
        private PDFFieldProxyCollection pdfFields = new PDFFieldProxyCollection();

        /// <summary>
        /// Old fields
        /// </summary>
        [NonSerialized]
        private PDFFieldProxyCollection oldFields;

        /// <summary>
        /// The real field collection
        /// </summary>
        [NonSerialized]
        private PDFFieldCollection realFields;

        /// <summary>
        /// The groups collection.
        /// </summary>
        private List<PDFFieldGroup> groups = new List<PDFFieldGroup>();

        /// <summary>
        /// Gets or sets a value indicating whether these is a non-breaking spaces replacement.
        /// </summary>
        private bool replaceNonBreakingSpaces = true;

        /// <summary>
        /// Gets or sets the attachment id to be iterated over. 
        /// </summary>
        private string internalAttachmentId = string.Empty;

        #endregion // Private Data Members

        #region Public Methods

        /// <summary>
        /// For Deserialization
        /// </summary>
        public PDFFormFieldOptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PDFFormFieldOptions class
        /// </summary>
        /// <param name="attachmentId">The pdf form attachment id</param>
        /// <param name="pdfFields">The new pdffields to serialize</param>
        /// <param name="oldFields">The old field dictionary that's deserialized out with the activity</param>
        /// <param name="groups">Serialized groups</param>
        /// <param name="flattenFields">Whether to flatten fields</param>
        /// <param name="generateAppearances">Whether to regenerate field appearance streams</param>
        /// <param name="replaceNonBreaking">Whether to generate non-breaking spaces</param>
        /// <param name="password">The PDF Password</param>
        public PDFFormFieldOptions(
            string attachmentId,
            PDFFieldProxyCollection pdfFields, 
            PDFFieldProxyCollection oldFields, 
            List<PDFFieldGroup> groups,
            bool flattenFields,
            bool generateAppearances,
            bool replaceNonBreaking,
            SecureString password = null)
        {
            internalAttachmentId = attachmentId;
            this.pdfFields = pdfFields;
            this.OldFields = oldFields;
            this.groups = groups;
            this.flattenFields = flattenFields;
            this.GenerateAppearances = generateAppearances;
            this.ReplaceNonBreakingSpaces = replaceNonBreaking;
            this.password = password;

            // A null field collection is replaced with an empty one, but a null groups list is
            // kept as given.
            if (this.pdfFields == null)
            {
                this.pdfFields = new PDFFieldProxyCollection();
            }
        }

        #endregion // Public Methods

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether there are a value for standard metadata
        /// </summary>
        public bool ReadStandardMetadata
        {
            get
            {
                return readStandardMetadata;
            }

            set
            {
                readStandardMetadata = value;
            }
        }

        /// <summary>
        /// Gets list of standard metadata names.
        /// </summary>
        public static IList<string> GetStandardMetadata
        {
            get
            {
                return StandardMetadata;
            }
        }

        /// <summary>
        /// Gets or sets the target PDF file to save fields to.
        /// </summary>
        public string TargetPDFFile
        {
            get
            {
                return this.targetPDFFile;
            }

            set
            {
                this.targetPDFFile = value;
            }
        }

        /// <summary>
        /// Gets or sets the fill-out form task type
        /// </summary>
        public PDFFormFieldTaskType TaskType
        {
            get
            {
                return this.type;
            }

            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// Gets or sets the fields collection
        /// </summary>
        public PDFFieldProxyCollection PDFFields
        {
            get
            {
                return this.pdfFields;
            }

            set
            {
                this.pdfFields = value;
            }
        }

        /// <summary>
        /// Gets or sets the old fields loaded with proxy
        /// </summary>
        internal PDFFieldProxyCollection OldFields
        {
            get
            {
                return this.oldFields;
            }

            set
            {
                this.oldFields = value;
            }
        }

        /// <summary>
        /// Gets or sets sets RealFields.
        /// </summary>
        internal PDFFieldCollection RealFields
        {
            get
            {
                return this.realFields;
            }

            set
            {
                this.realFields = value;
            }
        }

        public List<PDFFieldGroup> PDFGroups
        {
            get
            {
                return groups;
            }

            set
            {
                groups = value;
            }
        }

        /// <summary>
        /// Gets or sets a value for whether to Flatten Fields
        /// </summary>
        public bool FlattenFields
        {
            get
            {
                return this.flattenFields;
            }

            set
            {
                this.flattenFields = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to generate field appearances
        /// </summary>
        public bool GenerateAppearances
        {
            get
            {
                return this.generateAppearances;
            }

            set
            {
                this.generateAppearances = value;
            }
        }

        /// <summary>
        /// Gets or sets a value to replace Non Breaking spaces
        /// </summary>
        public bool ReplaceNonBreakingSpaces
        {
            get
            {
                return this.replaceNonBreakingSpaces;
            }

            set
            {
                this.replaceNonBreakingSpaces = value;
            }
        }

        /// <summary>
        /// Gets or sets a value for get Advanced Options
        /// </summary>
        public PDFFieldActivityAdvancedOptions AdvancedOptions
        {
            // Each read builds a new snapshot, so changing the returned object does not change
            // these options.
            get
            {
                return new PDFFieldActivityAdvancedOptions
                {
                    GenerateAppearances = GenerateAppearances,
                    ReplaceNonBreakingSpaces = ReplaceNonBreakingSpaces,
                    EmbedCustomFont = EmbedCustomFont,
                    CustomFont = customFont
                };
            }

            // The setter copies the values across, so the argument must not be null.
            set
            {
                GenerateAppearances = value.GenerateAppearances;
                ReplaceNonBreakingSpaces = value.ReplaceNonBreakingSpaces;
                EmbedCustomFont = value.EmbedCustomFont;
                CustomFont = value.CustomFont;
            }
        }

        /// <summary>
        /// Gets or sets the id of the form attachment
        /// </summary>
        public string AttachmentId
        {
            get
            {
                return this.internalAttachmentId;
            }

            set
            {
                this.internalAttachmentId = value;
            }
        }

        /// <summary>
        /// Gets or sets the PDF password.
        /// </summary>
        public SecureString Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
            }
        }

        /// <summary>
        /// Gets or sets a value whether to embed a custom font.
        /// </summary>
        public bool EmbedCustomFont
        {
            get
            {
                return this.embedFont;
            }

            set
            {
                this.embedFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom font.
        /// </summary>
        public string CustomFont
        {
            get
            {
                return this.customFont;
            }

            set
            {
                this.customFont = value;
            }
        }

        internal byte[] PasswordBytes
        {
            get
            {
                // The password is decrypted and encoded as ASCII, so any non-ASCII character
                // becomes '?' in the bytes.
                if (HasPassword)
                {
                    return Encoding.ASCII.GetBytes(password.Decrypt());
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the HasPassword.
        /// </summary>
        public bool HasPassword
        {
            get
            {
                return password != null;
            }

            // The setter does nothing, because HasPassword is derived from whether a password is
            // stored.
            set { }
        }

        /// <summary>
        /// Gets or sets the Password Cipher
        /// </summary>
        public string PasswordCipher
        {
            get
            {
                if (password == null)
                {
                    return null;
                }

                return password.Cipher;
            }

            set
            {
                // A null or empty cipher clears the password; otherwise the cipher is wrapped as
                // already encrypted.
                if (string.IsNullOrEmpty(value))
                {
                    password = null;
                }
                else
                {
                    password = new SecureString(value, true);
                }
            }
        }

        #endregion // Properties

        #region Clone
        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns></returns>
        public PDFFormFieldOptions Clone()
        {
            // MemberwiseClone shares every reference, so the fields, groups and password are
            // replaced with copies below.
            PDFFormFieldOptions returnValue = (PDFFormFieldOptions)this.MemberwiseClone();
            returnValue.pdfFields = this.pdfFields.Clone();
            returnValue.groups = CloneGroups();
            returnValue.flattenFields = this.flattenFields;

            // make sure to deep copy classes
            returnValue.AdvancedOptions = AdvancedOptions.Clone();
            if (password != null)
            {
                returnValue.Password = this.password.Clone();
            }

            return returnValue;
        }

        /// <summary>
        /// Copy the group list
        /// </summary>
        /// <returns>The group's clone.</returns>
        internal List<PDFFieldGroup> CloneGroups()
        {
            // A null groups list becomes an empty list, and each group is cloned separately.
            if (this.groups != null)
            {
                List<PDFFieldGroup> returnValue = new List<PDFFieldGroup>(this.groups.Count);
                foreach (PDFFieldGroup group in this.groups)
                {
                    PDFFieldGroup groupClone = group.Clone();
                    returnValue.Add(groupClone);
                }

                return returnValue;
            }
            else
            {
                return new List<PDFFieldGroup>();
            }
        }

        /// <summary>
        /// Clone the object
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Initializes this instance from reader
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(XmlReader reader, Version version = null, IServiceProvider provider = null)
        {
            // Nothing is read unless the reader is on the FieldOptions element; in that case the
            // reader is not moved.
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                this.internalAttachmentId = reader.GetAttribute(XmlAttributeAttachment);

                this.flattenFields = reader.GetAttributeAsBoolean(XmlAttributeFlatten, false);
                // A missing attribute gives appearance generation a default of true; the other
                // flags default to false.
                this.GenerateAppearances = reader.GetAttributeAsBoolean(XmlAttributeGenerateAppearances, true);
                this.ReplaceNonBreakingSpaces = reader.GetAttributeAsBoolean(XmlAttributeReplaceNonBreaking, false);
                this.embedFont = reader.GetAttributeAsBoolean(XmlAttributeEmbedCustomFont, false);
                this.customFont = reader.GetAttribute(XmlAttributeCustomFont);
                this.readStandardMetadata = reader.GetAttributeAsBoolean(XmlAttributeReadStandardMetadata, false);

                // This moves into the element content; the HasPassword element is optional, and
                // when it is absent the password is left as it was.
                reader.Read();
                if (reader.Name == XmlAttributeHasPassword)
                {
                    if (reader.ReadElementContentAsBoolean(false))
                    {
                        // The secure string is read only when HasPassword is true, which matches
                        // WriteXml writing it only in that case.
                        password = new SecureString();
                        password.ReadXml(reader);
                    }
                    else
                    {
                        password = null;
                    }
                }

                // The order must match WriteXml: HasPassword, then the password, then the fields,
                // then the groups.
                this.pdfFields.ReadXml(reader, version, provider);

                if (reader.Name == XmlElementGroups)
                {
                    // An empty groups element yields a new empty list; otherwise groups are
                    // appended to the existing list.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        this.groups = new List<PDFFieldGroup>();
                    }
                    else
                    {
                        reader.ReadStartElement(XmlElementGroups);
                        // Reading continues while the reader is on PDFFieldGroup elements; each
                        // ReadXml call must move the reader past its own element.
                        while (reader.Name == "PDFFieldGroup")
                        {
                            PDFFieldGroup group = new PDFFieldGroup();
                            group.ReadXml(reader, version, provider);
                            groups.Add(group);
                        }

                        reader.ReadEndElement();
                    }
                }

                // This closes the FieldOptions element.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes this instance to writer
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider = null)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteAttributeString(XmlAttributeAttachment, this.internalAttachmentId);
            writer.WriteAttributeString(XmlAttributeFlatten, flattenFields);
            writer.WriteAttributeString(XmlAttributeGenerateAppearances, GenerateAppearances);
            writer.WriteAttributeString(XmlAttributeReplaceNonBreaking, ReplaceNonBreakingSpaces);
            writer.WriteAttributeString(XmlAttributeEmbedCustomFont, EmbedCustomFont);
            // The custom font is written even when no font is set.
            writer.WriteAttributeString(XmlAttributeCustomFont, CustomFont);
            writer.WriteAttributeString(XmlAttributeReadStandardMetadata, readStandardMetadata);

            // Only the encrypted form is written, and only when a password exists.
            writer.WriteElementString(XmlAttributeHasPassword, HasPassword);

            if (HasPassword)
            {
                password.WriteXml(writer);
            }

            pdfFields.WriteXml(writer, provider);

            writer.WriteStartElement(XmlElementGroups);

            foreach (PDFFieldGroup group in groups)
            {
                group.WriteXml(writer, provider);
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(PDFFormFieldOptions other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            // Equality compares only the attachment id, the groups and the fields; flags, password
            // and metadata are not compared.
            if (this.internalAttachmentId != other.internalAttachmentId)
            {
                return false;
            }

            // A null groups list on the other object makes the two unequal; the groups are then
            // compared in order.
            if (other.groups == null || groups.Count != other.groups.Count)
            {
                return false;
            }

            if (!groups.SequenceEqual(other.groups))
            {
                return false;
            }

            return this.pdfFields.Equals(other.pdfFields);
        }

        #endregion // Serialization
    }
}
