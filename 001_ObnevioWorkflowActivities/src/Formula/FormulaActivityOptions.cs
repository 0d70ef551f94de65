/*
 * Holds a formula activity's token definitions and the meta types of the tokens their expressions
 * use, and moves both to and from an XML Options element. ReadXml replaces the token list from
 * FormulaTokens and appends any legacy ArithmeticTokens, converted to formula tokens. It then
 * replaces the type list from TokenTypes. WriteXml writes only the FormulaTokens and TokenTypes
 * elements, so reading and then writing converts old markup to the new form. Equals compares both
 * lists in order, and Clone gives the copy new lists filled with each element's own Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System.Xml;
using System.ComponentModel.Design.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Arithmetic;
using Obnevio.Workflow.Activities.Arithmetic.UI;

namespace Obnevio.Workflow.Activities.Formula
{
    #region FormulaActivityOptions
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class FormulaActivityOptions : ILfSerializable, IEquatable<FormulaActivityOptions>, ICloneable
    {
        #region Xml markups

        private const string XmlElementName = "Options";
        private const string XmlElementFormulaTokens = "FormulaTokens";
        private const string XmlElementFormulaTokenTypes = "TokenTypes";

        #endregion

        private List<FormulaTokenType> formulaTokenTypes = new List<FormulaTokenType>();

        private List<FormulaTokenProxy> formulaTokenProxies = new List<FormulaTokenProxy>();

        /// <summary>
        /// Gets or sets the formula tokens.
        /// </summary>
        /// <value>
        /// The formula tokens.
        /// </value>
        public List<FormulaTokenProxy> FormulaTokenProxies
        {
            get { return formulaTokenProxies; }
            set { formulaTokenProxies = value; }
        }

        /// <summary>
        /// Gets the meta types which the expressions use.
        /// </summary>
        /// <value>
        /// The meta types.
        /// </value>
        public List<FormulaTokenType> FormulaTokenTypes
        {
            get { return formulaTokenTypes; }
            set { formulaTokenTypes = value; }
        }

        /// <summary>
        /// Builds a lookup from token name to meta type; LINQ's ToDictionary throws an
        /// ArgumentException if two entries in FormulaTokenTypes share a TokenName.
        /// </summary>
        public Dictionary<string, TokenMetaTypes> GetTokenTypeMap()
        {
            return FormulaTokenTypes.ToDictionary(tokenType => tokenType.TokenName, tokenType => tokenType.TokenType);
        }

        #region ILfSerializable Members

        /// <summary>
        /// Does nothing, and leaves both lists as they are, unless the reader is on an Options
        /// start element. The three sections are each optional but must come in the order
        /// FormulaTokens, ArithmeticTokens, TokenTypes.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                reader.ReadStartElement();
                if (reader.IsStartElement(XmlElementFormulaTokens))
                {
                    // An empty FormulaTokens element is only stepped over; the existing token list
                    // is cleared only in the non-empty branch.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(XmlElementFormulaTokens);
                        FormulaTokenProxies.Clear();
                        // Reading stops at the first child not named FormulaToken, and an empty
                        // FormulaToken element is skipped without adding an entry.
                        while (reader.IsStartElement("FormulaToken"))
                        {
                            if (reader.IsEmptyElement)
                            {
                                reader.Read();
                            }
                            else
                            {
                                FormulaTokenProxy token = new FormulaTokenProxy();
                                token.ReadXml(reader, version, provider);

                                FormulaTokenProxies.Add(token);
                            }
                        }
                        reader.ReadEndElement();
                    }
                }

                // For backward compatibility
                List<ArithmeticTokenProxy> legacyTokenProxies = new List<ArithmeticTokenProxy>();
                // Legacy tokens are gathered in their own list so their ids can be de-duplicated
                // among themselves before conversion; they are not checked against the
                // FormulaTokens already read.
                if (reader.IsStartElement("ArithmeticTokens"))
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement("ArithmeticTokens");
                        while (reader.IsStartElement("ArithmeticToken"))
                        {
                            if (reader.IsEmptyElement)
                            {
                                reader.Read();
                            }
                            else
                            {
                                ArithmeticTokenProxy token = new ArithmeticTokenProxy();
                                token.ReadXml(reader, version, provider);

                                legacyTokenProxies.Add(token);
                            }
                        }
                        reader.ReadEndElement();

                        // Change the ArithmeticTokenID when there is a duplicated token id
                        foreach (ArithmeticTokenProxy tokenInfo in legacyTokenProxies.Where(info => legacyTokenProxies.Any(x => x.TokenId == info.TokenId && (x != info))))
                        {
                            // The Where is evaluated lazily during this loop, so a token is
                            // renamed only while another entry still holds its id. For ids A, A,
                            // B, the first A gets a new Guid, the second A then has no twin and
                            // keeps A, and B is untouched. With three A tokens, the first two get
                            // new ids and the last keeps A.
                            tokenInfo.TokenId = Guid.NewGuid();
                        }
                    }
                }
                // Converted legacy tokens go after any tokens read from FormulaTokens; when no
                // ArithmeticTokens element was present the list is empty and nothing is added.
                foreach (ArithmeticTokenProxy tp in legacyTokenProxies)
                {
                    FormulaTokenProxies.Add(new FormulaTokenProxy(tp));
                }

                if (reader.IsStartElement(XmlElementFormulaTokenTypes))
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(XmlElementFormulaTokenTypes);
                        // As with FormulaTokens, the type list is cleared only when a non-empty
                        // TokenTypes element is read.
                        FormulaTokenTypes.Clear();
                        while (reader.IsStartElement("TokenType"))
                        {
                            if (reader.IsEmptyElement)
                            {
                                reader.Read();
                            }
                            else
                            {
                                FormulaTokenType tokenType = new FormulaTokenType();
                                tokenType.ReadXml(reader, version, provider);

                                FormulaTokenTypes.Add(tokenType);
                            }
                        }
                        reader.ReadEndElement();
                    }
                }

                // Consumes the closing Options tag; XmlReader throws an XmlException if some other
                // element is still left inside Options.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Both container elements are always written, even when a list is empty, which gives empty
        /// elements that ReadXml steps over.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteStartElement(XmlElementFormulaTokens);
            foreach (FormulaTokenProxy token in FormulaTokenProxies)
            {
                token.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            writer.WriteStartElement(XmlElementFormulaTokenTypes);
            foreach (FormulaTokenType tokenType in FormulaTokenTypes)
            {
                tokenType.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion

        #region IEquatable<FormulaActivityOptions> Members

        /// <summary>
        /// Order matters: the same tokens in a different order are unequal. Element comparison uses
        /// each element's Equals, and other must not be null.
        /// </summary>
        public bool Equals(FormulaActivityOptions other)
        {
            return FormulaTokenProxies.SequenceEqual(other.FormulaTokenProxies) &&
                   FormulaTokenTypes.SequenceEqual(other.FormulaTokenTypes);
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Return a clone of the <see cref="FormulaActivityOptions"/> object.
        /// </summary>
        /// <returns></returns>
        public FormulaActivityOptions Clone()
        {
            // MemberwiseClone copies only the list references, so both lists are replaced below;
            // otherwise the clone and the original would add to and remove from the same lists.
            FormulaActivityOptions clone = (FormulaActivityOptions)MemberwiseClone();
            clone.FormulaTokenProxies = new List<FormulaTokenProxy>();
            foreach (FormulaTokenProxy token in FormulaTokenProxies)
            {
                clone.FormulaTokenProxies.Add(token.Clone());
            }

            clone.formulaTokenTypes = new List<FormulaTokenType>();
            foreach (FormulaTokenType token in FormulaTokenTypes)
            {
                clone.FormulaTokenTypes.Add(token.Clone());
            }
            
            return clone;
        }

        #endregion
    } // end FormulaActivityOptions
    #endregion
} // end nameSpace
