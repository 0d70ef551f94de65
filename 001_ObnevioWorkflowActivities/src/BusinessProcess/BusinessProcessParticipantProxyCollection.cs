/*
 * Ordered list of BusinessProcessParticipantProxy items with a deep Clone, order-sensitive Equals,
 * and XML read and write through XmlUtility under a Participants element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    public class BusinessProcessParticipantProxyCollection : List<BusinessProcessParticipantProxy>, ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Participants";

        public BusinessProcessParticipantProxyCollection Clone()
        {
            BusinessProcessParticipantProxyCollection newCollection = new BusinessProcessParticipantProxyCollection();
            foreach (BusinessProcessParticipantProxy participant in this)
            {
                // Each proxy is cloned, binding included, so changes to the copy do not reach the
                // original participants.
                newCollection.Add(participant.Clone());
            }

            return newCollection;
        }

        /// <summary>
        /// Null or a different count gives false, then items are compared pairwise by index, so
        /// equal sets in a different order are unequal.
        /// </summary>
        public bool Equals(BusinessProcessParticipantProxyCollection other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.Count != other.Count)
            {
                return false;
            }

            for (int i = 0; i < this.Count; i++)
            {
                BusinessProcessParticipantProxy value = this[i];
                BusinessProcessParticipantProxy otherValue = other[i];

                if (!value.Equals(otherValue))
                {
                    return false;
                }
            }

            return true;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Adds the items read to any already present rather than clearing first, so reading
            // twice doubles the list.
            this.AddRange(XmlUtility.ReadList<BusinessProcessParticipantProxy>(reader, XmlElementName, version, provider));
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            XmlUtility.WriteList<BusinessProcessParticipantProxy>(writer, this, XmlElementName, provider);
        }
    }
}
