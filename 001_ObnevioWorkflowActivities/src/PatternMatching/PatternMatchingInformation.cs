using Obnevio.Serialization;
using System;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using RegularExpressions = System.Text.RegularExpressions;

namespace Obnevio.Workflow.Activities.PatternMatching
{
	/// <summary>
	/// Information about a pattern matching token.
	/// </summary>
	[Serializable]
	[MemberwiseSerializable]
	[PrimitiveSerializable]
	[SRFormatSummaryAttribute("PatternMatching_Summary",
		new string[]{"TokenName", "InputData", "RegExp", "MatchCase", "MatchType"})]
	public class PatternMatchingInformation : ICloneable, ILfSerializable, IEquatable<PatternMatchingInformation>, IProxyToken
	{
		#region Constants
		//XML elements and attributes
		/// <summary name="PatternMatchingInformation.XmlElementName">
		/// XML element name for Pattern Matching information.
		/// </summary>
		public const string XmlElementName = "Pattern";

		/// <summary name="PatternMatchingInformation.XmlElementToken">
		/// XML element name for Pattern Matching token.
		/// </summary>
		public const string XmlElementToken = "Token";

		/// <summary name="PatternMatchingInformation.XmlElementInput">
		/// XML element name for Pattern Matching input.
		/// </summary>
		public const string XmlElementInput = "Input";
		
		/// <summary name="PatternMatchingInformation.XmlElementSyntax">
		/// XML element name for Pattern Matching syntax.
		/// </summary>
		public const string XmlElementSyntax = "Syntax";

		/// <summary name="PatternMatchingInformation.XmlAttributeMatchCase">
		/// XML attribute name for matching case.
		/// </summary>
		public const string XmlAttributeMatchCase = "MatchCase";
		/// <summary name="PatternMatchingInformation.XmlAttributeMatchType ">
		/// XML attribute name for match type.
		/// </summary>
		public const string XmlAttributeMatchType = "MatchType";
		/// <summary name="PatternMatchingInformation.XmlAttributeResolveTokensInPattern">
		/// XML attribute name for resolving tokens found the pattern.
		/// </summary>
		public const string XmlAttributeResolveTokensInPattern = "ResolveTokensInPattern";
		/// <summary name="PatternMatchingInformation.XmlAttributeId">
		/// XML attribute name for ids.
		/// </summary>
		public const string XmlAttributeId = "Id";
		#endregion Constants

		#region Fields
		private string tokenName;
		private string inputData;
		private string regExp;
		private bool matchCase;
		private PatternMatchingMatchType matchType;
		private Guid tokenId;
		private bool resolveTokensInPattern;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public PatternMatchingInformation()
		{
			// These defaults match the ones ReadXml uses for missing attributes. Each new instance
			// gets its own TokenId.
			tokenName = string.Empty;
			inputData = string.Empty;
			regExp = string.Empty;
			matchCase = true;
			matchType = PatternMatchingMatchType.FirstMatch;
			tokenId = Guid.NewGuid();
			resolveTokensInPattern = false;
		}

		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		/// <param name="name">Value of TokenName.</param>
		/// <param name="data">Value of InputData.</param>
		/// <param name="regexp">Value of RegExp.</param>
		/// <param name="matchCase">Value of MatchCase.</param>
		/// <param name="type">Value of MatchType.</param>
		/// <param name="tokenId">Value of TokenId.</param>
		public PatternMatchingInformation(string name, string data, string regexp, bool matchCase, PatternMatchingMatchType type, System.Guid tokenId)
			: this(name, data, regexp, matchCase, type, tokenId, false)
		{
		}

		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		/// <param name="name">Value of TokenName.</param>
		/// <param name="data">Value of InputData.</param>
		/// <param name="regexp">Value of RegExp.</param>
		/// <param name="matchCase">Value of MatchCase.</param>
		/// <param name="type">Value of MatchType.</param>
		/// <param name="tokenId">Value of TokenId.</param>
		/// <param name="resolveTokensInPattern">Value of ResolveTokensInPattern.</param>
		public PatternMatchingInformation(string name, string data, string regexp, bool matchCase, PatternMatchingMatchType type, System.Guid tokenId, bool resolveTokensInPattern)
		{
			// Values are stored as given; null strings are not replaced with empty ones.
			tokenName = name;
			inputData = data;
			regExp = regexp;
			this.matchCase = matchCase;
			matchType = type;
			this.tokenId = tokenId;
			this.resolveTokensInPattern = resolveTokensInPattern;
		}
		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets a string value representing the name of the output token that 
		/// will hold any data that returns from the evaluation of the pattern matching.
		/// </summary>
		public string TokenName
		{
			get { return tokenName; }
			set { tokenName = value; }
		}

		/// <summary>
		/// Gets or sets a string value representing the input data that will be evaluated 
		/// by the RegExp and any subsequent pattern matching arguments.
		/// </summary>
		public string InputData
		{
			get { return inputData; }
			set { inputData = value; }
		}

		/// <summary>
		/// Gets or sets a string value representing the Regular Expression that will be used 
		/// when evaluating the InputData.
		/// </summary>
		public string RegExp
		{
			get { return regExp; }
			set { regExp = value; }
		}

		/// <summary>
		/// When true, evaluate the pattern regular expression after token substitution.
		/// </summary>
		public bool ResolveTokensInPattern
		{
			get { return resolveTokensInPattern; }
			set { resolveTokensInPattern = value; }
		}

		/// <summary>
		/// Gets or sets a boolean value representing whether the pattern search is case sensitive or not.
		/// </summary>
		[SRBooleanSummaryAttribute("PatternMatching_CaseSensitive", "PatternMatching_IgnoreCase")]
		public bool MatchCase
		{
			get { return matchCase; }
			set { matchCase = value; }
		}

		/// <summary>
		/// Gets or sets a enum value representing whether or not to return ALL matches or just 
		/// the first match in the Input data after evaluation with the Regular Expression.
		/// </summary>
		[SREnumSummaryAttribute(typeof(PatternMatchingMatchType))]
		public PatternMatchingMatchType MatchType
		{
			get { return matchType; }
			set { matchType = value; }
		}

		/// <summary>
		/// Gets a value indicating the name of the proxy token.
		/// </summary>
		string IProxyToken.Name { get { return tokenName; } }

		/// <summary>
		/// Gets a value indicating whether the proxy token is global or not.
		/// </summary>
		bool IProxyToken.GlobalToken { get { return false; } }

		/// <summary>
		/// Gets a value indicating the proxy token meta types.
		/// </summary>
		TokenMetaTypes IProxyToken.MetaTypes { get { return TokenMetaTypes.String; } }

		/// <summary>
		/// Gets/sets a value indicating the token ID.
		/// </summary>
		public Guid TokenId
		{
			get { return tokenId; }
			set { tokenId = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Creates a new instance which is a copy of this instance.
		/// </summary>
		/// <returns>The new instance.</returns>
		public PatternMatchingInformation Clone()
		{
			// Every field is a string, a bool, an enum or a Guid, so this shallow copy shares no
			// mutable state. The copy keeps the same TokenId.
			return (PatternMatchingInformation)this.MemberwiseClone();
		}

		#region ICloneable Members
		/// <summary>
		/// Creates a new instance which is a copy of this instance.
		/// </summary>
		/// <returns>The new instance.</returns>
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion

		#region ILfSerializable Members
		/// <summary>
		/// Reads the element state from XML using the specified reader.
		/// </summary>
		/// <param name="reader"> The stream from which the object is deserialized.</param>
		/// <param name="version">The serialized schema version.</param>
		/// <param name="provider">The service provider.</param>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			// Only a reader positioned on a Pattern start element is read. Otherwise nothing is
			// consumed and every field keeps its current value.
			if (reader.IsStartElement(XmlElementName))
			{
				// An absent Id attribute yields the default passed here. The check below replaces
				// that default with a fresh Guid, so a loaded pattern always carries a non-empty
				// TokenId.
				this.tokenId = XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId, Guid.Empty);
				if (this.tokenId == Guid.Empty)
				{
					this.tokenId = Guid.NewGuid();
				}

				// All attributes must be read before ReadStartElement, because after it the reader
				// has moved past the start tag and they can no longer be read. These defaults
				// match the parameterless constructor.
				this.matchCase = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeMatchCase, new bool?(true));
				this.matchType = XmlUtility.GetAttributeAsEnum<PatternMatchingMatchType>(reader, XmlAttributeMatchType, PatternMatchingMatchType.FirstMatch);
				// to handle old workflows that predate the addition of this attribute. set to false by default.
				this.resolveTokensInPattern = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeResolveTokensInPattern, new bool?(false));

				// The three child elements are read by position, not by name, in the order Token,
				// Input, Syntax. This order must match WriteXml. An empty element such as an empty
				// Token reads back as an empty string.
				reader.ReadStartElement(XmlElementName);
				
				this.TokenName = reader.ReadElementContentAsString();
				this.InputData = reader.ReadElementContentAsString();
				this.RegExp = reader.ReadElementContentAsString();

				// Requires the Pattern end tag next. Any further child element after Syntax makes
				// this throw.
				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// Writes the element state to XML using the specified writer.
		/// </summary>
		/// <param name="writer">The stream to which the object is serialized.</param>
		/// <param name="provider">The service provider.</param>
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);

			// Attributes have to be written before any child element of Pattern.
			XmlUtility.WriteAttributeString(writer, XmlAttributeId, this.tokenId);
			XmlUtility.WriteAttributeString(writer, XmlAttributeMatchCase, this.matchCase);
			// The enum is stored by member name, so renaming a PatternMatchingMatchType member
			// changes the saved text.
			writer.WriteAttributeString(XmlAttributeMatchType, this.matchType.ToString());
			XmlUtility.WriteAttributeString(writer, XmlAttributeResolveTokensInPattern, this.resolveTokensInPattern);

			// ReadXml reads these three elements by position, so their order here is part of the
			// format. A null value is written as an empty element and so loads back as an empty
			// string.
			writer.WriteElementString(XmlElementToken, this.TokenName);
			writer.WriteElementString(XmlElementInput, this.InputData);
			writer.WriteElementString(XmlElementSyntax, this.RegExp);

			writer.WriteEndElement();
		}
		#endregion
		#endregion
		#region Interface
		#region IEquatable
		/// <summary>
		/// Returns whether one item is equal to another.
		/// </summary>
		/// <param name="item">The item to which this instance is compared.</param>
		/// <returns>True if and only if the state of item is equal to that of this PatternMatchingInformation.</returns>
		public bool Equals(PatternMatchingInformation item)
		{
			// TokenId is not compared, so two patterns that differ only in id are equal.
			return item != null
				&& this.TokenName == item.TokenName
				&& this.InputData == item.InputData
				&& this.RegExp == item.RegExp
				&& this.MatchCase == item.MatchCase
				&& this.MatchType == item.MatchType
				// false and null are indistinguishable here, 
				// but false is the default and will be present 
				// in all previous version activities inside of existing wfs.
				&& this.resolveTokensInPattern == item.resolveTokensInPattern;
		}
		#endregion
		#endregion
	}
}
