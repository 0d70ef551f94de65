/*
 * Holds the two tag lists of one tag-assignment step, the tags to set on an entry and the tags to
 * remove. It moves them to and from XML as an Options element, or a caller-chosen name, with
 * TagsToSet and TagsToRemove children that each hold TagValue elements. Equals compares both
 * lists, and Clone copies every TagValue so the copy can change without touching the source.
 */
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Obnevio.Workflow.Activities.AssignTag
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [System.ComponentModel.Design.Serialization.DesignerSerializer(
       typeof(ObnevioMarkupSerializer),
       typeof(System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer))]
    [Activities.AssignTag.AssignTagOptionsSummary]
    public sealed class AssignTagOptions : ILfSerializable, IEquatable<AssignTagOptions>, ICloneable
    {
        public const string XmlElementName = "Options";
        public const string XmlElementRouting = "TagOptions";
        public const string XmlElementTagsToSet = "TagsToSet";
        public const string XmlElementTagsToRemove = "TagsToRemove";
        #region private members

        /// <summary>
        /// Both lists start empty rather than null, so a new object writes as two empty elements.
        /// </summary>
        private List<TagValue> tagsToSet = new List<TagValue>();
        private List<TagValue> tagsToRemove = new List<TagValue>();
        #endregion private members

        public List<TagValue> SetTagData
        {
            get { return tagsToSet; }
            set { tagsToSet = value; }
        }

        public List<TagValue> RemoveTagData
        {
            get { return tagsToRemove; }
            set { tagsToRemove = value; }
        }

        /// <summary>
        /// Two options are equal when both their set lists and their remove lists match under
        /// HasSameContents; a null argument is never equal.
        /// </summary>
        public bool Equals(AssignTagOptions other)
        {
            if (other == null)
            {
                return false;
            }

            if (!tagsToSet.HasSameContents(other.tagsToSet, true))
            {
                return false;
            }

            if (!tagsToRemove.HasSameContents(other.tagsToRemove, true))
            {
                return false;
            }


            return true;
        }

        #region ILfSerializable Members
        public void ReadXml(
          XmlReader reader,
          Version version,
          IServiceProvider provider)
        {
            this.ReadXml(reader, version, provider, XmlElementName);
        }
        /// <summary>
        /// Reads the layout WriteXml produces. The reader must be on a start tag named
        /// xmlElementName, otherwise an unexpected-element error is raised. Each list element is
        /// optional, but TagsToSet must come before TagsToRemove, and the tags read are appended to
        /// the existing lists.
        /// </summary>
        public void ReadXml(
          XmlReader reader,
          Version version,
          IServiceProvider provider,
          string xmlElementName)
        {
            if (reader.Name == xmlElementName)
            {
                reader.Read();
                if (reader.Name == XmlElementTagsToSet)
                {
                    // An empty element such as <TagsToSet /> has no end tag. The flag is taken
                    // before Read moves past it, and neither the loop nor ReadEndElement runs for
                    // that element.
                    var isEmptyElement = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmptyElement)
                    {
                        // Each TagValue.ReadXml consumes one whole TagValue element. The loop
                        // stops when the reader reaches the closing TagsToSet tag or the end of
                        // input.
                        do
                        {
                            TagValue tag = new TagValue();
                            tag.ReadXml(reader, version, provider);
                            tagsToSet.Add(tag);
                        } while (reader.Name != XmlElementTagsToSet && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                }
                if (reader.Name == XmlElementTagsToRemove)
                {
                    var isEmptyElement2 = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmptyElement2)
                    {
                        do
                        {
                            TagValue tag = new TagValue();
                            tag.ReadXml(reader, version, provider);
                            tagsToRemove.Add(tag);
                        } while (reader.Name != XmlElementTagsToRemove && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                }

                // Consumes the closing tag of the outer element.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(
                  reader,
                  xmlElementName,
                  false);
            }
        }

        public void WriteXml(
          XmlWriter writer,
          IServiceProvider provider)
        {
            this.WriteXml(writer, provider, XmlElementName);
        }

        /// <summary>
        /// Always writes both list elements, even for an empty list. XmlWriter closes an element
        /// with no content in self-closing form, which ReadXml recognises through IsEmptyElement.
        /// </summary>
        public void WriteXml(
          XmlWriter writer,
          IServiceProvider provider,
          string xmlElementName)
        {
            writer.WriteStartElement(xmlElementName);
            writer.WriteStartElement(XmlElementTagsToSet);
            foreach (var tagToSet in tagsToSet)
            {
                tagToSet.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            writer.WriteStartElement(XmlElementTagsToRemove);
            foreach (var tagToRemove in tagsToRemove)
            {
                tagToRemove.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        #endregion ILfSerializable Members

        #region ICloneable Members
        /// <summary>
        /// Clones each TagValue into a new options object instead of sharing the lists, so changes
        /// to the clone's tags or lists leave this object as it was.
        /// </summary>
        public AssignTagOptions Clone()
        {
            AssignTagOptions newTagValues = new AssignTagOptions();
            foreach (var tag in this.tagsToSet)
            {
                newTagValues.SetTagData.Add(tag.Clone());
            }
            foreach (var tag in this.tagsToRemove)
            {
                newTagValues.RemoveTagData.Add(tag.Clone());
            }
            return newTagValues;
        }
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion ICloneable Members
    }
}
