/*
 * Wraps LFSO80Lib trustees behind ILFSecurableTrustee. LFSecurableTrustee80 holds the shared
 * forwarding for name, SID, trustee type, attributes, tags and group names, and each call reads or
 * writes the library object directly. CreateTrustee inspects a library trustee and picks the
 * concrete wrapper. Attribute and tag changes are passed to the library as they are made, and
 * Update is forwarded separately.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Holds all of the shared trustee behaviour, while subclasses supply only the library
    /// interface their constructor takes. CreateTrustee chooses which subclass to build.
    /// </summary>
    internal abstract class LFSecurableTrustee80 : LFObject, ILFSecurableTrustee
    {
        protected LFSecurableTrustee80(LFSO80Lib.ILFSecurableTrustee backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        public int AttributeCount
        {
            get
            {
                return LFSO.AttributeCount;
            }
        }

        public string Name
        {
            get
            {
                return LFSO.Name;
            }
        }

        public string SID
        {
            get
            {
                return LFSO.SID;
            }
        }

        public bool IsUser
        {
            get
            {
                return LFSO.IsUser;
            }
        }

        /// <summary>
        /// Each read maps the library's Trustee_Type through Enum80.GetTrusteeType.
        /// </summary>
        public LFTrusteeType TrusteeType
        {
            get
            {
                return Enum80.GetTrusteeType(LFSO.TrusteeType);
            }
        }

        public bool ReadOnlyAccess
        {
            get
            {
                return LFSO.ReadOnlyAccess;
            }
        }

        public int TagCount
        {
            get
            {
                return LFSO.TagCount;
            }
        }

        /// <summary>
        /// Because this is an iterator, GetGroupNames is called only when enumeration begins and
        /// again on every new enumeration. The result is cast to ILFGroupNameCollection, and each
        /// element is cast to string.
        /// </summary>
        public IEnumerable<string> GroupNames
        {
            get
            {
                LFSO80Lib.ILFGroupNameCollection names = (LFSO80Lib.ILFGroupNameCollection)LFSO.GetGroupNames();

                foreach (string name in names)
                {
                    yield return name;
                }
            }
        }

        private LFSO80Lib.ILFSecurableTrustee LFSO
        {
            get
            {
                return (LFSO80Lib.ILFSecurableTrustee)BackingObject;
            }
        }

        public bool HasAttribute(string name)
        {
            return LFSO.get_HasAttribute(name);
        }

        public string GetAttribute(string name)
        {
            return LFSO.get_Attribute(name);
        }

        public void RemoveAttribute(string name)
        {
            LFSO.RemoveAttribute(name);
        }

        public void SetAttribute(string name, string value)
        {
            LFSO.set_Attribute(name, value);
        }

        /// <summary>
        /// Returns false with value set to String.Empty both when the attribute is absent and when
        /// HasAttribute or GetAttribute throws, because every exception is caught and dropped.
        /// </summary>
        public bool TryGetAttributeValue(string attributeName, out string value)
        {
            try
            {
                if (HasAttribute(attributeName))
                {
                    value = GetAttribute(attributeName);
                    return true;
                }
            }
            catch { }

            value = String.Empty;
            return false;

        }

        /// <summary>
        /// The tag's BackingObject must implement LFSO80Lib.ILFTag, or the cast fails before the
        /// library is called. RemoveTag follows the same rule.
        /// </summary>
        public void AddTag(LFTag tag)
        {
            LFSO80Lib.ILFTag backingObject = (LFSO80Lib.ILFTag)tag.BackingObject;
            LFSO.AddTag(backingObject);
        }

        public void RemoveTag(LFTag tag)
        {
            LFSO80Lib.ILFTag backingObject = (LFSO80Lib.ILFTag)tag.BackingObject;
            LFSO.RemoveTag(backingObject);
        }

        /// <summary>
        /// index goes unchanged to get_Tag, and each call builds a new LFTag80.
        /// </summary>
        public LFTag GetTag(int index)
        {
            LFSO80Lib.ILFTag tag = (LFSO80Lib.ILFTag)LFSO.get_Tag(index);
            return new LFTag80(tag, Connection);
        }

        public void Update()
        {
            LFSO.Update();
        }

        /// <summary>
        /// Names are fetched by position from 1 up to AttributeCount, which is read once
        /// beforehand, so a count of 3 reads positions 1, 2 and 3. Each value is then looked up by
        /// name. Assigning through the indexer overwrites any entry already in the dictionary under
        /// the same key instead of throwing.
        /// </summary>
        public void PopulateAttributeDictionary(IDictionary<string, string> attributes)
        {
            int attributeCount = AttributeCount;
            for (int i = 1; i <= attributeCount; i++)
            {
                string name = LFSO.get_AttributeName(i);
                attributes[name] = LFSO.get_Attribute(name);
            }
        }

        /// <summary>
        /// Domain accounts are recognised by Trustee_Type.DOMAIN_ACCT. Any other type is split on
        /// IsUser into LFUser80 or LFGroup80, and each interface cast assumes the library object
        /// implements the matching interface.
        /// </summary>
        internal static ILFSecurableTrustee CreateTrustee(LFSO80Lib.ILFSecurableTrustee trustee, LFConnection connection)
        {
            switch (trustee.TrusteeType)
            {
                case LFSO80Lib.Trustee_Type.DOMAIN_ACCT:
                    return new LFDomainAccount80((LFSO80Lib.ILFDomainAccount)trustee, connection);
                default:
                    if (trustee.IsUser)
                    {
                        return new LFUser80((LFSO80Lib.ILFUser)trustee, connection);
                    }
                    else
                    {
                        return new LFGroup80((LFSO80Lib.ILFGroup)trustee, connection);
                    }
            }
        }
    }

    /// <summary>
    /// Adds nothing to the shared trustee behaviour apart from accepting an ILFDomainAccount, which
    /// the constructor casts to ILFSecurableTrustee for the base.
    /// </summary>
    internal class LFDomainAccount80 : LFSecurableTrustee80, ILFDomainAccount
    {
        public LFDomainAccount80(LFSO80Lib.ILFDomainAccount backingObject, LFConnection connection)
            : base((LFSO80Lib.ILFSecurableTrustee)backingObject, connection) { }

        private LFSO80Lib.ILFDomainAccount LFSO
        {
            get
            {
                return (LFSO80Lib.ILFDomainAccount)BackingObject;
            }
        }
    }
}
