/*
 * A token value with a key, a value and a description that can be written to and read back from
 * XML and cloned. ForEachValueActivityProxy reads these entries from a Tokens element, taking only
 * Value from each. Each instance gets its own Guid key when it is created. A clone copies Value
 * and Description but gets a fresh key.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;

using SR = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.ForEach
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class TokenValueInformation : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "TokenValue";
        private string key = string.Empty;
        private string value = string.Empty;
        private string description = string.Empty;   // Summary

        /// <summary>
        /// The key is the Guid's default 36-character text form, so any two instances get different
        /// keys.
        /// </summary>
        public TokenValueInformation()
        {
            // Give it a new guid to track this with
            key = Guid.NewGuid().ToString();
        }

        public string Key { get { return key; } }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                // The three children are read by position rather than by name, so they must appear
                // as Key, Value, Description, the order WriteXml emits.
                key = reader.ReadElementContentAsString();
                value = reader.ReadElementContentAsString();
                description = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString("Key", key);
            writer.WriteElementString("Value", value);
            writer.WriteElementString("Description", description);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// A clone gets a new Guid key from the constructor, so it never shares its key with the
        /// source.
        /// </summary>
        object ICloneable.Clone()
        {
            // Not using MemberwiseClone because it's easier this way and creation isn't all that expensive.
            TokenValueInformation newObj = new TokenValueInformation();
            newObj.Value = Value;
            newObj.Description = Description;
            return newObj;
        }

        #endregion
    }
}
