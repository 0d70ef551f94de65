/*
 * Holds the entry id, page number and annotation id for a delete-annotation task and links them to
 * DeleteAnnotationModule. They are serialized as the Profile element followed by Entry, Page and
 * Id elements, and ReadXml reads them back by position in that order.
 */
using System;
using System.Xml;

using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Annotations.Runtime
{
    public class DeleteAnnotationTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
	{
        public const string XmlElementName = "DeleteAnnotationTaskOptions";

        #region IObnevioTaskOptions Members

        public ObnevioTaskProfile Profile { get; set; }

        #endregion

        /// <summary>
        /// Passed to the delete call or to GetAnnotationByID to pick the annotation.
        /// </summary>
        public int AnnotationId { get; set;}

        public int EntryId { get; set; }

        /// <summary>
        /// Passed to the module as it is; an invalid page error is swallowed there.
        /// </summary>
        public int PageNumber { get; set; }


		#region IObnevioTaskOptions Members

		public Type GetModule()
		{
			return typeof(DeleteAnnotationModule);
		}

		#endregion

        #region ITaskOptionsSerialize Members
        public string ElementName { get { return XmlElementName; } }

        /// <summary>
        /// Expects Profile to be set. The Entry, Page and Id names are not checked on read, so only
        /// their order matters.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            //  Element: Profile
            Profile.WriteXml(writer, provider);
            //  Element: EntryId
            XmlUtility.WriteElementString(writer, "Entry", EntryId);
            //  Element: PageNumber
            XmlUtility.WriteElementString(writer, "Page", PageNumber);
            //  Element: AnnotationId
            XmlUtility.WriteElementString(writer, "Id", AnnotationId);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Read moves into the first child, and each ReadElementContentAsInt reads one element's
        /// value and moves past its end tag, which leaves the reader on the next element. When the
        /// element name does not match, nothing is read and no error is raised.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                //  Element: Profile
                Profile = new ObnevioTaskProfile();
                Profile.ReadXml(reader, null, provider);
                //  Element: EntryId
                EntryId = reader.ReadElementContentAsInt();
                //  Element: PageNumber
                PageNumber = reader.ReadElementContentAsInt();
                //  Element: AnnotationId
                AnnotationId = reader.ReadElementContentAsInt();
                //  End
                reader.ReadEndElement();
            }
        }

        #endregion
    }
}
