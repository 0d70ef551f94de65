using System;
using Microsoft.Win32;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Persist
{
    /// <summary>
    /// Designer visibility attribute that starts hidden and becomes visible when a registry value
    /// is set for the current user or the machine.
    /// </summary>
    internal class DesignerVisibleRegistryAttribute : DesignerVisibleAttribute
    {
        private string key;
        private string value;
        private bool lookedUpKey;

        /// <summary>
        /// Creates a new DesignerVisible Attribute that uses the registry to determine visibility.
        /// </summary>
        /// <param name="registrykey"></param>
        /// <param name="registryValue"></param>
        public DesignerVisibleRegistryAttribute(string registrykey, string registryValue) : base(false)
        {
            this.key = registrykey;
            this.value =  registryValue;
        }

        public override bool Visible
        {
            get
            {
                //delay work so we don't check unless needed.
                if (this.lookedUpKey == false)
                {
                    this.LookupKey();
                }
                return base.Visible;
            }
        }

        private void LookupKey()
        {
            //Check for the registry variable.  If set, make visible.

            try
            {
                //Check current user
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(key, false);
                if (registryKey != null)
                {
                    string regString = Convert.ToString(registryKey.GetValue(this.value, string.Empty));
                    // Any non-empty value other than "0" makes it visible; a missing value reads
                    // as empty, so it stays hidden.
                    if (String.IsNullOrEmpty(regString) == false && regString != "0")
                    {
                        this.SetVisibleInternal(true);
                        registryKey.Close();
                        return;
                    }
                    registryKey.Close();
                }

                //Check local machine, if set, make visible
            
                registryKey = Registry.LocalMachine.OpenSubKey(key, false);
                if (registryKey != null)
                {
                    string regString = Convert.ToString(registryKey.GetValue(this.value, string.Empty));
                    if (string.IsNullOrEmpty(regString) == false && regString != "0")
                    {
                        // Local machine is checked only when the current user setting did not
                        // already make it visible.
                        this.SetVisibleInternal(true);
                    }
                    registryKey.Close();
                }
            }
            catch
            {
                //nothing
            }
        }
    }
}
