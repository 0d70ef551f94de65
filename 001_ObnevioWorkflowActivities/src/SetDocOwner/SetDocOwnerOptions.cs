using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Objects.DirectoryServices;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.SetDocOwner
{
	/// <summary>
    /// The options to change the owner of an entry.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable, PrimitiveSerializable]
    public class SetDocOwnerOptions : ILfSerializable, ICloneable
    {
        public SetDocOwnerOptions()
        {

        }

		public const string XmlElementName = "SetDocOwnerOptions";
		private bool byName = false;
		private bool clearOwner = false;
		private bool toInitiator = false;
        private string trusteeName = null;
        private string trusteeId = null;
        private bool resolveShortcuts = false;

        /// <summary>
        /// Whether or not the activity is changing the owner by name.
        /// </summary>
        public bool ByName
        {
            get { return byName; }
            set { byName = value; }
        }

        /// <summary>
        /// Whether or not the activity is clearing the owner.
        /// </summary>
        public bool ClearOwner
        {
            get { return clearOwner; }
            set { clearOwner = value; }
        }

        /// <summary>
        /// Whether or not the activity is set the owner to the initiator.
        /// </summary>
        public bool ToInitiator
        {
            get { return toInitiator; }
            set { toInitiator = value; }
        }

        /// <summary>
        /// The new trustee name.  Can be a user or group depending on implementation.
        /// </summary>
        /// <value></value>
        public string TrusteeName
        {
            get { return this.trusteeName; }
            set { this.trusteeName = value; }
        }

        /// <summary>
        /// If clicked resolves shortcuts. Check to change owner of the shortcut target entry, clear to change owner of the shortcut.
        /// </summary>
        public bool ResolveShortcuts
        {
            get { return this.resolveShortcuts; }
            set { this.resolveShortcuts = value; }
        }

        /// <summary>
        /// The new trustee id.
        /// </summary>
        public string TrusteeId
        {
            get { return this.trusteeId; }
            set { this.trusteeId = value; }
        }

        public SetDocOwnerOptions Clone()
        {
			// A shallow copy is enough because every field is a bool or an immutable string.
			return (SetDocOwnerOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

		#region ILFSerializable Members

		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			if (reader.Name == XmlElementName)
			{
				this.ByName = XmlUtility.GetAttributeAsBoolean(reader, "ByName", false);
				// When an attribute is missing, ToInitiator and ResolveShortcuts default to true,
				// although the fields start as false.
				this.ToInitiator = XmlUtility.GetAttributeAsBoolean(reader, "ToInitiator", true);
				this.ClearOwner = XmlUtility.GetAttributeAsBoolean(reader, "ClearOwner", false);
				// Missing names and ids read as empty strings, not null.
				this.TrusteeName = XmlUtility.GetAttributeAsString(reader, "TrusteeName", string.Empty);
                this.TrusteeId = XmlUtility.GetAttributeAsString(reader, "TrusteeId", string.Empty);
                this.ResolveShortcuts = XmlUtility.GetAttributeAsBoolean(reader, "ResolveShortcuts", true);
				// The element is expected to have no child content.
				XmlUtility.ReadEmptyElement(reader, null);
			}
			else
			{
				XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
			}
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);

			XmlUtility.WriteAttributeString(writer, "ByName", this.ByName);
			XmlUtility.WriteAttributeString(writer, "ToInitiator", this.ToInitiator);
			XmlUtility.WriteAttributeString(writer, "ClearOwner", this.ClearOwner);
			XmlUtility.WriteAttributeString(writer, "ResolveShortcuts", this.ResolveShortcuts);
            // Only one trustee attribute is written: none when clearing, the name when ByName is
            // set, otherwise the id. On read, the one left out comes back as empty.
            if (!this.ClearOwner)
            {
                if (this.ByName)
                {
                    writer.WriteAttributeString("TrusteeName", this.TrusteeName);
                }
                else
                {
                    writer.WriteAttributeString("TrusteeId", this.TrusteeId);
                }
            }

			writer.WriteEndElement();
		}

		#endregion
    }
}
