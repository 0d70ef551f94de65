/*
 * Provides the shared LFSO81 implementation of a securable trustee, used as the base of the
 * domain, LDAP and group wrappers. Its properties read the name, SID, type and counts from the
 * backing trustee, and its methods read and write attributes and tags through it. The static
 * CreateTrustee factory chooses which concrete wrapper to build from the backing trustee's type,
 * which is how LFGroup81 wraps its members.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements

    using System.Collections;
    using System.Collections.Generic;

    #endregion Using Statements

    internal abstract class LFSecurableTrustee81 : LFObject, ILFSecurableTrustee
    {
        #region Constructors

        protected LFSecurableTrustee81(LFSO81Lib.ILFSecurableTrustee backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion Constructors

        #region Properties

        public int AttributeCount
        {
            get { return LFSO.AttributeCount; }
        }

        public string Name
        {
            get { return LFSO.Name; }
        }

        public string SID
        {
            get { return LFSO.SID; }
        }

        public bool IsUser
        {
            get { return LFSO.IsUser; }
        }

        public LFTrusteeType TrusteeType
        {
            // Enum81.GetTrusteeType converts the LFSO81 trustee type into the library-neutral
            // LFTrusteeType.
            get { return Enum81.GetTrusteeType(LFSO.TrusteeType); }
        }

        public bool ReadOnlyAccess
        {
            get { return LFSO.ReadOnlyAccess; }
        }

        public int TagCount
        {
            get { return LFSO.TagCount; }
        }

        /// <summary>
        /// Because this is an iterator, GetGroupNames runs only when enumeration starts and runs
        /// again for each new enumeration, not when the property is read.
        /// </summary>
        public IEnumerable<string> GroupNames
        {
            get
            {
                LFSO81Lib.ILFGroupNameCollection groupCollection = this.LFSO.GetGroupNames();
                foreach (string groupName in groupCollection)
                {
                    yield return groupName;
                }
            }
        }

        private LFSO81Lib.ILFSecurableTrustee LFSO
        {
            get { return (LFSO81Lib.ILFSecurableTrustee)this.BackingObject; }
        }

        #endregion Properties

        #region Methods

        public bool HasAttribute(string name)
        {
            return this.LFSO.get_HasAttribute(name);
        }

        public string GetAttribute(string name)
        {
            return this.LFSO.get_Attribute(name);
        }

        public void RemoveAttribute(string name)
        {
            this.LFSO.RemoveAttribute(name);
        }

        public void SetAttribute(string name, string value)
        {
            this.LFSO.set_Attribute(name, value);
        }

        /// <summary>
        /// Returns false with value set to string.Empty when the attribute is absent or when
        /// HasAttribute or GetAttribute throws; any exception is swallowed.
        /// </summary>
        public bool TryGetAttributeValue(string attributeName, out string value)
        {
            try
            {
                if (this.HasAttribute(attributeName))
                {
                    value = this.GetAttribute(attributeName);
                    return true;
                }
            }
            catch
            {
            }
            value = string.Empty;
            return false;
        }

        public void AddTag(LFTag tag)
        {
            // The tag must wrap an LFSO81Lib.LFTag, or the cast throws; RemoveTag has the same
            // requirement.
            LFSO81Lib.LFTag tag81 = (LFSO81Lib.LFTag)tag.BackingObject;
            this.LFSO.AddTag(tag81);
        }

        public void RemoveTag(LFTag tag)
        {
            LFSO81Lib.LFTag tag81 = (LFSO81Lib.LFTag)tag.BackingObject;
            this.LFSO.RemoveTag(tag81);
        }

        public LFTag GetTag(int index)
        {
            LFSO81Lib.LFTag tag81 = this.LFSO.get_Tag(index);
            return new LFTag81(tag81, this.Connection);
        }

        public void Update()
        {
            this.LFSO.Update();
        }

        /// <summary>
        /// Attribute indexes run from 1 to AttributeCount. Existing keys are overwritten, and other
        /// entries already in the dictionary are left in place. For example, with two attributes,
        /// get_AttributeName(1) and get_AttributeName(2) give the names, and each name's value is
        /// then written under that key.
        /// </summary>
        public void PopulateAttributeDictionary(IDictionary<string, string> attributes)
        {
            int attributeCount = this.AttributeCount;
            for (int i = 1; i <= attributeCount; ++i)
            {
                string attributeName = this.LFSO.get_AttributeName(i);
                attributes[attributeName] = this.LFSO.get_Attribute(attributeName);
            }
        }

        internal static ILFSecurableTrustee CreateTrustee(LFSO81Lib.ILFSecurableTrustee trustee, LFConnection connection)
        {
            // Domain and LDAP types map to their own wrappers. Local and any unlisted type become
            // LFUser81 when IsUser is true and LFGroup81 otherwise. Each cast to the chosen
            // interface throws if the object does not implement it.
            switch (trustee.TrusteeType)
            {
                case LFSO81Lib.Trustee_Type.Trustee_Domain:
                    return new LFDomainAccount81((LFSO81Lib.ILFDomainAccount)trustee, connection);
                case LFSO81Lib.Trustee_Type.Trustee_LDAP:
                    return new LFLDAPAccount81((LFSO81Lib.ILFLDAPAccount)trustee, connection);
                case LFSO81Lib.Trustee_Type.Trustee_LOCAL:
                default:
                    if (trustee.IsUser == true)
                        return new LFUser81((LFSO81Lib.ILFUser)trustee, connection);
                    else
                        return new LFGroup81((LFSO81Lib.ILFGroup)trustee, connection);
            }
        }

        #endregion Methods
    }
}
