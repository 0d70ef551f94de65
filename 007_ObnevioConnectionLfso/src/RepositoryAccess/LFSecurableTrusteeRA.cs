using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// This class contains shared implementation for LFGroupRA, LFUserRA and LFSecurableTrustee.
    /// </summary>
    internal class LFSecurableTrusteeRA : LFObject, ILFSecurableTrustee
    {
        /// <summary>
        /// Filled on first use of Attributes and kept afterwards, so attribute edits accumulate
        /// here until Update saves the trustee.
        /// </summary>
        private TrusteeAttributeCollection attributes;

        /// <summary>
        /// Creates a trustee wrapper instance for an account.
        /// </summary>
        protected LFSecurableTrusteeRA(TrusteeInfo trusteeInfo, LFConnection connection) : base(trusteeInfo, connection) { }

        protected LFSecurableTrusteeRA(AccountInfo accountInfo, LFConnection connection) : this(accountInfo.GetTrusteeInfo(), connection) { }

        #region Interface Implementation

        /// <summary>
        /// Returns the count of the number of attributes assigned to this trustee.
        /// </summary>
        public int AttributeCount
        {
            get
            {
                // This fetches a fresh collection each time rather than using the cached one, so
                // the count does not include unsaved SetAttribute or RemoveAttribute calls.
                return this.Info.GetAttributes().Count;
            }
        }

        /// <summary>
        /// Returns the name of the trustee.
        /// </summary>
        public string Name
        {
            get
            {
                // Each read builds a new account reference from the SID with the current session,
                // so the name reflects the repository at the time of the call.
                AccountReference acct = new AccountReference(this.Info.Sid, this.GetSession());
                return acct.AccountName;
            }
        }

        /// <summary>
        /// Returns the SID of the trustee.
        /// </summary>
        public string SID
        {
            get
            {
                return this.Info.Sid.ToString();
            }
        }

        /// <summary>
        /// Indicates whether this Trustee represents a user.
        /// </summary>
        public bool IsUser
        {
            get
            {
                // User-ness comes from the account lookup, not from TrusteeType, so it is resolved
                // again on every read.
                AccountReference acct = new AccountReference(this.Info.Sid, this.GetSession());
                return acct.IsUser;
            }
        }

        /// <summary>
        /// Returns the LFTrusteeType of the trustee.
        /// </summary>
        public LFTrusteeType TrusteeType
        {
            get
            {
                return this.Info.TrusteeType.GetTrusteeType();
            }
        }

        /// <summary>
        /// Determines whether access to the repository is granted based solely on
        /// the membership of this user in a Windows group.
        /// </summary>
        public bool ReadOnlyAccess
        {
            get
            {
                return this.Info.ReadOnlyAccess;
            }
        }

        /// <summary>
        /// Returns a list of the names of the groups that this trustee is a member of.
        /// </summary>
        public IEnumerable<string> GroupNames
        {
            // Always an empty list; membership is not looked up here.
            get { return new List<string>(); }
        }

        /// <summary>
        /// This property returns the TrusteeInfo for the RA trustee object.
        /// </summary>
        protected TrusteeInfo Info
        {
            get { return (TrusteeInfo)this.BackingObject; }
        }

        /// <summary>
        /// This property returns an Attribute Collection based on the Info object.
        /// </summary>
        protected TrusteeAttributeCollection Attributes
        {
            get
            {
                // The first access loads the collection; later edits go into this instance, so the
                // cached copy must be kept for Update to see them.
                if (this.attributes == null)
                {
                    this.attributes = this.Info.GetAttributes();
                }

                return this.attributes;
            }
        }

        /// <summary>
        /// Determines whether the Trustee has the specified XML attribute.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <returns>True if the attribute is set for this trustee, false if it is not set.</returns>
        public bool HasAttribute(string name)
        {
            return this.Attributes.ContainsKey(name);
        }

        /// <summary>
        /// Returns the value of the attribute.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <returns>The attribute value.</returns>
        public string GetAttribute(string name)
        {
            string val = null;
            // A missing name leaves val null, so callers get null rather than an exception.
            this.Attributes.TryGetValue(name, out val);

            return val;
        }

        /// <summary>
        /// Removes the attribute from this object.  If the attribute was not set, this method does nothing.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        public void RemoveAttribute(string name)
        {
            this.Attributes.Remove(name);
            return;
        }

        /// <summary>
        /// Sets or adds a new attribute with the specified value to this object.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value.</param>
        public void SetAttribute(string name, string value)
        {
            this.Attributes[name] = value;
        }

        /// <summary>
        /// Gets the value of the specified attribute.
        /// </summary>
        /// <param name="attributeName">The name of the desired attribute.</param>
        /// <param name="value">The value of the specified attribute, or an empty string if none exists.</param>
        /// <returns>True if the attribute value exists; false otherwise.</returns>
        public bool TryGetAttributeValue(string attributeName, out string value)
        {
            return this.Attributes.TryGetValue(attributeName, out value);
        }

        /// <summary>
        /// Adds a metadata tag to this trustee.
        /// </summary>
        /// <param name="tag">The new metadata tag.</param>
        public void AddTag(LFTag tag)
        {
            this.Info.AssignTag((TagInfo)tag.BackingObject);
        }

        /// <summary>
        /// Removes a tag from this trustee.
        /// </summary>
        /// <param name="tag">The metadata tag to remove.</param>
        public void RemoveTag(LFTag tag)
        {
            this.Info.UnassignTag((TagInfo)tag.BackingObject);
        }

        /// <summary>
        /// Returns the metadata tag for a specified index.
        /// </summary>
        /// <param name="index">The index of the metadata tag to retrieve.</param>
        /// <returns>An LFTag representing the tag of the specified index.</returns>
        public LFTag GetTag(int index)
        {
            // The caller's index is 1-based, so index 1 maps to Tags[0]; an index of 0 or beyond
            // the count fails in the Tags indexer.
            return new LFTagRA(Tag.GetInfo(this.Info.Tags[index-1].TagId, this.GetSession()), this.Connection);
        }

        /// <summary>
        /// Updates changes in the trustee.
        /// </summary>
        public virtual void Update()
        {
            // Writes the cached attribute edits, if the attributes were loaded, into the trustee
            // info, then saves it.
            if (this.attributes != null)
            {
                this.Info.SetAttributes(this.attributes);
            }
            this.Info.Save();
        }

        #endregion


        /// <summary>
        /// Picks the wrapper by trustee type; groups and Windows users need their account info
        /// looked up by SID first, and any unlisted type gets the plain base wrapper.
        /// </summary>
        internal static ILFSecurableTrustee CreateTrustee(AccountInfo info, LFConnection connection)
        {
            return CreateTrustee(info.GetTrusteeInfo(), connection);
        }

        internal static ILFSecurableTrustee CreateTrustee(TrusteeInfo info, LFConnection connection)
        {
            switch (info.TrusteeType)
            {
                case Obnevio.RepositoryAccess.TrusteeType.Group:
                    // The "as" cast gives null if the account lookup does not return a GroupInfo,
                    // and that null is passed on to the wrapper.
                    return new LFGroupRA(Account.GetInfo(info.Sid, connection.GetSession()) as GroupInfo, info, connection);

                case Obnevio.RepositoryAccess.TrusteeType.WindowsUser:
                    return new LFUserRA(Account.GetInfo(info.Sid, connection.GetSession()) as UserInfo, info, connection);
                case Obnevio.RepositoryAccess.TrusteeType.Ldap:
                    return new LFLDAPAccountRA(info, connection);
                case Obnevio.RepositoryAccess.TrusteeType.WindowsDomain:
                    return new LFDomainAccountRA(info, connection);
                default:
                    return new LFSecurableTrusteeRA(info, connection);
            }
        }

        /// <summary>
        /// Copies into the caller's dictionary, overwriting keys that already exist and leaving
        /// other keys untouched.
        /// </summary>
        public void PopulateAttributeDictionary(IDictionary<string, string> attributes)
        {
            foreach (var attr in this.Attributes)
            {
                attributes[attr.Key] = attr.Value;
            }
        }
    }
}
