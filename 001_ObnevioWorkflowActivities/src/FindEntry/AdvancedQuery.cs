/*
 * Holds the settings of a search request (the query text plus fuzzy matching, shortcut handling,
 * root variations, case/accent sensitivity and the path-column option) and moves them to and from
 * an AdvancedQuery XML element. ReadXml and WriteXml form a pair: options travel as attributes and
 * the query text as one child element. The fallbacks passed to ReadXml decide what an element
 * lacking an attribute turns into. SearchQuerySummaryAttribute reads these properties to build its
 * summary, and SearchValidator checks the Query text for tokens.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.FindEntry
{
    /// <summary>
    /// Serialized through the ILfSerializable pair ReadXml/WriteXml and copied through ICloneable.
    /// </summary>
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [Serializable]
    public class AdvancedQuery : ILfSerializable, ICloneable
    {
        /// <summary>
        /// DefaultRepositoryOption is -1, outside the 0 to 2 range of the explicit choices, and is
        /// both the field default and the ReadXml fallback. The SRDisplayName keys give the text
        /// that SearchQuerySummaryAttribute shows for the chosen value.
        /// </summary>
        public enum CaseAccentSensitivity {
            [SRDisplayName("DefaultRepositoryOption")]
            DefaultRepositoryOption = -1,
            [SRDisplayName("CaseSensitiveAccentSensitive")]
            CaseSensitiveAccentSensitive = 0,
            [SRDisplayName("CaseInsensitiveAccentInsensitive")]
            CaseInsensitiveAccentInsensitive = 1,
            [SRDisplayName("CaseInsensitiveAccentSensitive")]
            CaseInsensitiveAccentSensitive = 2
        };

        public const string XmlElementName = "AdvancedQuery";
        public const string XmlAttributeResolveShortcuts = "ResolveShortcuts";
        public const string XmlAttributeFuzzySearch = "FuzzySearch";
        public const string XmlAttributeUsePercentageOfWord = "UsePercentageOfWord";
        public const string XmlAttributeFindPartialMatches = "FindPartialMatches";
        public const string XmlAttributeIncludeVariationsOfRoot = "IncludeVariationsOfRoot";
        public const string XmlAttributeFuzzySearchPercentageOfWord = "FuzzySearchPercentageOfWord";
        public const string XmlAttributeFuzzySearchNumberOfLetters = "FuzzySearchNumberOfLetters";
        public const string XmlAttributeCaseAccentSensitivity = "CaseAccentSensitivity";
        public const string XmlAttributeExcludePathColumn = "ExcludePathColumn";

        public const string XmlElementQuery = "Query";

        /// <summary>
        /// Field initializers set the state of a new instance. The values 25 and 1 match the
        /// fallbacks ReadXml uses for the two fuzzy numbers. usePercentageOfWord starts false here
        /// but reads back as true from an element that lacks that attribute.
        /// </summary>
        private bool fuzzySearch = false;
        private bool usePercentageOfWord = false;
        private bool includeVariationsOfRoot = false;
        private int fuzzySearchPercentageOfWord = 25;
        private int fuzzySearchNumberOfLetters = 1;
        private string query;
        private bool resolveShortcuts;
        private bool excludePathColumn = false;
        private CaseAccentSensitivity caseAccentSensitivity = CaseAccentSensitivity.DefaultRepositoryOption;
        public AdvancedQuery()
        {
        }

        /// <summary>
        /// Sets only the query text and the shortcut flag; every other option keeps its field
        /// default, so fuzzy search is off and case/accent sensitivity is DefaultRepositoryOption.
        /// </summary>
        public AdvancedQuery(string query, bool resolveShortcuts)
        {
            this.query = query;
            this.resolveShortcuts = resolveShortcuts;
        }

        public string Query
        {
            get { return this.query; }
            set { this.query = value; }
        }

        public bool ResolveShortcuts
        {
            get { return this.resolveShortcuts; }
            set { this.resolveShortcuts = value; }
        }

        public bool FuzzySearch
        {
            get { return this.fuzzySearch; }
            set { this.fuzzySearch = value; }
        }

        public bool UsePercentageOfWord
        {
            get { return this.usePercentageOfWord; }
            set { this.usePercentageOfWord = value; }
        }

        public bool IncludeVariationsOfRoot
        {
            get { return this.includeVariationsOfRoot; }
            set { this.includeVariationsOfRoot = value; }
        }

        public int FuzzySearchPercentageOfWord
        {
            get { return this.fuzzySearchPercentageOfWord; }
            set { this.fuzzySearchPercentageOfWord = value; }
        }

        public int FuzzySearchNumberOfLetters
        {
            get { return this.fuzzySearchNumberOfLetters; }
            set { this.fuzzySearchNumberOfLetters = value; }
        }

        public CaseAccentSensitivity CaseAccentSensitivityType
        {
            get { return this.caseAccentSensitivity; }
            set { this.caseAccentSensitivity = value; }
        }

        public bool ExcludePathColumn
        {
            get { return this.excludePathColumn; }
            set { this.excludePathColumn = value; }
        }

        /// <summary>
        /// Expects the reader on the AdvancedQuery start tag. All attributes are read first,
        /// because reader.Read() then leaves the start tag. ReadElementContentAsString takes the
        /// text of the next element, which must be the Query child written by WriteXml, and moves
        /// past it, so that ReadEndElement can consume the closing AdvancedQuery tag. Any other
        /// element name is handed to ThrowUnexpectedElementError instead.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.ResolveShortcuts = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeResolveShortcuts);
                // Missing attributes fall back to the given values; ResolveShortcuts uses the
                // overload without one. Example: an element holding only ResolveShortcuts and a
                // Query child yields FuzzySearch false, UsePercentageOfWord true, 1 letter, 25
                // percent, DefaultRepositoryOption and ExcludePathColumn false.
                this.FuzzySearch = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeFuzzySearch, false);
                this.UsePercentageOfWord = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUsePercentageOfWord, true);
                this.IncludeVariationsOfRoot = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIncludeVariationsOfRoot, false);
                this.CaseAccentSensitivityType = XmlUtility.GetAttributeAsEnum<CaseAccentSensitivity>(reader, XmlAttributeCaseAccentSensitivity, CaseAccentSensitivity.DefaultRepositoryOption);
                this.FuzzySearchNumberOfLetters = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeFuzzySearchNumberOfLetters, 1);
                this.FuzzySearchPercentageOfWord = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeFuzzySearchPercentageOfWord, 25);
                this.ExcludePathColumn = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeExcludePathColumn, false);

                reader.Read();
                this.Query = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Attributes are written in a different order than ReadXml reads them, which does not
        /// matter because each is looked up by name. The query must follow as the only child
        /// element, since ReadXml reads it by position.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeResolveShortcuts, this.ResolveShortcuts);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFuzzySearch, this.FuzzySearch);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFuzzySearchNumberOfLetters, this.FuzzySearchNumberOfLetters);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFuzzySearchPercentageOfWord, this.FuzzySearchPercentageOfWord);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIncludeVariationsOfRoot, this.IncludeVariationsOfRoot);
            XmlUtility.WriteAttributeString(writer, XmlAttributeUsePercentageOfWord, this.UsePercentageOfWord);
            XmlUtility.WriteAttributeString(writer, XmlAttributeCaseAccentSensitivity, this.CaseAccentSensitivityType);
            XmlUtility.WriteAttributeString(writer, XmlAttributeExcludePathColumn, this.ExcludePathColumn);

            writer.WriteElementString(XmlElementQuery, this.Query);

            writer.WriteEndElement();
        }

        #region ICloneable Members

        /// <summary>
        /// A memberwise copy is independent of the original here, since every field is a bool, int,
        /// enum or immutable string.
        /// </summary>
        public AdvancedQuery Clone()
        {
            return this.MemberwiseClone() as AdvancedQuery;
        }

        /// <summary>
        /// Explicit interface member so that ICloneable callers get the same copy as the typed
        /// Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
