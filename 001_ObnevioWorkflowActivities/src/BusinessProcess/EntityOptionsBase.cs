/*
 * Holds the shared part of entity option objects: an optional journal message for associated
 * entries, plus helpers that subclasses use to serialize, compare and clone themselves. Each
 * optional value is written as an element with an On flag attribute and the value as text. It is
 * read back only when the reader is on that element, so overrides call the base hook first and
 * must write elements in the same order they read them. Associated entries are binding proxies
 * stored under an Entries element, and null entries are written and read like any other.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Options to create an entity.
    /// </summary>
    [PrimitiveSerializable]
    [Serializable]
    public abstract class EntityOptionsBase
    {
        /// <summary>
        /// The base XML element name for the associated entries.
        /// </summary>
        public const string XmlElementEntries = "Entries";
        /// <summary>
        /// The base XML element name for the journal message.
        /// </summary>
        public const string XmlElementEntryJournalMessage = "EntryJournalMessage";

        /// <summary>
        /// The journal message to add to each associated entry.
        /// </summary>
        private string associatedEntryJournalMessage = string.Empty;

        /// <summary>
        /// Whether the associated entry journal messages property has been set.
        /// </summary>
        private bool setAssociatedEntryJournalMessages;

        /// <summary>
        /// Constructor.
        /// </summary>
        public EntityOptionsBase()
        { }

        /// <summary>
        /// Constructor for proper cloning
        /// </summary>
        /// <param name="options">The Entity Options Base option to clone</param>
        public EntityOptionsBase(EntityOptionsBase options)
        {
            // Copies the journal message and its set flag; subclass copy constructors chain here
            // and then copy their own fields.
            associatedEntryJournalMessage = options.associatedEntryJournalMessage;
            setAssociatedEntryJournalMessages = options.setAssociatedEntryJournalMessages;
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy of the runtime type, so reference fields such as
        /// entry collections are shared until an override replaces them.
        /// </summary>
        protected virtual EntityOptionsBase BaseClone()
        {
            return (EntityOptionsBase) MemberwiseClone();
        }

        /// <summary>
        /// Messages are compared by ordinal string match, with two nulls counting as equal; other
        /// is dereferenced, so it must not be null.
        /// </summary>
        protected virtual bool BaseEquals(EntityOptionsBase other)
        {
            return string.Equals(associatedEntryJournalMessage, other.associatedEntryJournalMessage) &&
                   setAssociatedEntryJournalMessages == other.setAssociatedEntryJournalMessages;
        }

        /// <summary>
        /// Empty hook; overrides read attributes here while the reader is still on the start
        /// element, before it is consumed.
        /// </summary>
        protected virtual void BaseReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {
        }

        /// <summary>
        /// Reads the XML format of this object.
        /// </summary>
        protected virtual void BaseReadXmlElements(XmlReader reader,
            Version version, IServiceProvider provider)
        {
            // If the next element is not EntryJournalMessage, the flag becomes false and the
            // message becomes null rather than the initial empty string.
            ReadOptionalProperty(reader, version, provider, XmlElementEntryJournalMessage,
                out setAssociatedEntryJournalMessages,
                out associatedEntryJournalMessage);
        }
        protected virtual void BaseWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {

        }

        /// <summary>
        /// Writes the object as an XML.
        /// </summary>
        protected virtual void BaseWriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The element is written even when the flag is false, so a reader always finds it in
            // this position.
            WriteOptionalProperty(writer, provider, XmlElementEntryJournalMessage,
                setAssociatedEntryJournalMessages, associatedEntryJournalMessage);
        }

        /// <summary>
        /// Null-aware comparison that depends on order: two nulls are equal and one null is not.
        /// Otherwise the counts and the items at each index must match, so [a, b] and [b, a]
        /// differ.
        /// </summary>
        internal static bool AreBindingCollectionsEqual(
            ActivityBindingProxyCollection source, ActivityBindingProxyCollection target)
        {
            if (source == null && target == null)
            {
                return true;
            }
            else if (source == null ^ target == null)
            {
                return false;
            }
            else
            {
                if (source.Count != target.Count)
                {
                    return false;
                }
                else
                {
                    for (int index = 0; index < source.Count; index++)
                    {
                        if (!ActivityBindingProxy.Equals(source[index], target[index]))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        protected virtual void WriteOptionalProperty(XmlWriter writer, IServiceProvider provider,
           string elementName,
           bool canBeSet,
           string value)
        {
            writer.WriteStartElement(elementName);
            // The flag goes into the On attribute and the value into the element text, which is
            // the shape ReadOptionalProperty expects.
            XmlUtility.WriteAttributeString(writer, "On", canBeSet);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }

        protected virtual void ReadOptionalProperty(XmlReader reader, Version version, IServiceProvider provider,
            string elementName,
            out bool canBeSet,
            out string value)
        {
            // Only the element name is checked. A match is consumed whole, while a miss leaves the
            // reader in place so the next read can try the same node.
            if (reader.Name == elementName)
            {
                canBeSet = XmlUtility.GetAttributeAsBoolean(reader, "On", false);
                value = reader.ReadElementContentAsString();
            }
            else
            {
                canBeSet = false;
                value = null;
            }
        }

        /// <summary>
        /// Compares contents of both lists to see if they are equal.
        /// </summary>
        protected bool AreListsEqual(List<string> source, List<string> target)
        {
            // Follows the same null, count and per-index rules as AreBindingCollectionsEqual,
            // using ordinal string equality.
            if (source == null && target == null)
                return true;

            if (source == null ^ target == null)
                return false;

            if (source.Count != target.Count)
                return false;

            for (int index = 0; index < source.Count; index++)
            {
                if (!string.Equals(source[index], target[index]))
                    return false;
            }

            return true;
        }

        protected virtual ActivityBindingProxyCollection ReadAssociatedEntries(XmlReader reader,
            System.Version version, IServiceProvider provider)
        {
            // Stays null when the reader is not on Entries; a self-closing Entries element yields
            // an empty collection.
            ActivityBindingProxyCollection associateEntries = null;

            if (reader.Name == XmlElementEntries)
            {
                associateEntries = new ActivityBindingProxyCollection();

                // IsEmptyElement must be captured before Read moves the reader off the start tag.
                bool isEmptyElement = reader.IsEmptyElement;

                reader.Read();

                if (!isEmptyElement)
                {
                    // The body runs before the test, so entries are read until the reader reaches
                    // the Entries end tag or runs out of nodes.
                    do
                    {
                        ActivityBindingProxy entry = XmlUtility.ReadNullableObject<ActivityBindingProxy>
                            (reader, version, provider, "BindingPath");
                        associateEntries.Add(entry);
                    } while (reader.Name != XmlElementEntries && reader.NodeType != XmlNodeType.None);

                    // Consumes the Entries end tag so the caller continues after it.
                    reader.ReadEndElement();
                }
            }

            return associateEntries;
        }

        protected virtual void WriteAssociatedEntries(XmlWriter writer, IServiceProvider provider,
             ActivityBindingProxyCollection associatedEntries)
        {
            // A null collection writes nothing and reads back as null. An empty one writes an
            // empty Entries element and reads back as an empty collection.
            if (associatedEntries != null)
            {
                writer.WriteStartElement(XmlElementEntries);
                foreach (ActivityBindingProxy proxy in associatedEntries)
                {
                    // Null items are written too; in IsBoundTo a null entry stands for the root
                    // activity's starting entry.
                    XmlUtility.WriteNullableObject(writer, provider, proxy, "BindingPath");
                }
                writer.WriteEndElement();
            }
        }

    }
}
