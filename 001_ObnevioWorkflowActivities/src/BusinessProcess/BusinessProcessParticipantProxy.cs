/*
 * Designer-side form of a business-process participant. It carries the same lookup method, role,
 * name and trustee fields as BusinessProcessParticipant, plus an ActivityBindingProxy used when
 * the lookup is FromActivity. TrusteeSummary chooses the text for the "{0}: {1}" display summary
 * beside RoleName. Clone also copies the binding, and Equals compares it. In XML the fields are
 * attributes of a Participant element, and the binding sits in a Binding child that is always
 * written but optional when read.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [FormatSummary("{0}: {1}", new string[] { "RoleName", "TrusteeSummary" })]
    public class BusinessProcessParticipantProxy : ICloneable, ILfSerializable
    {
        // Uses the same Participant tag as BusinessProcessParticipant, but this form has a Binding
        // child and names its role id attribute InternalRoleId.
        public const string XmlElementName = "Participant";
        public const string XmlAttributeRole = "Role";
        public const string XmlAttributeMethod = "Method";
        public const string XmlAttributeName = "Name";
        public const string XmlAttributeCustom = "Custom";
        public const string XmlAttributeInternalRoleId = "InternalRoleId";
        public const string XmlElementBinding = "Binding";

        // Read by TrusteeSummary when Method is FromActivity, and cloned and compared along with
        // the string fields.
        private ActivityBindingProxy participantProxy;
        private string participantName;
        private string roleName;
        private string customTrusteeName;
        private string internalRoleId;

        private ParticipantLookupMethod method = ParticipantLookupMethod.Initiator;

        public BusinessProcessParticipantProxy()
        {
        }

        public ActivityBindingProxy ParticipantProxy
        {
            get
            {
                return this.participantProxy;
            }

            set
            {
                this.participantProxy = value;
            }
        }

        public string InternalRoleId
        {
            get
            {
                return this.internalRoleId;
            }

            set
            {
                this.internalRoleId = value;
            }
        }

        public string RoleName
        {
            get
            {
                return this.roleName;
            }

            set
            {
                this.roleName = value;
            }
        }

        public string ParticipantName
        {
            get
            {
                return this.participantName;
            }

            set
            {
                this.participantName = value;
            }
        }

        public string CustomTrusteeName
        {
            get
            {
                return this.customTrusteeName;
            }

            set
            {
                this.customTrusteeName = value;
            }
        }

        public ParticipantLookupMethod Method
        {
            get
            {
                return this.method;
            }

            set
            {
                this.method = value;
            }
        }

        public string TrusteeSummary
        {
            get
            {
                // Initiator gives a fixed string, FromActivity gives the binding's own summary,
                // ByName gives CustomTrusteeName, and any other method gives an empty string. For
                // example, ByName with trustee "Managers" and role "Approver" shows "Approver:
                // Managers".
                if (this.Method == ParticipantLookupMethod.Initiator)
                {
                    return CommonWorkflowStrings.Initiator;
                }
                else
                {
                    if (this.Method == ParticipantLookupMethod.FromActivity)
                    {
                        return this.ParticipantProxy.GetSummary();
                    }
                    else if (this.Method == ParticipantLookupMethod.ByName)
                    {
                        return this.CustomTrusteeName;
                    }
                }

                return string.Empty;
            }
        }

        public BusinessProcessParticipantProxy Clone()
        {
            // The memberwise copy covers the strings and the enum. The binding is a reference
            // type, so it is cloned separately, and a null binding stays null.
            BusinessProcessParticipantProxy newParticipant = (BusinessProcessParticipantProxy)this.MemberwiseClone();

            if (this.participantProxy != null)
            {
                newParticipant.participantProxy = this.participantProxy.Clone();
            }

            return newParticipant;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(BusinessProcessParticipantProxy other)
        {
            return
                this.method == other.method &&
                string.Equals(this.customTrusteeName, other.customTrusteeName) &&
                string.Equals(this.roleName, other.roleName) &&
                string.Equals(this.participantName, other.participantName) &&
                string.Equals(this.internalRoleId, other.internalRoleId) &&
                ActivityBindingProxy.Equals(this.participantProxy, other.participantProxy);
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read before ReadStartElement because that call moves the reader
                // past the Participant start tag and its attributes.
                this.method = XmlUtility.GetAttributeAsEnum<ParticipantLookupMethod>(reader, XmlAttributeMethod);
                this.customTrusteeName = reader.GetAttribute(XmlAttributeCustom);
                this.roleName = reader.GetAttribute(XmlAttributeRole);
                this.participantName = reader.GetAttribute(XmlAttributeName);
                this.internalRoleId = reader.GetAttribute(XmlAttributeInternalRoleId);

                reader.ReadStartElement(XmlElementName);

                // A non-empty Binding element is read into a new ActivityBindingProxy. An empty
                // one is consumed and the binding field keeps its current value. A missing one is
                // skipped, and the reader goes on to the closing Participant tag.
                if (reader.Name == XmlElementBinding)
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(XmlElementBinding);
                        this.participantProxy = new ActivityBindingProxy();
                        this.participantProxy.ReadXml(reader, version, provider);
                        reader.ReadEndElement();
                    }
                    else
                    {
                        XmlUtility.ReadEmptyElement(reader, XmlElementBinding);
                    }
                }

                // Needs a separate end tag, which WriteXml guarantees by always writing a Binding
                // child.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeMethod, this.method);
            writer.WriteAttributeString(XmlAttributeName, this.participantName);
            writer.WriteAttributeString(XmlAttributeRole, this.roleName);
            writer.WriteAttributeString(XmlAttributeCustom, this.customTrusteeName);
            writer.WriteAttributeString(XmlAttributeInternalRoleId, this.internalRoleId);

            // Binding is written even without a proxy, as an empty element, so Participant always
            // has content and matches the ReadStartElement and ReadEndElement pair in ReadXml.
            writer.WriteStartElement(XmlElementBinding);
            if (this.participantProxy != null)
            {
                this.participantProxy.WriteXml(writer, provider);
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
}
