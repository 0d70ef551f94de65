using System;
using System.Collections.Generic;
using System.Collections;
using System.DirectoryServices;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    /// <summary>
    /// Provider for eDirectory users
    /// </summary>
    public class EDirectoryUserProvider : LDAPUserDirectoryBase
    {
        public EDirectoryUserProvider()
            : base()
        {
            // As with the AD provider, the getter ignores this and always returns "EDIR".
            Prefix = "EDIR";
            ProviderType = UserProviderType.EDirectory;
        }

        public EDirectoryUserProvider(UserProviderOptionsData optionData)
        {
            OptionsData = optionData;
            Prefix = "EDIR";
            ProviderType = UserProviderType.EDirectory;
        }

        #region Public Properties
        /// <summary>
        /// Return the prefix for this provider
        /// </summary>
        public override string Prefix
        {
            get
            {
                return "EDIR";
            }
            set
            {
                base.Prefix = value;
            }
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// The Authentication type for this provider
        /// </summary>
        protected override AuthenticationTypes AuthenticationType
        {
            get
            {
                // Encryption is requested for the connection instead of the Secure (Windows
                // authentication) option used for Active Directory.
                return (AuthenticationTypes.Encryption);
            }
        }

        /// <summary>
        /// The filter which applies to this provider
        /// </summary>
        protected override string Filter
        {
            get
            {
                // Unlike the Active Directory filter there is no objectCategory test, so every
                // object with class user or group matches.
                return "(|(objectClass=user)(objectClass=group))";
            }
        }

        /// <summary>
        /// The entry property name. This is the name of an entries entire LDAP path eg
        /// LDAP://server/CN=NAME,Dn..
        /// </summary>
        protected override string EntryDistinguishedNameProperty
        {
            get
            {
                // Used as the entry's full distinguished name for this directory, in place of
                // distinguishedName on Active Directory.
                return "entryDN";
            }
        }

        /// <summary>
        /// Return the additional search property name
        /// </summary>
        protected override string AdditionalSearchProperty
        {
            get
            {
                return "sAMAccountType";
            }
        }

        /// <summary>
        /// In addition to the properties to load we need cn and the email.
        /// </summary>
        protected override string[] SearchForEntryProxyProperitesToLoad
        {
            get
            {
                // cn is requested alongside the mapped properties; if the id, account, display
                // name or email property is unset, this getter throws NullReferenceException.
                return new string[] { Properties.IdProperty.SearchValue, Properties.AccountNameProperty.SearchValue,
                    Properties.DisplayNameProperty.SearchValue, "cn", Properties.EmailProperty.SearchValue
                };
            }
        }

        #endregion

        /// <summary>
        /// Loads the property table
        /// </summary>
        public override void LoadProperties()
        {
            base.LoadProperties();

            // Each Contains check keeps PropertiesToLoad free of duplicate attribute names when
            // base loading already added them.
            if (!PropertiesToLoad.Contains("entryDN"))
            {
                PropertiesToLoad.Add("entryDN");
            }

            if (!PropertiesToLoad.Contains("cn"))
            {
                PropertiesToLoad.Add("cn");
            }

            if (!PropertiesToLoad.Contains("member"))
            {
                PropertiesToLoad.Add("member");
            }

            if (!PropertiesToLoad.Contains("memberOf"))
            {
                PropertiesToLoad.Add("memberOf");
            }

            if (!PropertiesToLoad.Contains("objectGuid"))
            {
                PropertiesToLoad.Add("objectGuid");
            }

            if (!PropertiesToLoad.Contains("distinguishedName"))
            {
                PropertiesToLoad.Add("distinguishedName");
            }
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
            string[] strings = searchString.Split('\\');

            if (strings.Length == 2)
            {
                string server = strings[0].ToLowerInvariant();
                // Both server and tree take the first segment, so the same domain text is tested
                // against the server name and against the configured distinguished name.
                string tree = strings[0].ToLowerInvariant();
                string searchChild = strings[1];

                if (OptionsData.Server.ToLowerInvariant().Contains(server))
                {
                    // If both checks match, the search runs only once so its matches are not
                    // added to results twice.
                    this.SearchForEntryByProperty(GetRootEntry(), Properties.AccountNameProperty.SearchValue, searchChild, true, true, null, results);
                }
                else if (OptionsData.DistinguishedName.ToLowerInvariant().Contains(tree))
                {
                    this.SearchForEntryByProperty(GetRootEntry(), Properties.AccountNameProperty.SearchValue, searchChild, true, true, null, results);
                }
            }
        }

        /// <summary>
        /// Gets the additional properties to include in the search.
        /// </summary>
        /// <param name="additionalProperties">the properties that are explicitly being asked for</param> 
        /// <returns>An array of strings to be included in the search results</returns>
        protected override string[] GetSearchProperties(WorkflowUserPropertyProxy[] additionalProperties)
        {
            // The four core attributes are added without a duplicate check; only additional
            // properties are de-duplicated.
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
            if (additionalProperties != null)
            {
                foreach (WorkflowUserPropertyProxy proxy in additionalProperties)
                {
                    WorkflowUserProperty property = this.FindProperty(proxy);

                    //make sure we don't add it twice
                    if (property != null && !searchResults.Contains(property.SearchValue))
                    {
                        searchResults.Add(property.SearchValue);
                    }
                }
            }

            return searchResults.ToArray();
        }

        /// <summary>
        /// Returns true if the user is a group, OTHERWISE THIS WILL RETURN FALSE
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        protected override bool DetermineIfUserIsGroup(IDictionary collection)
        {
            return base.DetermineIfUserIsGroup(collection);
        }

        /// <summary>
        /// Implements property validation specifically for this provider. 
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        protected override bool IsPropertySearchValid(string propertyName, string propertyValue)
        {
            //do not allow * searches for guids
            if (propertyName == "guid" && propertyValue.Contains("*"))
            {
                return false;
            }

            return true;
        }
    }
}
