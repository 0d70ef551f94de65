namespace Obnevio.Workflow.BusinessProcess.Security
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// SecurityPolicyAccessRight
    /// </summary>
    [ComVisible(false)]
    public class SecurityPolicyAccessRight
    {
        #region Public constants

        /// <summary>
        /// xml element
        /// </summary>
        public const string XmlElementName = "AccessRight";

        /// <summary>
        /// authorization attribute
        /// </summary>
        public const string XmlAttributeAuthorization = "Authorization";

        /// <summary>
        /// access type attribute
        /// </summary>
        public const string XmlAttributeAccessType = "AccessType";

        #endregion

        /// <summary>
        /// Gets or sets the policy.
        /// </summary>
        /// <value>
        /// The policy.
        /// </value>
        public SecurityPolicyAuthorization Authorization
        {
            get
            {
                try
                {
                    // An unparsable or missing value reads as Unknown instead of throwing; the raw
                    // string is still saved unchanged.
                    return (SecurityPolicyAuthorization)Enum.Parse(typeof(SecurityPolicyAuthorization), this.AuthorizationValue);
                }
                catch
                {
                    return SecurityPolicyAuthorization.Unknown;
                }
            }
            set
            {
                this.AuthorizationValue = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the access type.
        /// </summary>
        /// <value>
        /// The type of the access.
        /// </value>
        public SecurityPolicyAccessType AccessType
        {
            get
            {
                try
                {
                    return (SecurityPolicyAccessType)Enum.Parse(typeof(SecurityPolicyAccessType), this.AccessTypeValue);
                }
                catch
                {
                    return SecurityPolicyAccessType.Unknown;
                }
            }
            set
            {
                this.AccessTypeValue = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the authorization value.
        /// </summary>
        internal string AuthorizationValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the access type value.
        /// </summary>
        internal string AccessTypeValue
        {
            get;
            set;
        }

        #region member methods

        /// <summary>
        /// Saves the XML.
        /// </summary>
        /// <param name="rightsElement">The rights element.</param>
        /// <param name="provider">The provider.</param>
        internal void SaveXml(XmlElement rightsElement, IServiceProvider provider)
        {
            XmlElement accessRight = Extensions.AppendElement(rightsElement, XmlElementName);
            // Raw strings are written rather than the parsed enums, so values this version does
            // not know round-trip unchanged.
            accessRight.SetAttribute(XmlAttributeAccessType, this.AccessTypeValue);
            accessRight.SetAttribute(XmlAttributeAuthorization, this.AuthorizationValue);
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="myElement">My element.</param>
        /// <param name="provider">The provider.</param>
        internal void ReadXml(XmlElement myElement, IServiceProvider provider)
        {
            // Missing attributes give empty strings, which read back as Unknown through the
            // properties.
            this.AccessTypeValue = myElement.GetAttribute(XmlAttributeAccessType);
            this.AuthorizationValue = myElement.GetAttribute(XmlAttributeAuthorization);
        }
        #endregion
    }
}
