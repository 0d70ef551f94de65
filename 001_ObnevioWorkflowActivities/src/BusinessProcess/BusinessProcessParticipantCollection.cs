/*
 * Ordered list of BusinessProcessParticipant items with a deep Clone, order-sensitive Equals, and
 * XML read and write through XmlUtility under a Participants element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    public class BusinessProcessParticipantCollection : List<BusinessProcessParticipant>, ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Participants";

        public BusinessProcessParticipantCollection Clone()
        {
            BusinessProcessParticipantCollection newCollection = new BusinessProcessParticipantCollection();
            foreach (BusinessProcessParticipant participant in this)
            {
                // Each item is cloned, so editing a participant in the copy leaves the original
                // list untouched.
                newCollection.Add(participant.Clone());
            }

            return newCollection;
        }

        /// <summary>
        /// Null or a different count gives false, then items are compared pairwise by index, so [A,
        /// B] and [B, A] are unequal.
        /// </summary>
        public bool Equals(BusinessProcessParticipantCollection other)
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
                BusinessProcessParticipant value = this[i];
                BusinessProcessParticipant otherValue = other[i];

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
            // Adds to any items already present rather than replacing them, so reading into a
            // filled collection keeps the old entries.
            this.AddRange(XmlUtility.ReadList<BusinessProcessParticipant>(reader, XmlElementName, version, provider));
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            XmlUtility.WriteList<BusinessProcessParticipant>(writer, this, XmlElementName, provider);
        }
    }
}
