/*
 * Provides the shared base for the LFSO83Lib trustee wrappers, exposing a trustee's name, SID,
 * type, attributes, tags and group names by forwarding each call to the wrapped object.
 * CreateTrustee picks the concrete wrapper class for a raw trustee. Attributes can be read in a
 * throwing form (GetAttribute) or a non-throwing form (TryGetAttributeValue), and
 * PopulateAttributeDictionary copies every attribute into a caller's dictionary. Update is
 * forwarded separately from the attribute and tag setters, so the caller decides when to call it.
 */
using System;
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal abstract class LFSecurableTrustee83 : LFObject, ILFSecurableTrustee
    {
        protected LFSecurableTrustee83(LFSO83Lib.ILFSecurableTrustee backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        #region ILFSecurableTrustee Members

        public int AttributeCount => LFSO.AttributeCount;

        public string Name => LFSO.Name;

        public string SID => LFSO.SID;

        public bool IsUser => LFSO.IsUser;

        public LFTrusteeType TrusteeType => Enum83.GetTrusteeType(LFSO.TrusteeType);

        public bool ReadOnlyAccess => LFSO.ReadOnlyAccess;

        public int TagCount => LFSO.TagCount;

        public IEnumerable<string> GroupNames
        {
            // Because this is an iterator, nothing runs until the caller starts enumerating, and
            // each new enumeration calls GetGroupNames again.
            get
            {
                LFSO83Lib.ILFGroupNameCollection groupNames = null;
                // Only fetching the collection is guarded. A failure there is reported through
                // ExceptionHandler.DiagnosticException and the sequence ends empty, while errors
                // raised during enumeration still propagate.
                try
                {
                    groupNames = LFSO.GetGroupNames();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DiagnosticException(ex);
                }

                if (groupNames != null)
                {
                    foreach (string groupName in groupNames)
                    {
                        yield return groupName;
                    }
                }
            }
        }

        private LFSO83Lib.ILFSecurableTrustee LFSO
        {
            get { return (LFSO83Lib.ILFSecurableTrustee)BackingObject; }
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
        /// Any exception from the existence check or the read is swallowed. The method then returns
        /// false with value set to string.Empty, which is the same result as for a missing
        /// attribute.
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
            catch
            {
            }
            
            value = string.Empty;
            return false;
        }

        public void AddTag(LFTag tag)
        {
            // The tag must wrap an LFSO83Lib.LFTag; a tag from another implementation fails this
            // cast with InvalidCastException, and RemoveTag has the same rule.
            LFSO83Lib.LFTag lfso83Tag = (LFSO83Lib.LFTag)tag.BackingObject;
            LFSO.AddTag(lfso83Tag);
        }
        public void RemoveTag(LFTag tag)
        {
            LFSO83Lib.LFTag lfso83Tag = (LFSO83Lib.LFTag)tag.BackingObject;
            LFSO.RemoveTag(lfso83Tag);
        }
        public LFTag GetTag(int index)
        {
            LFSO83Lib.LFTag tag = LFSO.get_Tag(index);
            return new LFTag83(tag, this.Connection);
        }

        public void Update()
        {
            LFSO.Update();
        }

        internal static ILFSecurableTrustee CreateTrustee(LFSO83Lib.ILFSecurableTrustee trustee, LFConnection connection)
        {
            // AD and LDAP trustees get their account wrappers. Internal trustees and any
            // unrecognized type fall through to the IsUser check, which chooses LFUser83 or
            // LFGroup83; for example, an unknown type with IsUser false yields an LFGroup83.
            switch (trustee.TrusteeType)
            {
                case LFSO83Lib.Trustee_Type.TRUSTEE_TYPE_AD:
                    return new LFDomainAccount83((LFSO83Lib.ILFDomainAccount)trustee, connection);

                case LFSO83Lib.Trustee_Type.TRUSTEE_TYPE_LDAP:
                    return new LFLDAPAccount83((LFSO83Lib.ILFLDAPAccount)trustee, connection);
                
                case LFSO83Lib.Trustee_Type.TRUSTEE_TYPE_INTERNAL:
                default:
                    if (trustee.IsUser == true)
                        return new LFUser83((LFSO83Lib.ILFUser)trustee, connection);
                    else
                        return new LFGroup83((LFSO83Lib.ILFGroup)trustee, connection);
            }
        }

        public void PopulateAttributeDictionary(IDictionary<string, string> attributes)
        {
            int attributeCount = this.AttributeCount;
            // Attribute names are read by 1-based index, from 1 to AttributeCount inclusive, so a
            // count of 3 reads indices 1, 2 and 3. Existing dictionary entries with the same name
            // are overwritten, and a count of 0 leaves the dictionary unchanged.
            for (int i = 1; i <= attributeCount; i++)
            {
                string attributeName = LFSO.get_AttributeName(i);
                attributes[attributeName] = LFSO.get_Attribute(attributeName);
            }
        }
        #endregion
    }
}
