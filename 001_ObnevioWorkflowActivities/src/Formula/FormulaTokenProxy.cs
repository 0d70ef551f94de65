using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Arithmetic;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.Formula {
  /// <summary>
  /// A proxy for tokens, which provides token names and relevant elements 
  /// to show what the actual token would provide.
  /// </summary>
  [Serializable]
  [PrimitiveSerializable]
  [MemberwiseSerializable]
  [FormatSummary("{0}: {1}", new string[] { "TokenName", "Expression" })]
  public class FormulaTokenProxy : ILfSerializable, ICloneable, IEquatable<FormulaTokenProxy>, IProxyToken, IHasExpression {
    /// <summary>
    /// The name of XML element for the token.
    /// </summary>
    public const string XmlElementName = "FormulaToken";

    // These names are the stored XML format; renaming any of them stops previously saved tokens
    // from loading.
    private const string XmlElementTokenName = "TokenName";
    private const string XmlElementExpression = "Expression";
    private const string XmlAttributeId = "Id";
    private const string XmlAttributeType = "TokenType";

    /// <summary>
    /// Constructor.
    /// </summary>
    public FormulaTokenProxy() {
      // A new token gets its own id and empty text, so no two default-built tokens share an id.
      TokenId = Guid.NewGuid();
      TokenName = string.Empty;
      Expression = string.Empty;
      MetaTypes = TokenMetaTypes.String;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public FormulaTokenProxy(
      string tokenName,
      string expression,
      Guid tokenId,
      TokenMetaTypes tokenType) {
      TokenName = tokenName;
      Expression = expression;
      TokenId = tokenId;
      MetaTypes = tokenType;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public FormulaTokenProxy(ArithmeticTokenProxy tokenProxy)
      : this(tokenProxy.TokenName,
              tokenProxy.Expression,
              tokenProxy.TokenId,
              tokenProxy.MetaTypes) {
    }

    /// <summary>
    /// Gets or sets the name of token.
    /// </summary>
    /// <value>The name of token.</value>
    public string TokenName { get; set; }

    /// <summary>
    /// Gets or sets the expression. 
    /// </summary>
    /// <value>The expression.</value>
    public string Expression { get; set; }

    /// <summary>
    /// Gets the name of the proxy token.
    /// </summary>
    /// <value>The name of the proxy token.</value>
    string IProxyToken.Name {
      get { return TokenName; }
    }

    /// <summary>
    /// Determines if this is a global token.
    /// </summary>
    bool IProxyToken.GlobalToken {
      // Formula tokens are never global.
      get { return false; }
    }

    /// <summary>
    /// Gets or sets the meta type.
    /// </summary>
    /// <value>The type.</value>
    public TokenMetaTypes MetaTypes { get; set; }

    /// <summary>
    /// Gets or sets the an unique ID for the token.
    /// </summary>
    /// <value>The an unique ID for the token.</value>
    public Guid TokenId { get; set; }

    /// <summary>
    /// Generates the token.
    /// </summary>
    public Token GenerateToken(string activityName) {
      // The generated token is always typed as string with the String meta flag; only the activity
      // name, token name and MetaTypes vary.
      return new Token(activityName, TokenName, typeof(string), null, false, MetaTypes, TokenMetaFlags.String);
    }

    /// <summary>
    /// Gets the summary of the proxy. This is format owned by the Designer, and 
    /// not used within the engine itself.
    /// </summary>
    public string[] GetSummary() {
      // The designer's summary shows only the expression; the name is supplied through the
      // FormatSummary attribute.
      return new[] { Expression };
    }
    /// <summary>
    /// Do a shallow copy.
    /// </summary>
    public FormulaTokenProxy Clone() {
      // A shallow copy is enough here: the members are strings, a Guid and an enum, so the copy
      // shares nothing it can change.
      return (FormulaTokenProxy)MemberwiseClone();
    }

    /// <summary>
    /// Sets the object's state from the given XmlReader.
    /// </summary>
    /// <param name="reader">XML reader to read object state from.</param>
    /// <param name="version">Version of object to read.</param>
    /// <param name="provider">A provider that supplies contextual information about how to read the object.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider) {
      if (reader.IsStartElement(FormulaTokenProxy.XmlElementName)) {
        // Attributes must be read before ReadStartElement moves the reader past the start tag. A
        // missing or empty Id reads as Guid.Empty.
        TokenId = this.TokenId = XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId, Guid.Empty);
        // Replacing an empty id keeps every loaded token uniquely identifiable.
        if (TokenId == Guid.Empty) {
          TokenId = this.TokenId = Guid.NewGuid();
        }
        MetaTypes = this.MetaTypes = XmlUtility.GetAttributeAsEnum<TokenMetaTypes>(reader, XmlAttributeType, default(TokenMetaTypes));

        reader.ReadStartElement(FormulaTokenProxy.XmlElementName);

        // The first child is taken as the name by its position, so WriteXml must keep writing the
        // name before the expression.
        this.TokenName = reader.ReadElementContentAsString();

        // The expression must come directly after the name; any other element raises the
        // unexpected-element error.
        if (reader.Name == XmlElementExpression) {
          this.Expression = reader.ReadElementContentAsString();
        } else {
          XmlUtility.ThrowUnexpectedElementError(reader, reader.Name, false);
        }

        // Consumes the closing FormulaToken tag, leaving the reader on whatever follows this
        // token.
        reader.ReadEndElement();
      } else {
        // Reached when the reader is not on a FormulaToken start element.
        XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
      }
    }

    /// <summary>
    /// Writes the object to the given XmlWriter.
    /// </summary>
    /// <param name="writer">XML writer to save object state to.</param>
    /// <param name="provider">A provider that supplies contextual information about how to write the object.</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider) {
      writer.WriteStartElement(FormulaTokenProxy.XmlElementName);
      // The id and type go out as attributes, so they must be written before any child element.
      XmlUtility.WriteAttributeString(writer, XmlAttributeId, this.TokenId);
      XmlUtility.WriteAttributeString(writer, XmlAttributeType, this.MetaTypes);

      writer.WriteElementString(XmlElementTokenName, this.TokenName);
      writer.WriteElementString(XmlElementExpression, this.Expression);

      writer.WriteEndElement();
    }

    object ICloneable.Clone() {
      return Clone();
    }

    ///<inheritdoc/>
    public bool Equals(FormulaTokenProxy other) {
      // All four fields count, so two proxies with the same name and expression but different ids
      // are not equal.
      return
        other != null &&
        this.TokenName == other.TokenName &&
        this.Expression == other.Expression &&
        this.TokenId == other.TokenId &&
        this.MetaTypes == other.MetaTypes;
    }
  }
}
