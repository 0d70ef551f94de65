using System;
using System.Collections.Generic;
using Obnevio.Connection.Lfso;
using LFSO90Lib;
using Obnevio.Connection.Lfso.LFSO90;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// A Obnevio SDK version 9.0 and above implementation of a securable trustee object.
    /// </summary>
    internal abstract class LFSecurableTrustee90 : LFObject, ILFSecurableTrustee
    {
        #region Constructor/Dispose

        protected LFSecurableTrustee90(LFSO90Lib.ILFSecurableTrustee backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion // Constructor/Dispose

        #region Properties

        /// <summary>
        /// Indicates the number of attributes defined for the user, group, Domain Account, or LDAP Account.
        /// </summary>
        public int AttributeCount
        {
            get { return LFSO.AttributeCount; }
        }

        /// <summary>
        /// This property returns the name of the trustee, that is a group, user, Obnevio domain account, or an LDAP account.
        /// </summary>
        public string Name
        {
            get { return LFSO.Name; }
        }

        /// <summary>
        /// This property returns the security identifier (SID) of a group, user, a Obnevio domain account, or an LDAP account.
        /// </summary>
        public string SID
        {
            get { return LFSO.SID; }
        }

        /// <summary>
        /// This property returns whether the trustee is user.
        /// </summary>
        public bool IsUser
        {
            get { return LFSO.IsUser; }
        }

        /// <summary>
        /// This property returns the type of the user, group, Obnevio domain account, or LDAP account.
        /// </summary>
        public LFTrusteeType TrusteeType
        {
            // The COM trustee type is converted to the workflow enum through Enum90.
            get { return Enum90.GetTrusteeType(LFSO.TrusteeType); }
        }

        /// <summary>
        /// This returns the read only access flag of the user, group, Domain Account, or LDAP Account.
        /// </summary>
        public bool ReadOnlyAccess
        {
            get { return LFSO.ReadOnlyAccess; }
        }

        /// <summary>
        /// This property returns the number of tags defined for the user, group, Obnevio Domain Account, or LDAP Account.
        /// </summary>
        public int TagCount
        {
            get { return LFSO.TagCount; }
        }

        /// <summary>
        /// Any error while fetching group names is ignored and gives an empty sequence. Because
        /// this is an iterator, the fetch runs again on each enumeration.
        /// </summary>
        public IEnumerable<string> GroupNames
        {
            get
            {
                LFSO90Lib.ILFGroupNameCollection groupNames = null;
                try
                {
                    groupNames = this.LFSO.GetGroupNames();
                }
                catch (Exception e)
                {
                    Obnevio.ExceptionHandler.DiagnosticException(e);
                }

                if (groupNames != null)
                {
                    foreach (string name in groupNames)
                        yield return name;
                }
            }
        }

        /// <summary>
        /// The Obnevio COM API object that backs all functionality for this object
        /// </summary>
        private LFSO90Lib.ILFSecurableTrustee LFSO
        {
            get { return (LFSO90Lib.ILFSecurableTrustee)this.BackingObject; }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// This method indicates whether the trustee has an attribute.
        /// </summary>
		/// <param name="name">The name of the attribute.</param>
        public bool HasAttribute(string name)
        {
            return this.LFSO.get_HasAttribute(name);
        }

        /// <summary>
        /// This method gets the attribute value of a trustee (user, group, Domain Account, or LDAP Account) in a Obnevio repository.
        /// </summary>
        /// <param name="name">The name of the attribute whose value is being requested.</param>
        /// <returns>The attribute value that corresponds to the user defined attribute name passed in.
        ///  Note: If the name does not exist, a blank string is returned.</returns>
        public string GetAttribute(string name)
        {
            return this.LFSO.get_Attribute(name);
        }

        /// <summary>
        /// This method deletes an attibute.
        /// </summary>
		/// <param name="name">The name of the attribute to be deleted.</param>
        public void RemoveAttribute(string name)
        {
            this.LFSO.RemoveAttribute(name);
        }

        /// <summary>
        /// This methods sets the attribute (user, group, Domain Account, or LDAP Account) value in a Obnevio repository.
        /// </summary>
        /// <param name="name">The name of the attribute to be set. If the attribute name is empty "" or if it does not exist, 
        /// a exception is thrown.</param>
        /// <param name="value">The value of the attribute or trustee name to modify for the user, group, Domain Account, or LDAP Account.</param>
        public void SetAttribute(string name, string value)
        {
            this.LFSO.set_Attribute(name, value);
        }

        /// <summary>
        /// Returns false with an empty string both when the attribute is missing and when the
        /// lookup throws, so callers cannot tell the two cases apart.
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
                // Ignore if unable to obtain attribute
            }
            value = string.Empty;
            return false;
        }

        /// <summary>
        /// This method adds the tag to the trustee.
        /// </summary>
        /// <param name="tag">The tag to be added to the group member.</param>
        public void AddTag(LFTag tag)
        {
            // The tag must be backed by a COM LFTag, or the cast throws before the trustee is
            // changed.
            LFSO90Lib.LFTag lfsoTag = (LFSO90Lib.LFTag)tag.BackingObject;
            LFSO.AddTag(lfsoTag);
        }

        /// <summary>
        /// This method removes the tag from the trustee.
        /// </summary>
        /// <param name="tag">The tag to be removed from the group member.</param>
        public void RemoveTag(LFTag tag)
        {
            LFSO90Lib.LFTag lfsoTag = (LFSO90Lib.LFTag)tag.BackingObject;
            LFSO.RemoveTag(lfsoTag);
        }

        /// <summary>
        /// This method gets the trustee tag based on a tag index.
        /// </summary>
        /// <param name="index">The index of the tag to be retrieved. The order of the tags is based on index.</param>
        /// <returns>The tag of a trustee.</returns>
        public LFTag GetTag(int index)
        {
            // The index goes straight to the COM getter, and its base is whatever the COM API
            // uses; a new wrapper is made on every call.
            LFSO90Lib.LFTag lfTag = LFSO.get_Tag(index);
            return new LFTag90(lfTag, this.Connection);
        }

        /// <summary>
        /// This method updates the object.
        /// </summary>
        public void Update()
        {
            LFSO.Update();
        }

        /// <summary>
        /// Returns the strongly-typed ILFSecurableTrustee object that corresponds to the backing C# object of type Trustee.
        /// </summary>
        internal static ILFSecurableTrustee CreateTrustee(LFSO90Lib.ILFSecurableTrustee trustee, LFConnection connection)
        {
            // Domain and LDAP accounts are chosen by trustee type. Every other type, including
            // unknown future values, falls back to user or group based on IsUser.
            switch (trustee.TrusteeType)
            {
                case LFSO90Lib.Trustee_Type.DomainAccount:
                    return new LFDomainAccount90((LFSO90Lib.ILFDomainAccount)trustee, connection);
                case LFSO90Lib.Trustee_Type.LDAPAccount:
                    return new LFLDAPAccount90((LFSO90Lib.ILFLDAPAccount)trustee, connection);
                case LFSO90Lib.Trustee_Type.ObnevioSecurity:
                default:
                    if (trustee.IsUser)
                        return new LFUser90((LFSO90Lib.ILFUser)trustee, connection);
                    else
                        return new LFGroup90((LFSO90Lib.ILFGroup)trustee, connection);
            }
        }

        /// <summary>
        /// Populate an attribute dictionary with all of the existing attributes of a Obnevio trustee.
        /// </summary>
        /// <param name="attributes">The dictionary that receives the attribute names and values.</param>
        public void PopulateAttributeDictionary(IDictionary<string, string> attributes)
        {
            int count = this.AttributeCount;
            // Attribute names are indexed from 1 through AttributeCount here. An existing key in
            // the dictionary is overwritten, not duplicated, and an empty trustee leaves the
            // dictionary unchanged.
            for (int i = 1; i <= count; i++)
            {
                string name = this.LFSO.get_AttributeName(i);
                attributes[name] = this.LFSO.get_Attribute(name);
            }
        }
        #endregion // Methods
    }
}
