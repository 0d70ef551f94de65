using System;
using System.Xml;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Advanced options for For Each
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class AdvancedForEachOptions : Obnevio.Serialization.ILfSerializable, ICloneable
    {
        /// <summary>
        /// Property associated with the AdvancedForEachOptions.
        /// </summary>
        public const string PropertyName = "AdvancedForEachOptions";

        /// <summary>
        /// XML element associated with the AdvancedForEachOptions.
        /// </summary>
        public const string XmlElementName = "AdvancedOptions";

        /// <summary>
        /// XML attribute that determines whether parallel execution is allowed.
        /// </summary>
        public const string XmlAttributeParallel = "Parallel";

        /// <summary>
        /// XML attribute that determines the number of simultaneous branches that loop 
        /// iterations can be executed in parallel.
        /// </summary>
        public const string XmlAttributeThreads = "Threads";

        /// <summary>
        /// The depenency property associated with the AdvancedForEachOptions.
        /// </summary>
        public static DependencyProperty AdvancedForEachOptionsProperty;

        /// <summary>
        /// A flag that indicates whether to allow parallel execution of simultaneous branches 
        /// (both the fast and slow paths).
        /// </summary>
        private bool parallel;

        /// <summary>
        /// Registers the options as an attached dependency property so an activity can carry them.
        /// The Metadata option marks the value as design-time metadata rather than per-instance
        /// runtime state.
        /// </summary>
        static AdvancedForEachOptions()
        {
            AdvancedForEachOptionsProperty = DependencyProperty.RegisterAttached(
                AdvancedForEachOptions.PropertyName,
                typeof(AdvancedForEachOptions),
                typeof(AdvancedForEachOptions),
                new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <summary>
        /// Determines whether simultaneous branches (both the fast and slow paths) of a loop 
        /// iteration are allowed to execute in parallel.
        /// </summary>
        public bool ParallelExecution
        {
            get { return this.parallel; }
            set { this.parallel = value; }
        }

        /// <summary>
        /// Gets or sets the  number of simultaneous branches that loop iterations can be executed 
        /// in parallel.
        /// </summary>
        public int SimultaneousBranches
        {
            get { return this.simultaneousBranches; }
            set { this.simultaneousBranches = value; }
        }

        /// <summary>
        /// Defaults to 4 branches. ReadXml uses the same fallback when the Threads attribute is
        /// absent, so the two defaults must be kept in step.
        /// </summary>
        private int simultaneousBranches = 4;

        #region ILfSerializable members

        /// <summary>
        /// Reads and populates the properties within an XML node.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Only an AdvancedOptions element is consumed. On any other element the reader is left
            // where it is and both fields keep their current values.
            if (reader.Name == AdvancedForEachOptions.XmlElementName)
            {
                // A missing Parallel attribute reads as false and a missing Threads attribute
                // reads as 4. The Threads value is stored without any range check, so zero or
                // negative counts pass through unchanged.
                this.parallel = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeParallel, false);
                this.simultaneousBranches = Obnevio.Serialization.XmlUtility.GetAttributeAsInt32(reader, XmlAttributeThreads, 4);
                // Advances past the element so the caller's reader ends up after AdvancedOptions.
                // This assumes the element has no child content.
                Obnevio.Serialization.XmlUtility.ReadEmptyElement(reader, null);
            }

        }

        /// <summary>
        /// Writes out the ForEachOptions as XML.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {

            // Writes both attributes every time, even when they hold the defaults. Output
            // therefore reads back to the same values through ReadXml.
            writer.WriteStartElement(XmlElementName);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeParallel, this.parallel);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeThreads, this.simultaneousBranches);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public AdvancedForEachOptions Clone()
        {
            // A shallow copy is enough because the only instance fields are a bool and an int.
            return (AdvancedForEachOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
