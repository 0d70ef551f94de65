namespace Obnevio.Workflow.Activities.Arithmetic
{
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow.Activities.Formula;
    using Obnevio.Workflow.ComponentModel;
    using System;
    using System.Workflow.ComponentModel;
    using System.Xml;

    /// <summary>
    /// Provides the definition of a token that is used by the Arithmetic Expression activity in the designer
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [FormatSummary("{0}: {1}", "TokenName", "Expression")]
    public class ArithmeticTokenProxy : ILfSerializable, ICloneable, IEquatable<ArithmeticTokenProxy>, IProxyToken, IHasExpression
    {
        public const string XmlElementName = "ArithmeticToken";
        public const string XmlElementTokenName = "TokenName";
        public const string XmlElementExpression = "Expression";
        public const string XmlAttributeId = "Id";

        private string tokenName;
        private string expression;
        private Guid tokenId;

        /// <summary>
        /// The constructor for the ArithmeticTokenProxy.
        /// </summary>
        public ArithmeticTokenProxy() : base()
        {
            // Every new proxy gets its own id, so proxies made in the designer never share a token
            // id.
            this.tokenId = Guid.NewGuid();
        }

        /// <summary>
        /// The constructor for the ArithmeticTokenProxy.
        /// </summary>
        /// <param name="tokenName">The name of the arithmetic token.</param>
        /// <param name="expression">The expression for the arithmetic token.</param>
        /// <param name="tokenId">The token id of the specialized token created for this arithmetic token.</param>
        public ArithmeticTokenProxy(string tokenName, string expression, Guid tokenId)
        {
            this.tokenName = tokenName;
            this.expression = expression;
            this.tokenId = tokenId;
        }

        /// <summary>
        /// The name of the arithmetic token.
        /// </summary>
        public string TokenName
        {
            get
            {
                return this.tokenName;
            }
            set
            {
                this.tokenName = value;
            }
        }

        /// <summary>
        /// The expression for the arithmetic token.
        /// </summary>
        public string Expression
        {
            get
            {
                return this.expression;
            }
            set
            {
                this.expression = value;
            }
        }

        string IProxyToken.Name
        {
            get
            {
                return this.tokenName;
            }
        }

        bool IProxyToken.GlobalToken
        {
            get
            {
                return false;
            }
        }

        public TokenMetaTypes MetaTypes
        {
            get
            {
                // Local value token: shown only inside this process and holding one value, as also
                // stated by IProxyToken.GlobalToken being false.
                return TokenMetaTypes.Local | TokenMetaTypes.Value;
            }
        }

        public Guid TokenId
        {
            get
            {
                return this.tokenId;
            }
            set
            {
                this.tokenId = value;
            }
        }

        public string[] GetSummary()
        {
            return new string[] { this.Expression };
        }

        /// <summary>
        /// Performs a memberwise clone of the arithmetic token.
        /// </summary>
        /// <returns>An exact copy of the arithmetic token.</returns>
        public ArithmeticTokenProxy Clone()
        {
            // Only a shallow copy is needed, since every field is a string or a Guid.
            return (ArithmeticTokenProxy)this.MemberwiseClone();
        }

        /// <summary>
        /// Deserializes XML into this instance of ArithmeticTokenProxy.
        /// </summary>
        /// <param name="reader">The XmlReader that reads the XML.</param>
        /// <param name="version">The version of the XML.</param>
        /// <param name="provider">An IServiceProvider other elements may use.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                this.tokenId = XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId, Guid.Empty);
                // A missing or empty Id gets a new Guid, so every loaded token has a non-empty id.
                if (this.tokenId == Guid.Empty)
                {
                    this.tokenId = Guid.NewGuid();
                }

                reader.ReadStartElement(XmlElementName);
                // Reads the TokenName element by position without checking its name.
                this.TokenName = reader.ReadElementContentAsString();
                // Text Expression elements are read as is; otherwise the XML holds parsed parts,
                // which are turned back into expression text.
                if (reader.Name == XmlElementExpression)
                {
                    this.Expression = reader.ReadElementContentAsString();
                }
                else
                {
                    ArithmeticExpressionParts list = new ArithmeticExpressionParts();
                    list.ReadXml(reader, version, provider);
                    // The parts list's own ToString gives the expression text stored in
                    // Expression.
                    this.Expression = list.ToString();
                }

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Serializes this instance of ArithmeticTokenProxy  to XML.
        /// </summary>
        /// <param name="writer">The XmlWriter where the object is serialized.</param>
        /// <param name="provider">An IServiceProvider elements can use.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, this.tokenId);
            writer.WriteElementString(XmlElementTokenName, this.TokenName);
            // The expression is parsed again when writing, so an expression that does not parse
            // throws here and nothing more is written.
            ArithmeticExpressionParser.Parse(this.Expression).WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(ArithmeticTokenProxy other)
        {
            // other must not be null; all three fields must match, including the id.
            return this.TokenName == other.TokenName && this.Expression == other.Expression && this.tokenId == other.tokenId;
        }
    }
}
