using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// The settings of a web service that the workflow server knows by name (its external object
    /// of type WebService): where it is, how to sign in, and how the activities that call it run.
    /// </summary>
    [Serializable]
    public class WebServiceProperties : ILfSerializable
    {
        public const string XmlElementName = "WebService";

        public string ServiceURL { get; set; }

        /// <summary>The user to sign in as (domain\user or user); none signs in as the server's own account.</summary>
        public string UserName { get; set; }

        /// <summary>The user's password as the server keeps it, enciphered.</summary>
        public string PasswordCipher { get; set; }

        public bool AcceptInvalidCertificates { get; set; }

        /// <summary>Whether the activities that call the service always run as queued tasks.</summary>
        public bool RunActivitiesAsTasks { get; set; }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("ServiceURL", ServiceURL);
            if (UserName != null)
                writer.WriteAttributeString("UserName", UserName);
            if (PasswordCipher != null)
                writer.WriteAttributeString("PasswordCipher", PasswordCipher);
            XmlUtility.WriteAttributeString(writer, "AcceptInvalidCertificates", AcceptInvalidCertificates);
            XmlUtility.WriteAttributeString(writer, "RunActivitiesAsTasks", RunActivitiesAsTasks);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            reader.VerifyElementName(XmlElementName);
            ServiceURL = reader.GetAttribute("ServiceURL");
            UserName = reader.GetAttribute("UserName");
            PasswordCipher = reader.GetAttribute("PasswordCipher");
            AcceptInvalidCertificates = reader.GetAttributeAsBoolean("AcceptInvalidCertificates", false);
            RunActivitiesAsTasks = reader.GetAttributeAsBoolean("RunActivitiesAsTasks", false);
            reader.Skip();
        }
    }
}
