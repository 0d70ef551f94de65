using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class FindReplaceItemOption : ManipulationItem, IEquatable<FindReplaceItemOption>, ICloneable
    {
        public const String XmlElementName = "FindReplaceItemOption";

        #region Members
        private String oldValue;
        private String newValue;
        private bool matchCase;
        private bool matchWholeWord;
        private bool isRegex; 
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FindReplaceItemOption"/> class.
        /// </summary>
        public FindReplaceItemOption()
        {
        }

        #region Properties
        /// <summary>
        /// Gets or sets the string that will be replaced.
        /// </summary>
        /// <value>The string that will be replaced.</value>
        public String OldValue
        {
            get { return oldValue; }
            set { oldValue = value; }
        }

        /// <summary>
        /// Gets or sets the string that will replace the <see cref="OldValue"/>
        /// </summary>
        /// <value>The string that will replace the <see cref="OldValue"/></value>
        public String NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }

        /// <summary>
        /// <para>
        /// Gets or sets a value that indicates if case should be matched using the 
        /// <see cref="OldValue"/>
        /// </para>
        /// <para>True if case should be matched, false otherwise</para>
        /// </summary>
        public bool MatchCase
        {
            get { return matchCase; }
            set { matchCase = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether matches to 
        /// <see cref="OldValue"/> must be whole words.
        /// </summary>
        /// <value><c>true</c> if match whole word; otherwise, <c>false</c>.</value>
        public bool MatchWholeWord
        {
            get { return matchWholeWord; }
            set { matchWholeWord = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates if the find and replace options should
        /// be interpreted as regular expressions.
        /// </summary>
        /// <value><c>true</c> if this <see cref="FindReplaceItemOption"/> is regex; otherwise, <c>false</c>.</value>
        public bool IsRegex
        {
            get { return isRegex; }
            set { isRegex = value; }
        } 
        #endregion


        #region ILfSerializable Members

        /// <summary>
        /// Reads from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">Version of the server object builder object model.</param>
        /// <param name="provider">The provider.</param>
        public override void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // On any other element name nothing is read into this instance; ReadEndElement only
            // moves the reader past an end tag and throws if the reader is not on one.
            if (reader.Name == XmlElementName)
            {
                // All attributes are read before ReadEmptyElement, which moves the reader off the
                // node and would make them unreachable.
                ReadBaseAttributes(reader, version, provider);
                // The XML attribute names differ from some property names, for example
                // MatchWholeWord is stored as "WholeWord"; these names must stay in step with
                // WriteXml.
                isRegex = reader.GetAttributeAsBoolean("IsRegex");
                matchWholeWord = reader.GetAttributeAsBoolean("WholeWord");
                matchCase = reader.GetAttributeAsBoolean("MatchCase");
                // GetAttribute returns null for an absent attribute, so a saved item without
                // NewValue or OldValue comes back with null strings.
                newValue = reader.GetAttribute("NewValue");
                oldValue = reader.GetAttribute("OldValue");
                // The element is written with attributes only, so it is consumed as an empty
                // element; adding child content in WriteXml would break this read.
                reader.ReadEmptyElement(XmlElementName);
            }
            else
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Write this instance to the given xml writer.
        /// </summary>
        /// <param name="writer">The writer to write out to.</param>
        /// <param name="provider">The provider.</param>
        public override void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            WriteBaseAttributes(writer, provider);
            writer.WriteAttributeString("IsRegex", isRegex);
            writer.WriteAttributeString("WholeWord", matchWholeWord);
            writer.WriteAttributeString("MatchCase", matchCase);
            writer.WriteAttributeString("NewValue", newValue);
            writer.WriteAttributeString("OldValue", oldValue);
            writer.WriteEndElement();
        }

        #endregion

        #region IEquatable<FindReplaceItemOption> Members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(FindReplaceItemOption other)
        {
            if (other == null)
            {
                return false;
            }
            // Order is not part of equality, so two items that differ only in position compare
            // equal; no GetHashCode override is shown.
            bool retVal = this.isRegex == other.isRegex
                && this.matchWholeWord == other.matchWholeWord
                && this.matchCase == other.matchCase
                && String.Equals(this.oldValue, other.oldValue)
                && String.Equals(this.newValue, other.newValue);
            return retVal;
        }

        #endregion

        #region IClonable Members
        /// <summary>
        /// Returns a new <see cref="FindReplaceItemOption"/> that is a copy of
        /// the current instance.
        /// </summary>
        public FindReplaceItemOption Clone()
        {
            // A shallow copy is enough because every field is a string or a bool; the inherited
            // order field is copied too.
            return (FindReplaceItemOption)this.MemberwiseClone();
        }

        /// <summary>
        /// Explicit implementation so callers of the typed Clone get a FindReplaceItemOption
        /// without a cast.
        /// </summary>
        Object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        /// <summary>
        /// Builds a display string for the enabled flags, joined with "; ", for example "whole
        /// word; match case"; with no flag set it returns the None text instead of an empty string.
        /// </summary>
        internal string GetOptionsSummary()
        {
            List<string> options = new List<string>();
            if (MatchWholeWord)
            {
                options.Add(Resources.FindReplaceItem_WholeWord);
            }
            if (MatchCase)
            {
                options.Add(CommonWorkflowStrings.MatchCase);
            }
            if (IsRegex)
            {
                options.Add(Resources.FindReplaceItem_IsRegex);
            }
            string retVal = string.Join("; ", options);
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = CommonWorkflowStrings.None;
            }
            return retVal;
        }
    }
}
