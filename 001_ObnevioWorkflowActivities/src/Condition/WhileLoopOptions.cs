/*
 * Holds the settings of a repeating activity: when the condition is checked, whether iteration
 * counting starts at one, the loop-while-true flag, an optional iteration limit and a loop delay.
 * The limit and delay are strings so they can hold token text, and a new instance enables the
 * limit at "100" with an empty delay. WriteXml and ReadXml round-trip all six values as child
 * elements of one WhileLoopOptions element in a fixed order. Clone and Equals cover the same six
 * fields.
 */
using System;
using Obnevio.Workflow;
using Obnevio.Serialization;

using System.Xml;
using System.Xml.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;


namespace Obnevio.Workflow.Activities.Condition
{
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [Serializable]
    [WhileLoopOptionsSummary]
    public class WhileLoopOptions : ILfSerializable, ICloneable, IEquatable<WhileLoopOptions>
    {
        public const string XmlElementName = "WhileLoopOptions";
        public const string XmlElementCheckType = "CheckType";
        public const string XmlElementOneBased = "OneBased";
        public const string XmlElementLoopWhileTrue = "LoopWhileTrue";
        public const string XmlElementMaxIterationsEnabled = "MaxIterationsEnabled";
        public const string XmlElementMaxIterations = "MaxIterations";
        public const string XmlElementLoopDelay = "LoopDelay";
        
        LoopCheckType checkType;
        bool oneBasedIteration;
        bool loopWhileTrue;
        bool maxIterationsEnabled = true;
        string maxIterations = "100";
        string loopDelay = string.Empty;

        public LoopCheckType CheckType
        {
            get { return this.checkType; }
            set { this.checkType = value; }
        }

        public bool OneBasedIteration
        {
            get { return this.oneBasedIteration; }
            set { this.oneBasedIteration = value; }
        }

        public bool LoopWhileTrue
        {
            get { return this.loopWhileTrue; }
            set { this.loopWhileTrue = value; }
        }

        public bool MaxIterationsEnabled
        {
            get { return this.maxIterationsEnabled; }
            set { this.maxIterationsEnabled = value; }
        }

        public string MaxIterations
        {
            get { return this.maxIterations; }
            set { this.maxIterations = value; }
        }

        public string LoopDelay
        {
            get { return this.loopDelay; }
            set { this.loopDelay = value; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Does nothing unless the reader sits on the WhileLoopOptions element, leaving every
            // field unchanged.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                // Children are read strictly in the order WriteXml writes them. CheckType is read
                // without a name check; the other five are read with their element names and the
                // fallback values given here.
                this.checkType = reader.ReadElementContentAsEnum<LoopCheckType>();
                this.oneBasedIteration = reader.ReadElementContentAsBooleanWithCheck(XmlElementOneBased, false);
                this.loopWhileTrue = reader.ReadElementContentAsBooleanWithCheck(XmlElementLoopWhileTrue, false);
                this.maxIterationsEnabled = reader.ReadElementContentAsBooleanWithCheck(XmlElementMaxIterationsEnabled, false);
                this.maxIterations = reader.ReadElementContentAsStringWithCheck(XmlElementMaxIterations, "100");
                this.loopDelay = reader.ReadElementContentAsStringWithCheck(XmlElementLoopDelay, "-1");
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString(XmlElementCheckType, (object)this.checkType);
            writer.WriteElementString(XmlElementOneBased, this.oneBasedIteration);
            writer.WriteElementString(XmlElementLoopWhileTrue, this.loopWhileTrue);
            writer.WriteElementString(XmlElementMaxIterationsEnabled, this.maxIterationsEnabled);
            writer.WriteElementString(XmlElementMaxIterations, this.maxIterations);
            writer.WriteElementString(XmlElementLoopDelay, this.loopDelay);
            writer.WriteEndElement();
        }

        public WhileLoopOptions Clone()
        {
            // The memberwise copy is fully independent because every field is an enum, a bool or
            // an immutable string.
            return (WhileLoopOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(WhileLoopOptions other)
        {
            // Compares all six values and returns false for null. Strings compare by value, so
            // "100" in one instance equals "100" in another.
            return other != null &&
                this.CheckType == other.CheckType &&
                this.OneBasedIteration == other.OneBasedIteration &&
                this.LoopWhileTrue == other.LoopWhileTrue &&
                this.MaxIterationsEnabled == other.MaxIterationsEnabled &&
                this.MaxIterations == other.MaxIterations &&
                this.LoopDelay == other.LoopDelay;
        }
    }
}
