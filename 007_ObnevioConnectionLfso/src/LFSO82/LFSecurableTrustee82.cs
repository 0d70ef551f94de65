/*
 * Provides the shared LFSO82 implementation of ILFSecurableTrustee behind the user, group, domain
 * and LDAP wrappers. Identity properties, attributes, tags and group names are read or changed
 * through the wrapped COM trustee. CreateTrustee is the factory: it inspects the COM object's
 * TrusteeType and IsUser to pick the concrete wrapper. Attribute and tag changes pass straight to
 * the COM object, and Update is exposed as a separate call.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal abstract class LFSecurableTrustee82 : LFObject, ILFSecurableTrustee
    {
        #region Constructors

        protected LFSecurableTrustee82(LFSO82Lib.ILFSecurableTrustee backingObject, LFConnection connection) : base(backingObject, connection) { }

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
            get { return Enum82.GetTrusteeType(LFSO.TrusteeType); }
        }

        public bool ReadOnlyAccess
        {
            get { return LFSO.ReadOnlyAccess; }
        }

        public int TagCount
        {
            get { return LFSO.TagCount; }
        }

        public IEnumerable<string> GroupNames
        {
            get
            {
                // Any exception from GetGroupNames is passed to
                // ExceptionHandler.DiagnosticException and not rethrown, which leaves groups null
                // so the sequence is simply empty. Because this is an iterator, the COM call and
                // any error happen only when enumeration starts, not when the property is read.
                LFSO82Lib.ILFGroupNameCollection groups = null;
                try
                {
                    groups = (LFSO82Lib.ILFGroupNameCollection)LFSO.GetGroupNames();
                }
                catch (System.Exception e)
                {
                    Obnevio.ExceptionHandler.DiagnosticException(e);
                }
                if (groups != null)
                {
                    foreach (var g in groups)
                    {
                        yield return (string)g;
                    }
                }
            }
        }

        private LFSO82Lib.ILFSecurableTrustee LFSO
        {
            get { return (LFSO82Lib.ILFSecurableTrustee)BackingObject; }
        }

        #endregion Properties

        #region Methods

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

        public bool TryGetAttributeValue(string attributeName, out string value)
        {
            // Swallows any exception from HasAttribute or GetAttribute, so a failed lookup looks
            // the same as a missing attribute: the method returns false and sets value to
            // String.Empty.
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
            value = String.Empty;
            return false;
        }

        public void AddTag(LFTag tag)
        {
            // The tag must be backed by an LFSO82 LFTag; any other backing object makes this cast
            // throw InvalidCastException.
            LFSO82Lib.LFTag tempSO = (LFSO82Lib.LFTag)tag.BackingObject;
            LFSO.AddTag(tempSO);
        }

        public void RemoveTag(LFTag tag)
        {
            LFSO82Lib.LFTag tempSO = (LFSO82Lib.LFTag)tag.BackingObject;
            LFSO.RemoveTag(tempSO);
        }

        public LFTag GetTag(int index)
        {
            LFSO82Lib.LFTag lfso = LFSO.get_Tag(index);
            return new LFTag82(lfso, Connection);
        }

        public void Update()
        {
            LFSO.Update();
        }

        public void PopulateAttributeDictionary(IDictionary<string, string> attributes)
        {
            // Attribute indices here run from 1 to AttributeCount inclusive, and AttributeCount is
            // re-read from COM on every loop test. Existing keys in the dictionary are
            // overwritten. For example, with three attributes the names at indices 1, 2 and 3 are
            // fetched, and each value is looked up by its name.
            for (int i = 1; i <= AttributeCount; i++)
            {
                string key = LFSO.get_AttributeName(i);
                attributes[key] = LFSO.get_Attribute(key);
            }
        }

        internal static ILFSecurableTrustee CreateTrustee(LFSO82Lib.ILFSecurableTrustee trustee, LFConnection connection)
        {
            // Trustee_LF and any unrecognised type fall through to the LF branch, where IsUser
            // chooses between LFUser82 and LFGroup82.
            switch (trustee.TrusteeType)
            {
                case LFSO82Lib.Trustee_Type.Trustee_AD:
                    return new LFDomainAccount82((LFSO82Lib.ILFDomainAccount)trustee, connection);
                case LFSO82Lib.Trustee_Type.Trustee_LDAP:
                    return new LFLDAPAccount82((LFSO82Lib.ILFLDAPAccount)trustee, connection);
                case LFSO82Lib.Trustee_Type.Trustee_LF:
                default:
                    if (trustee.IsUser)
                    {
                        return new LFUser82((LFSO82Lib.ILFUser)trustee, connection);
                    }
                    return new LFGroup82((LFSO82Lib.ILFGroup)trustee, connection);
            }
        }

        #endregion Methods
    }
}
