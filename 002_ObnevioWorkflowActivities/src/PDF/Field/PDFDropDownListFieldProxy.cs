using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using System.Resources;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF.Field
{
    /// <summary>
    /// Proxy class for a drop down list field.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class PDFDropDownListFieldProxy : PDFFieldProxy
    {
        #region Fields

        private bool isEditable;
        private string fieldValue = string.Empty;
        /// <summary>
        /// Option keys and display values are parallel lists: the key at an index is the export
        /// value for the display value at the same index.
        /// </summary>
        private Collection<string> fieldOptionKeys = new Collection<string>();
        private Collection<string> fieldOptionValues = new Collection<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PDFDropDownListFieldProxy class.
        /// </summary>
        public PDFDropDownListFieldProxy()
        {
        }
        /// <summary>
        /// Initializes a new instance of the PDFDropDownListFieldProxy class with the specified field name, caption, page index, and tab order.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <param name="caption">The field caption.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The taborder of the field.</param>
        public PDFDropDownListFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the field value of the field as a string.
        /// </summary>
        public string FieldValue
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
        /// Gets the field value options of the drop down list.
        /// </summary>
        public Collection<string> FieldOptionKeys
        {
            get
            {
                return fieldOptionKeys;
            }
            set
            {
                fieldOptionKeys = value;
            }
        }

        /// <summary>
        /// Gets the displayed option values of the drop down list.
        /// </summary>
        public Collection<string> FieldOptionValues
        {
            get
            {
                return fieldOptionValues;
            }
            set
            {
                fieldOptionValues = value;
            }
        }

        /// <summary>
        /// Specifies whether the field is editable in Adobe Acrobat Reader.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                isEditable = value;
            }
        }

        /// <summary>
        /// Gets the field's type.
        /// </summary>
        public override PDFFieldType Type
        {
            get
            {
                return PDFFieldType.DropDownList;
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
            if (pdfField is PDFDropDownListFieldProxy)
            {
                PDFDropDownListFieldProxy listBox = (PDFDropDownListFieldProxy)pdfField;
                // Fresh collections are made so that later edits to one proxy's options never show
                // up in the proxy it was copied from.
                this.fieldOptionKeys = new Collection<string>(listBox.fieldOptionKeys);
                this.fieldOptionValues = new Collection<string>(listBox.fieldOptionValues);
                this.isEditable = listBox.isEditable;
                this.fieldValue = listBox.fieldValue;
            }
        }

        /// <summary>
        /// Determines whether the field data is equal to other field data.
        /// </summary>
        /// <param name="other">The other field to compare data with.</param>
        /// <returns>A Boolean value that indicates whether the fields' data are equal.</returns>
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            PDFDropDownListFieldProxy otherField = other as PDFDropDownListFieldProxy;
            // Only the selected value is compared; option lists and the editable flag do not
            // affect equality.
            return otherField != null && this.fieldValue == otherField.fieldValue;
        }

        /// <summary>
        /// Reads the field data.
        /// </summary>
        /// <param name="fieldData">The field data to read.</param>
        protected override void ReadFieldDataCore(Object fieldData)
        {
            if (fieldData is PDFDropDownListField.PDFDropDownListFieldData)
            {
                PDFDropDownListField.PDFDropDownListFieldData ddlData = (PDFDropDownListField.PDFDropDownListFieldData)fieldData;
                this.fieldOptionKeys = new Collection<string>(ddlData.ExportValues);
                this.fieldOptionValues = new Collection<string>(ddlData.DisplayValues);
                this.isEditable = ddlData.IsEditable;
                // An empty selection from the document leaves the current value as it is, so a
                // value set in the designer is not wiped by a blank field.
                if (ddlData.SelectedValue != string.Empty)
                {
                    this.fieldValue = ddlData.SelectedValue;
                }
            }
        }

        /// <summary>
        /// Adds the field's tokens.
        /// </summary>
        /// <param name="tokens">The tokens collection to add the tokens to.</param>
        /// <param name="proxy">The proxy of the workflow activity that owns the field.</param>
        protected override void AddTokensCore(List<Token> tokens, IActivityProxyEx proxy)
        {
            // The token is string typed because a drop down holds a single selected value.
            tokens.Add(new Token(proxy.SafeName, TokenName, typeof(string), null, false, TokenMetaTypes.OutArgument));
        }

        /// <summary>
        /// Adds the field's field tokens.
        /// </summary>
        /// <param name="fieldTokens">The field tokens collection to add the tokens to.</param>
        /// <param name="proxy">The proxy of the workflow activity that owns the field.</param>
        protected override void AddFieldTokensCore(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            fieldTokens.Add(new FieldToken(TokenName, TokenId, TokenMetaTypes.OutArgument));
        }

        /// <summary>
        /// Resolves the tokens of the field.
        /// </summary>
        /// <param name="tokenService">The token service of the workflow activity that owns the field.</param>
        /// <param name="activity">The current workflow activity.</param>
        protected override void ResolveTokensCore(ITokenService tokenService, Activity activity)
        {
            // The value may hold token references; here they are replaced by their values at run
            // time before the field is filled.
            fieldValue = tokenService.ResolveTokens(activity, fieldValue);
        }

        /// <summary>
        /// Sets the tokens to the new value.
        /// </summary>
        /// <param name="resourceManager">The resource manager of the workflow activity that owns the field.</param>
        /// <param name="tokenService">The token service of the workflow activity that owns the field.</param>
        /// <param name="activity">The current workflow activity.</param>
        protected override void SetTokensCore(ResourceManager resourceManager, ITokenService tokenService, Activity activity)
        {
            // Publishes the selected value under the field's token name so later workflow steps
            // can read it.
            tokenService.SetTokenValue(activity,
                                      this.TokenName,
                                      this.fieldValue);
        }

        /// <summary>
        /// Gets the field data of the field..
        /// </summary>
        public override Object FieldData
        {
            get
            {
                return fieldValue;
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
            // Anything other than the data element is skipped, leaving the reader where it is.
            if (string.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();
                // prior to 8.3, we wrote the field options out as well.
                if (reader.Name == "fieldOptionKeys")
                {
                    PropertySerializer.Deserialize<Collection<string>>(reader, "fieldOptionKeys");
                    PropertySerializer.Deserialize<Collection<string>>(reader, "fieldOptionValues");
                }
                // Element order must match WriteFieldDataAndValueXml: the editable flag first,
                // then the value.
                isEditable = reader.ReadElementContentAsBoolean();
                fieldValue = reader.ReadElementContentAsString();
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
            // Options are not written, only the flag and the value, so a save and load drops them
            // until the document is read again.
            writer.WriteStartElement(XmlElementData);
            XmlUtility.WriteElementString(writer, "isEditable", isEditable);
            writer.WriteElementString("fieldValue", fieldValue);
            writer.WriteEndElement();
        }

        #endregion
    }
}
