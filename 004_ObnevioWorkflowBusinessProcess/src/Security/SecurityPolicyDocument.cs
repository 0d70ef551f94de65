namespace Obnevio.Workflow.BusinessProcess.Security
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// SecurityPolicyDocument
    /// </summary>
    [ComVisible(false)]
    public class SecurityPolicyDocument : XmlDocumentBase
    {
        #region Public constants

        /// <summary>
        /// name of root element
        /// </summary>
        public const string XmlElementName = "SecurityPolicy";

        /// <summary>
        /// name of element contains Items.
        /// </summary>
        public const string XmlElementItems = "SecurityPolicyItems";

        #endregion
        
        /// <summary>
        /// items
        /// </summary>
        private Dictionary<string, SecurityPolicyItem> items = new Dictionary<string, SecurityPolicyItem>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets the processes.
        /// </summary>
        /// <value>
        /// The processes.
        /// </value>
        public IEnumerable<SecurityPolicyItem> Items
        {
            get
            {
                return this.items.Values;
            }
        }

        /// <summary>
        /// Sets an item. If an item with the specified identifier already exists, then replace the item with the specified one.
        /// </summary>
        /// <param name="item">item</param>
        public void SetItem(SecurityPolicyItem item)
        {
            // A null identifier throws ArgumentNullException from the dictionary.
            this.items[item.Identifier] = item;
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">item</param>
        public void RemoveItem(SecurityPolicyItem item)
        {
            this.RemoveItem(item.Identifier);
        }

        /// <summary>
        /// Removes an item. If the identifier does not exist or is null, then nothing is removed.
        /// </summary>
        public void RemoveItem(string identifier)
        {
            if (identifier != null)
            {
                this.items.Remove(identifier);
            }
        }

        /// <summary>
        /// Finds a trustee policy.
        /// </summary>
        /// <param name="identifier">identifier</param>
        /// <returns>item</returns>
        public SecurityPolicyItem FindTrusteePolicy(string identifier)
        {
            SecurityPolicyItem value;
            // A null identifier throws; an unknown one returns null.
            this.items.TryGetValue(identifier, out value);
            return value;
        }

        /// <summary>
        /// Clears all policies.
        /// </summary>
        public void Clear()
        {
            this.items.Clear();
        }

        /// <summary>
        /// Constructs the XmlDocument object.
        /// </summary>
        /// <param name="document">xmldocument</param>
        protected override void ConstructXmlDocument(XmlDocument document)
        {
            // Dictionary order is not guaranteed, so items may be written in a different order
            // than they were added.
            XmlElement rootElement = document.CreateElement(XmlElementName);
            document.AppendChild(rootElement);

            XmlElement itemsElement = Extensions.AppendElement(rootElement, XmlElementItems);
            foreach (SecurityPolicyItem item in this.items.Values)
            {
                item.SaveXml(itemsElement, this);
            }
        }

        /// <summary>
        /// Parses the entire xml document. Throws exceptions if the format is wrong.
        /// </summary>
        /// <param name="document">xml document</param>
        protected override void ParseDocument(XmlDocument document)
        {
            // Cleared first, so a document that fails the checks below leaves this instance empty.
            this.items.Clear();

            XmlElement documentElement = document[XmlElementName];
            if (documentElement != null)
            {
                XmlElement rootElements = documentElement[XmlElementItems];
                if (rootElements != null)
                {
                    // GetElementsByTagName searches all descendants, not only direct children;
                    // duplicate identifiers keep the last item read.
                    foreach (XmlElement element in rootElements.GetElementsByTagName("SecurityPolicyItem"))
                    {
                        SecurityPolicyItem access = new SecurityPolicyItem();
                        access.ReadXml(element, this);
                        this.items[access.Identifier] = access;
                    }
                }
                else
                {
                    throw new Exception("The xml document was incorrect.");
                }
            }
            else
            {
                throw new Exception("The xml document was incorrect.");
            }
        }
    }
}
