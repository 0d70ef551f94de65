using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Formula {
  /// <summary>
  /// Provides a structure for combining a tokenname and a TokenType.
  /// </summary>
  [Serializable]
  [PrimitiveSerializable]
  [MemberwiseSerializable]
  public class FormulaTokenType : ICloneable, IEquatable<FormulaTokenType>, ILfSerializable {
    #region Private members
    /// <summary>
    /// The name of XML element for the token type.
    /// </summary>
    public const string XmlElementTokenType = "TokenType";

    /// <summary>
    /// The attribute name is part of the saved format and must stay identical for reading and
    /// writing, spelling included.
    /// </summary>
    private const string XmlAttributeTokenTypeKey = "TokeName";

    private string tokenName;
    private TokenMetaTypes tokenType;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public FormulaTokenType() { }
    /// <summary>
   /// Constructor
   /// </summary>
    public FormulaTokenType(string tokenName, TokenMetaTypes tokenType) {
      this.tokenName = tokenName;
      this.tokenType = tokenType;
    }
    #endregion
    /// <summary>
    /// Gets or sets the name of the token.
    /// </summary>
    /// <value>The name of the token.</value>
    public string TokenName {
      get { return this.tokenName; }
      set { this.tokenName = value; }
    }

    /// <summary>
    /// Gets or sets the type of the Token.
    /// </summary>
    /// <value>The type.</value>
    public TokenMetaTypes TokenType {
      get { return this.tokenType; }
      set { this.tokenType = value; }
    }

    object ICloneable.Clone() {
      return Clone();
    }

    /// <summary>
    /// Do a shallow copy.
    /// </summary>
    public FormulaTokenType Clone() {
      // A shallow copy suffices because the only members are a string and an enum.
      return (FormulaTokenType)MemberwiseClone();
    }

    ///<inheritdoc/>
    public bool Equals(FormulaTokenType other) {
      // Equality depends only on the name and the type.
      return other != null && this.TokenName == other.TokenName && this.TokenType == other.TokenType;
    }

    /// <summary>
    /// Sets the object's state from the given XmlReader.
    /// </summary>
    /// <param name="reader">XML reader to read object state from.</param>
    /// <param name="version">Version of object to read.</param>
    /// <param name="provider">A provider that supplies contextual information about how to read the object.</param>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider) {
      if (reader.IsStartElement(FormulaTokenType.XmlElementTokenType)) {
        // The name comes from the attribute and falls back to an empty string when the attribute
        // is absent.
        this.TokenName = XmlUtility.GetAttributeAsString(reader, XmlAttributeTokenTypeKey, string.Empty);
        // The element text holds the enum name as WriteXml writes it, for example "String".
        this.TokenType = XmlUtility.ReadElementContentAsEnum<TokenMetaTypes>(reader);
      } else {
        XmlUtility.ThrowUnexpectedElementError(reader, XmlElementTokenType, false);
      }
    }

    /// <summary>
    /// Writes the object to the given XmlWriter.
    /// </summary>
    /// <param name="writer">XML writer to save object state to.</param>
    /// <param name="provider">A provider that supplies contextual information about how to write the object.</param>
    public void WriteXml(XmlWriter writer, IServiceProvider provider) {
      writer.WriteStartElement(FormulaTokenType.XmlElementTokenType);
      writer.WriteAttributeString(XmlAttributeTokenTypeKey, this.TokenName);
      // The enum is stored by name rather than by number, and ReadXml parses that name back.
      writer.WriteString(this.TokenType.ToString());
      writer.WriteEndElement();
    }
  }
}
