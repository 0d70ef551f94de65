/*
 * Holds the credentials and authentication mode used to reach an EDirectory domain. Each setting
 * is a ConfigurationProperty built in the constructor and read through the base indexer. The
 * password is kept as text in InternalPassword, and IsProtected tells Password how to turn that
 * text into a SecureString. Setting Password stores its Cipher and raises the flag.
 * AuthenticationTypes converts between the stored "authenticationTypes" string and the
 * System.DirectoryServices enum.
 */
using System;
using System.Configuration;
using System.DirectoryServices;
using System.Security.Authentication;
using Obnevio.Configuration;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Configuration.EDirectory
{
    [System.Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class EDirectoryNetworkElement : ConfigurationElement
    {
        private ConfigurationPropertyCollection properties;
        private ConfigurationProperty user;
        private ConfigurationProperty password;
        private ConfigurationProperty isProtected;
        private ConfigurationProperty authType;

        public EDirectoryNetworkElement()
        {
            this.properties = new ConfigurationPropertyCollection();
            // User and password are required with empty-string defaults. Because isProtected
            // defaults to false, Password passes the stored text straight to the SecureString
            // constructor unless the flag is set.
            this.user = new ConfigurationProperty("user", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.password = new ConfigurationProperty("password", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.isProtected = new ConfigurationProperty("isProtected", typeof(bool), false, ConfigurationPropertyOptions.None);
            // The descriptor default is an empty string, while the attribute on Authentication
            // names "Secure". The AuthenticationTypes getter maps an empty value to Secure.
            this.authType = new ConfigurationProperty("authenticationTypes", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            this.properties.Add(this.user);
            this.properties.Add(this.password);
            this.properties.Add(this.isProtected);
            this.properties.Add(this.authType);
        }

        #region Properties

        /// <summary>
        /// The user for the BLL. This value always contains the clear-text user to log into
        /// the repository.
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("user", DefaultValue = "", IsRequired = true)]
        public string User
        {
            get { return (string)base[this.user]; }
            set { base[this.user] = value; }
        }

        /// <summary>
        /// Specifies if the BLL password is encrypted
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("isProtected", DefaultValue = false, IsRequired = false)]
        public bool IsProtected
        {
            get { return (bool)base[this.isProtected]; }
            set { base[this.isProtected] = value; }
        }

        /// <summary>
        /// The password for the BLL. Depending on the IsProtected property this 
        /// property can be either unencrypted or encrypted.
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("password", IsRequired = true)]
        public string InternalPassword
        {
            get { return (string)base[password]; }
            set { base[password] = value; }
        }

        /// <summary>
        /// The password for the BLL.
        /// </summary>
        public SecureString Password
        {
            get
            {
                // When IsProtected is true, the stored text is handed to AssignKey on an empty
                // SecureString; otherwise it goes to the constructor. The path depends only on the
                // flag, so the flag and the stored text must change together.
                string p = this.InternalPassword;
                if (this.IsProtected)
                {
                    SecureString s = new SecureString();
                    s.AssignKey(p);
                    return s;
                }
                else
                {
                    return new SecureString(p);
                }
            }
            set
            {
                // The setter raises the flag and stores the Cipher form, so the next read takes
                // the AssignKey path. A null value throws when Cipher is read.
                this.IsProtected = true;
                this.InternalPassword = value.Cipher;
            }
        }

        [System.Configuration.ConfigurationPropertyAttribute("authenticationTypes", IsRequired = false, DefaultValue="Secure")]
        public string Authentication
        {
            get { return (string)base[authType]; }
            set { base[authType] = value; }
        }

        public AuthenticationTypes AuthenticationTypes
        {
            get
            {
                // A null or empty value falls back to Secure. Otherwise Enum.Parse ignores case
                // and accepts comma-separated flag names, so "secure, signing" yields Secure |
                // Signing. An unknown name throws ArgumentException.
                if (string.IsNullOrEmpty(this.Authentication))
                    return AuthenticationTypes.Secure;
                else
                    return (AuthenticationTypes)Enum.Parse(typeof(AuthenticationTypes), this.Authentication, true);
            }
            set
            {
                // ToString on a combined value joins the flag names with ", ", for example
                // "Secure, Signing", which the getter parses back to the same value.
                this.Authentication = value.ToString();
            }
        }
        #endregion
    }
}
