using System;

using System.Collections.Generic;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateToken
{
    /// <summary>
    /// Represents a token and which will be updated or created
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [CreateTokenInformationSummary]
    public class CreateTokenInformation : ICloneable, ILfSerializable, IEquatable<CreateTokenInformation>, IProxyToken, ISetTokenValueInfo
    {
        #region Public Constants and Xml elements
        public const string XmlElementName = "TokenInformation";
        public const string XmlElementTokenValue = "TokenValue";
        public const string XmlElementTokenValues = "TokenValues";

        public const string XmlElementTokenName = "TokenName";
        public const string XmlElementFullTokenName = "TokenFullName";
        public const string XmlElementActivityName = "ActivityName";

        public const string XmlAttributeUpdateExistingTokens = "UpdateExistingToken";
        public const string XmlAttributeIsMultivalued = "IsMultivalued";
        public const string XmlAttributeAppendValues = "AppendValues";
        public const string XmlAttributeTokenType = "TokenType";
        public const string XmlAttributeId = "Id";
        #endregion

        #region Private Members

        /// <summary>
        /// if the token is a existing token
        /// </summary>
        private bool updateExisting;

        /// <summary>
        /// the name of the token, if it is an existing token, must not include the activity name
        /// </summary>
        private string tokenName;

        /// <summary>
        /// the name of the activity this token is located in, if it is an existing token
        /// </summary>
        private string activityName;

        /// <summary>
        /// The full name of the token to be changed
        /// </summary>
        private string fullName;

        /// <summary>
        /// the value being set to the token or being appended to the existing values in the token
        /// multiple if the token is multivalued
        /// </summary>
        private string[] tokenValue;

        /// <summary>
        /// if the token to update, is multivalued
        /// </summary>
        private bool isMultivalued;

        /// <summary>
        /// if values should be appended to the already existing values in the token
        /// </summary>
        private bool appendValues = true;

        /// <summary>
        /// token meta information
        /// </summary>
        private TokenMetaTypes tokenTypes = TokenMetaTypes.String;

        private Guid tokenId;

        #endregion
        #region Constructors
        /// <summary>
        /// The default instance has a null TokenValue. Later code that reads TokenValue without a
        /// null check throws on it until values are set or read from XML.
        /// </summary>
        public CreateTokenInformation()
            : this(String.Empty, null, false, Guid.NewGuid(), TokenMetaTypes.String)
        {
        }
        /// <summary>
        /// This constructor creates a new value, so activityName and fullName stay null.
        /// </summary>
        public CreateTokenInformation(
            string tokenName, string[] tokenValue, bool isMultivalued, Guid tokenId, TokenMetaTypes types = TokenMetaTypes.String)
        {
            this.updateExisting = false;
            this.tokenName = tokenName;
            this.tokenValue = tokenValue;
            this.isMultivalued = isMultivalued;
            this.tokenTypes = types;
            this.tokenId = tokenId;
        }

        /// <summary>
        /// This constructor updates an existing token. TokenType is not a parameter, so it keeps
        /// its String default.
        /// </summary>
        public CreateTokenInformation(string tokenName, string activityName, string fullName, string[] tokenValue, bool isMultivalued, bool append, Guid tokenId)
        {
            this.updateExisting = true;
            this.tokenName = tokenName;
            this.activityName = activityName;
            this.fullName = fullName;
            this.tokenValue = tokenValue;
            this.isMultivalued = isMultivalued;
            this.appendValues = append;
            this.tokenId = tokenId;
        }

        public CreateTokenInformation(CreateTokenInformation copy)
        {
            this.updateExisting = copy.IsExistingToken;
            this.TokenName = copy.TokenName;
            this.activityName = copy.ActivityName;
            this.fullName = copy.FullTokenName;
            this.isMultivalued = copy.IsMultivalued;
            this.appendValues = copy.AppendToExistingTokenValues;
            // Values are copied into a new array so renames can change the copy alone. A null
            // copy.TokenValue stays null in the copy.
            this.tokenValue = copy.TokenValue == null ? null : (string[])copy.TokenValue.Clone();
            this.tokenId = copy.tokenId;
            this.tokenTypes = copy.TokenType;
        }
        #endregion
        #region IEquatable Members

        /// <summary>
        /// Returns equals when each of the values on the object are equal to the values on this
        /// object
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(CreateTokenInformation other)
        {
            if (other == null)
                return false;

            // tokenId is not compared, so two entries with different ids but the same content
            // count as equal. GetHashCode is not overridden alongside this method.
            if (this.updateExisting == other.updateExisting
                 && this.isMultivalued == other.isMultivalued
                 && String.Equals(this.tokenName, other.tokenName)
                 && String.Equals(this.activityName, other.activityName)
                 && String.Equals(this.fullName, other.fullName))
            {
                if (this.tokenValue != null && other.tokenValue != null)
                {
                    // Append and type are compared only when both value arrays are non-null. Two
                    // entries with null values are equal even if those fields differ.
                    if (this.tokenValue.Length != other.tokenValue.Length
                        || this.AppendToExistingTokenValues != other.AppendToExistingTokenValues
                        || this.IsExistingToken != other.IsExistingToken
                        || this.TokenType != other.TokenType)
                    {
                        return false;
                    }
                    for (int i = 0; i < this.tokenValue.Length; i++)
                    {
                        string thisValue = this.tokenValue[i];
                        string otherValue = other.tokenValue[i];
                        if (!String.Equals(thisValue, otherValue))
                        {
                            return false;
                        }
                    }
                }
                else if (this.tokenValue == null && other.tokenValue == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                return true;
            }
            else
                return false;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// If the token is an existing token
        /// </summary>
        public bool IsExistingToken
        {
            get { return updateExisting; }
            set { updateExisting = value; }
        }

        /// <summary>
        /// the name of the activity this token is located in, if it is an existing token
        /// </summary>
        public string ActivityName
        {
            get { return activityName; }
            set { activityName = value; }
        }

        /// <summary>
        /// the name of the token, if it is an existing token, must not include the activity name
        /// </summary>
        public string TokenName
        {
            get { return tokenName; }
            set { tokenName = value; }
        }

        /// <summary>
        /// if the token is an existing token, the full name of the token for future references
        /// </summary>
        public string FullTokenName
        {
            get { return fullName; }
            set { fullName = value; }
        }

        /// <summary>
        /// the value being set to the token or being appended to the existing values in the token
        /// multiple if the token is multivalued
        /// </summary>
        public string[] TokenValue
        {
            get { return tokenValue; }
            set { tokenValue = value; }
        }

        /// <summary>
        /// Type of Token
        /// </summary>
        public TokenMetaTypes TokenType
        {
            get { return tokenTypes; }
            set { tokenTypes = value; }
        }

        /// <summary>
        /// if the token to update, is multivalued
        /// </summary>
        public bool IsMultivalued
        {
            get { return isMultivalued; }
            set { isMultivalued = value; }
        }

        /// <summary>
        /// if the values should be appended to the already existing values in the token
        /// </summary>
        public bool AppendToExistingTokenValues
        {
            // Appending only applies to multivalued tokens. If isMultivalued is false this returns
            // false whatever was stored, and the stored flag comes back if IsMultivalued is set
            // again.
            get { return (this.appendValues && isMultivalued); }
            set { appendValues = value; }
        }

        /// <summary>
        /// if updateExisting, the full token name, else token name
        /// </summary>
        public string Title
        {
            get
            {
                if (!IsExistingToken)
                    return TokenName;
                else
                    return FullTokenName;
            }
        }
        #endregion
        #region IProxyToken Members

        string IProxyToken.Name
        {
            // The short name is exposed even for existing tokens, and GlobalToken is always true.
            get { return tokenName; }
        }
        bool IProxyToken.GlobalToken
        {
            get { return true; }
        }
        TokenMetaTypes IProxyToken.MetaTypes
        {
            get { return TokenType; }
        }
        #endregion
        #region IVolatileProxyObject Members

        public Guid TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Implementation of IClonable
        /// </summary>
        /// <returns></returns>
        public CreateTokenInformation Clone()
        {
            // A shallow copy: the clone shares the TokenValue array with the original. Use the
            // copy constructor when the values must be independent.
            CreateTokenInformation clone = (CreateTokenInformation)MemberwiseClone();

            return clone;
        }
        #endregion
        #region ICloneable Members

        /// <summary>
        /// Explicit implementation of ICloneable
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region ILfSerializable Members
        /// <summary>
        /// Reads xml property
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                // A missing or empty Id gets a new Guid, so older XML without ids still loads with
                // a unique id.
                tokenId = XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId, Guid.Empty);
                if (tokenId == Guid.Empty)
                {
                    tokenId = Guid.NewGuid();
                }
                // IsMultivalued has to be set before append is read back. The order here does not
                // affect the stored flag itself.
                this.IsMultivalued = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsMultivalued, false);
                this.IsExistingToken = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUpdateExistingTokens, false);
                this.AppendToExistingTokenValues = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeAppendValues, false);
                this.TokenType = XmlUtility.GetAttributeAsEnum<TokenMetaTypes>(reader, XmlAttributeTokenType, TokenMetaTypes.String);

                reader.ReadStartElement(XmlElementName);
                // Name, full name and activity name are read by position and the element names
                // aren't checked, so they must appear in the order WriteXml writes them.
                this.TokenName = reader.ReadElementContentAsString();
                this.FullTokenName = reader.ReadElementContentAsString();
                this.ActivityName = reader.ReadElementContentAsString();
                if (reader.IsStartElement(XmlElementTokenValues))
                {
                    // Significant whitespace is kept so values made only of spaces survive a round
                    // trip. WriteXml marks each value with xml:space="preserve" for the same
                    // reason.
                    using (XmlUtility.ChangeWhiteSpaceHandling(reader, WhitespaceHandling.Significant))
                    {
                        List<string> values = new List<string>();
                        // An empty TokenValues element produces an empty array, not null.
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                        }
                        else
                        {
                            reader.ReadStartElement(XmlElementTokenValues);
                            while (reader.IsStartElement(XmlElementTokenValue))
                            {
                                string value = reader.ReadElementContentAsString();
                                values.Add(value);
                            }
                            reader.ReadEndElement();
                        }
                        this.TokenValue = values.ToArray();
                    }
                }
                else
                {
                    XmlUtility.ThrowUnexpectedElementError(reader, XmlElementTokenValues, false);
                }
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes xml property
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(CreateTokenInformation.XmlElementName);
            XmlUtility.WriteAttributeString(writer, CreateTokenInformation.XmlAttributeId, this.tokenId);
            XmlUtility.WriteAttributeString(writer, CreateTokenInformation.XmlAttributeIsMultivalued, this.IsMultivalued);
            XmlUtility.WriteAttributeString(writer, CreateTokenInformation.XmlAttributeUpdateExistingTokens, this.IsExistingToken);
            XmlUtility.WriteAttributeString(writer, CreateTokenInformation.XmlAttributeAppendValues, this.AppendToExistingTokenValues);
            XmlUtility.WriteAttributeString(writer, CreateTokenInformation.XmlAttributeTokenType, this.TokenType);

            writer.WriteElementString(CreateTokenInformation.XmlElementTokenName, this.TokenName);
            writer.WriteElementString(CreateTokenInformation.XmlElementFullTokenName, this.FullTokenName);
            writer.WriteElementString(CreateTokenInformation.XmlElementActivityName, this.ActivityName);
            writer.WriteStartElement(XmlElementTokenValues);
            if (this.TokenValue != null)
            {
                foreach (string value in this.TokenValue)
                {
                    writer.WriteStartElement(CreateTokenInformation.XmlElementTokenValue);
                    // This keeps leading and trailing whitespace in the value when the XML is read
                    // back.
                    writer.WriteAttributeString("xml", "space", null, "preserve");
                    writer.WriteValue(value);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        #endregion
    }
}
