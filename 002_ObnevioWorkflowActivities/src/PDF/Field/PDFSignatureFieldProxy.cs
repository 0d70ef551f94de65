namespace Obnevio.Workflow.Activities.PDF.Field
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Resources;
    using System.Workflow.ComponentModel;
    using System.Xml;
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.Data;
    using Obnevio.Workflow.ComponentModel.PDF.Field;

    /// <summary>
    /// Proxy field model for PDF signature fields
    /// </summary>
    [Serializable]
    [MemberwiseSerializable] // Activity datasource serialization with LfConnectionCache
    [PrimitiveSerializable] // State persistence with LfConnectionCache
    public sealed class PDFSignatureFieldProxy : PDFFieldProxy
    {
        /// <summary>
        /// Stays null until field data is read, cloned or loaded from XML; writing XML skips it
        /// when null.
        /// </summary>
        private PDFSignatureValue fieldValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFSignatureFieldProxy"/> class.
        /// </summary>
        public PDFSignatureFieldProxy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFSignatureFieldProxy"/> class.
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="page">The page.</param>
        /// <param name="tabOrder">The tab order.</param>
        public PDFSignatureFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override PDFFieldType Type
        {
            get { return PDFFieldType.Signature; }
        }

        /// <summary>
        /// Gets or sets the field value.
        /// </summary>
        /// <value>The field value.</value>
        [System.Xml.Serialization.XmlIgnore] // For SharePoint WebService
        public PDFSignatureValue FieldValue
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
            if (pdfField is PDFSignatureFieldProxy)
            {
                PDFSignatureFieldProxy signatureField = (PDFSignatureFieldProxy)pdfField;
                // The value is copied so the two proxies do not share one signature object.
                this.fieldValue = signatureField.fieldValue != null ? signatureField.fieldValue.Clone() : null;
            }
        }

        /// <summary>
        /// Reads the field data.
        /// </summary>
        /// <param name="fieldData">The field data.</param>
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFSignatureField.PDFSignatureFieldData)
            {
                PDFSignatureField.PDFSignatureFieldData signatureField = (Obnevio.Workflow.ComponentModel.PDF.Field.PDFSignatureField.PDFSignatureFieldData)fieldData;
                // Builds a new value each time, replacing any earlier one.
                this.fieldValue = new PDFSignatureValue(signatureField.SignDate, signatureField.Signer, signatureField.SignReason, signatureField.IsValid, signatureField.IsModified);
            }
        }

        /// <summary>
        /// Adds the tokens.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="proxy">The activity proxy.</param>
        protected override void AddTokensCore(List<Token> tokens, IActivityProxyEx proxy)
        {
            // Five tokens are made from the token name plus a resource suffix, one per signature
            // part; their order and suffixes match the field tokens and the values set later.
            tokens.Add(new Token(proxy.SafeName, string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_SignDate), typeof(DateTime), null, false, TokenMetaTypes.Date));
            tokens.Add(new Token(proxy.SafeName, string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_SignReason), typeof(string), null, false, TokenMetaTypes.ValueType));
            tokens.Add(new Token(proxy.SafeName, string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_Signer), typeof(string), null, false, TokenMetaTypes.ValueType | TokenMetaTypes.Signer));
            tokens.Add(new Token(proxy.SafeName, string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_IsValid), typeof(bool), null, false, TokenMetaTypes.Boolean | TokenMetaTypes.SignatureStatus));
            tokens.Add(new Token(proxy.SafeName, string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_IsModified), typeof(bool), null, false, TokenMetaTypes.Boolean | TokenMetaTypes.SignatureStatus));
        }

        /// <summary>
        /// Adds the field tokens.
        /// </summary>
        /// <param name="fieldTokens">The fieldTokens.</param>
        /// <param name="proxy">The proxy.</param>
        protected override void AddFieldTokensCore(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            // Each field token id is the field's id with its last byte replaced by 0 to 4, one per
            // signature part, so every part gets a distinct id that can be rebuilt from the field
            // id alone.
            byte[] fieldId = this.TokenId.ToByteArray();

            // For example, a field id ending in byte 0x7F gives ids ending in 0x00 through 0x04
            // for date, reason, signer, is valid and is modified.
            fieldId[fieldId.Length - 1] = 0;
            Guid currentFieldTokenId = new Guid(fieldId);
            fieldTokens.Add(new FieldToken(string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_SignDate), currentFieldTokenId, TokenMetaTypes.Date));
            
            // Gets the signature reason token.
            fieldId[fieldId.Length - 1] = 1;
            currentFieldTokenId = new Guid(fieldId);
            fieldTokens.Add(new FieldToken(string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_SignReason), currentFieldTokenId, TokenMetaTypes.ValueType));
            
            // Gets the signer token.
            fieldId[fieldId.Length - 1] = 2;
            currentFieldTokenId = new Guid(fieldId);
            fieldTokens.Add(new FieldToken(string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_Signer), currentFieldTokenId, TokenMetaTypes.ValueType | TokenMetaTypes.Signer));
            
            // Gets the is valid token.
            fieldId[fieldId.Length - 1] = 3;
            currentFieldTokenId = new Guid(fieldId);
            fieldTokens.Add(new FieldToken(string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_IsValid), currentFieldTokenId, TokenMetaTypes.Boolean | TokenMetaTypes.SignatureStatus));
            
            // Gets the is modified token.
            fieldId[fieldId.Length - 1] = 4;
            currentFieldTokenId = new Guid(fieldId);
            fieldTokens.Add(new FieldToken(string.Format(CultureInfo.CurrentCulture, "{0}_{1}", this.TokenName, Resources.PDFSignature_IsModified), currentFieldTokenId, TokenMetaTypes.Boolean | TokenMetaTypes.SignatureStatus));
        }

        /// <summary>
        /// Resolves the tokens.
        /// </summary>
        /// <param name="tokenService">The token service.</param>
        /// <param name="activity">The activity.</param>
        protected override void ResolveTokensCore(ITokenService tokenService, Activity activity)
        {
        }

        /// <summary>
        /// Sets the tokens.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="tokenService">The token service.</param>
        /// <param name="activity">The activity.</param>
        protected override void SetTokensCore(ResourceManager resourceManager, ITokenService tokenService, Activity activity)
        {
            // Assumes the value was read; with no field data read, the value is null and these
            // calls throw.
            tokenService.SetTokenValue(activity, string.Format(CultureInfo.CurrentCulture, Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignDate), this.fieldValue.SignDate);
            tokenService.SetTokenValue(activity, string.Format(CultureInfo.CurrentCulture, Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignReason), this.fieldValue.SignReason);
            tokenService.SetTokenValue(activity, string.Format(CultureInfo.CurrentCulture, Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_Signer), this.fieldValue.Signer);
            tokenService.SetTokenValue(activity, string.Format(CultureInfo.CurrentCulture, Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsValid), this.fieldValue.IsValid);
            tokenService.SetTokenValue(activity, string.Format(CultureInfo.CurrentCulture, Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsModified), this.fieldValue.IsModified);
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
        protected override void ReadFieldDataAndValueXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (String.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                // The empty flag must be taken before Read moves off the element.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();

                // An empty data element means no signature was saved, so the current value is kept
                // and no end element is read.
                if (!isEmpty)
                {
                    this.fieldValue = new PDFSignatureValue();
                    fieldValue.ReadXml(reader, version, provider);
                    reader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// Writes the field data and value XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementData);

            // A null value gives an empty data element, which the reader handles as having no
            // signature.
            if (this.fieldValue != null)
            {
                fieldValue.WriteXml(writer, provider);
            }

            writer.WriteEndElement();
        }
    }
}
