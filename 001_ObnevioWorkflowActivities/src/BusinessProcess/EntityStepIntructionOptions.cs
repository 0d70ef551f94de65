/*
 * Holds an entity step's three instruction texts (instructions, resolution and overdue
 * resolution), which are compared, copied and serialized together as one InstructionOptions
 * element. Reading takes the child elements in a fixed order and treats the overdue resolution as
 * optional; writing always emits all three.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    [PrimitiveSerializable]
    [EntityStepIntructionOptionsSummary]
    public class EntityStepIntructionOptions : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "InstructionOptions";
        public const string XmlElementInstructions = "Instructions";
        public const string XmlElementResolution = "Resolution";
        public const string XmlElementOverdueResolution = "OverdueResolution";

        /// <summary>
        /// The fields start as empty strings, so a default instance holds no nulls. The
        /// three-argument constructor stores whatever it receives, null included.
        /// </summary>
        string instructions = String.Empty;
        string resolution = String.Empty;
        string overDueResolution = String.Empty;

        public EntityStepIntructionOptions()
        {}

        public EntityStepIntructionOptions(string instructions, string resolution, string overDueResolution)
        {
            this.instructions = instructions;
            this.resolution = resolution;
            this.overDueResolution = overDueResolution;
        }

        public string OverDueResolution
        {
            get { return overDueResolution; }
            set { overDueResolution = value; }
        }

        public string Instructions
        {
            get { return instructions; }
            set { instructions = value; }
        }

        public string Resolution
        {
            get { return resolution; }
            set { resolution = value; }
        }

        /// <summary>
        /// Not an override of object.Equals. It compares the three strings ordinally and is used
        /// only when called with this type. other must not be null.
        /// </summary>
        public bool Equals(EntityStepIntructionOptions other)
        {
            return String.Equals(instructions, other.instructions) &&
                String.Equals(resolution, other.resolution) &&
                String.Equals(overDueResolution, other.overDueResolution);
        }

        #region ICloneable Members

        public EntityStepIntructionOptions Clone()
        {
            // A shallow copy fully separates the clone, because the only fields are strings, which
            // are immutable.
            return (EntityStepIntructionOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on the InstructionOptions start element; otherwise
            // XmlUtility raises an unexpected-element error.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                // Instructions and Resolution are read by position, not by name: the first two
                // child elements are taken in that order whatever they are called.
                instructions = reader.ReadElementContentAsString();
                resolution = reader.ReadElementContentAsString();
                // OverdueResolution is read only when the reader is on it. If the element is
                // absent, the current value is kept, which is empty for a new instance.
                if (reader.Name == XmlElementOverdueResolution)
                    overDueResolution = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
            else
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString(XmlElementInstructions, instructions);
            writer.WriteElementString(XmlElementResolution, resolution);
            writer.WriteElementString(XmlElementOverdueResolution, overDueResolution);
            writer.WriteEndElement();
        }

        #endregion
    }
}
