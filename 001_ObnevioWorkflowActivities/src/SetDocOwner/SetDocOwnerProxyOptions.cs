using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.Activities.SetDocOwner.UI;

namespace Obnevio.Workflow.Activities.SetDocOwner
{
    /// <summary>
    /// Design-time settings for the owner change: the mode flags, the owner name text and the
    /// binding to an earlier step.
    /// </summary>
    [Serializable()]
    [PrimitiveSerializable()]
    [MemberwiseSerializable()]
    [SetDocOwnerSummary()]
    public class SetDocOwnerProxyOptions : ILfSerializable, ICloneable
    {
        #region Fields
        public const string XmlElementName = "SetDocOwnerProxyOptions";
        public const string XmlElementSource = "Source";
        #endregion

        #region Properties
        public bool ByName
        {
            get { return this.byName; }
            set { this.byName = value; }
        }
        private bool byName = false;

        public bool ToInitiator
        {
            get { return this.toInitiator; }
            set { this.toInitiator = value; }
        }
        /// <summary>
        /// The starter is the default mode, which matches the true used as the read default when
        /// the attribute is missing.
        /// </summary>
        private bool toInitiator = true;

        public bool ClearOwner
        {
            get { return this.clearOwner; }
            set { this.clearOwner = value; }
        }
        private bool clearOwner = false;

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private String name = null;

        public ActivityBindingProxy SourceActivity { get; set; }

        #endregion

        #region Methods
        public SetDocOwnerProxyOptions Clone()
        {
            // This is a shallow copy, so a clone shares the same SourceActivity instance.
            return (SetDocOwnerProxyOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == SetDocOwnerProxyOptions.XmlElementName)
            {
                // false is really just a default value since we can't ommit the attribute
                this.ByName = reader.GetAttributeAsBoolean("ByName", false);
                // true is really just a default value since we can't ommit this element
                this.ToInitiator = reader.GetAttributeAsBoolean("ToInitiator", true);
                // false is really just a default value since we can't ommit this element
                this.ClearOwner = reader.GetAttributeAsBoolean("ClearOwner", false);
                // empty string is really just a default value since we can't ommit this element
                this.Name = reader.GetAttributeAsString("Name", String.Empty);
                reader.Read();
                // Source is optional when reading; when it is absent, SourceActivity keeps its
                // current value.
                if (reader.Name == XmlElementSource)
                {
                    reader.Read();
                    this.SourceActivity = reader.ReadNullableObject<ActivityBindingProxy>(version, provider, "BindingPath");
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
        }


        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(SetDocOwnerProxyOptions.XmlElementName);
            writer.WriteAttributeString("ByName", this.ByName);
            // true is really just a default value since we want this value to always be present. However,
            // for backwards compatibility of workflows, this value must be the only value to default to true
            // when it isn't present.
            writer.WriteAttributeString("ToInitiator", this.ToInitiator);
            writer.WriteAttributeString("ClearOwner", this.ClearOwner);
            writer.WriteAttributeString("Name", this.Name);

            // Source is always written, even when SourceActivity is null.
            writer.WriteStartElement(SetDocOwnerProxyOptions.XmlElementSource);
            writer.WriteNullableObject(provider, this.SourceActivity, "BindingPath");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }            
        #endregion
    }
}
