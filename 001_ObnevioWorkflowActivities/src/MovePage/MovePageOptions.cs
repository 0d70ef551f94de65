/*
 * Holds the settings of one move-page operation: the page range text, a nested MoveAction with the
 * move-or-copy choice and its flags, and the insert location. MovePageAction and Flags on the
 * outer class forward into the nested MoveAction, so both levels show the same values. WriteXml
 * emits an Options element with the page range as an attribute, followed by the MoveAction and
 * location child elements, and ReadXml consumes them in that same order. Clone copies both nested
 * objects so the copy can be edited separately.
 */
using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.MovePage
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class MovePageOptions : ILfSerializable, ICloneable
    {
        #region Properties

        public const string XmlElementName = "Options";
        public const string XmlAttributePageRange = "PageRange";

        /// <summary>
        /// Gets or replaces the nested MoveAction object itself, unlike MovePageAction and Flags,
        /// which change fields inside it.
        /// </summary>
        public MovePageOptions.MoveAction Action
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
        
        public MovePageAction MovePageAction
        {
            get
            {
                return moveAction.MovePageAction;
            }
            set
            {
                moveAction.MovePageAction = value;
            }
        }

        public MovePageOptionFlags Flags
        {
            get
            {
                return moveAction.Flags;
            }
            set
            {
                moveAction.Flags = value;
            }
        }

        public MovePageLocationOptions PageLocation
        {
            get { return this.pageLocation; }
            set { this.pageLocation = value; }
        }

        public string PageRange
        {
            get { return this.pageRange; }
            set { this.pageRange = value; }
        }
        #endregion

        #region methods

        /// <summary>
        /// Acts only when the reader sits on an Options element, matched without regard to case;
        /// otherwise nothing is consumed and the fields keep their values. A missing PageRange
        /// attribute yields null. Read moves past the start tag so the child readers see MoveAction
        /// first and then the location, the order WriteXml writes them, and ReadEndElement then
        /// consumes the closing tag.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                this.pageRange = reader.GetAttribute(XmlAttributePageRange);
                reader.Read();
                this.moveAction.ReadXml(reader, version, provider);
                this.pageLocation.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributePageRange, this.PageRange);
            this.moveAction.WriteXml(writer, provider);
            this.pageLocation.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Defaults are a new MoveAction, a new location and an empty page range. The task module
        /// reports an empty range as DocumentHadNoPages when nothing is moved.
        /// </summary>
        private MoveAction moveAction = new MoveAction();
        private MovePageLocationOptions pageLocation = new MovePageLocationOptions();
        private string pageRange = string.Empty;

        #region ICloneable Members

        public MovePageOptions Clone()
        {
            // MemberwiseClone shares the immutable page range string, and the two nested objects
            // are cloned so edits to the copy's action or location do not reach this instance.
            MovePageOptions copy = (MovePageOptions)this.MemberwiseClone();
            copy.moveAction = this.moveAction.Clone();
            copy.pageLocation = this.pageLocation.Clone();
            return copy;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region MoveAction

        [Serializable]
        [PrimitiveSerializable]
        [MemberwiseSerializable]
        public class MoveAction : ICloneable, ILfSerializable
        {
            #region Properties

            public const string XmlElementName = "MoveAction";
            public const string XmlAttributeAction = "Action";
            public const string XmlAttributeFlags = "Flags";

            private MovePageAction pageMoveAction;
            private MovePageOptionFlags flags;

            public MovePageAction MovePageAction
            {
                get
                {
                    return this.pageMoveAction;
                }
                set
                {
                    this.pageMoveAction = value;
                }
            }

            public MovePageOptionFlags Flags
            {
                get
                {
                    return flags;
                }
                set
                {
                    flags = value;
                }
            }
            #endregion

            #region ICloneable Members

            /// <summary>
            /// A shallow copy is enough here because both fields are enum values, read through
            /// GetAttributeAsEnum.
            /// </summary>
            public MoveAction Clone()
            {
                return (MoveAction)this.MemberwiseClone();
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }
            #endregion

            #region ILFSerializable Members

            public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
            {
                // The name is matched case-sensitively here, unlike the outer Options element. On
                // a match both attributes are read, and ReadEmptyElement expects MoveAction to
                // have no children, as WriteXml produces it.
                if (reader.Name == XmlElementName)
                {
                    this.MovePageAction = reader.GetAttributeAsEnum<MovePageAction>(XmlAttributeAction);
                    this.flags = reader.GetAttributeAsEnum<MovePageOptionFlags>(XmlAttributeFlags);
                    reader.ReadEmptyElement();
                }
            }

            public void WriteXml(XmlWriter writer, IServiceProvider provider)
            {
                writer.WriteStartElement(XmlElementName);
                XmlUtility.WriteAttributeString(writer, XmlAttributeAction, this.MovePageAction);
                XmlUtility.WriteAttributeString(writer, XmlAttributeFlags, this.Flags);
                writer.WriteEndElement();
            }

            #endregion
        }

        #endregion
    }
}
