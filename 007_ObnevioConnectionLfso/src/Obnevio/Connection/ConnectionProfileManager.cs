/*
 * Keeps two sets of connection profiles: system-wide ones under the common application data folder
 * and per-user ones under the user's application data folder, each stored as one
 * ConnectionProfiles.xml file. The constructors read both files into sorted in-memory lists.
 * Callers stage edits through the Add and Update calls, which record pending added and changed
 * profiles, while removals act at once on the loaded or added list. Save merges the pending lists
 * into the loaded lists and rewrites each whole file, user file first, then clears the pending
 * lists. Lookups and name checks go by ProfileName, and FindProfile prefers a user profile over a
 * system one with the same name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obnevio.Serialization;
using System.Xml;
using System.IO;
using System.Security;
using Obnevio.Project;

namespace Obnevio.Connection
{
    public class ConnectionProfileManager : IDisposable
    {
        /// <summary>
        /// Profiles loaded from the common file, sorted after reading; WriteProfiles edits this
        /// same list in place and serializes it, so it is also what gets written.
        /// </summary>
        private List<ConnectionProfile> systemProfiles = new List<ConnectionProfile>();
        private List<ConnectionProfile> userProfiles = new List<ConnectionProfile>();
        /// <summary>
        /// Pending edits for system profiles; at save each one is copied with Assign into the
        /// loaded profile of the same name.
        /// </summary>
        private List<ConnectionProfile> changedSystemProfile = new List<ConnectionProfile>();
        private List<ConnectionProfile> changedUserProfile = new List<ConnectionProfile>();
        /// <summary>
        /// Passed as the Removed list to WriteProfiles; at save, each entry deletes the loaded
        /// profile of the same name.
        /// </summary>
        private List<ConnectionProfile> deletedSystemProfile = new List<ConnectionProfile>();
        private List<ConnectionProfile> deletedUserProfile = new List<ConnectionProfile>();
        /// <summary>
        /// Pending new profiles; at save each one is appended to the loaded list, or treated as a
        /// change if a loaded profile already has its name.
        /// </summary>
        private List<ConnectionProfile> addedUserProfile = new List<ConnectionProfile>();
        private List<ConnectionProfile> addedSystemProfile = new List<ConnectionProfile>();
        /// <summary>
        /// Set only by the second constructor, and read only by ReadSystemProfiles and
        /// ReadUserProfiles to choose the first folder they look in.
        /// </summary>
        private bool legacyConversion;

         /// <summary>
         /// Runs once, before the type is first used, and creates both Profiles folders; any
         /// failure is swallowed, and WriteProfiles creates its folder again before writing.
         /// </summary>
         static ConnectionProfileManager()
        {
            try
            {
                //system profiles are saved in the Obnevio\WF\Profiles folder of the common appdata folder
                string CommonAppDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obnevio\\WF\\Profiles");
                //if not exist, create it
                if (!Directory.Exists(CommonAppDataPath))
                {
                    Directory.CreateDirectory(CommonAppDataPath);
                }
                //user profiles are saved in the Obnevio\WF\Profiles folder of the user's appdata folder
                string AppDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obnevio\\WF\\Profiles");
                //if not exist, create it.
                if (!Directory.Exists(AppDataPath))
                {
                    Directory.CreateDirectory(AppDataPath);
                }

            }
            catch
            {
            }
        
        }
        public ConnectionProfileManager()
        {
            
            // Both lists are filled before the constructor returns. A missing file leaves its list
            // empty, but an I/O or XML error while reading propagates out of the constructor.
            ReadSystemProfiles();
            ReadUserProfiles();
    
            
        }

        /// <summary>
        /// With legacyConversion true, each file is looked for first under Obnevio\Workflow.
        /// Writes always go to Obnevio\WF\Profiles.
        /// </summary>
        public ConnectionProfileManager(bool legacyConversion)
        {
            this.legacyConversion = legacyConversion;
            ReadSystemProfiles();
            ReadUserProfiles();


        }

        /// <summary>
        /// Holds nothing to release: files are read with File.ReadAllText and written with
        /// File.WriteAllText, which open and close them within the call.
        /// </summary>
        public void Dispose()
        {
          

        }


        // write profiles to file
        private void WriteProfiles(string folderpath, IList<ConnectionProfile> existing, IList<ConnectionProfile> Removed, IList<ConnectionProfile> Added, IList<ConnectionProfile> Changed)
        {

            // Merges the pending lists into existing in three passes, then writes existing out
            // whole. Removals run first, so a name removed and re-added in one session is appended
            // again. Example: existing {A,B}, Removed {B}, Added {B2 named B, C}, Changed {} gives
            // existing {A,B2,C}.
            if (!Directory.Exists(folderpath))
            {
                Directory.CreateDirectory(folderpath);
            }


            string fullfilepath = System.IO.Path.Combine(folderpath , "ConnectionProfiles.xml");

            StringBuilder sb = new StringBuilder();


            // Each removed entry deletes only the first loaded profile with its name. The break is
            // needed because removing from a List and then continuing its foreach throws
            // InvalidOperationException.
            foreach (ConnectionProfile removed in Removed)
            {
                foreach (ConnectionProfile profile in existing)
                {

                    if (removed.ProfileName == profile.ProfileName)
                    {
                        existing.Remove(profile);
                        break;
                    }
                }
            }


            bool found;
            // An added profile whose name already exists is pushed onto Changed instead of
            // appended, so the next pass copies it into the existing object and no name is added
            // twice.
            foreach (ConnectionProfile added in Added)
            {
                found = false;
                foreach (ConnectionProfile profile in existing)
                {

                    if (added.ProfileName == profile.ProfileName)
                    {
                        Changed.Add(added);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    existing.Add(added);
                }
            }

            // The loaded object is kept and Assign is called on it with the changed profile; a
            // changed profile whose name matches nothing in existing is not written.
            foreach (ConnectionProfile changed in Changed)
            {
                foreach (ConnectionProfile profile in existing)
                {
                    if (profile.ProfileName == changed.ProfileName)
                    {
                        profile.Assign(changed);
                        break;
                    }
                }
            }
           


            // The document is built in memory, with a ConnectionProfileManager root holding
            // whatever WriteXml emits per profile. The file is touched only after serialization
            // finishes, so a throw there leaves the old file as it was.
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(sb, false))
            {
                writer.WriteStartElement("ConnectionProfileManager");
                foreach (ConnectionProfile profile in existing)
                {
                    profile.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            File.WriteAllText(fullfilepath, sb.ToString());
       
            // The pending lists are cleared only after the file has been written; if anything
            // above throws, they are kept.
            Added.Clear();
            Removed.Clear();
            Changed.Clear();
      
        }

        // read profiles from file
        private void ReadProfiles(string fullfilepath, IList<ConnectionProfile> list)
        {
            // The list is cleared before the existence check, so a missing file gives an empty
            // list rather than stale entries.
            list.Clear();

            if (!File.Exists(fullfilepath))
                return;
            
            try
            {
                using (StringReader sr = new StringReader(File.ReadAllText(fullfilepath)))
                {
                    // Whitespace and comments are dropped so the loop below sees only element
                    // nodes.
                    XmlReaderSettings xrs = new XmlReaderSettings();
                    xrs.IgnoreWhitespace = true;
                    xrs.IgnoreComments = true;
                    using (XmlReader reader = XmlReader.Create(sr, xrs))
                    {
                        // Expects the root element to hold ConnectionProfile children. Reading
                        // stops at the first node with any other name. Without a root element, the
                        // list stays empty.
                        if (reader.ReadToFollowing("ConnectionProfileManager"))
                        {
                            // Moves from the root start tag to its first child.
                            reader.Read();
                            while (reader.Name == "ConnectionProfile")
                            {
                                ConnectionProfile profile = new ConnectionProfile();
                                profile.ReadXml(reader);
                                list.Add(profile);
                                // Skips any end tags where ReadXml left the reader, including the
                                // root's closing tag, so the loop test sees the next sibling or
                                // the end of input.
                                while (reader.NodeType == XmlNodeType.EndElement)
                                {
                                    reader.ReadEndElement();
                                }
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                // Rethrown unchanged so read failures reach the code that constructed the manager.
                throw;
            }
            catch (XmlException)
            {
                throw;
            }

        }

        //read from file
        private void ReadSystemProfiles()
        {
            //read system profiles from the common appdata folder
            string appdataPath  = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            if (!legacyConversion)
            {
                appdataPath = System.IO.Path.Combine(appdataPath, "Obnevio\\WF\\Profiles");
            }
            else
            {
                // With legacyConversion true and no file there, the fallback below checks this
                // same Workflow path again before trying Workflow 8.3.
                appdataPath = System.IO.Path.Combine(appdataPath, "Obnevio\\Workflow\\");
            }
            string fullfilepath = System.IO.Path.Combine(appdataPath, "ConnectionProfiles.xml");

            // Lookup order is the chosen folder, then Obnevio\Workflow, then Obnevio\Workflow
            // 8.3. If none has the file, the last path is passed on and ReadProfiles returns an
            // empty list.
            if (!File.Exists(fullfilepath))
            {
                appdataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obnevio\\Workflow\\");
                fullfilepath = System.IO.Path.Combine(appdataPath, "ConnectionProfiles.xml");
                if (!File.Exists(fullfilepath))
                {
                    appdataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obnevio\\Workflow 8.3\\");
                    fullfilepath = System.IO.Path.Combine(appdataPath, "ConnectionProfiles.xml");
                }
            }
            
            ReadProfiles(fullfilepath, systemProfiles);         
            // List.Sort uses ConnectionProfile's default comparer; order is set only here, and
            // profiles appended at save time are not re-sorted.
            systemProfiles.Sort();
        }

        //read from file
        private void ReadUserProfiles()
        {
            //read user profiles from the personal appdata folder
            string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!legacyConversion)
            {
                appdataPath = System.IO.Path.Combine(appdataPath, "Obnevio\\WF\\Profiles");
            }
            else
            {
                appdataPath = System.IO.Path.Combine(appdataPath, "Obnevio\\Workflow\\");
            }
            string fullfilepath = System.IO.Path.Combine(appdataPath, "ConnectionProfiles.xml");
            // Same three-folder lookup as ReadSystemProfiles, but under the user's application
            // data folder.
            if (!File.Exists(fullfilepath))
            {
                appdataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obnevio\\Workflow\\");
                fullfilepath = System.IO.Path.Combine(appdataPath, "ConnectionProfiles.xml");
                if (!File.Exists(fullfilepath))
                {
                    appdataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obnevio\\Workflow 8.3\\");
                    fullfilepath = System.IO.Path.Combine(appdataPath, "ConnectionProfiles.xml");
                }
            }

            ReadProfiles(fullfilepath, userProfiles);
            // UserProfiles returns userProfiles, so this sorts the list just read.
            UserProfiles.Sort();
        }

        // write back to file
        private void WriteSystemProfiles()
        {
            try
            {
                // Always writes to WF\Profiles, wherever the profiles were read from, so a legacy
                // read followed by Save puts them in the new folder and leaves the old file as it
                // was.
                string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                appdataPath = System.IO.Path.Combine(appdataPath, "Obnevio\\WF\\Profiles");
                WriteProfiles(appdataPath, systemProfiles, deletedSystemProfile, addedSystemProfile, changedSystemProfile);
            }
            catch (Exception ex)
            {
                // Errors are reported here and not rethrown, so Save goes on to the other file and
                // its caller sees no exception.
                BaseProject.ShowErrorMessage(ex);
            }

        }

        // write back to file
        private void WriteUserProfiles()
        {
            try
            {
                string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                appdataPath = System.IO.Path.Combine(appdataPath, "Obnevio\\WF\\Profiles");
                WriteProfiles(appdataPath, userProfiles, deletedUserProfile, addedUserProfile, changedUserProfile);
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex);
            }
        }

        public void Save()
        {
            // The user file is written before the system file; a failure in one does not stop the
            // other, because each writer catches its own exceptions.
            WriteUserProfiles();
            WriteSystemProfiles();
        }

        /// <summary>
        /// list of existing profiles
        /// </summary>
        public List<ConnectionProfile> SystemProfiles
        {
            get
            {
                // Returns the live list, not a copy; changes made through it skip the pending
                // lists but are still written at the next Save, since WriteProfiles serializes
                // this list.
                return systemProfiles;
            }
        }

        /// <summary>
        /// list of existing profiles
        /// </summary>
        public List<ConnectionProfile> UserProfiles
        {
            get
            {
                return userProfiles;
            }
        }

        public List<ConnectionProfile> AddedSystemProfiles
        {
            get
            {
                // Profiles added but not yet saved appear here, not in SystemProfiles.
                return addedSystemProfile;
            }
        }

        public List<ConnectionProfile> AddedUserProfiles
        {
            get
            {
                return addedUserProfile;
            }
        }


        /// <summary>
        /// Check if profile name already exist for system profiles
        /// </summary>
        /// <param name="name"></param>
        /// <returns> false if name already exist</returns>
        public bool ValidateSystemName(string name)
        {
            //can't contain two profile with the same name
            foreach (ConnectionProfile profile in systemProfiles)
            {
                // Both loaded and staged-added names are checked, so a second add with the same
                // name is caught before Save.
                if (profile.ProfileName.CompareTo(name)==0)
                {
                    return false;
                }
            }

            foreach (ConnectionProfile profile in addedSystemProfile)
            {
                if (profile.ProfileName.CompareTo(name) == 0)
                {
                    return false;
                }
            }
            return true;
           
        }

        /// <summary>
        /// Check if profile name already exist for user profiles
        /// </summary>
        /// <param name="name"></param>
        /// <returns> false if name already exist</returns>
        public bool ValidateUserName(string name)
        {
            //can't contain two profile with the same name
            foreach (ConnectionProfile profile in userProfiles)
            {
                if (profile.ProfileName.CompareTo(name) == 0)
                {
                    return false;
                }
            }

            foreach (ConnectionProfile profile in addedUserProfile)
            {
                if (profile.ProfileName.CompareTo(name) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Updates a user profile by swaping out current user profile to be updated with a new version
        /// </summary>
        /// <param name="profile"></param>
        public void UpdateUserProfile(ConnectionProfile profile)
        {
            UpdateProfile(changedUserProfile, addedUserProfile, profile);
        }

        /// <summary>
        /// Updates a system profile by swaping out current user profile to be updated with a new version
        /// </summary>
        /// <param name="profile"></param>
        public void UpdateSystemProfile(ConnectionProfile profile)
        {
            UpdateProfile(changedSystemProfile, addedSystemProfile, profile);
        }
        /// <summary>
        /// Updates a profile by swaping out current a profile to be updated with a new version
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="changed"></param>
        /// <param name="added"></param>
        private void UpdateProfile(IList<ConnectionProfile> changed, IList<ConnectionProfile>added,ConnectionProfile profile)
        {
            // If a profile with that name is already staged as changed or added, the new values
            // are copied into that staged object. Example: updating a profile added earlier in the
            // session edits the added entry, so Save appends it once.
            foreach (ConnectionProfile changedprofile in changed)
            {
                if (changedprofile.ProfileName == profile.ProfileName)
                {
                    changedprofile.Assign(profile);
                    return;
                }
            }
            foreach (ConnectionProfile changedprofile in added)
            {
                if (changedprofile.ProfileName == profile.ProfileName)
                {
                    changedprofile.Assign(profile);
                    return;
                }
            }

            // The caller's object itself is stored, so edits made to it before Save are also
            // written.
            changed.Add(profile);
           
        }
        /// <summary>
        /// Adds a user profile 
        /// </summary>
        /// <param name="profile"></param>
        public void  AddUserProfile(ConnectionProfile profile)
        {
            // No name check is done here; a duplicate that reaches Save becomes a change to the
            // existing profile.
            addedUserProfile.Add(profile);
        }

        /// <summary>
        /// Adds a system profile 
        /// </summary>
        /// <param name="profile"></param>
        public void AddSystemProfile(ConnectionProfile profile)
        {
            addedSystemProfile.Add(profile);
        }

        /// <summary>
        /// Returns a name that is unique among the current list of existing profiles
        /// </summary>
        /// <param name="name"></param>
        /// <param name="profiles"></param>
        /// <param name="added"></param>
        /// <returns></returns>
        private string GetSafeName(string name, List<ConnectionProfile>  profiles, List<ConnectionProfile> added)
        {
            // Example: with Prod and Prod (1) in profiles, Prod gives Prod (2): Prod (1) is found,
            // i becomes 2, and Prod (2) is not found.
            int i = 1;
            bool alreadyexist = false;
            foreach (ConnectionProfile profile in profiles)
            {
                if (profile.ProfileName == name)
                {
                    alreadyexist = true;
                    break;
                }
            }
            
            if (!alreadyexist)
                return name;

            string newname = null;
            bool success;
            do
            {
                success = true;
                newname =name + " (" + i.ToString() + ")";
                foreach (ConnectionProfile profile in profiles)
                {
                    if (profile.ProfileName == newname)
                    {
                        success = false;
                        break;
                    }
                }
                i++;
            } while (!success);
            return newname;
        }

        /// <summary>
        /// Removes a user profile.
        /// </summary>
        /// <param name="profile">profile to remove</param>
        public void RemoveUserProfile(ConnectionProfile profile)
        {
            RemoveProfile(profile, addedUserProfile, userProfiles);
        }

        /// <summary>
        /// Removes a system profile.
        /// </summary>
        /// <param name="profile">profile to remove</param>
        public void RemoveSystemProfile(ConnectionProfile profile)
        {
            RemoveProfile(profile, addedSystemProfile, systemProfiles);
        }

        /// <summary>
        /// Removes a either a user or system profile. 
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="added"></param>
        /// <param name="existing"></param>
        private void RemoveProfile(ConnectionProfile profile, IList<ConnectionProfile> added, IList<ConnectionProfile> existing)
        {
            // A profile staged as added is just unstaged and never reaches the file; otherwise the
            // loaded entry leaves the in-memory list at once, and the next Save writes the file
            // without it. Only the first match is removed, and the method returns right after
            // Remove, so the enumeration does not continue.
            foreach (ConnectionProfile profiletoremove in added)
            {
                if (profiletoremove.ProfileName == profile.ProfileName)
                {
                    added.Remove(profiletoremove);
                    return;
                }
            }
            foreach (ConnectionProfile profiletoremove in existing)
            {
                if (profiletoremove.ProfileName == profile.ProfileName)
                {
                    existing.Remove(profiletoremove);
                    return;
                }
            }
      
        }
        
        /// <summary>
        /// Find profile by ProfileName. If not found return null
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public ConnectionProfile FindProfile(string profileName)
        {
            // User profiles are searched first, so a user profile hides a system profile with the
            // same name; staged-added profiles are not searched.
            foreach (ConnectionProfile profile in UserProfiles)
            {
                if (profile.ProfileName == profileName)
                {
                    return profile;
                }
            }
            foreach (ConnectionProfile profile in SystemProfiles)
            {
                if (profile.ProfileName == profileName)
                {
                    return profile;
                }
            }
            return null;
        }
    }
}
