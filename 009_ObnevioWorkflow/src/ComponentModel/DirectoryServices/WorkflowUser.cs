using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    /// <summary>
    /// Workflow User information
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class WorkflowUser
    {
        #region >> Variables <<

        /// <summary>
        /// The backing fields are plain; no setter validates or normalizes its value.
        /// </summary>
        private string id;
        private string displayName;
        private string accountName;
        private string email;
        private bool isGroup;
        private string qualifiedName;
        private string userFolder;
        private List<WorkflowUserProxy> groups;
        private List<WorkflowUserProxy> groupMembers;
        private List<WorkflowUserProxy> managers;
        /// <summary>
        /// Created lazily by AddlProperties; GetProperty reads this field directly so a lookup
        /// never allocates it.
        /// </summary>
        Dictionary<WorkflowUserProperty, string> propertyValues;
        /// <summary>
        /// Created eagerly and never replaced, because OtherProperties has no setter.
        /// </summary>
        Dictionary<String, String> otherPropertyValues = new Dictionary<string, string>();
      
        #endregion

        #region << Public Methods >>

        /// <summary>
        /// Returns the user ID for the user.
        /// </summary>
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Returns the display name for the user.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set { this.displayName = value; }
        }

        /// <summary>
        /// Returns the activedirectory account name for the user
        /// </summary>
        public string AccountName
        {
            get { return accountName; }
            set { accountName = value; }
        }

        /// <summary>
        /// email property
        /// </summary>
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// flag to determine whether a user is a group 
        /// </summary>
        public bool IsGroup
        {
            get { return isGroup; }
            set { this.isGroup = value; }
        }

        /// <summary>
        /// Gets or Sets the QualifiedName
        /// </summary>
        public string QualifiedName
        {
            get { return qualifiedName; }
            set { qualifiedName = value; }
        }

        /// <summary>
        /// Gets or sets the working folder
        /// </summary>
        public string WorkingFolder
        {
            get { return userFolder; }
            set { userFolder = value; }
        }

        /// <summary>
        /// The user managers
        /// </summary>
        public List<WorkflowUserProxy> Managers
        {
            get
            {
                // Created on first read, so the getter never returns null unless a caller assigns
                // null through the setter.
                if (this.managers == null)
                {
                    managers = new List<WorkflowUserProxy  >();
                }
                return managers;
            }
            // Assigning null is allowed; the next read replaces it with a new empty list.
            set
            {
                managers = value;
            }
        }

        /// <summary>
        /// The users groups
        /// </summary>
        public List<WorkflowUserProxy> Groups
        {
            get
            {
                if (this.groups == null)
                {
                    groups = new List<WorkflowUserProxy>();
                }
                return groups;
            }
            set
            {
                groups = value;
            }
        }

        /// <summary>
        /// The members of the group
        /// </summary>
        public List<WorkflowUserProxy> GroupMembers
        {
            get
            {
                if (this.groupMembers == null)
                {
                    groupMembers = new List<WorkflowUserProxy>();
                }
                return groupMembers;
            }
            set
            {
                groupMembers = value;
            }
        }

        /// <summary>
        /// The extended user properties
        /// </summary>
        public Dictionary<WorkflowUserProperty, string> AddlProperties
        {
            // Created on first read, like the list properties, so callers can add entries without
            // a null check.
            get
            {
                if (propertyValues == null)
                {
                    propertyValues = new Dictionary<WorkflowUserProperty,string>();
                }
                return propertyValues;
            }
            set
            {
                propertyValues = value;
            }
        }

        /// <summary>
        /// Returns a dictionary of all other properties that are not added to WorkflowUser.
        /// </summary>
        public Dictionary<string, string> OtherProperties
        {
            get { return otherPropertyValues; }
        }

        /// <summary>
        /// Returns the string representation of the workflow user's value for the property name passed in.
        /// </summary>
        /// <param name="propertyName"></param>
        public string GetProperty(string propertyName)
        {
            // When no additional property was ever set, this returns null without creating the
            // dictionary.
            if (propertyValues != null)
            {
                foreach (KeyValuePair<WorkflowUserProperty, string> keypair in propertyValues)
                {
                    // The match is on WorkflowUserProperty.Name and ignores case, so "email" and
                    // "EMAIL" find the same entry; when several names match, whichever the
                    // dictionary enumerates first wins.
                    if (string.Equals(keypair.Key.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return keypair.Value;
                    }
                }
            }
            
            // Null means no matching property; a matching property can also hold a null value, and
            // the two cases look the same here.
            return null;
        }

        /// <summary>
        /// Returns the display name or, if not set, the account name.
        /// </summary>
        public override string ToString()
        {
            // An empty display name falls back to the account name, which may itself be null.
            if (string.IsNullOrEmpty(displayName)) return accountName;
            return displayName;
        }

        #endregion
    }
}
