using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;

namespace Obnevio.Connection.Configuration
{
    /// <summary>
    /// Class for managing a profile element
    /// </summary>
    public class ObnevioProfileElement : ConfigurationElement, Obnevio.Configuration.IObjectWithKey
    {
        /// <summary>
        ///     Constructor to initialize the profile.
        /// </summary>
        public ObnevioProfileElement()
            : base()
        {
        }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, DefaultValue = "")]
        public string ProfileName
        {
            // The name defaults to an empty string, and it doubles as the collection key through
            // Key.
            get { return this["name"] as string; }
            set { this["name"] = value; }
        }

        /// <summary>
        ///     Gets the server profile.
        /// </summary>
        [ConfigurationProperty("server", IsRequired = true)]
        public string Server
        {
            get { return this["server"] as string; }
            set { this["server"] = value; }
        }

        /// <summary>
        ///     Gets the repository profile.
        /// </summary>
        [ConfigurationProperty("repository", IsRequired = true)]
        public string Repository
        {
            get { return this["repository"] as string; }
            set { this["repository"] = value; }
        }

        /// <summary>
        ///     Gets the user profile.
        /// </summary>
        [ConfigurationProperty("uer", IsRequired = false, DefaultValue = "")]
        public string User
        {
            // The attribute is spelled "uer" in the config file. Renaming it would orphan user
            // names that are already saved.
            get { return this["uer"] as string; }
            set { this["uer"] = value; }
        }

        /// <summary>
        ///     Gets the password profile.
        /// </summary>
        [ConfigurationProperty("password", IsRequired = false, DefaultValue = "")]
        public string Password
        {
            get { return this["password"] as string; }
            set { this["password"] = value; }
        }

        #region IObjectWithKey Members

        /// <summary>
        /// Profiles are keyed by name, so a second element with the same name would collide in the
        /// collection.
        /// </summary>
        public string Key
        {
            get { return ProfileName; }
        }

        #endregion
    }

    /// <summary>
    /// Defines the obnevio workflow section
    /// </summary>
    public sealed class ObnevioProfileSection : ConfigurationSection, ICloneable
    {
        /// <summary>
        ///     Class Constructor.
        /// </summary>
        public ObnevioProfileSection()
            : base()
        {
            // Assigned here so ProfileElements is never null, even for a section that was built in
            // code.
            this["profiles"] = new Obnevio.Configuration.ElementCollection<ObnevioProfileElement>();
        }

        /// <summary>
        ///     Gets or sets the call of connection profiles
        /// </summary>
        [ConfigurationProperty("profiles")]
        public Obnevio.Configuration.ElementCollection<ObnevioProfileElement> ProfileElements
        {
            get
            {
                return (Obnevio.Configuration.ElementCollection<ObnevioProfileElement>)this["profiles"];
            }
        }

        /// <summary>
        /// Creates a deep copy of the profiles in the collection
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            ObnevioProfileSection cloned = new ObnevioProfileSection();
            foreach (ObnevioProfileElement element in this.ProfileElements)
            {
                // This adds the same element instances rather than copies, so a change to one
                // shows up in the clone.
                cloned.ProfileElements.Add(element);
            }
            return cloned;
        }
    }

    /// <summary>
    /// Defines a utility to handle system wide connection profile management.
    /// </summary>
    public static class ProfileConfigurationManager
    {
        /// <summary>
        ///     Returns the named connection profile from the default section in the exe.
        /// </summary>
        /// <param name="name">The name of the connection profile to get.</param>
        /// <returns>A connectio nprofile if found, null otherwise.</returns>
        public static ConnectionProfile GetSystemProfile(string name)
        {
            return GetSystemProfile("obnevioConnectionProfiles", name);
        }

        /// <summary>
        ///     Returns the named connection profile from the default section in the exe.
        /// </summary>
        /// <param name="sectionName">The name of the section to look in.</param>
        /// <param name="profile">The name of the connection profile to get.</param>
        /// <returns>A connectio nprofile if found, null otherwise.</returns>
        public static ConnectionProfile GetSystemProfile(string sectionName, string profile)
        {
            // A missing section comes back as an empty section, so an unknown section name returns
            // null instead of throwing.
            ObnevioProfileSection section = ReadSystemSection(sectionName);
            foreach (ObnevioProfileElement current in section.ProfileElements)
            {
                // The match is ordinal and case-sensitive. An empty user makes the profile use the
                // last argument's mode, presumably Windows authentication.
                if (current.ProfileName == profile)
                    return new ConnectionProfile(current.ProfileName, current.Server, current.Repository, current.User, current.Password, String.IsNullOrEmpty(current.User));
            }

            return null;
        }

        /// <summary>
        ///     Returns the system profiles.
        /// </summary>
        /// <param name="sectionName">The name of the section to look in.</param>
        /// <returns>Profiles in the section</returns>
        public static System.Collections.IEnumerable GetProfiles(string sectionName)
        {
            // A null or empty section name falls back to the default section.
            if (string.IsNullOrEmpty(sectionName))
                sectionName = "obnevioConnectionProfiles";
            ObnevioProfileSection section = ReadSystemSection(sectionName);
            foreach (ObnevioProfileElement current in section.ProfileElements)
            {
                // This is lazy. The config file is not read until the result is enumerated.
                yield return new ConnectionProfile(current.ProfileName, current.Server, current.Repository, current.User, current.Password, String.IsNullOrEmpty(current.User));
            }
        }

        /// <summary>
        ///     Set the data in the named section.
        /// </summary>
        /// <param name="profile"></param>
        public static void SetSystemProfile(ConnectionProfile profile)
        {
            SetSystemProfile("obnevioConnectionProfiles", profile);
        }

        /// <summary>
        ///     Set the data in the named section.
        /// </summary>
        /// <param name="sectionName"></param>
        /// <param name="profile"></param>
        public static void SetSystemProfile(string sectionName, ConnectionProfile profile)
        {
            // This result is overwritten below. The section that gets saved must belong to the
            // Configuration object that is saved.
            ObnevioProfileSection section = ReadSystemSection(sectionName);

            System.Configuration.Configuration userConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // A new section has to be added to this Configuration instance so that Save writes it
            // to the exe config.
            if (userConfiguration.Sections[sectionName] == null)
            {
                section = new ObnevioProfileSection();
                userConfiguration.Sections.Add(sectionName, section);
            }
            else
                section = (ObnevioProfileSection)userConfiguration.Sections[sectionName];

            //Go throug the profiles in the element
            ObnevioProfileElement profileElement = null;
            foreach (ObnevioProfileElement repository in section.ProfileElements)
            {
                if (repository.ProfileName == profile.ProfileName)
                {
                    profileElement = repository;
                    break;
                }
            }
            //If the profile is not found add it to the list of available profiles
            if (profileElement == null)
            {
                profileElement = new ObnevioProfileElement();
                section.ProfileElements.Add(profileElement);
            }
            //Update the profile
            profileElement.ProfileName = profile.ProfileName;
            // The password is written in decrypted form, which is what the config attribute
            // stores.
            profileElement.Password = profile.ToConnectionInfo().password.Decrypt();
            profileElement.User = profile.User;
            profileElement.Repository = profile.Repository;
            profileElement.Server = profile.Server;
            userConfiguration.Save(ConfigurationSaveMode.Modified);
            // The refresh makes later reads through ConfigurationManager see the saved values
            // instead of the cached section.
            ConfigurationManager.RefreshSection(section.SectionInformation.Name);
        }

        /// <summary>
        /// Opens the exe config on every call, so each read reflects what is on disk.
        /// </summary>
        private static ObnevioProfileSection ReadSystemSection(string sectionName)
        {
            System.Configuration.Configuration userConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (userConfiguration.Sections[sectionName] == null)
                return new ObnevioProfileSection();
            return (ObnevioProfileSection)userConfiguration.Sections[sectionName];
        }
    }
}
