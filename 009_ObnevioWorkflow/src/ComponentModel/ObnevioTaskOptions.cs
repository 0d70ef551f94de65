using System;
using System.Xml;
using Obnevio.Connection;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The options of a repository task: the connection profile it runs with and the task module
    /// that does its work.
    /// </summary>
    public interface IObnevioTaskOptions : ITaskOptionsSerialize
    {
        ObnevioTaskProfile Profile { get; }

        Type GetModule();
    }

    /// <summary>The task service that runs repository tasks.</summary>
    public interface IObnevioTaskService : ITaskServiceBase
    {
        ExecuteTaskResult ExecuteTask(ExecuteTaskOptions executeOptions, IObnevioTaskOptions taskOptions);
    }

    /// <summary>
    /// A task's connection profile: the id the workflow knows it by and the profile itself;
    /// written as the element TaskProfile holding the profile's own XML.
    /// </summary>
    [Serializable]
    public class ObnevioTaskProfile
    {
        public const string XmlElementName = "TaskProfile";

        public Guid ProfileId { get; set; }

        public ConnectionProfile Profile { get; set; }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("ProfileId", this.ProfileId.ToString());
            if (this.Profile != null)
                this.Profile.WriteXml(writer);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, true);
            Guid id;
            this.ProfileId = Guid.TryParse(reader.GetAttribute("ProfileId"), out id) ? id : Guid.Empty;
            this.Profile = null;
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "ConnectionProfile")
            {
                this.Profile = new ConnectionProfile();
                this.Profile.ReadXml(reader);
            }
            reader.ReadEndElement();
        }
    }
}
