using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Obnevio.Connection.Properties;
using System.Windows.Forms;
using System.ComponentModel;

namespace Obnevio.Connection
{
    /// <summary>
    /// this is an attribute for replacing displayname using string resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : DisplayNameAttribute,
        Obnevio.ComponentModel.ILocalizedDisplayName
    {
        private bool replaced;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="stringId">IDs in string resource</param>
        public SRDisplayNameAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// get the displayname for this attribute
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The constructor argument is a resource id. On the first read it is swapped once
                // for the looked-up text, and later reads return that cached text without another
                // lookup.
                if (!this.replaced)
                {
                    this.DisplayNameValue = SR.GetString(base.DisplayName);
                    this.replaced = true;
                }
                return base.DisplayName;
            }
        }

        #region ILocalizedDisplayName Members

        /// <summary>
        /// Returns the localized display name for a property or property type.
        /// Like SRDisplayNameAttribute, Users should implement the
        /// ILocalizedDisplayName interface to provide the localized property name
        /// in the attribute.
        /// PropertyItem will use this method to get localized name.
        /// </summary>
        /// <param name="cultureInfo"></param>
        /// <returns>Localized display name of the property or property type.</returns>
        public string GetDisplayName(System.Globalization.CultureInfo cultureInfo)
        {
            // The lookup uses the given culture rather than the current UI culture, and the cached
            // DisplayNameValue is left unchanged.
            return SR.Resources.GetString(base.DisplayName, cultureInfo);
        }

        #endregion
    }

    /// <summary>
    /// this is an attribute for replacing description using string resources.
    /// </summary>

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {        
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="stringId">IDs in string resource</param>
        public SRDescriptionAttribute(string stringId)
            : base(stringId)
        {
        }

        #region variables

        private bool replaced;

        #endregion //variables

        /// <summary>
        /// get/set the value of description
        /// </summary>
        public override string Description
        {
            get
            {
                // The constructor argument is a resource id. The first read replaces it with the
                // resource text, and the flag keeps later reads from looking it up again.
                if (!this.replaced)
                {
                    this.DescriptionValue = SR.GetString(base.Description);
                    this.replaced = true;
                }
                return base.Description;
            }
        }
    }

    /// <summary>
    /// this is an attribute for replacing categories using string resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="stringId">IDs in string resource</param>
        public SRCategoryAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// Get string from string resource
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override string GetLocalizedString(string value)
        {
            // CategoryAttribute passes the constructor string here to be localized, so the id is
            // resolved through the same string resources as the other attributes.
            return SR.GetString(value);
        }
    }

    /// <summary>
    /// this class manages the options of connections, e.g. default profile, default username,
    /// error lists and so on.
    /// </summary>
    public class ConnectionOptionsProvider
    {
        /// <summary>
        /// This is static and shared by all instances. It starts empty so that DefaultProfileName
        /// falls back to the stored setting until an application sets a value.
        /// </summary>
        private static string defaultProfileName = String.Empty;

        /// <summary>
        /// This event is fired when default profile has been changed
        /// </summary>
        public static event EventHandler DefaultProfileChanged;
        
        /// <summary>
        /// This property represents the default profile of all application using
        /// this library. It is not flushed to disk.
        /// </summary>
        public static string ApplicationDefaultProfile
        {
            get { return defaultProfileName; }
            set
            {
                // The event is raised only when the value actually differs, so assigning the same
                // name twice notifies once.
                if (defaultProfileName != value)
                {
                    defaultProfileName = value;
                    // With no subscribers the event delegate is null, so it must be checked before
                    // the call.
                    if (DefaultProfileChanged != null)
                    {
                        // The sender is null because the event and the value are static, not tied
                        // to an instance.
                        DefaultProfileChanged(null, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// this specifies the default profile which is stored on disk.
        /// </summary>
        public string DefaultProfileName
        {
            get
            {
                // The in-memory application default wins over the stored setting. An empty string
                // counts as unset and falls through to the setting. A null setting is returned as
                // an empty string, so this getter never returns null.
                if (!String.IsNullOrEmpty(defaultProfileName))
                {
                    return defaultProfileName;
                }

                if (Settings.Default.DefaultProfileName == null)
                {
                    return String.Empty;
                }

                return Settings.Default.DefaultProfileName;
            }
            set
            {
                // Only the shared static value is written here, not the setting, so every instance
                // sees the change and DefaultProfileChanged is raised.
                ApplicationDefaultProfile = value;
            }
        }

        /// <summary>
        /// Determines whether the API should share connection of the same properties for completing a task.
        /// This is the option which is stored in Settings level.
        /// </summary>
        /// <capability>Share connection.</capability>
        public bool DefaultUseSharedConnections
        {
            get
            {
                return Settings.Default.DefaultSharedConnection;
            }

            set
            {
                if (Settings.Default.DefaultSharedConnection != value)
                {
                    Settings.Default.DefaultSharedConnection = value;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Determines whether the APIs should open the repository as read-only.
        /// This is the option which is stored in Settings level.
        /// </summary>
        /// <capability>Open connection as read-only.</capability>
        public bool DefaultUseReadOnlyConnection
        {
            get
            {
                return Settings.Default.DefaultReadOnlyConnection;
            }

            set
            {
                bool bThis = Settings.Default.DefaultReadOnlyConnection;
            }
        }

        /// <summary>
        /// The error list which would trigger a retry when the error occurs.
        /// </summary>
        /// <capability>Error number to retry.</capability>
        public IEnumerable<int> DefaultErrorList
        {
            get
            {
                List<int> errors = new List<int>();
                string strErrorList = Settings.Default.DefaultErrorList;
                // The list is separated by ';'. Entries that fail Int32.TryParse are dropped, so
                // "5;x;;7;" yields 5 and 7, and an empty string yields an empty list.
                string[] errorArray = strErrorList.Split(new char[] { ';' });
                foreach (string error in errorArray)
                {
                    int errorNumber = 0;
                    if (Int32.TryParse(error, out errorNumber))
                    {
                        errors.Add(errorNumber);
                    }
                }

                return errors;
            }

            set
            {
                StringBuilder builder = new StringBuilder();
                foreach (int error in value)
                {
                    builder.AppendFormat("{0};", error);
                }
                Settings.Default.DefaultErrorList = builder.ToString();
            }
        }

        /// <summary>
        /// This is the original default error list in the library. It is read-only.
        /// </summary>
        public IEnumerable<int> OriginalErrorList
        {
            get
            {
                List<int> errors = new List<int>();
                string strErrorList = Settings.Default.OriginalErrorList;
                // This uses the same parsing rule as DefaultErrorList: split on ';' and keep only
                // entries that parse as Int32.
                string[] errorArray = strErrorList.Split(new char[] { ';' });
                foreach (string error in errorArray)
                {
                    int errorNumber = 0;
                    if (Int32.TryParse(error, out errorNumber))
                    {
                        errors.Add(errorNumber);
                    }
                }

                return errors;
            }
        }

        /// <summary>
        /// retry amount for the retriable error list
        /// </summary>
        /// <capability>Retry amount.</capability>
        public int DefaultErrorRetry
        {
            get
            {
                return Settings.Default.DefaultRetryAmount;
            }

            set
            {
                int retryAmount = Settings.Default.DefaultRetryAmount;
            }
        }

        /// <summary>
        /// The default number of connections used, which tells the pooling to use
        /// certain number of connections or not.
        /// </summary>
        /// <capability>Connection Pooling.</capability>
        public int DefaultConnectionPoolingOption
        {
            get
            {
                return Settings.Default.DefaultConnectionPooling;
            }

            set
            {
                int poolingAmount = Settings.Default.DefaultConnectionPooling;
            }
        }

        /// <summary>
        /// The default user name for connection.
        /// </summary>
        /// <capability>Connect with username.</capability>
        public string DefaultUserName
        {
            get
            {
                return Settings.Default.DefaultUserName;
            }
            set
            {
                if (Settings.Default.DefaultUserName != value)
                {
                    Settings.Default.DefaultUserName = value;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// This option is used to store the users' last view selection in the
        /// Profile Manager page.
        /// </summary>
        /// <capability>Profile manager view selection.</capability>
        public int ProfileMgrDlgViewSystemSelection
        {
            get { return Settings.Default.ProfileMgrDlgViewSystemSelection; }
            set
            {
                int selectionValue = Settings.Default.ProfileMgrDlgViewSystemSelection;
            }
        }

        /// <summary>
        /// save the options being set
        /// </summary>
        public void Save()
        {
            // This persists the current values of Settings.Default, the same store every getter in
            // this class reads from.
            Settings.Default.Save();
        }
    }
}
