/*
 * Represents a check-box form field within the PDF field proxy hierarchy. Its value is held as an
 * object. It starts as PDFUtility.CheckboxUncheckedValue, becomes a bool when read from form data
 * or resolved, and can hold a string after XML reading or the FieldValue setter. ResolveTokensCore
 * turns such a string into a bool. The token methods expose the value as a bool-typed token, and
 * the Data XML element stores the value, the checked value and the unchecked value as child
 * elements.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.PDF.Field
{
    [Serializable]
    [PrimitiveSerializable]
    public sealed class PDFCheckBoxFieldProxy : PDFFieldProxy
    {
        private string checkedValue;
        private string uncheckedValue;
        /// <summary>
        /// Held as object because it can be either a bool or a not-yet-resolved string.
        /// </summary>
        private object fieldValue = PDFUtility.CheckboxUncheckedValue;

        public PDFCheckBoxFieldProxy()
            : base()
        {
        }
        public PDFCheckBoxFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        #region Public properties

        public string FieldValue
        {
            // Returns the held object's text, so a resolved bool true reads back as "True".
            get { return this.fieldValue.ToString(); }
            set { this.fieldValue = value; }
        }

        /// <summary>
        /// Gives access to the raw object, so code can tell a pending string from a resolved bool.
        /// </summary>
        internal object InternalValue
        {
            get { return this.fieldValue; }
            set { this.fieldValue = value; }
        }

        public string CheckedValue
        {
            get { return this.checkedValue; }
            set { this.checkedValue = value; }
        }

        public string UncheckedValue
        {
            get { return this.uncheckedValue; }
            set { this.uncheckedValue = value; }
        }

        public override PDFFieldType Type
        {
            get { return PDFFieldType.CheckBox; }
        }

        #endregion

        /// <summary>
        /// Called by the base Clone on the new copy. It copies only when the source is also a check
        /// box; otherwise it leaves this instance unchanged.
        /// </summary>
        protected internal override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFCheckBoxFieldProxy)
            {
                this.fieldValue = ((PDFCheckBoxFieldProxy)pdfField).fieldValue;
                this.checkedValue = ((PDFCheckBoxFieldProxy)pdfField).checkedValue;
                this.uncheckedValue = ((PDFCheckBoxFieldProxy)pdfField).uncheckedValue;
            }
        }

        /// <summary>
        /// Uses object.Equals, so the type matters: a bool true and the string "True" compare
        /// unequal.
        /// </summary>
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            var o = other as PDFCheckBoxFieldProxy;
            return o != null && object.Equals(this.fieldValue, o.fieldValue);
        }

        /// <summary>
        /// Check-box data gives true only when its state is Checked. Radio-button data gives true
        /// when the selected value equals this field's checked value, and leaves the checked and
        /// unchecked strings as they were.
        /// </summary>
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFCheckBoxField.PDFCheckBoxFieldData)
            {
                var checkboxData = (PDFCheckBoxField.PDFCheckBoxFieldData)fieldData;
                this.fieldValue = checkboxData.State == PDFCheckBoxField.PDFCheckBoxFieldValueType.Checked;
                this.checkedValue = checkboxData.CheckedValue;
                this.uncheckedValue = checkboxData.UncheckedValue;
            }
            else if (fieldData is PDFRadioButtonsField.PDFRadioButtonsFieldData)
            {
                var radioData = (PDFRadioButtonsField.PDFRadioButtonsFieldData)fieldData;
                this.fieldValue = radioData.SelectedValue == this.checkedValue;
            }
        }

        protected override void AddTokensCore(List<Token> tokens, IActivityProxyEx proxy)
        {
            // Declares the token as bool, matching the value ResolveTokensCore produces.
            tokens.Add(new Token(proxy.SafeName, TokenName, typeof(bool), null, false, TokenMetaTypes.Property));
        }

        protected override void AddFieldTokensCore(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            fieldTokens.Add(new FieldToken(this.TokenName, this.TokenId, TokenMetaTypes.Property));
        }

        /// <summary>
        /// Acts only while the value is a string; a value that is already a bool is left alone. A
        /// literal such as "false" is parsed directly, and any other text is treated as a token
        /// expression and resolved.
        /// </summary>
        protected override void ResolveTokensCore(ITokenService tokenService, System.Workflow.ComponentModel.Activity activity)
        {
            if (this.InternalValue is string)
            {
                var value = this.InternalValue as string;
                bool boolValue;
                if (bool.TryParse(value, out boolValue))
                {
                    this.fieldValue = boolValue;
                    return;
                }

                object resolvedValue;
                ResolveTokenResults results = tokenService.ResolveTokens(activity, value, ResolveTokenMethod.Object, true);
                // A list result uses its first element; an empty list resolves to null.
                if (results.ResultValue is List<object>)
                {
                    var list = results.ResultValue as List<object>;
                    resolvedValue = list.Count > 0 ? list[0] : null;
                }
                else
                {
                    resolvedValue = results.ResultValue;
                }

                if (resolvedValue is bool)
                {
                    this.fieldValue = (bool)resolvedValue;
                    return;
                }

                // A non-zero int counts as checked: 0 gives false and 5 gives true.
                if (resolvedValue is int)
                {
                    this.fieldValue = (int)resolvedValue != 0;
                    return;
                }

                // Text is tried in a fixed order: an exact match with the checked value, then bool
                // parsing, then integer parsing, then a case-insensitive match against the
                // localized yes, true, checked and on words. For example, with checkedValue "X",
                // the text "X" gives true at the first step, "0" gives false at the integer step,
                // and "maybe" gives false at the last.
                if (resolvedValue is string)
                {
                    var text = resolvedValue as string;
                    if (text == this.checkedValue)
                    {
                        this.fieldValue = true;
                        return;
                    }

                    if (bool.TryParse(text, out boolValue))
                    {
                        this.fieldValue = boolValue;
                        return;
                    }

                    int intValue;
                    if (int.TryParse(text, out intValue))
                    {
                        this.fieldValue = intValue != 0;
                        return;
                    }

                    this.fieldValue = string.Compare(text, CommonWorkflowStrings.Yes, true) == 0
                        || string.Compare(text, CommonWorkflowStrings.True, true) == 0
                        || string.Compare(text, Resources.PDFCheckBoxFieldValue_Checked, true) == 0
                        || string.Compare(text, Resources.On, true) == 0;
                    return;
                }

                // Any other resolved type, including null or an empty list, leaves the box
                // unchecked.
                this.fieldValue = false;
            }
        }

        protected override void SetTokensCore(ResourceManager resourceManager, ITokenService tokenService, System.Workflow.ComponentModel.Activity activity)
        {
            // Passes whatever object is held, which may still be a string if ResolveTokens has not
            // converted it.
            tokenService.SetTokenValue(activity, this.TokenName, this.fieldValue);
        }

        public override object FieldData
        {
            get { return this.fieldValue; }
        }

        protected override void ReadFieldDataAndValueXml(XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            // Runs only when the reader is on the Data element; the name match ignores case. The
            // children are read in a fixed order: FieldValue, CheckedValue, then an optional
            // UncheckedValue. Bool text becomes a bool, and other text stays a string until
            // ResolveTokensCore converts it.
            if (string.Equals(reader.Name, XmlElementData, System.StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();
                var value = reader.ReadElementContentAsString();
                bool outValue;
                if (bool.TryParse(value, out outValue))
                {
                    this.fieldValue = outValue;
                }
                else
                {
                    this.fieldValue = value;
                }
                this.checkedValue = reader.ReadElementContentAsString();
                if (reader.Name == "UncheckedValue")
                {
                    this.uncheckedValue = reader.ReadElementContentAsString();
                }
                reader.ReadEndElement();
            }
        }

        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            // All three children are always written, although the reader accepts data without
            // UncheckedValue.
            writer.WriteStartElement(XmlElementData);
            writer.WriteElementString("FieldValue", fieldValue);
            writer.WriteElementString("CheckedValue", checkedValue);
            writer.WriteElementString("UncheckedValue", uncheckedValue);
            writer.WriteEndElement();
        }
    }
}
