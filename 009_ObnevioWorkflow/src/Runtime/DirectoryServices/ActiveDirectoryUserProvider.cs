using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    /// <summary>
    /// Provider for working with Active Directory / LDAP entities
    /// </summary>
    public class ActiveDirectoryUserProvider : LDAPUserDirectoryBase
    {
        public ActiveDirectoryUserProvider()
		{
            ProviderType = UserProviderType.ActiveDirectory;
            // Prefix is assigned here, but the getter always returns "AD", so the stored base
            // value does not change what this provider reports.
            Prefix = "AD";
		}

        /// <summary>
        /// Constructor for directory Entry
        /// </summary>
        /// <param name="options"></param>
        public ActiveDirectoryUserProvider(UserProviderOptionsData options)
        {
            OptionsData = options;
            ProviderType = UserProviderType.ActiveDirectory;
            Prefix = "AD";
        }

        #region Public Properties
        /// <summary>
        /// Returns the prefix to use for this provider. Here we prefix a user with the word
        /// "AD"
        /// </summary>
        public override string Prefix
        {
            get
            {
                // Fixed regardless of the setter, so every qualified name from this provider
                // carries the "AD" prefix.
                return "AD";
            }
            set
            {
                base.Prefix = value;
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// The entry property name.  This is the property name for the entry name
        /// </summary>
        protected override string EntryDistinguishedNameProperty
        {
            get
            {
                return "distinguishedName";
            }
        }

        /// <summary>
        /// Returns the name of the additional search property
        /// </summary>
        protected override string AdditionalSearchProperty
        {
            get
            {
                return "sAMAccountType";
            }
        }
        #endregion

        #region Derived Properties
        /// <summary>
        /// The authentication type.
        /// </summary>
        protected override AuthenticationTypes AuthenticationType
        {
            get 
            {
                return AuthenticationTypes.Secure;
            }
        }

        /// <summary>
        /// Gets the filter that is applied by this directory to get appropriate results
        /// </summary>
        protected override string Filter
        {
            get
            {
                // Matches person user objects and groups only; the objectCategory test keeps
                // computer accounts, which also have objectClass=user, out of results.
                return "(|(&(objectClass=user)(objectCategory=person))(objectClass=group))";
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads properties needed by this provider
        /// </summary>
        public override void LoadProperties()
        {
            // Base properties load first; each Contains check below prevents duplicate attribute
            // names in PropertiesToLoad.
            base.LoadProperties();

            if (!PropertiesToLoad.Contains("distinguishedName"))
            {
                PropertiesToLoad.Add("distinguishedName");
            }

            if (!PropertiesToLoad.Contains("member"))
            {
                PropertiesToLoad.Add("member");
            }

            if (!PropertiesToLoad.Contains("memberOf"))
            {
                PropertiesToLoad.Add("memberOf");
            }

            if (!PropertiesToLoad.Contains("sAMAccountType"))
            {
                PropertiesToLoad.Add("sAMAccountType");
            }

            if (!PropertiesToLoad.Contains("objectSid"))
            {
                PropertiesToLoad.Add("objectSid");
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Gets the additional properties to include in the search.
        /// </summary>
        /// <param name="additionalProperties">the properties that are explicitly being asked for</param> 
        /// <returns>An array of strings to be included in the search results</returns>
        protected override string[] GetSearchProperties(WorkflowUserPropertyProxy[] additionalProperties)
        {
            // The first four entries are always added in this order even if two share the same
            // attribute name; only the additional properties are de-duplicated.
            List<string> searchResults = new List<string>();

            //in all cases we want to search for account name, id, display name and the additional search property

            //search for account name
            searchResults.Add(Properties.AccountNameProperty.SearchValue);

            //search for id
            searchResults.Add(Properties.IdProperty.SearchValue);

            //search for display name
            searchResults.Add(Properties.DisplayNameProperty.SearchValue);

            //search for the additional search property
            searchResults.Add(AdditionalSearchProperty);

            //now add the other default properties
            if ( additionalProperties != null )
            {
                foreach (WorkflowUserPropertyProxy proxy in additionalProperties)
                {
                    // Proxies that map to no known property are skipped instead of failing.
                    WorkflowUserProperty property = this.FindProperty(proxy);

                    //make sure we don't add it twice
                    if ( property != null && !searchResults.Contains(property.SearchValue))
                    {
                        searchResults.Add(property.SearchValue);
                    }
                }
            }

            return searchResults.ToArray();

        }

        /// <summary>
        /// In certain cases it is not enough to search for a property as we have to search for its STRING not raw
        /// version.  We need to append the server to the search result and see if we get a match. This is useful
        /// when we know that the user is passing in the server name.
        /// </summary>
        /// <param name="searchString">The search string</param>
        /// <param name="results">Any found results</param>
        protected override void SearchForEntryByPropertyFallback(string searchString, List<SearchResult> results)
        {
            // Handles "DOMAIN\account" input; a string with no backslash or more than one is
            // ignored.
            string[] strings = searchString.Split('\\');

            if ( strings.Length == 2 )
            {
                string ldap     = strings[0].ToLowerInvariant();
                string searchChild = strings[1];

                // The domain part only has to appear anywhere in the configured server name,
                // case-insensitively; for example "corp" matches server "dc1.corp.local".
                if (OptionsData.Server.ToLowerInvariant().Contains(ldap))
                {
                    // Searches by account name using only the part after the backslash.
                    this.SearchForEntryByProperty(GetRootEntry(), Properties.AccountNameProperty.SearchValue, searchChild, true, true, null, results);
                }
            }
        }
        #endregion
    }
}
