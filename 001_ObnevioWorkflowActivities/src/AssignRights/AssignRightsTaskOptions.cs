/*
 * Carries everything an assign-rights task needs at run time, namely the profile, the entry and
 * the AssignRightsOptions, and names AssignRightsTaskModule as the module that executes it. It
 * serializes as one element holding these three parts in a fixed order.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.AssignRights
{
    public sealed class AssignRightsTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "AssignRightsTaskOptions";

        /// <summary>
        /// Each part starts as a new instance, so ReadXml can fill them in place.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        private AssignRightsOptions options = new AssignRightsOptions();

        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }
        public AssignRightsOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        #region IObnevioTaskOptions members
        public Type GetModule()
        {
            return typeof(AssignRightsTaskModule);
        }
        #endregion

        #region ITaskOptionsSerialize members
        public string ElementName
        {
            get { return XmlElementName; }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Profile.WriteXml(writer, provider);
            Entry.WriteXml(writer, provider);
            // ReadXml reads the three children in this same order, so the order must not change on
            // one side only.
            Options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {

            if (reader.Name == AssignRightsTaskOptions.XmlElementName)
            {
                reader.Read(); // Since we don't call ILfSerializable.ReadXml, we just need to get past the element.
                // Version is passed as null to each part, whatever version was given to this
                // method.
                Profile.ReadXml(reader, null, provider);
                Entry.ReadXml(reader, null, provider);
                Options.ReadXml(reader, null, provider);
                // Consumes the closing wrapper tag; a reader on any other element is left
                // untouched.
                reader.ReadEndElement();
            }
        }

        #endregion
    }
}
