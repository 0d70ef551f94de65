using System;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    /// <summary>
    /// Participant for the task
    /// </summary>
    public class EntityStepTaskParticipant : ILfSerializable
    {
        /// <summary>
        /// XML Element name
        /// </summary>
        public const string XmlElementName = "EntityStepTaskParticipant";
        /// <summary>
        /// XML attribute name for database id of the role
        /// </summary>
        public const string XmlAttributeRoleDatabaseId = "RoleDatabaseId";
        /// <summary>
        /// XML attribute name for requiring lookup
        /// </summary>
        public const string XmlAttributeRequiresLookup = "RequiresLookup";
        /// <summary>
        /// XML attribute name for the participant name
        /// </summary>
        public const string XmlAttributeParticipantName = "ParticipantName";
        /// <summary>
        /// XML attribute name for the role name
        /// </summary>
        public const string XmlAttributeRoleName = "RoleName";
        /// <summary>
        /// The role database id is copied from the constructor argument and written to and read
        /// from XML as a plain integer.
        /// </summary>
        private int roleDatabaseId;

        private string participantName;
        private string roleName;
        /// <summary>
        /// Constructs a new instance of the <see cref="EntityStepTaskParticipant"/> class.
        /// </summary>
        public EntityStepTaskParticipant()
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="EntityStepTaskParticipant"/> is an anonymous participant
        /// </summary>
        /// <param name="participant">The user or group to create.</param>
        /// <param name="roleDatabaseId">The database id otf the role.</param>
        public EntityStepTaskParticipant(BusinessProcessParticipant participant, int roleDatabaseId)
        {
            this.roleDatabaseId = roleDatabaseId;
            this.participantName = participant.ParticipantName;
            this.roleName = participant.RoleName;
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="EntityStepTaskParticipant"/> class.
        /// </summary>
        /// <param name="trustee">The user or group to create.</param>
        /// <param name="participant">The participant.</param>
        /// <param name="roleDatabaseId">The database id otf the role.</param>
        public EntityStepTaskParticipant(LookupTrustee trustee, BusinessProcessParticipant participant, int roleDatabaseId) : this(participant, roleDatabaseId)
        {
            // An account with an email address counts as already resolved; only a trustee with a
            // missing or empty email needs a lookup.
            this.trustee = trustee;
            this.requiresLookup = string.IsNullOrEmpty(trustee.Email);
        }
        /// <summary>
        /// Constructs a new instance of the <see cref="EntityStepTaskParticipant"/> class.
        /// </summary>
        /// <param name="lookupValue">The user or group to lookup.</param>
        /// <param name="participant">The participant.</param>
        ///  <param name="roleDatabaseId">The database id otf the role.</param>
        public EntityStepTaskParticipant(string lookupValue, BusinessProcessParticipant participant, int roleDatabaseId)
            : this(participant, roleDatabaseId)
        {
            // Only an account name is known here, so the participant is always marked for lookup.
            this.requiresLookup = true;
            // This writes into the trustee created by the field initializer, which has already run
            // before the constructor body.
            this.trustee.AccountName = lookupValue;
        }
        /// <summary>
        /// Constructs a new instance of the <see cref="EntityStepTaskParticipant"/> class.
        /// </summary>
        /// <param name="initiator">The initiator.</param>
        /// <param name="participant">The participant.</param>
        /// <param name="roleDatabaseId">The database id otf the role.</param>
        public EntityStepTaskParticipant(Initiator initiator, BusinessProcessParticipant participant, int roleDatabaseId)
            : this(participant, roleDatabaseId)
        {
            // The initiator is always looked up, even though its name and SID are both copied into
            // the trustee.
            this.requiresLookup = true;
            this.trustee.AccountName = initiator.Name;
            this.trustee.Id = initiator.SID;
        }
        /// <summary>
        /// Gets or sets the name of the participant.
        /// </summary>
        public string ParticipantName
        {
            get { return participantName; }
            set { participantName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the role.
        /// </summary>
        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }
        /// <summary>
        /// These initializers run before every constructor body, so trustee is never null after
        /// construction and requiresLookup starts as true.
        /// </summary>
        private LookupTrustee trustee = new LookupTrustee();
        private bool requiresLookup = true;

        /// <summary>
        /// Gets or sets the trustee.
        /// </summary>
        public LookupTrustee Trustee
        {
            get { return trustee; }
            set { trustee = value; }
        }
        /// <summary>
        /// The database Role Id value
        /// </summary>
        public int DatabaseRoleId
        {
            get { return roleDatabaseId; }
            set { roleDatabaseId = value; }
        }
        /// <summary>
        /// True if a new participant needs lookup
        /// </summary>
        public bool RequiresLookup
        {
            get { return requiresLookup; }
            set { requiresLookup = value; }
        }
        /// <summary>
        /// Reads the XML implementation.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read before ReadStartElement moves the reader past the start tag.
                requiresLookup = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeRequiresLookup);
                roleDatabaseId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeRoleDatabaseId);
                participantName = reader.GetAttribute(XmlAttributeParticipantName);
                roleName = reader.GetAttribute(XmlAttributeRoleName);
                reader.ReadStartElement(XmlElementName);
                // The trustee is read into the existing instance, so its values replace those of
                // the default trustee.
                trustee.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                // Any other element at this position is an error instead of being skipped, unlike
                // the options reader, which ignores an unexpected element.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
        /// <summary>
        /// Writes the XML implementation.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Attribute order here does not matter to ReadXml, but the trustee must be the only
            // child element, since ReadXml reads exactly one before the end tag.
            XmlUtility.WriteAttributeString(writer, XmlAttributeRequiresLookup, requiresLookup);
            XmlUtility.WriteAttributeString(writer, XmlAttributeRoleDatabaseId, roleDatabaseId);
            writer.WriteAttributeString(XmlAttributeParticipantName, participantName);
            writer.WriteAttributeString(XmlAttributeRoleName, roleName);
            trustee.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

    }
}
