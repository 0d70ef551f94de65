/*
 * Holds one business-process participant: how it is looked up (Method, defaulting to Initiator), a
 * role name and internal role id, a participant name and a custom trustee name. It can be built
 * from a designer-side BusinessProcessParticipantProxy, optionally replacing the custom trustee
 * name with a binding property name. Clone is a memberwise copy, which holds no shared mutable
 * state because every field is a string or an enum. ReadXml and WriteXml map each field to one
 * attribute of a single empty Participant element.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    [PrimitiveSerializable]
    public class BusinessProcessParticipant : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Participant";
        public const string XmlAttributeRole = "Role";
        public const string XmlAttributeMethod = "Method";
        public const string XmlAttributeName = "Name";
        public const string XmlAttributeCustom = "Custom";
        /// <summary>
        /// This attribute name differs from the InternalRoleId attribute written by
        /// BusinessProcessParticipantProxy, so the two XML forms do not share this attribute.
        /// </summary>
        public const string XmlAttributeInternalId = "InternalId";

        private string participantName;
        private string roleName;
        private string customTrusteeName;
        private string roleInternalId;

        /// <summary>
        /// Initiator is used unless a constructor, the setter or ReadXml sets a method.
        /// </summary>
        private ParticipantLookupMethod method = ParticipantLookupMethod.Initiator;

        public BusinessProcessParticipant()
        {
        }

        /// <summary>
        /// Copies method, internal role id, custom trustee name and role name from the proxy, but
        /// its ParticipantProxy binding is not carried over.
        /// </summary>
        public BusinessProcessParticipant(BusinessProcessParticipantProxy participant)
        {
            this.method = participant.Method;
            this.roleInternalId = participant.InternalRoleId;
            this.customTrusteeName = participant.CustomTrusteeName;
            this.roleName = participant.RoleName;
        }

        public BusinessProcessParticipant(BusinessProcessParticipantProxy participant, string bindingPropertyName)
            : this(participant)
        {
            // Runs after the chained constructor, so the binding property name overwrites the
            // trustee name just copied from the proxy.
            this.customTrusteeName = bindingPropertyName;
        }

        public string InternalRoleId
        {
            get
            {
                return this.roleInternalId;
            }

            set
            {
                this.roleInternalId = value;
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

        public BusinessProcessParticipant Clone()
        {
            return (BusinessProcessParticipant)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Compares all five fields with ordinal string equality, where two nulls are equal, so
        /// participants that differ only in ParticipantName are unequal.
        /// </summary>
        public bool Equals(BusinessProcessParticipant other)
        {
            return this.method == other.method &&
                string.Equals(this.customTrusteeName, other.customTrusteeName) &&
                string.Equals(this.roleName, other.roleName) &&
                string.Equals(this.participantName, other.participantName) &&
                string.Equals(this.roleInternalId, other.roleInternalId);
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must sit on a Participant element. Any other name raises an
            // unexpected-element error through XmlUtility.
            if (reader.Name == XmlElementName)
            {
                this.method = XmlUtility.GetAttributeAsEnum<ParticipantLookupMethod>(reader, XmlAttributeMethod);
                // GetAttribute returns null for a missing attribute, so absent fields read back as
                // null.
                this.customTrusteeName = reader.GetAttribute(XmlAttributeCustom);
                this.roleName = reader.GetAttribute(XmlAttributeRole);
                this.participantName = reader.GetAttribute(XmlAttributeName);
                this.roleInternalId = reader.GetAttribute(XmlAttributeInternalId);

                // Consumes the whole element as an empty one, since WriteXml writes attributes
                // only and no child content.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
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
            writer.WriteAttributeString(XmlAttributeInternalId, this.roleInternalId);

            writer.WriteEndElement();
        }
    }
}
