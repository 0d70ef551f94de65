using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.PatternMatching;

namespace Obnevio.Workflow.Activities.Xml
{
    /// <summary>
    /// Options used for defining how to handle a token containing an XML document during execution
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [ComponentModel.FormatSummary("{0}", nameof(SummaryValue))]
    public class XmlParsingOptions : Obnevio.Serialization.ILfSerializable, ICloneable, IEquatable<XmlParsingOptions>, ComponentModel.IProxyToken
    {
        /// <summary>
        /// XmlElementName for serialization to xml markup
        /// </summary>
        public const string XmlElementName = "ParsingOptions";
        /// <summary>
        /// Attribute and element names used in the markup; changing any of them stops existing
        /// saved markup from loading these values.
        /// </summary>
        private const string XmlAppendIfMultivalueAttributeName = "AppendIfMultivalue";
        private const string XmlGenerateTokenAttributeName = "GenerateToken";
        private const string XmlItemNameAttributeName = "ItemName";
        private const string XmlMatchTypeAttributeName = "MatchType";
        private const string XmlSurrogateTokenAttributeName = "SurrogateTokenName";
        private const string XmlXPathExpressionAttributeName = "XPathExpression";
        private const string XmlAttributeId = "TokenId";

        /// <summary>
        /// These defaults match the fallbacks used in ReadXml, so an attribute that was not written
        /// reads back as these values.
        /// </summary>
        private bool appendIfMultivalue = false;
        private bool generateToken = true;
        private string itemName;
        private PatternMatchingMatchType matchType;
        private string surrogateTokenName;
        private Guid tokenId;
        private string xPathExpression;


        /// <summary>
        /// Creates a new instance of the <see cref="XmlParsingOptions"/> class
        /// </summary>
        public XmlParsingOptions()
        {
            // Each new option gets its own id; ReadXml replaces it with the saved one when
            // present.
            this.tokenId = Guid.NewGuid();
        }


        /// <summary>
        /// Gets or sets whether the token value should be rendered as a multivalue even if only matching a single value
        /// </summary>
		public bool AppendIfMultivalue
		{
			get { return appendIfMultivalue; }
			set { appendIfMultivalue = value; }
		}

        /// <summary>
        /// Gets or sets whether this task will generate a token for the value extracted by the xPath expression
        /// </summary>
        public bool GenerateToken
        {
            get { return generateToken; }
            set { generateToken = value; }
        }

        /// <summary>
        /// Tokens from these options always belong to the activity that creates them and are never
        /// global.
        /// </summary>
        public bool GlobalToken
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the match criteria that determines whether this task captures the first match or all matches within the xml document
        /// </summary>
        public PatternMatchingMatchType MatchType
        {
            get { return matchType; }
            set { matchType = value; }
        }

        /// <summary>
        /// Gets the meta types associated with this instance.
        /// </summary>
        public TokenMetaTypes MetaTypes
        {
            // Extracted values are always described as strings, whatever the XPath selects.
            get { return TokenMetaTypes.String; }
        }

        /// <summary>
        /// Gets or sets the name (without the percent signs) associated with this instance
        /// </summary>
        public string Name
        {
            get { return itemName; }
            set { itemName = value; }
        }

        /// <summary>
        /// Gets a description of these options.
        /// </summary>
        public string SummaryValue
        {
            get
            {
                // The match type is shown by its display name, not by its enum identifier.
                string matchTypeDisplay = Obnevio.AttributeHelper.GetEnumDisplayName(this.matchType);

                // With GenerateToken on, the summary names the new token; with it off, the summary
                // also shows the existing token that receives the values.
                if (this.GenerateToken)
                {
                    return String.Format(Workflow.Summaries.XmlParsingOptions_SummaryWithoutSubstitute, this.Name, this.XPathExpression, matchTypeDisplay);
                }
                else
                {
                    return String.Format(Workflow.Summaries.XmlParsingOptions_SummaryWithSubstitute, this.Name, this.XPathExpression, this.SurrogateTokenName, matchTypeDisplay);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the token that should be listed for values
        /// </summary>
        public string SurrogateTokenName
        {
            get { return surrogateTokenName; }
            set { surrogateTokenName = value; }
        }


        /// <summary>
        /// The unique ID for this options object
        /// </summary>
        public Guid TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }


        /// <summary>
        /// Gets or sets the location within the xml document to select a value or subset
        /// </summary>
        public string XPathExpression
        {
            get { return xPathExpression; }
            set { xPathExpression = value; }
        }

        /// <summary>
        /// Creates a shallow copy of this instance
        /// </summary>
        /// <returns>XmlParsingOptions object with all members shallow considered value copies</returns>
        public XmlParsingOptions Clone()
        {
            // Every field is a string, bool, enum or Guid, so a memberwise copy fully separates
            // the copy from this instance. The copy keeps the same TokenId.
            return (XmlParsingOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns whether the two objects are equal.
        /// </summary>
        /// <param name="other">The object to test equality with.</param>
        /// <returns></returns>
        public bool Equals(XmlParsingOptions other)
        {
            // TokenId is left out, so an option and a clone or reloaded copy with a different id
            // still compare as equal.
            if (this.XPathExpression != other.XPathExpression)
                return false;
            if (this.Name != other.Name)
                return false;
            if (this.SurrogateTokenName != other.SurrogateTokenName)
                return false;
            if (this.GenerateToken != other.GenerateToken)
                return false;
            if (this.MatchType != other.MatchType)
                return false;
            if (this.AppendIfMultivalue != other.AppendIfMultivalue)
                return false;

            return true;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        //
        // Obnevio.Serialization.ILfSerializable methods
        //
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // A missing attribute leaves the name or surrogate as null, because GetAttribute
                // returns null for an absent attribute.
                this.itemName = reader.GetAttribute(XmlItemNameAttributeName);
                this.surrogateTokenName = reader.GetAttribute(XmlSurrogateTokenAttributeName);
                this.generateToken = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlGenerateTokenAttributeName, true);
                this.matchType = Serialization.XmlUtility.GetAttributeAsEnum(reader, XmlMatchTypeAttributeName, PatternMatchingMatchType.FirstMatch);
                this.appendIfMultivalue = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAppendIfMultivalueAttributeName, false);
                // Markup saved without a TokenId, or with an empty one, is given a fresh id, so
                // such an option gets a different id each time it is loaded.
                this.tokenId = Serialization.XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId, Guid.Empty);
                if (tokenId == Guid.Empty)
                {
                    this.tokenId = Guid.NewGuid();
                }

                if (reader.IsEmptyElement)
                {
                    Serialization.XmlUtility.ReadEmptyElement(reader);
                }
                else
                {
                    // Moves onto the first child. Only an XPathExpression element is read here; a
                    // ParsingOptions element holding any other child first fails at ReadEndElement
                    // below.
                    reader.Read();  // open ParsingOption

                    // 
                    //  Evaluation rules and logic
                    //
                    if (reader.Name == XmlXPathExpressionAttributeName)
                    {
                        this.xPathExpression = reader.ReadElementContentAsString();
                    }

                    reader.ReadEndElement();    // closing ParsingOption
                }
            }
            else
            {
                Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // TokenId is always written so the option keeps the same id across save and load.
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeId, this.tokenId);  // required

            // With no name, the ItemName attribute is left out and ReadXml reads it back as null.
            if (this.itemName != null)
            {
                writer.WriteAttributeString(XmlItemNameAttributeName, this.itemName); // required
            }

            // GenerateToken, SurrogateTokenName and AppendIfMultivalue are written only together,
            // when the option fills an existing token. In every other case they are left out and
            // read back as GenerateToken true and AppendIfMultivalue false. This means
            // GenerateToken false with a blank surrogate name reads back as true.
            if (!this.generateToken &&
                !String.IsNullOrWhiteSpace(this.surrogateTokenName))
            {
                Serialization.XmlUtility.WriteAttributeString(writer, XmlGenerateTokenAttributeName, false);
                writer.WriteAttributeString(XmlSurrogateTokenAttributeName, this.surrogateTokenName); // required
                Serialization.XmlUtility.WriteAttributeString(writer, XmlAppendIfMultivalueAttributeName, this.appendIfMultivalue);
            }

            // The match type is stored by enum name, so renaming enum members breaks loading of
            // saved markup.
            writer.WriteAttributeString(XmlMatchTypeAttributeName, this.matchType.ToString());

            // write evaluation logic
            writer.WriteElementString(XmlXPathExpressionAttributeName, this.xPathExpression ?? String.Empty);	// required

            writer.WriteEndElement();
        }
    }
}
