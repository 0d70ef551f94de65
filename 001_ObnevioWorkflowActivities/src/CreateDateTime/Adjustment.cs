using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// This holds information about an Adjustment for a Date and Time token.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    public class Adjustment : ICloneable, ILfSerializable
    {
        /// <summary>
        /// The XML attribute name for the String version of the AdjustmentOperator
        /// </summary>
        public const string XmlAttributeOperator = "Operator";

        /// <summary>
        /// The XML attribute name for the String version of the AdjustmentUnit
        /// </summary>
        public const string XmlAttributeUnit = "Unit";

        /// <summary>
        /// The XML element name for the amount to adjust.
        /// </summary>
        public const string XmlElementAdjustmentValue = "Value";

        private AdjustmentOperator op = new AdjustmentOperator();

        private AdjustmentUnit unit = new AdjustmentUnit();

        /// <summary>
        /// Defaults to an amount of one.
        /// </summary>
        private string value = 1.ToString();

        /// <summary>
        /// Initializes a new instance of the Adjustment class.
        /// </summary>
        public Adjustment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Adjustment class.
        /// </summary>
        public Adjustment(AdjustmentOperator op, string value, AdjustmentUnit unit)
        {
            this.op = op;
            this.value = value;
            this.unit = unit;
        }

        /// <summary>
        /// The operator to use for an Adjustment.
        /// </summary>
        public AdjustmentOperator Operator
        {
            get { return op; }
            set { op = value; }
        }

        /// <summary>
        /// The amount to adjust by.
        /// </summary>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// The type of the value of an Adjustment.
        /// </summary>
        public AdjustmentUnit Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// A string representation of this instance.
        /// </summary>
        public override string ToString()
        {
            string operationName = AttributeHelper.GetEnumDisplayName(Operator);
            string unitName = AttributeHelper.GetEnumDisplayName(Unit);
            return string.Format("{0} {1} {2}", operationName, Value, unitName);
        }

        /// <summary>
        /// Returns the Operator value of a string.
        /// </summary>
        public static AdjustmentOperator ParseOperator(string operatorString)
        {
            // Matching uses the display name exactly and is case-sensitive; unknown or null text
            // falls back to Add.
            foreach (AdjustmentOperator operation in Enum.GetValues(typeof(AdjustmentOperator)))
            {
                if (string.Equals(operatorString, AttributeHelper.GetEnumDisplayName(operation)))
                {
                    return operation;
                }
            }

            return AdjustmentOperator.Add;
        }

        /// <summary>
        /// Returns the AdjustmentUnit of a string.
        /// </summary>
        public static AdjustmentUnit ParseUnit(string unitString)
        {
            // Unknown or null text falls back to Years.
            foreach (AdjustmentUnit unit in Enum.GetValues(typeof(AdjustmentUnit)))
            {
                if (string.Equals(unitString, AttributeHelper.GetEnumDisplayName(unit)))
                {
                    return unit;
                }
            }

            return AdjustmentUnit.Years;
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public object Clone()
        {
            return new Adjustment(Operator, Value, Unit);
        }

        #endregion ICloneable Members

        #region ILfSerializable Members

        /// <summary>
        /// Reads the contents of an Xmlreader and construct and serializable instance.
        /// </summary>
        /// <param name="reader">The XmlReader stream to read from.</param>
        /// <param name="version">Schema version number</param>
        /// <param name="provider">An object that specifies how to deserialize contained objects.</param>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // Attributes are read while still on the start element, before ReadStartElement moves
            // past it.
            if (reader.IsStartElement("Adjustment"))
            {
                Operator = Serialization.XmlUtility.GetAttributeAsEnum<AdjustmentOperator>(reader, XmlAttributeOperator);
                Unit = Serialization.XmlUtility.GetAttributeAsEnum<AdjustmentUnit>(reader, XmlAttributeUnit);
                reader.ReadStartElement();
                // The Value child is required and must come directly after the start tag.
                Value = reader.ReadElementString(XmlElementAdjustmentValue);
                reader.ReadEndElement(); // Adjustment
            }
            else
            {
                Serialization.XmlUtility.ThrowUnexpectedElementError(reader, "Adjustment", false);
            }
        }

        /// <summary>
        /// Writes the contents of this instance into the XmlWriter.
        /// </summary>
        /// <param name="writer">The XmlWriter stream to which the this <see cref="Adjustment"/> is read.
        /// </param>
        /// <param name="provider">An object that specifies how to serialize contained objects </param>
        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement("Adjustment");
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeOperator, Operator);
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeUnit, Unit);
            writer.WriteElementString(XmlElementAdjustmentValue, Value);
            writer.WriteEndElement(); // Adjustment
        }

        #endregion ILfSerializable Members
    }
}
