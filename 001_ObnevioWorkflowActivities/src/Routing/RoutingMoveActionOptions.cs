using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.MoveEntry;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// Holds the move action options.
    /// </summary>
    [Serializable]
    public class RoutingMoveActionOptions : ILfSerializable, ICloneable
    {
        #region Constants
        public const string XmlElementName = "MoveAction";

        public const string XmlAttributeAction = "Action";
        public const string XmlAttributeCleanup = "Cleanup";
        #endregion

        #region Fields
        /// <summary>
        /// Both fields default to the enum's zero value and false until they are set or read.
        /// </summary>
        private Obnevio.Workflow.Activities.MoveEntry.MoveEntryAction moveAction;
        private bool cleanupShortcut;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the movement action.
        /// </summary>
        public MoveEntryAction MoveAction
        {
            get
            {
                return moveAction;
            }
            set
            {
                moveAction = value;
            }
        }
        /// <summary>
        /// Gets or sets the cleanup shortcuts option.
        /// </summary>
        public bool CleanupShortcut
        {
            get
            {
                return cleanupShortcut;
            }
            set
            {
                cleanupShortcut = value;
            }
        }
        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// De-serializes a <see cref="RoutingMoveActionOptions"/> object from xml
        /// </summary>
        /// <param name="reader">The xml reader object.</param>
        /// <param name="version">The API version.</param>
        /// <param name="provider">The serialization service provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Unlike RoutingEmailOptions, an element with another name is ignored without error
            // and the reader is not advanced.
            if (reader.Name == XmlElementName)
            {
                // Both attributes are read before the element is consumed, because the reader
                // leaves the start tag afterwards.
                moveAction = XmlUtility.GetAttributeAsEnum<MoveEntryAction>(reader, XmlAttributeAction);
                cleanupShortcut = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCleanup);

                // Catch everything else incase of new data
                XmlUtility.ReadEmptyElement(reader, null);
            }
        }

        /// <summary>
        /// Serialize a <see cref="RoutingMoveActionOptions"/> object to xml
        /// </summary>
        /// <param name="writer">The xml writer object.</param>
        /// <param name="provider">The serialization service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeAction, moveAction);
            XmlUtility.WriteAttributeString(writer, XmlAttributeCleanup, cleanupShortcut);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members
        /// <summary>
        /// Clones the <see cref="RoutingMoveActionOptions"/> object.
        /// </summary>
        public RoutingMoveActionOptions Clone()
        {
            // A shallow copy is enough because both fields are value types.
            return (RoutingMoveActionOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion
    }
}
