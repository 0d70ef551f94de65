/*
 * Represents one label/value choice of a form attribute field. It is copied by shallow clone and
 * round-tripped as a single empty XML element whose Label and Value attributes hold the two
 * strings. It also builds the token names that expose a choice's selected state and an attribute's
 * Other entry, and GetIsSetTokenName relies on the FormAttributeInfo passed in to pick both the
 * attribute name and whether the choice's value or label identifies it.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;


namespace Obnevio.Workflow.Activities.Forms
{
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Serializable]
    public class FormAttributeFieldChoice : Obnevio.Serialization.ILfSerializable, ICloneable
    {
        #region Attributes
        private string choiceLabel;
        private string choiceValue;

        public const string XmlElementName = "FormAttributeFieldChoice";

        public const string XmlAttributeLabel = "Label";

        public const string XmlAttributeValue = "Value";
        #endregion


        public string ChoiceValue
        {
            get { return choiceValue; }
            set { choiceValue = value; }
        }

        public string ChoiceLabel
        {
            get { return choiceLabel; }
            set { choiceLabel = value; }
        }

        /// <summary>
        /// Compares both strings with the static string.Equals, which is ordinal and treats two
        /// nulls as equal, so two choices with null labels and equal values are equal.
        /// </summary>
        public bool Equals(FormAttributeFieldChoice other)
        {
            return string.Equals(choiceLabel, other.choiceLabel)
                   && string.Equals(choiceValue, other.choiceValue);
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy; because both fields are immutable strings, the
        /// copy can be changed without affecting the original.
        /// </summary>
        public FormAttributeFieldChoice Clone()
        {
            return (FormAttributeFieldChoice)this.MemberwiseClone();
        }

        object System.ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Expects the reader to be positioned on the choice element. A missing attribute leaves
        /// its field null, and ReadEmptyElement then moves past the element, which must have no
        /// content. Any other element name is reported through XmlUtility, and the version and
        /// provider arguments are not used.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, System.IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                choiceValue = reader.GetAttribute(XmlAttributeValue);
                choiceLabel = reader.GetAttribute(XmlAttributeLabel);
                reader.ReadEmptyElement();
            }
            else
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        /// <summary>
        /// Writes Label before Value; ReadXml looks the attributes up by name, so their order does
        /// not matter when reading.
        /// </summary>
        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(FormAttributeFieldChoice.XmlElementName);
            writer.WriteAttributeString(XmlAttributeLabel, this.choiceLabel);
            writer.WriteAttributeString(XmlAttributeValue, this.choiceValue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// This function generates a token name for a boolean.
        /// </summary>
        /// <param name="attribute">Attribute in question.</param>
        /// <returns>Default boolean token name.</returns>
        public string GetIsSetTokenName(FormAttributeInfo attribute, bool isDataToken = false)
        {
            // The formatted name is used when the attribute asks for it, but a data token always
            // uses the raw AttributeName, whatever UseFormattedAttributeName says.
            var attributeName = attribute.UseFormattedAttributeName ?
                attribute.FormattedAttributeName : attribute.AttributeName;
            if(isDataToken)
            {
                attributeName = attribute.AttributeName;
            }

            // Example: attribute Size with a choice labelled Large whose value is L gives
            // "Size_L_Is Set" when AreChoiceValuesUsed is true, otherwise "Size_Large_Is Set".
            return string.Format("{0}_{1}_Is Set", attributeName, attribute.AreChoiceValuesUsed ? ChoiceValue : ChoiceLabel);
        }

        /// <summary>
        /// Builds a token for the attribute's Other entry that does not depend on any one choice.
        /// For example, "Size" gives "Size_Other_Is Set", and GetOtherValueTokenName below gives
        /// "Size_Other_Value".
        /// </summary>
        public static string GetOtherIsSetTokenName(string attributeName)
        {
            return string.Format("{0}_Other_Is Set", attributeName);
        }

        public static string GetOtherValueTokenName(string attributeName)
        {
            return string.Format("{0}_Other_Value", attributeName);
        }
    }
}
