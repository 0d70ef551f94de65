/*
 * Abstract base for a proxy of one PDF form field. It carries the field's name, caption, page, tab
 * order, token name, token id and a Selected flag. The public token methods return early for null
 * services or unselected fields and otherwise call the abstract Core methods that subclasses
 * implement. Clone rebuilds the field through a factory keyed on the field type, then copies the
 * shared state and lets the subclass copy its own data. XML writing puts the common children in a
 * fixed order and lets the subclass append its data element. The nested Comparer sorts by caption,
 * token name, or page and tab order.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.PDF.Field
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public abstract class PDFFieldProxy : ICloneable, ILfSerializable, IEquatable<PDFFieldProxy>
    {
        #region ElementNames

        // PDF Form fields
        public const string XmlElementName = "Field";
        /// <summary>
        /// Written by WriteXml from the Type property, so the stored element records which kind of
        /// field it is.
        /// </summary>
        public const string XmlAttributeType = "Type";
        /// <summary>
        /// Element name subclasses use for their own data block inside the field element.
        /// </summary>
        protected const string XmlElementData = "Data";
        public const string XmlAttributeId = "Id";

        #endregion

        #region Private fields

        private string name = string.Empty;
        private string caption = string.Empty;
        private int page;
        /// <summary>
        /// Set to -1 by the parameterless constructor. ReadXml overwrites it only when an Order
        /// element is present.
        /// </summary>
        private int tabOrder = -1;
        private string tokenName = string.Empty;
        private bool selected;

        /// <summary>
        /// Each new instance gets a fresh id. ReadXml replaces it with the stored id, and Clone
        /// passes it to the factory so a copy keeps the same id.
        /// </summary>
        private Guid tokenId = Guid.NewGuid();

        #endregion

        #region PDFFieldProxy

        protected PDFFieldProxy()
        {
        }

        protected PDFFieldProxy(string fieldName, string caption, int page, int tabOrder)
        {
            this.name = fieldName;
            this.caption = caption;
            // The token name starts as the caption and can be changed later through TokenName.
            this.tokenName = caption;
            this.page = page;
            this.tabOrder = tabOrder;
        }

        #endregion

        #region Public properties

        public int Page
        {
            get { return this.page; }
        }

        public int TabOrder
        {
            get { return this.tabOrder; }
        }

        public string Caption
        {
            get { return this.caption; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string TokenName
        {
            get { return this.tokenName; }
            set { this.tokenName = value; }
        }

        public bool Selected
        {
            get { return this.selected; }
            set { this.selected = value; }
        }

        public Guid TokenId
        {
            get { return this.tokenId; }
            set { this.tokenId = value; }
        }        

        #endregion

        #region Abstract

        public abstract PDFFieldType Type { get; }

        public abstract object FieldData { get; }

        #endregion

        /// <summary>
        /// Null data is ignored here, so subclasses never receive null in ReadFieldDataCore.
        /// </summary>
        public void ReadFieldData(object fieldData)
        {
            if (fieldData != null)
            {
                this.ReadFieldDataCore(fieldData);
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses may override it.
        /// </summary>
        public virtual void PrepareForPublish()
        {
        }

        /// <summary>
        /// Only selected fields contribute tokens, and a null proxy is also skipped silently.
        /// </summary>
        public void AddTokens(List<Token> tokens, IActivityProxyEx proxy)
        {
            if (proxy == null || !this.selected)
            {
                return;
            }

            this.AddTokensCore(tokens, proxy);
        }

        public void AddFieldTokens(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            if (proxy == null || !this.selected)
            {
                return;
            }

            this.AddFieldTokensCore(fieldTokens, proxy);
        }

        /// <summary>
        /// Any null argument or an unselected field skips the call rather than throwing.
        /// </summary>
        public void SetTokens(ResourceManager resourceManager, ITokenService tokenService, System.Workflow.ComponentModel.Activity activity)
        {
            if (resourceManager == null || tokenService == null || activity == null || !this.selected)
            {
                return;
            }

            this.SetTokensCore(resourceManager, tokenService, activity);
        }

        /// <summary>
        /// Same guard as SetTokens, minus the resource manager; unselected fields keep their
        /// unresolved values.
        /// </summary>
        public void ResolveTokens(ITokenService tokenService, System.Workflow.ComponentModel.Activity activity)
        {
            if (tokenService == null || activity == null || !this.selected)
            {
                return;
            }

            this.ResolveTokensCore(tokenService, activity);
        }

        public PDFFieldProxy Clone()
        {
            // The factory receives the type and token id, so the clone is the same subclass with
            // the same id. Selected and the token name are not factory parameters and are copied
            // afterwards, and then the subclass copies its own data from the original.
            var clone = PDFFieldProxyFactory.CreatePDFFieldProxy(this.name, this.caption, this.Type, this.page, this.tabOrder, this.tokenId);
            clone.selected = this.selected;
            clone.tokenName = this.tokenName;
            clone.CloneFieldData(this);
            return clone;
        }        

        public void ReadXml(XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            // The element name match ignores case. If the reader is on any other element, nothing
            // is read and no error is raised.
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                // When the Id attribute is absent, the default applies, and a fresh id is
                // generated in its place.
                this.tokenId = reader.GetAttributeAsGuid(XmlAttributeId, Guid.Empty);
                if (this.tokenId == Guid.Empty)
                {
                    this.tokenId = Guid.NewGuid();
                }

                // The reader moves onto the first child. The children must then arrive in exactly
                // the order WriteXml writes them: Caption, Name, Page, an optional Order, Selected
                // and TokenName.
                reader.Read();
                this.caption = reader.ReadElementContentAsString();
                this.name = reader.ReadElementContentAsString();
                this.page = reader.ReadElementContentAsInt();
                if (reader.Name == "Order")
                {
                    this.tabOrder = reader.ReadElementContentAsInt();
                }
                this.selected = reader.ReadElementContentAsBoolean();
                this.tokenName = reader.ReadElementContentAsString();
                // The subclass reads its data element before the closing tag is consumed.
                this.ReadFieldDataAndValueXml(reader, version, provider);

                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // The id and type are attributes, so they must be written before the first child
            // element.
            writer.WriteAttributeString(XmlAttributeId, tokenId);
            writer.WriteAttributeString(XmlAttributeType, string.Format("{0}", this.Type));

            writer.WriteElementString("Caption", this.caption);
            writer.WriteElementString("Name", this.name);
            writer.WriteElementString("Page", this.page);
            writer.WriteElementString("Order", this.tabOrder);
            writer.WriteElementString("Selected", this.selected);
            writer.WriteElementString("TokenName", this.tokenName);

            this.WriteFieldDataAndValueXml(writer, provider);

            writer.WriteEndElement();
        }

        protected abstract void ReadFieldDataCore(object fieldData);

        protected abstract void AddTokensCore(List<Token> tokens, IActivityProxyEx proxy);

        protected abstract void AddFieldTokensCore(List<FieldToken> fieldTokens, IActivityProxyEx proxy);

        protected abstract void ResolveTokensCore(ITokenService tokenService, System.Workflow.ComponentModel.Activity activity);

        protected abstract void SetTokensCore(ResourceManager resourceManager, ITokenService tokenService, System.Workflow.ComponentModel.Activity activity);

        protected internal abstract void CloneFieldData(PDFFieldProxy pdfField);

        protected abstract void ReadFieldDataAndValueXml(XmlReader reader, System.Version version, System.IServiceProvider provider);

        protected abstract void WriteFieldDataAndValueXml(XmlWriter writer, System.IServiceProvider provider);

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable<PDFFieldProxy> Members

        /// <summary>
        /// Compares the shared state, including the token id, and then the subclass's values.
        /// Because Clone keeps the id, a clone can compare equal to its original.
        /// </summary>
        public bool Equals(PDFFieldProxy other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(this.name, other.name)
                && string.Equals(this.caption, other.caption)
                && string.Equals(this.tokenName, other.tokenName)
                && this.selected == other.selected
                && this.tabOrder == other.tabOrder
                && this.page == other.page
                && this.tokenId == other.tokenId
                && this.AreFieldValuesEqual(other);
        }

        /// <summary>
        /// Compares field values. Implementers only need to compare
        /// the extension fields, since selected and captions are compared already.
        /// </summary>
        protected virtual bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // The default adds no further conditions, so subclasses without extra data compare on
            // the shared fields alone.
            return true;
        }

        #endregion

        #region Comparer class

        /// <summary>
        /// Comparer class
        /// </summary>
        public class Comparer : IComparer<PDFFieldProxy>
        {
            private PDFFieldProxyCompareOptions option;

            public Comparer(PDFFieldProxyCompareOptions option)
            {
                this.option = option;
            }

            /// <summary>
            /// Compares field1 with field2
            /// </summary>
            /// <param name="item1">The first object to compare</param>
            /// <param name="item2">The second object to compare</param>
            /// <returns>a negative value if item1 less than item2 or a positive value if item1 greater than item2</returns>
            public int Compare(PDFFieldProxy item1, PDFFieldProxy item2)
            {
                // Delegates to CompareField with the option chosen at construction.
                return Comparer.CompareField(item1, item2, this.option);
            }

            /// <summary>
            /// Compares field1 with field2
            /// </summary>
            /// <param name="item1">The first object to compare</param>
            /// <param name="item2">The second object to compare</param>
            /// <param name="option">compare option</param>
            /// <returns>a negative value if item1 less than item2 or a positive value if item1 greater than item2</returns>
            public static int CompareField(PDFFieldProxy item1, PDFFieldProxy item2, PDFFieldProxyCompareOptions option)
            {
                // Nulls sort before any field, and two nulls compare equal.
                if (item1 == null)
                {
                    if (item2 == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }

                if (item2 == null)
                {
                    return 1;
                }

                CompareInfo compareInfo = CultureInfo.CurrentCulture.CompareInfo;
                switch (option)
                {
                    case PDFFieldProxyCompareOptions.FieldTokenName:
                        // Culture-aware comparison of token names using the current culture's
                        // rules.
                        return compareInfo.Compare(item1.TokenName, item2.TokenName, CompareOptions.StringSort);
                    case PDFFieldProxyCompareOptions.FieldTabOrder:
                        // Sorts by page, then tab order, then name. For example, page 1 tab 5
                        // against page 2 tab 0 gives 1 - 2 = -1, so the first field sorts first
                        // regardless of tab order.
                        if (item1.page != item2.Page)
                        {
                            return item1.page - item2.Page;
                        }
                        if (item1.tabOrder != item2.TabOrder)
                        {
                            return item1.TabOrder - item2.TabOrder;
                        }
                        return compareInfo.Compare(item1.Name, item2.Name, CompareOptions.StringSort);
                    case PDFFieldProxyCompareOptions.FieldCaption:
                    // Any option not listed, including FieldCaption, sorts by caption.
                    default:
                        return compareInfo.Compare(item1.Caption, item2.Caption, CompareOptions.StringSort);
                }
            }
        }
        #endregion
    }
}
