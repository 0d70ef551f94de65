namespace Obnevio.Workflow.BusinessProcess.Security
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// SecurityPolicyItem
    /// </summary>
    [ComVisible(false)]
    public class SecurityPolicyItem
    {
        #region Public constants

        /// <summary>
        /// xml element name
        /// </summary>
        public const string XmlElementName = "SecurityPolicyItem";

        /// <summary>
        /// access rights
        /// </summary>
        public const string XmlElementRights = "AccessRights";

        /// <summary>
        /// display name
        /// </summary>
        public const string XmlAttributeDisplay = "Display";

        /// <summary>
        /// identifier
        /// </summary>
        public const string XmlAttributeIdentifier = "Identifier";

        /// <summary>
        /// item type
        /// </summary>
        public const string XmlAttributeItemType = "ItemType";

        /// <summary>
        /// EntryAccessRights
        /// </summary>
        public const string XmlElementEntryAccessRights = "EntryAccessRights";

        #endregion

        #region Private members

        /// <summary>
        /// rights
        /// </summary>
        private Dictionary<SecurityPolicyAccessType, SecurityPolicyAccessRight> rights = new Dictionary<SecurityPolicyAccessType, SecurityPolicyAccessRight>();

        /// <summary>
        /// unknown rights
        /// </summary>
        private List<SecurityPolicyAccessRight> unknownRights = new List<SecurityPolicyAccessRight>();

        /// <summary>
        /// required entry access rights
        /// </summary>
        private HashSet<String> requiredEntryAccessRights = new HashSet<String>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Public Properties

        /// <summary>
        /// Determines whether this instance has unknown rights.
        /// </summary>
        public bool HasUnknownRights
        {
            get
            {
                return this.unknownRights.Count > 0;
            }
        }

        /// <summary>
        /// Gets or sets the display value for the process item.
        /// </summary>
        /// <value>
        /// The display value.
        /// </value>
        public string DisplayValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the process item's identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Identifier
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the item.
        /// </summary>
        /// <value>
        /// The type of the item.
        /// </value>
        public SecurityPolicyItemType ItemType
        {
            get
            {
                try
                {
                    // An unparsable or null stored value reads as Unknown, while the raw string is
                    // kept and written back unchanged.
                    return (SecurityPolicyItemType)Enum.Parse(typeof(SecurityPolicyItemType), this.ItemTypeValue);
                }
                catch
                {
                    return SecurityPolicyItemType.Unknown;
                }
            }
            set
            {
                this.ItemTypeValue = value.ToString();
            }
        }

        /// <summary>
        /// Gets the access rights into the dictionary,
        /// </summary>
        public IEnumerable<SecurityPolicyAccessRight> Rights
        {
            get
            {
                return this.rights.Values;
            }
        }

        public IEnumerable<string> RequiredEntryAccessRights
        {
            get
            {
                return this.requiredEntryAccessRights;
            }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the item type value.
        /// </summary>
        internal string ItemTypeValue
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Names compare case-insensitively and duplicates are ignored.
        /// </summary>
        public void AddEntryAccessRight(string right)
        {
            requiredEntryAccessRights.Add(right);
        }

        public void RemoveEntryAccessRight(string right)
        {
            requiredEntryAccessRights.Remove(right);
        }

        public bool RequiresEntryAccessRight(string shortName)
        {
            return requiredEntryAccessRights.Contains(shortName);
        }

        public void ClearEntryAccessRights()
        {
            requiredEntryAccessRights.Clear();
        }

        /// <summary>
        /// Sets an IAccessRight policy.
        /// </summary>
        /// <param name="right">policy</param>
        public void SetRight(SecurityPolicyAccessRight right)
        {
            this.rights[right.AccessType] = right;
        }

        /// <summary>
        /// Removes the specified right from policies.
        /// </summary>
        /// <param name="right">right</param>
        public void ClearRight(SecurityPolicyAccessRight right)
        {
            this.rights.Remove(right.AccessType);
        }

        /// <summary>
        /// Finds the right access policy. 
        /// </summary>
        /// <param name="accessType">access type</param>
        /// <returns>right access policy</returns>
        public SecurityPolicyAccessRight FindRightPolicy(SecurityPolicyAccessType accessType)
        {
            SecurityPolicyAccessRight rightPolicy;
            this.rights.TryGetValue(accessType, out rightPolicy);
            return rightPolicy;
        }

        /// <summary>
        /// Saves the XML.
        /// </summary>
        /// <param name="parentElement">The parent element.</param>
        /// <param name="provider">The provider.</param>
        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement folderElement = Extensions.AppendElement(parentElement, XmlElementName);
            folderElement.SetAttribute(XmlAttributeDisplay, this.DisplayValue);
            folderElement.SetAttribute(XmlAttributeIdentifier, this.Identifier);
            folderElement.SetAttribute(XmlAttributeItemType, this.ItemTypeValue);

            XmlElement rightsElement = Extensions.AppendElement(folderElement, XmlElementRights);
            foreach (SecurityPolicyAccessRight right in this.rights.Values)
            {
                right.SaveXml(rightsElement, provider);
            }

            // Rights with an unknown type or authorization are written back as read, so values
            // this version cannot parse survive a save.
            foreach (SecurityPolicyAccessRight right in this.unknownRights)
            {
                right.SaveXml(rightsElement, provider);
            }

            XmlElement entryAccessRightsElement = Extensions.AppendElement(folderElement, XmlElementEntryAccessRights);
            foreach (string right in this.requiredEntryAccessRights)
            {
                // Each right becomes an attribute set to "true", so each name must be a valid XML
                // attribute name.
                entryAccessRightsElement.SetAttribute(right, true);
            }
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="myElement">My element.</param>
        /// <param name="provider">The provider.</param>
        internal void ReadXml(XmlElement myElement, IServiceProvider provider)
        {
            // The required entry access rights are cleared here, so reading into a reused item
            // replaces the previous set.
            this.rights.Clear();
            this.unknownRights.Clear();
            this.requiredEntryAccessRights.Clear();

            this.DisplayValue = myElement.GetAttribute(XmlAttributeDisplay);
            this.Identifier = myElement.GetAttribute(XmlAttributeIdentifier);
            this.ItemTypeValue = myElement.GetAttribute(XmlAttributeItemType);

            // The rights element is required even when it is empty; without it the whole item is
            // rejected.
            XmlElement rights = myElement[XmlElementRights];
            if (rights != null)
            {
                foreach (XmlElement element in rights.GetElementsByTagName("AccessRight"))
                {
                    SecurityPolicyAccessRight access = new SecurityPolicyAccessRight();
                    access.ReadXml(element, provider);

                    // An unparsable right is kept in the unknown list and not indexed by type, so
                    // FindRightPolicy never returns it.
                    if (access.AccessType == SecurityPolicyAccessType.Unknown || access.Authorization == SecurityPolicyAuthorization.Unknown)
                    {
                        this.unknownRights.Add(access);
                    }
                    else
                    {
                        // A later right with the same access type replaces an earlier one.
                        this.rights[access.AccessType] = access;
                    }
                }
            }
            else
            {
                throw new Exception("The xml document was incorrect.");
            }

            XmlElement entryAccessRights = myElement[XmlElementEntryAccessRights];
            if (entryAccessRights != null)
            {
                bool value;
                foreach (XmlAttribute attribute in entryAccessRights.Attributes)
                {
                    // Only attributes whose value parses as true are kept; false or unparsable
                    // attributes are skipped.
                    if(attribute.Value != null && bool.TryParse(attribute.Value.ToLowerInvariant(), out value))
                    {
                        if(value)
                        {
                            // Map the attribute name which may have been mangled by another program which believes
                            // it parses XML correctly to the correct value
                            var name = attribute.Name;
                            // The comparison is ordinal and case-sensitive, so only these exact
                            // spellings are remapped.
                            if (string.Equals("Rojo", name)) name = "Red"; // Maps "Rojo" (Spanish), which used to be written sometimes as "Red"
                            else if (string.Equals("Supr", name)) name = "Del"; // Maps "Supr" (Spanish), which used to be written sometimes as "Del"
                            else if (string.Equals("Read", name)) name = "Rea"; // Maps "Read" (English) to "Rea"

                            requiredEntryAccessRights.Add(name);
                        }
                    }
                }
            }
        }
    }
}
