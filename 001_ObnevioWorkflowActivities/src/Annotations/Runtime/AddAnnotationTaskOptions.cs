/*
 * Holds the settings for an add-annotation task and the result it produces, and moves both to and
 * from XML. GetModule links these options to AddAnnotationModule. WriteXml writes the annotation
 * type and entry id as attributes, then the properties, placement and profile as child elements,
 * and ReadXml reads them back in that same order. The results class wraps one
 * AnnotationInformation in an AddAnnotationResults element.
 */
using System;
using System.Xml;

using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Annotations.Runtime
{
    public class AddAnnotationTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// ReadXml checks for these same names, so XML written under other names does not read
        /// back.
        /// </summary>
        public const string XmlElementName = "AddAnnotationTaskOptions";
        public const string XmlAttributeAnnotation = "Annotation";
        public const string XmlAttributeEntryId = "EntryId";

        #region IObnevioTaskOptions Members

        public ObnevioTaskProfile Profile { get; set; }

        public Type GetModule()
        {
            return typeof(AddAnnotationModule);
        }

        #endregion


        #region ITaskOptionsSerialize Members
        public string ElementName { get { return XmlElementName; } }

        public AnnotationType AnnotationType { get; set; }

        public AnnotationPlacement Placement { get; set; }

        public AnnotationProperties Properties { get; set; }

        /// <summary>
        /// AddAnnotationModule loads the target entry by this id.
        /// </summary>
        public int EntryId { get; set; }

        /// <summary>
        /// Requires Properties, Placement and Profile to be set; ReadXml always creates all three.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            {
                XmlUtility.WriteAttributeString(writer, XmlAttributeAnnotation, AnnotationType);
                XmlUtility.WriteAttributeString(writer, XmlAttributeEntryId, EntryId);
                Properties.WriteXml(writer, provider);
                Placement.WriteXml(writer, provider);
                Profile.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates new child objects before checking the element name, so they are non-null even on
        /// the error path. The reader must be on the start element: Read moves to the first child,
        /// the children are read in the order WriteXml writes them, and ReadEndElement consumes the
        /// closing tag. The children are passed a null version.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            Properties = new AnnotationProperties();
            Placement = new AnnotationPlacement();
            Profile = new ObnevioTaskProfile();

            if (reader.Name == XmlElementName)
            {
                AnnotationType = reader.GetAttributeAsEnum<AnnotationType>(XmlAttributeAnnotation);
                EntryId = reader.GetAttributeAsInt32(XmlAttributeEntryId);

                reader.Read();

                Properties.ReadXml(reader, null, provider);
                Placement.ReadXml(reader, null, provider);
                Profile.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, true);
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the AnnotationInformation that AddAnnotationModule produces as the task result.
    /// </summary>
    [Serializable]
    public class AddAnnotationTaskResults : ITaskOptionsSerialize
    {
        public const string XmlElementName = "AddAnnotationResults";
        /// <summary>
        /// ReadXml fills this object in place and never creates one, so the parameterless
        /// constructor depends on this initializer.
        /// </summary>
        private AnnotationInformation annotation = new AnnotationInformation(); //  Needed by deserialization

        public AddAnnotationTaskResults()
        {
        }
        public AddAnnotationTaskResults(AnnotationInformation information)
        {
            this.annotation = information;
        }


        #region ITaskOptionsSerialize Members

        public string ElementName { get { return XmlElementName; } }

        public AnnotationInformation AnnotationInformation { get { return annotation; } set { annotation = value; } }

        /// <summary>
        /// Unlike the options class, an element with another name is skipped silently and the
        /// annotation is left unchanged.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                annotation.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }            
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            annotation.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        #endregion
    }
}
