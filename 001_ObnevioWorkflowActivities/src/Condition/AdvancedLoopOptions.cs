using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// Loop settings stored as an attached property and written to saved process files as a fixed
    /// sequence of four elements.
    /// </summary>
    [PrimitiveSerializableAttribute]
    [Serializable]
    public class AdvancedLoopOptions : ILfSerializable, ICloneable, IEquatable<AdvancedLoopOptions>

    {
        public const string PropertyName = "AdvancedLoopOptions";

        public const string XmlElementName = "advancedLoopOptions";
        public static DependencyProperty AdvancedLoopOptionsProperty;

        static AdvancedLoopOptions()
        {
            // Registered once per type so any activity can carry these options as an attached
            // value.
            AdvancedLoopOptionsProperty = DependencyProperty.RegisterAttached(PropertyName, typeof(AdvancedLoopOptions), typeof(AdvancedLoopOptions));
        }

        /// <summary>
        /// if LoopWhileTrue is true the While loop will loop while condition is true else it will loop while codndition is false.
        /// </summary>
        private bool loopWhileTrue;

        /// <summary>
        /// Gets or sets the value of  advance options LoopWhileTrue
        /// </summary>
        /// <value>Boolean value indicating whether to loop while true</value>
        public bool LoopWhileTrue
        {
            get { return loopWhileTrue; }
            set { loopWhileTrue = value; }
        }

        /// <summary>
        /// if MaxIterationsEnabled is false or maxIterations value is invalid then while loop will run infinetly else it will run as many times as specified. 
        /// </summary>
        private bool maxIterationsEnabled;

        /// <summary>
        /// Gets or sets the value of  advance options MaxIterationsEnabled
        /// </summary>
        /// <value>Boolean value indicating whether to enable Maximum iterrations</value>
        public bool MaxIterationsEnabled
        {
            get { return maxIterationsEnabled; }
            set { maxIterationsEnabled = value; }
        }

        /// <summary>
        /// if MaxIterationsEnabled is false or maxIterations value is invalid then while loop will run infinetly else it will run as many times as specified. 
        /// </summary>
        private string maxIterations = "1";

        /// <summary>
        /// Gets or sets the value of  advance options MaxIterations
        /// </summary>
        /// <remarks>Maximum value : 2147483647</remarks>
        /// <value>String to the maximum number of iterations that should be allowed</value>
        public string MaxIterations
        {
            get { return maxIterations; }
            set { maxIterations = value; }
        }


        /// <summary>
        /// if loopDelay is less than 0, the loopDelay will be considered 0.
        /// </summary>
        private int loopDelay;

        /// <summary>
        /// Gets or sets the value of  advance options LoopDelay
        /// </summary>
        /// <value>Interger value indicating number of seconds delay after each iteration</value>
        public int LoopDelay
        {
            get { return loopDelay; }
            set { loopDelay = value; }
        }

        #region Xml Serialization
        /// <summary>
        /// Deserialize object from XMLReader
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reads nothing when the reader is not on this element, leaving the defaults in place.
            if (reader.Name == XmlElementName)
            {
                // The elements must appear in exactly the order WriteXml writes them; the reads do
                // not check names, so a reordered or missing element makes the wrong value be read
                // or throws.
                reader.Read();
                this.loopWhileTrue = reader.ReadElementContentAsBoolean();
                this.maxIterationsEnabled = reader.ReadElementContentAsBoolean();
                this.maxIterations = reader.ReadElementContentAsString();
                this.loopDelay = reader.ReadElementContentAsInt();
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Serialize AdvancedLoopOptions into XmlWriter
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteElementString(writer, "loopWhileTrue", this.loopWhileTrue);
            XmlUtility.WriteElementString(writer, "maxIterationsEnabled", this.maxIterationsEnabled);
            // Written with the plain writer because the value is already text.
            writer.WriteElementString("maxIterations", this.maxIterations);
            XmlUtility.WriteElementString(writer, "loopDelay", this.loopDelay);
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Returns a Clone of AdvancedLoopOptions.
        /// </summary>
        /// <returns>A clone of AdvancedLoopOptions.</returns>
        public object Clone()
        {
            // MemberwiseClone already copies all four fields; the assignments below set the same
            // values again.
            AdvancedLoopOptions clone = (AdvancedLoopOptions)this.MemberwiseClone();
            clone.MaxIterations = this.MaxIterations;
            clone.LoopWhileTrue = this.LoopWhileTrue;
            clone.MaxIterationsEnabled = this.MaxIterationsEnabled;
            clone.LoopDelay = this.LoopDelay;

            return clone;
        }

        /// <summary>
        /// Returns a Clone of AdvancedLoopOptions.
        /// </summary>
        /// <returns>A clone of AdvancedLoopOptions.</returns>
        [Obsolete("Use WhileLoopOptions instead.")]
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Compares to an other AdvancedLoopOptions
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>Always true.</returns>
        [Obsolete("Use WhileLoopOptions instead.")]
        public bool Equals(AdvancedLoopOptions other)
        {
            // Every instance counts as equal to every other, whatever its settings and even when
            // other is null.
            return true;
        }
    }
}
