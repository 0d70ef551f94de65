namespace Obnevio.Workflow.Activities.PDF.Field
{
    using System;
    using System.Collections.Generic;
    using System.Resources;
    using System.Workflow.ComponentModel;
    using System.Xml;
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.PDF.Field;

    /// <summary>
    /// Proxy field model for PDF text box fields
    /// </summary>
    [Serializable]
    [PrimitiveSerializable] // State persistence with LfConnectionCache    
    public sealed class PDFTextBoxFieldProxy : PDFFieldProxy
    {
        private bool isMultiline;
        /// <summary>
        /// Starts empty rather than null so token setting, equality and XML writing see a string
        /// before field data is read.
        /// </summary>
        private string fieldValue = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFTextBoxFieldProxy"/> class.
        /// </summary>
        public PDFTextBoxFieldProxy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFTextBoxFieldProxy"/> class.
        /// </summary>
        /// <param name="fieldName">The name.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="page">The page.</param>
        /// <param name="tabOrder">The tab order.</param>
        public PDFTextBoxFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override PDFFieldType Type
        {
            get { return PDFFieldType.TextBox; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is multiline.
        /// </summary>
        /// <value><c>true</c> if this instance is multiline; otherwise, <c>false</c>.</value>
        public bool IsMultiline
        {
            get { return this.isMultiline; }
            set { this.isMultiline = value; }
        }

        /// <summary>
        /// Gets or sets the field value.
        /// </summary>
        /// <value>The field value.</value>
        public string FieldValue
        {
            get { return this.fieldValue; }
            set { this.fieldValue = value; }
        }

        /// <summary>
        /// Clones the field data.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        protected internal override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFTextBoxFieldProxy)
            {
                // The value and the multiline flag are copied only from another text box; any
                // other source leaves this field untouched.
                this.fieldValue = ((PDFTextBoxFieldProxy)pdfField).fieldValue;
                this.isMultiline = ((PDFTextBoxFieldProxy)pdfField).isMultiline;
            }
        }

        /// <summary>
        /// Determines whether two <see cref="PDFFieldProxy"/> objects have identical values.
        /// </summary>
        /// <param name="other"><see cref="PDFFieldProxy"/> to be compared against.</param>
        /// <returns><c>true</c> if the field values are identical; otherwise <c>false</c>.</returns>
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            PDFTextBoxFieldProxy textbox = other as PDFTextBoxFieldProxy;

            // Only the text is compared; the multiline flag does not affect equality.
            return textbox != null && this.fieldValue == textbox.fieldValue;
        }

        /// <summary>
        /// Reads the field data.
        /// </summary>
        /// <param name="fieldData">The field data.</param>
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFTextBoxField.PDFTextBoxFieldData)
            {
                string fieldValue = ((PDFTextBoxField.PDFTextBoxFieldData)fieldData).Text;
                // An empty text keeps the value already held, so a value set earlier is not wiped
                // by a blank form field.
                if (fieldValue != string.Empty)
                {
                    this.fieldValue = fieldValue;
                }

                // The multiline flag is always taken from the field data, even when the text is
                // empty.
                this.isMultiline = ((PDFTextBoxField.PDFTextBoxFieldData)fieldData).IsMultiLine;
            }
        }

        /// <summary>
        /// Adds the tokens.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="proxy">The proxy.</param>
        protected override void AddTokensCore(List<Token> tokens, IActivityProxyEx proxy)
        {
            tokens.Add(new Token(proxy.SafeName, this.TokenName, typeof(string), null, false, TokenMetaTypes.ValueType));
        }

        /// <summary>
        /// Adds the field tokens.
        /// </summary>
        /// <param name="fieldTokens">The field tokens.</param>
        /// <param name="proxy">The proxy.</param>
        protected override void AddFieldTokensCore(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            fieldTokens.Add(new FieldToken(this.TokenName, this.TokenId, TokenMetaTypes.ValueType));
        }

        /// <summary>
        /// Resolves the tokens.
        /// </summary>
        /// <param name="tokenService">The token service.</param>
        /// <param name="activity">The activity.</param>
        protected override void ResolveTokensCore(ITokenService tokenService, Activity activity)
        {
            // The value may hold token text that is replaced here by its resolved value.
            this.fieldValue = tokenService.ResolveTokens(activity, this.fieldValue);
        }

        /// <summary>
        /// Sets the tokens.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="tokenService">The token service.</param>
        /// <param name="activity">The activity.</param>
        protected override void SetTokensCore(ResourceManager resourceManager, ITokenService tokenService, Activity activity)
        {
            tokenService.SetTokenValue(activity, this.TokenName, this.fieldValue);
        }

        /// <summary>
        /// Gets the field data.
        /// </summary>
        /// <value>The field data.</value>
        public override object FieldData
        {
            get { return this.fieldValue; }
        }

        /// <summary>
        /// Reads the field data and value XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The workflow version.</param>
        /// <param name="provider">The provider.</param>
        protected override void ReadFieldDataAndValueXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // Nothing is read unless the reader sits on the data element.
            if (String.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();
                // The value and the flag are read by position, so their order must match the
                // writer.
                this.fieldValue = reader.ReadElementContentAsString();
                this.isMultiline = reader.ReadElementContentAsBoolean();
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the field data and value XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        protected override void WriteFieldDataAndValueXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementData);
            // Element order here is the order the reader relies on.
            writer.WriteElementString("FieldValue", this.fieldValue);
            XmlUtility.WriteElementString(writer, "IsMultiLine", this.isMultiline);
            writer.WriteEndElement();
        }
    }
}
