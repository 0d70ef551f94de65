/*
 * Holds the search filter for an EDirectory domain. Its default is an LDAP filter that matches
 * entries whose objectClass is either user or group.
 */
using System;
using System.ComponentModel;
using System.Configuration;

namespace Obnevio.Workflow.Configuration.EDirectory
{
    [System.Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class EDirectoryFilterElement : ConfigurationElement
    {
        private ConfigurationProperty value;

        public EDirectoryFilterElement()
        {
            this.value = new ConfigurationProperty("value", typeof(string), "(|(objectClass=user)(objectClass=group))", ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Actual filter string
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("value", DefaultValue = "(|(objectClass=user)(objectClass=group))")]
        public string Value
        {
            get { return (string)base[this.value]; }
            // Here this.value is the descriptor field and bare value is the incoming string.
            // Without the this. qualifier, the base would be indexed by the filter text itself.
            set { base[this.value] = value; }
        }
    }
}
