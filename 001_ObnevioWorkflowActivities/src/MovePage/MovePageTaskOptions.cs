/*
 * Carries everything the move-page task needs at run time: a profile, the source and target
 * entries, and the move settings. GetModule names MovePageTaskModule as the executor, whose base
 * class is typed to these options. WriteXml writes the four parts inside a MovePageTaskOptions
 * element and ReadXml reads them back in the same order, so the two methods must change together.
 */
using System;
using System.Xml;

using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.MovePage
{
    public sealed class MovePageTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region Properties

        public const string XmlElementName = "MovePageTaskOptions";

        public ObnevioTaskProfile Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }

        public ObnevioTaskEntry SourceEntry
        {
            get { return this.sourceEntry; }
            set { this.sourceEntry = value; }
        }

        public ObnevioTaskEntry TargetEntry
        {
            get { return this.targetEntry; }
            set { this.targetEntry = value; }
        }

        public MovePageOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }

        #endregion

        #region IObnevioTaskOptions Members

        public Type GetModule()
        {
            return typeof(MovePageTaskModule);
        }

        #endregion

        #region ITaskOptionsSerialize Members

        public string ElementName { get { return XmlElementName; } }
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            this.profile.WriteXml(writer, provider);
            this.sourceEntry.WriteXml(writer, provider);
            this.targetEntry.WriteXml(writer, provider);

            this.options.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Acts only when positioned on the MovePageTaskOptions element. Read steps to the first
        /// child, each part consumes its own element, and ReadEndElement closes the wrapper;
        /// version is passed to the parts as null.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                this.Profile.ReadXml(reader, null, provider);
                this.SourceEntry.ReadXml(reader, null, provider);
                this.TargetEntry.ReadXml(reader, null, provider);

                this.options.ReadXml(reader, null, provider);

                reader.ReadEndElement();
            }
        }

        #endregion

        /// <summary>
        /// Each part starts as a new instance, so WriteXml and ReadXml have objects to call even if
        /// nothing was assigned.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry sourceEntry = new ObnevioTaskEntry();
        private ObnevioTaskEntry targetEntry = new ObnevioTaskEntry();
        private MovePageOptions options = new MovePageOptions();
    }
}
