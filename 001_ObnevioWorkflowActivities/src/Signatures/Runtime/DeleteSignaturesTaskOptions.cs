/*
 * Holds the settings for the delete-signatures task: the proxy options, the task entry and
 * profile, and the set of signature ids to delete. GetModule ties these options to
 * DeleteSignatureTaskModule, which reads them when it runs. WriteXml emits the children in a fixed
 * order (proxy options, entry, profile, then the id list), and ReadXml consumes them in that same
 * order, so the two methods must change together. Clone gives the copy its own proxy options but
 * shares the other members with the original.
 */
using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    [Serializable]
    [PrimitiveSerializable]
    public class DeleteSignaturesTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize, ICloneable
    {
        private DeleteSignatureOptions proxyOptions = new DeleteSignatureOptions();
        private ObnevioTaskProfile taskProfile = new ObnevioTaskProfile();
        private ObnevioTaskEntry taskEntry = new ObnevioTaskEntry();
        /// <summary>
        /// Being a set, duplicate ids collapse to one entry, and they are written in the set's own
        /// enumeration order.
        /// </summary>
        private HashSet<int> targetSignatureIds = new HashSet<int>();

        public const string XmlElementName = "DeleteSignaturesTaskOptions";
        public const string XmlElementTargetSignatureIds = "TargetSignatureIds";
        public const string XmlElementTargetSignatureId = "TargetSignatureId";

        public DeleteSignatureOptions ProxyOptions
        {
            get { return proxyOptions; }
            set { proxyOptions = value; }
        }

        public ObnevioTaskProfile Profile
        {
            get { return taskProfile; }
            set { this.taskProfile = value; }
        }

        public ObnevioTaskEntry Entry
        {
            get { return taskEntry; }
            set { this.taskEntry = value; }
        }

        public HashSet<int> TargetSignatureIds
        {
            get
            {
                return targetSignatureIds;
            }
            set
            {
                this.targetSignatureIds = value;
            }
        }
         #region IObnevioTaskOptions Members

        public Type GetModule()
        {
            return typeof(DeleteSignatureTaskModule);
        }

        #endregion

        #region ILfSerializable Members

        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }


        /// <summary>
        /// The reader must sit on the DeleteSignaturesTaskOptions element, or XmlUtility throws.
        /// Children are read positionally in WriteXml's order, and the id set is replaced wholesale
        /// rather than merged.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                proxyOptions.ReadXml(reader, version, provider);
                taskEntry.ReadXml(reader, version, provider);
                taskProfile.ReadXml(reader, version, provider);

                targetSignatureIds = SignatureUtilities.ReadSignatureIds(XmlElementTargetSignatureIds, reader, version, provider);
                

                reader.ReadEndElement();//XmlElementName
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }

        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            proxyOptions.WriteXml(writer, provider);
            taskEntry.WriteXml(writer, provider);
            taskProfile.WriteXml(writer, provider);


            // Ids are wrapped in one TargetSignatureIds element with one TargetSignatureId child
            // each; for {3, 7} that is two children. An empty set still writes the empty wrapper.
            writer.WriteStartElement(XmlElementTargetSignatureIds);
            foreach (int key in targetSignatureIds)
            {
                XmlUtility.WriteElementString(writer, XmlElementTargetSignatureId, key);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();//XmlElementName
        }
        #endregion

        #region ICloneable Members

        public DeleteSignaturesTaskOptions Clone()
        {
            // MemberwiseClone copies references, so after this the clone shares the profile, the
            // entry and the very same HashSet of ids with the original; only the proxy options are
            // replaced by a copy.
            DeleteSignaturesTaskOptions options = (DeleteSignaturesTaskOptions)this.MemberwiseClone();
            options.proxyOptions = proxyOptions.Clone();
            return options;
        }

        /// <summary>
        /// The explicit ICloneable member forwards to the typed Clone so both paths give the same
        /// copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
