namespace Obnevio.Workflow.Activities.PDF.Field
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Resources;
    using System.Workflow.ComponentModel;

    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.PDF.Field;

    /// <summary>
    /// Proxy field model for PDF radio buttons fields
    /// </summary>
    [Serializable]
    [MemberwiseSerializable] // Activity datasource serialization with LfConnectionCache
    [PrimitiveSerializable] // State persistence with LfConnectionCache    
    public sealed class PDFRadioButtonsFieldProxy : PDFFieldProxy
    {
        /// <summary>
        /// Starts empty rather than null so token setting, equality and XML writing see a string
        /// even before field data is read.
        /// </summary>
        private string fieldValue = string.Empty;
        private Collection<string> optionValues = new Collection<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFRadioButtonsFieldProxy"/> class.
        /// </summary>
        public PDFRadioButtonsFieldProxy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFRadioButtonsFieldProxy"/> class.
        /// </summary>
        /// <param name="fieldName">The name.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="page">The page.</param>
        /// <param name="tabOrder">The tab order.</param>
        public PDFRadioButtonsFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override PDFFieldType Type
        {
            get { return PDFFieldType.RadioButton; }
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
        /// Gets or sets the option values.
        /// </summary>
        /// <value>The option values.</value>
        public Collection<string> OptionValues
        {
            get { return this.optionValues; }
            set { this.optionValues = value; }
        }

        /// <summary>
        /// Clones the field data.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        protected internal override void CloneFieldData(PDFFieldProxy pdfField)
        {
            PDFRadioButtonsFieldProxy sourceRadioButtons = pdfField as PDFRadioButtonsFieldProxy;
            if (sourceRadioButtons != null)
            {
                // Copies the list so later edits on either proxy do not show up in the other.
                this.optionValues = new Collection<string>(sourceRadioButtons.optionValues);
                this.fieldValue = sourceRadioButtons.fieldValue;
            }
            else
            {
                // A check box source is also accepted so a field that changed type keeps its
                // value; any other proxy type leaves this field untouched.
                PDFCheckBoxFieldProxy sourceCheckBox = pdfField as PDFCheckBoxFieldProxy;
                if (sourceCheckBox != null)
                {
                    // A true value maps to the check box's checked value only when one is set;
                    // with an empty checked value it falls through and keeps the raw text, since
                    // the false branch cannot match it.
                    if (string.Equals(sourceCheckBox.FieldValue, bool.TrueString, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(sourceCheckBox.CheckedValue))
                    {
                        this.fieldValue = sourceCheckBox.CheckedValue;
                    }
                    else if (string.Equals(sourceCheckBox.FieldValue, bool.FalseString, StringComparison.OrdinalIgnoreCase))
                    {
                        // A false value maps to the unchecked value, which may be empty.
                        this.fieldValue = sourceCheckBox.UncheckedValue;
                    }
                    else
                    {
                        // Any other text, such as a value already mapped or a true value with no
                        // checked value, is copied as it stands.
                        this.fieldValue = sourceCheckBox.FieldValue;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether two <see cref="PDFFieldProxy"/> objects have identical values.
        /// </summary>
        /// <param name="other"><see cref="PDFFieldProxy"/> to be compared against.</param>
        /// <returns><c>true</c> if the field values are identical; otherwise <c>false</c>.</returns>
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            PDFRadioButtonsFieldProxy radio = other as PDFRadioButtonsFieldProxy;
            // The selected value and the option count must both match before the options are
            // compared one by one.
            if (radio == null || this.fieldValue != radio.fieldValue || this.optionValues.Count != radio.optionValues.Count)
            {
                return false;
            }

            // Options are compared in order, so the same options in another order count as
            // different.
            for (int i = 0; i < this.optionValues.Count; i++)
            {
                if (this.optionValues[i] != radio.optionValues[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the field data.
        /// </summary>
        /// <param name="fieldData">The field data.</param>
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFRadioButtonsField.PDFRadioButtonsFieldData)
            {
                PDFRadioButtonsField.PDFRadioButtonsFieldData radioField = (Obnevio.Workflow.ComponentModel.PDF.Field.PDFRadioButtonsField.PDFRadioButtonsFieldData)fieldData;
                // The option list is always replaced from the field data, even when it is empty.
                this.optionValues = new Collection<string>(radioField.OptionValues);
                // An empty selection keeps the value already held, so a value set earlier is not
                // wiped by a blank form field.
                if (radioField.SelectedValue != string.Empty)
                {
                    this.fieldValue = radioField.SelectedValue;
                }
            }
        }

        /// <summary>
        /// Adds the tokens.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <param name="proxy">The proxy.</param>
        protected override void AddTokensCore(List<Token> tokens, IActivityProxyEx proxy)
        {
            tokens.Add(new Token(proxy.SafeName, TokenName, typeof(string), null, false, TokenMetaTypes.ValueType));
        }

        /// <summary>
        /// Adds the field tokens.
        /// </summary>
        /// <param name="fieldTokens">The fieldTokens.</param>
        /// <param name="proxy">The proxy.</param>
        protected override void AddFieldTokensCore(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            fieldTokens.Add(new FieldToken(TokenName, TokenId, TokenMetaTypes.ValueType));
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
            tokenService.SetTokenValue(activity, TokenName, this.fieldValue);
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
            // Nothing is read unless the reader sits on the data element; the reader is then left
            // where it was.
            if (String.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();

                // The options must be read before the value, matching the order they are written
                // in.
                this.optionValues = Obnevio.Workflow.ComponentModel.PropertySerializer.Deserialize<Collection<string>>(reader, "optionValues");
                this.fieldValue = reader.ReadElementContentAsString();

                // Expects the data element to have child content; this assumes the writer always
                // emits both children.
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
            // Always writes both children, in the order the reader expects.
            writer.WriteStartElement(XmlElementData);

            PropertySerializer.Serialize<Collection<string>>(this.optionValues, writer, "optionValues");
            writer.WriteElementString("fieldValue", this.fieldValue);

            writer.WriteEndElement();
        }
    }
}
