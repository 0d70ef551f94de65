/*
 * Holds the settings of a named SMTP server and saves them to and loads them from one XML element
 * whose attributes mirror the properties. WriteXml and ReadXml are a matched pair: WriteXml leaves
 * out an optional string attribute when its value is null, and ReadXml then returns null for it,
 * so those values survive a save and load unchanged. GetKeyCode condenses the connection and
 * sign-in settings into one string, so that settings which differ only in Name, FromAddress,
 * DefaultSubject or PasswordIsCipher produce the same key.
 */
using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// The settings of an SMTP server that the workflow server knows by name (its external object
    /// of type EmailServer): where it is, how to sign in, and the defaults of the mail it sends.
    /// </summary>
    [Serializable]
    public class EmailServerProperties : ILfSerializable
    {
        public const string XmlElementName = "EmailServer";

        public string Name { get; set; }

        public string Host { get; set; }

        /// <summary>The SMTP port; -1 (or 0) takes the client's default.</summary>
        public int Port { get; set; } = -1;

        public bool UseSSL { get; set; }

        /// <summary>Milliseconds; negative takes the server's default e-mail timeout.</summary>
        public int SendTimeout { get; set; } = -1;

        public bool UseDefaultAuthentication { get; set; }

        /// <summary>The user to sign in as (domain\user or user).</summary>
        public string UserName { get; set; }

        public string Password { get; set; }

        public bool PasswordIsCipher { get; set; } = true;

        public bool UseIISPickup { get; set; }

        public string PickupDirectory { get; set; }

        public string FromAddress { get; set; }

        public string DefaultSubject { get; set; }

        /// <summary>What tells two settings apart for sharing one SMTP client.</summary>
        public string GetKeyCode()
        {
            // string.Join writes null members as empty text and booleans as True or False, so Host
            // "mail1", Port 25, UseSSL true and everything else unset gives
            // "mail1|25|True|False|||False||-1".
            return string.Join("|", Host, Port, UseSSL, UseDefaultAuthentication, UserName, Password, UseIISPickup, PickupDirectory, SendTimeout);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Name and Host are always written, with null as empty text, so a null Name comes back
            // from ReadXml as an empty string rather than null.
            writer.WriteAttributeString("Name", Name ?? string.Empty);
            writer.WriteAttributeString("Host", Host ?? string.Empty);
            // XmlConvert writes the number without culture formatting, which is the form that
            // XmlConvert.ToInt32 in ReadXml expects.
            writer.WriteAttributeString("Port", XmlConvert.ToString(Port));
            XmlUtility.WriteAttributeString(writer, "UseSSL", UseSSL);
            writer.WriteAttributeString("SendTimeout", XmlConvert.ToString(SendTimeout));
            XmlUtility.WriteAttributeString(writer, "UseDefaultAuthentication", UseDefaultAuthentication);
            if (UserName != null)
                writer.WriteAttributeString("UserName", UserName);
            if (Password != null)
                writer.WriteAttributeString("Password", Password);
            XmlUtility.WriteAttributeString(writer, "PasswordIsCipher", PasswordIsCipher);
            XmlUtility.WriteAttributeString(writer, "UseIISPickup", UseIISPickup);
            if (PickupDirectory != null)
                writer.WriteAttributeString("PickupDirectory", PickupDirectory);
            if (FromAddress != null)
                writer.WriteAttributeString("FromAddress", FromAddress);
            if (DefaultSubject != null)
                writer.WriteAttributeString("DefaultSubject", DefaultSubject);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            reader.VerifyElementName(XmlElementName);
            Name = reader.GetAttribute("Name");
            Host = reader.GetAttribute("Host");
            // A missing Port attribute reads as -1, the same value as the property initializer; a
            // value that is not an integer makes XmlConvert.ToInt32 throw a FormatException.
            Port = XmlConvert.ToInt32(reader.GetAttribute("Port") ?? "-1");
            UseSSL = reader.GetAttributeAsBoolean("UseSSL", false);
            SendTimeout = XmlConvert.ToInt32(reader.GetAttribute("SendTimeout") ?? "-1");
            UseDefaultAuthentication = reader.GetAttributeAsBoolean("UseDefaultAuthentication", false);
            UserName = reader.GetAttribute("UserName");
            Password = reader.GetAttribute("Password");
            // The defaults passed here match the property initializers, so an element with no
            // attributes loads the same values as a newly constructed object.
            PasswordIsCipher = reader.GetAttributeAsBoolean("PasswordIsCipher", true);
            UseIISPickup = reader.GetAttributeAsBoolean("UseIISPickup", false);
            PickupDirectory = reader.GetAttribute("PickupDirectory");
            FromAddress = reader.GetAttribute("FromAddress");
            DefaultSubject = reader.GetAttribute("DefaultSubject");
            // Skip moves the reader past the whole element, including any children, so the caller
            // can go on with the next sibling.
            reader.Skip();
        }
    }
}
