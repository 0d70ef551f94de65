using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using System.Resources;
using Obnevio.Workflow.ComponentModel.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF.Field
{
    /// <summary>
    /// Proxy class for a list box field.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class PDFListBoxFieldProxy : PDFFieldProxy
    {
        #region Fields

        private bool multiSelect;
        /// <summary>
        /// Several selections are held here; the option keys and values are parallel lists, matched
        /// by index.
        /// </summary>
        private Collection<string> fieldValue = new Collection<string>();
        private Collection<string> fieldOptionKeys = new Collection<string>();
        private Collection<string> fieldOptionValues = new Collection<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PDFListBoxFieldProxy class.
        /// </summary>
        public PDFListBoxFieldProxy()
        {
        }
        /// <summary>
        /// Initializes a new instance of the PDFListBoxFieldProxy class with the specified field name, caption, page index, and tab order.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <param name="caption">The field caption.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The tabOrder of the field.</param>
        public PDFListBoxFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the field's type.
        /// </summary>
        public override PDFFieldType Type
        {
            get
            {
                return PDFFieldType.ListBox;
            }
        }

        /// <summary>
        /// Gets the field value of the field as a collection(string).
        /// </summary>
        public Collection<string> FieldValue
        {
            get
            {
                return fieldValue;
            }
            set
            {
                fieldValue = value;
            }
        }

        /// <summary>
        /// Gets the field value options of the list box.
        /// </summary>
        public Collection<string> FieldOptionKeys
        {
            get
            {
                return this.fieldOptionKeys;
            }
            set
            {
                this.fieldOptionKeys = value;
            }
        }

        /// <summary>
        /// Gets the displayed option values of the list box.
        /// </summary>
        public Collection<string> FieldOptionValues
        {
            get
            {
                return this.fieldOptionValues;
            }
            set
            {
                this.fieldOptionValues = value;
            }
        }

        /// <summary>
        /// Specifies whether the field is multi-select in Adobe Acrobat Reader.
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            set
            {
                multiSelect = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clones the specified pdf field.
        /// </summary>
        /// <param name="pdfField">The PDF field to clone.</param>
        protected internal override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFListBoxFieldProxy)
            {
                PDFListBoxFieldProxy lb = (PDFListBoxFieldProxy)pdfField;
                this.fieldOptionKeys = new Collection<string>(lb.fieldOptionKeys);
                this.fieldOptionValues = new Collection<string>(lb.fieldOptionValues);
                this.fieldValue = new Collection<string>(lb.fieldValue);
                // Fresh collections keep this proxy's lists apart from the source's lists.
                this.multiSelect = ((PDFListBoxFieldProxy)pdfField).MultiSelect;
            }
        }

        /// <summary>
        /// PrepareForPublish removes any un-selected options from the field options and updates the fieldOptionKeys accordingly.
        /// </summary>
        public override void PrepareForPublish()
        {
            base.PrepareForPublish();
            Collection<string> validKeys = new Collection<string>();
            Collection<string> validValues = new Collection<string>();
            // Keeps only the selected options, each with its matching key. For example, options A,
            // B, C with keys 1, 2, 3 and selection C, A become values C, A with keys 3, 1.
            foreach (string value in this.fieldValue)
            {
                // Selections are looked up by display value, not by key. A selection that matches
                // no option is left out of the options, but it stays in fieldValue.
                int index = this.FieldOptionValues.IndexOf(value);
                if (index >= 0)
                {
                    validValues.Add(value);
                    validKeys.Add(FieldOptionKeys[index]);
                }
            }
            this.fieldOptionKeys = validKeys;
            this.fieldOptionValues = validValues;
        }
        /// <summary>
        /// Determines whether the field data is equal to other field data.
        /// </summary>
        /// <param name="other">The other field to compare data with.</param>
        /// <returns>A Boolean value that indicates whether the fields' data are equal.</returns>
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            PDFListBoxFieldProxy otherField = other as PDFListBoxFieldProxy;

            if (otherField == null || this.fieldValue.Count != otherField.fieldValue.Count)
            {
                return false;
            }

            // Equal means the same selections in the same order; option lists and multi select are
            // ignored.
            for (int i = 0; i < this.fieldValue.Count; ++i)
            {
                if (this.fieldValue[i] != otherField.fieldValue[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the field data.
        /// </summary>
        /// <param name="fieldData">The field data to read.</param>
        protected override void ReadFieldDataCore(Object fieldData)
        {
            if (fieldData is PDFListBoxField.PDFListBoxFieldData)
            {
                PDFListBoxField.PDFListBoxFieldData lbData = (PDFListBoxField.PDFListBoxFieldData)fieldData;
                this.fieldOptionKeys = new Collection<string>(lbData.ExportValues);
                this.fieldOptionValues = new Collection<string>(lbData.DisplayValues);
                // A selection that is empty or starts with an empty string leaves the current
                // value as it is.
                if (lbData.SelectedValues.Count > 0 && lbData.SelectedValues[0] != string.Empty)
                {
                    this.fieldValue = new Collection<string>(lbData.SelectedValues);
                }
                this.multiSelect = ((PDFListBoxField.PDFListBoxFieldData)fieldData).IsMultiSelect;
            }
        }

        /// <summary>
        /// Adds the field's tokens.
        /// </summary>
        /// <param name="tokens">The tokens collection to add the tokens to.</param>
        /// <param name="proxy">The proxy of the workflow activity that owns the field.</param>
        protected override void AddTokensCore(List<Token> tokens, IActivityProxyEx proxy)
        {
            // NoInitialValue is set on this collection typed token.
            tokens.Add(new Token(proxy.SafeName, TokenName, typeof(Collection<string>), null, false, TokenMetaTypes.OutArgument, TokenMetaFlags.NoInitialValue));
        }

        /// <summary>
        /// Adds the field's field tokens.
        /// </summary>
        /// <param name="fieldTokens">The field tokens collection to add the tokens to.</param>
        /// <param name="proxy">The proxy of the workflow activity that owns the field.</param>
        protected override void AddFieldTokensCore(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            fieldTokens.Add(new FieldToken(this.TokenName, this.TokenId, TokenMetaTypes.OutArgument));
        }

        /// <summary>
        /// Resolves the tokens of the field.
        /// </summary>
        /// <param name="tokenService">The token service of the workflow activity that owns the field.</param>
        /// <param name="activity">The current workflow activity.</param>
        protected override void ResolveTokensCore(ITokenService tokenService, Activity activity)
        {
            // Tokens are resolved only when the value holds exactly one entry; zero or several
            // entries are left as they are.
            if (this.fieldValue.Count == 1)
            {
                if (!multiSelect)
                {
                    string value = tokenService.ResolveTokens(activity, this.fieldValue[0]);
                    this.fieldValue.Clear();
                    this.fieldValue.Add(value);
                }
                else
                {
                    // With multi select, that one entry may resolve to many values. Nested lists
                    // are flattened, and each item is turned into a string.
                    ResolveTokenResults tokenResults = tokenService.ResolveTokens(activity, this.fieldValue[0], ResolveTokenMethod.PrefixMatch, true);
                    List<object> resultValues = new List<object>();
                    tokenResults.AddResultValuesToList(resultValues, true);

                    this.fieldValue.Clear();
                    foreach (object resolvedToken in resultValues)
                    {
                        if (resolvedToken is string)
                        {
                            this.fieldValue.Add(resolvedToken as string);
                        }
                        else if (resolvedToken is List<object>)
                        {
                            List<object> values = resolvedToken as List<object>;
                            foreach (object obj in values)
                            {
                                // Resolved items that are neither a string nor a list are dropped.
                                this.fieldValue.Add(obj.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tokens to the new value.
        /// </summary>
        /// <param name="resourceManager">The resource manager of the workflow activity that owns the field.</param>
        /// <param name="tokenService">The token service of the workflow activity that owns the field.</param>
        /// <param name="activity">The current workflow activity.</param>
        protected override void SetTokensCore(ResourceManager resourceManager, ITokenService tokenService, Activity activity)
        {
            tokenService.SetTokenValue(activity,
                                      this.TokenName,
                                      this.FieldValue);
        }

        /// <summary>
        /// Gets the field data of the field..
        /// </summary>
        public override Object FieldData
        {
            get
            {
                return this.FieldValue;
            }
        }

        /// <summary>
        /// Reads the field data and the field properties.
        /// </summary>
        /// <param name="reader">The reader to be read.</param>
        /// <param name="version">The field proxy version specified in the xml.</param>
        /// <param name="provider">The service provider.</param>
        protected override void ReadFieldDataAndValueXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (string.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();
                // The read order must match WriteFieldDataAndValueXml: keys, values, selection,
                // then MultiSelect.
                this.fieldOptionKeys = PropertySerializer.Deserialize<Collection<string>>(reader, "fieldOptionKeys");
                this.fieldOptionValues = PropertySerializer.Deserialize<Collection<string>>(reader, "fieldOptionValues");
                this.fieldValue = PropertySerializer.Deserialize<Collection<string>>(reader, "fieldValue");
                this.multiSelect = reader.ReadElementContentAsBoolean();
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the field data and field properties.
        /// </summary>
        /// <param name="writer">The writer to be read.</param>
        /// <param name="provider">The service provider.</param>
        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementData);
            PropertySerializer.Serialize<Collection<string>>(this.fieldOptionKeys, writer, "fieldOptionKeys");
            PropertySerializer.Serialize<Collection<string>>(this.fieldOptionValues, writer, "fieldOptionValues");
            PropertySerializer.Serialize<Collection<string>>(this.fieldValue, writer, "fieldValue");
            XmlUtility.WriteElementString(writer, "MultiSelect", this.MultiSelect);
            writer.WriteEndElement();
        }

        #endregion
    }
}
