/*
 * Task options passed from the activity to the task server for one tag-assignment run: the
 * profile, the target entry and the tag lists. GetModule names AssignTagTaskModule as the type
 * that executes them. WriteXml and ReadXml use the same fixed child order, profile then entry then
 * options, inside an AssignTagTaskOptions element.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.AssignTag;

namespace Obnevio.Workflow.Activities.AssignTag
{
    /// <summary>
    /// Represents a Obnevio Task Server task to "Assign Tags".
    /// </summary>
    ///
    public sealed class AssignTagTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region Members

        /// <summary>
        /// The name of the element that defines this options node in XML.
        /// </summary>
        public const string XmlElementName = "AssignTagTaskOptions";

        /// <summary>
        /// All three parts start as new objects, so ReadXml can fill them in place and a fresh
        /// instance can be written.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        private AssignTagOptions options = new AssignTagOptions();
        #endregion Members

        #region IObnevioTaskOptions implementation
        public Obnevio.Workflow.ComponentModel.ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        public Obnevio.Workflow.ComponentModel.ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        public AssignTagOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        public Type GetModule()
        {
            return typeof(AssignTagTaskModule);
        }
        #endregion IObnevioTaskOptions implementation


        #region ITaskOptionsSerialize Members
        public string ElementName
        {
            get { return XmlElementName; }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Profile.WriteXml(writer, provider);
            Entry.WriteXml(writer, provider);
            Options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// If the reader is not on an AssignTagTaskOptions element, nothing is read and no error is
        /// raised. The version is not forwarded; each part receives null.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);
                this.Options.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
        }
        #endregion ITaskOptionsSerialize Members
    }
}
