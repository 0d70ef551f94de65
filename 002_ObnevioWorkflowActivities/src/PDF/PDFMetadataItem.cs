using System;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using iTextSharp.text.pdf;
using Obnevio.ComponentModel;
using Obnevio.DocumentServices;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// Stores information for proxy child activities containing the metadata to be read or written to the PDF.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class PDFMetadataItem : ICloneable, ILfSerializable, IEquatable<PDFMetadataItem>, IProxyToken
    {
        /// <summary>
        /// The name of the Xml element containing this object.
        /// </summary>
        public const string XmlElementName = "PDFMetadataItem";

        /// <summary>
        /// The name of the Xml element containing the token value.
        /// </summary>
        public const string XmlElementTokenValue = "TokenValue";

        /// <summary>
        /// The name of the Xml element containing the token name.
        /// </summary>
        public const string XmlElementTokenName = "TokenName";

        /// <summary>
        /// The name of the Xml attribute indicating whether the metadata is read.
        /// </summary>
        public const string XmlAttributeIsReadMetadata = "IsReadMetadata";

        /// <summary>
        /// The name of the Xml attribute containing the token type.
        /// </summary>
        public const string XmlAttributeTokenType = "TokenType";

        /// <summary>
        /// The name of the Xml attribute containing the token id.
        /// </summary>
        public const string XmlAttributeId = "Id";

        /// <summary>
        /// Set only through the property; the constructors never take it, so a new item is a write
        /// entry until the flag is set.
        /// </summary>
        private bool isReadMetadata;
        private string tokenName;
        private string tokenValue;
        /// <summary>
        /// Identifies the item in Equals and is written to Xml as the Id attribute, so a copy or
        /// clone keeps the same identity.
        /// </summary>
        private Guid tokenId;
        /// <summary>
        /// Initializes a new instance of the <see cref="PDFMetadataItem"/> class.
        /// </summary>
        public PDFMetadataItem()
            : this(string.Empty, string.Empty, Guid.NewGuid(), TokenMetaTypes.Business)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFMetadataItem"/> class with the specified pdf entry name,
        /// pdf entry value, and pdf entry type.
        /// </summary>
        /// <param name="tokenName">The name of the metadata entry.</param>
        /// <param name="tokenValue">The value of the metadata entry.</param>
        /// <param name="tokenId">Tag name for activity.</param>
        /// <param name="types">The type of the metadata entry. Business by default.</param>
        public PDFMetadataItem(string tokenName, string tokenValue, Guid tokenId, TokenMetaTypes types = TokenMetaTypes.Business)
        {
            // No null check is made here, so a null name or value is stored as given and compares
            // equal only to another null.
            this.tokenName = tokenName;
            this.tokenValue = tokenValue;
            tokenTypes = types;
            this.tokenId = tokenId;
        }

        /// <summary>
        /// This initializer runs before the constructor body, which then overwrites the value with
        /// the passed type.
        /// </summary>
        private TokenMetaTypes tokenTypes = TokenMetaTypes.Business;

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public PDFMetadataItem(PDFMetadataItem copy)
        {
            // The copy shares the identity of the source, so Equals treats both as the same entry.
            isReadMetadata = copy.isReadMetadata;
            tokenName = copy.tokenName;
            tokenValue = copy.tokenValue;
            tokenTypes = copy.tokenTypes;
            tokenId = copy.tokenId;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// <c>true</c> if the current object is equal to the <paramref name="other"/> parameter;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(PDFMetadataItem other)
        {
            if (other == null)
            {
                return false;
            }
            // Every stored field takes part, so two items with the same name but different ids or
            // types are not equal. GetHashCode is not overridden to match.
            return isReadMetadata == other.isReadMetadata &&
                tokenTypes == other.tokenTypes &&
                tokenId == other.tokenId &&
                string.Equals(tokenName, other.tokenName) &&
                string.Equals(tokenValue, other.tokenValue);
        }

        /// <summary>
        /// Gets or sets the value that indicates whether or not
        /// just read the specific pdf metadata entry.
        /// </summary>
        public bool IsReadMetadata
        {
            get { return isReadMetadata; }
            set { isReadMetadata = value; }
        }

        /// <summary>
        /// Gets or sets the name of the metadata token.
        /// </summary>
        /// <value>The name of the metadata token.</value>
        public string TokenName
        {
            get { return tokenName; }
            set { tokenName = value; }
        }

        /// <summary>
        /// Gets or sets the value of the metadata token.
        /// Used to update the metadata of the PDF file.
        /// </summary>
        public string TokenValue
        {
            get { return tokenValue; }
            set { tokenValue = value; }
        }

        /// <summary>
        /// Gets or sets the type of the metadata token.
        /// </summary>
        public TokenMetaTypes TokenType
        {
            get
            {
                return tokenTypes;
            }
            set
            {
                tokenTypes = value;
            }
        }

        /// <summary>
        /// Creates a string suitable for binding display.
        /// </summary>
        public string Title
        {
            get
            {
                // Example: a read entry named Author shows as the Read string followed by "
                // Author".
                string operation = IsReadMetadata ? CommonWorkflowStrings.Read : CommonWorkflowStrings.Write;
                return string.Format("{0} {1}", operation, TokenName);
            }
        }

        /// <inheritdoc />
        string IProxyToken.Name => tokenName;

        /// <inheritdoc />
        bool IProxyToken.GlobalToken => true;

        /// <inheritdoc />
        TokenMetaTypes IProxyToken.MetaTypes => TokenType;

        public Guid TokenId
        {
            get
            {
                return tokenId;
            }
            set
            {
                tokenId = value;
            }
        }

        /// <summary>
        /// Names are matched case-insensitively, so "creationdate" and "MODDATE" both count as date
        /// entries; any other name, null included, does not.
        /// </summary>
        public static bool IsDateMetadataItem(string name)
        {
            return string.Equals(name, "CreationDate", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "ModDate", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>The clone.</returns>
        public PDFMetadataItem Clone()
        {
            // A shallow copy is enough here because every field is a value type or an immutable
            // string.
            return (PDFMetadataItem)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Read xml.
        /// </summary>
        /// <param name="reader">The reader to read in from.</param>
        /// <param name="version">The version of the reader to read in.</param>
        /// <param name="provider">The provider for description.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                // A missing or empty Id attribute gets a fresh Guid, so every entry read back has
                // a non-empty id.
                tokenId = reader.GetAttributeAsGuid(XmlAttributeId, Guid.Empty);
                if (tokenId == Guid.Empty)
                {
                    tokenId = Guid.NewGuid();
                }

                IsReadMetadata = reader.GetAttributeAsBoolean(XmlAttributeIsReadMetadata, false);
                TokenType = reader.GetAttributeAsEnum<TokenMetaTypes>(XmlAttributeTokenType, TokenMetaTypes.Business);
                // Attributes must be read before ReadStartElement, since that call moves the
                // reader past the start tag.
                reader.ReadStartElement(XmlElementName);
                // Child elements are read by position, not by name, so the name element must come
                // before the value element, matching the order WriteXml uses.
                TokenName = reader.ReadElementContentAsString();
                // Significant whitespace is kept while reading the value, so leading or trailing
                // spaces in a value survive a save and load.
                using (reader.ChangeWhiteSpaceHandling(WhitespaceHandling.Significant))
                {
                    TokenValue = reader.ReadElementContentAsString();
                }

                // The end tag is consumed here, so the reader is left just past this item for the
                // next one in a list.
                reader.ReadEndElement();
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }

        /// <summary>
        /// Write xml.
        /// </summary>
        /// <param name="writer">The writer to write out to.</param>
        /// <param name="provider">Service provider for description.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Attribute and element order mirrors ReadXml; changing one without the other breaks
            // loading.
            writer.WriteAttributeString(XmlAttributeId, tokenId);
            writer.WriteAttributeString(XmlAttributeIsReadMetadata, IsReadMetadata);
            writer.WriteAttributeString(XmlAttributeTokenType, TokenType);
            writer.WriteElementString(XmlElementTokenName, TokenName);
            writer.WriteElementString(XmlElementTokenValue, TokenValue);
            writer.WriteEndElement();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return TokenName;
        }
    }
}
