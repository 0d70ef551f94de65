/*
 * Holds the design-time list of participant updates for the Update Participants activity and reads
 * and writes it inside a single UpdateParticipantsOptions XML element. Cloning copies the
 * participant collection, and equality compares only that collection. The validator skips proxies
 * without options and checks the token string of each participant looked up by name.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public class UpdateParticipantsActivityValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            UpdateParticipantsActivityProxy p = context.Proxy as UpdateParticipantsActivityProxy;
            if (p == null || p.Options == null)
            {
                return;
            }

            UpdateParticipantsProxyOptions options = p.Options;

            foreach (BusinessProcessParticipantProxy participant in options.UpdatesToParticipants)
            {
                // Only by-name lookups carry a custom trustee name that can hold tokens; the
                // message pairs the property label with the role name so each error points to its
                // role.
                if(participant.Method == ParticipantLookupMethod.ByName)
                {
                    string errorMessage = String.Format("{0} - {1}", Resources.UpdateParticipantsActivity_UpdatesToParticipants, participant.RoleName);
                    ValidateTokenString(context, participant.CustomTrusteeName, errorMessage);
                }
            }
        }
    }
    
    [PrimitiveSerializable]
    [Serializable]
    public class UpdateParticipantsProxyOptions : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "UpdateParticipantsOptions";

        private BusinessProcessParticipantProxyCollection participants = new BusinessProcessParticipantProxyCollection();

        public BusinessProcessParticipantProxyCollection UpdatesToParticipants
        {
            get { return participants; }
            set { participants = value; }
        }

        #region ICloneable Members

        public UpdateParticipantsProxyOptions Clone()
        {
            // MemberwiseClone alone would share the participant collection, so it is replaced with
            // a clone to keep edits on the copy away from the original.
            UpdateParticipantsProxyOptions clone = (UpdateParticipantsProxyOptions)this.MemberwiseClone();
            
            clone.UpdatesToParticipants = participants.Clone();

            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(UpdateParticipantsProxyOptions other)
        {
            if(this.participants.Equals(other.participants))
            {
                return true;
            }
            return false;
        }

        #endregion

        public void ReadXml(XmlReader reader, Version version = null, IServiceProvider provider = null)
        {
            // The reader must be on the UpdateParticipantsOptions element; any other element goes
            // to XmlUtility.ThrowUnexpectedElementError.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                // Version and provider are passed through so the collection can read its own
                // content.
                participants.ReadXml(reader, version, provider);
                reader.ReadEndElement();
                return;
            }

            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider = null)
        {
            // Writes the same wrapping element that ReadXml expects.
            writer.WriteStartElement(XmlElementName);
            participants.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
