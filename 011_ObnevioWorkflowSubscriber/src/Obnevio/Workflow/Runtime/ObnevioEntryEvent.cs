using System;
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// One repository event on an entry, as the subscriber evaluates starting rules and wait
    /// conditions against it: the repository activity (when there is one), the entry it touched
    /// (loaded on first use), who caused it, and a cache the conditions share while evaluating.
    /// </summary>
    public class ObnevioEntryEvent : IDisposable
    {
        private ILFEntry entry;
        private bool entryLoaded;
        private string userName;
        private string userSid;

        public ObnevioEntryEvent(LFActivity activity, LFConnection connection, ConnectionProfile profile)
        {
            Activity = activity;
            Connection = connection;
            PropertyCache = new PropertyBag();
            CacheHelper.SetEntryEvent(this, PropertyCache);
        }

        public ObnevioEntryEvent(ILFEntry entry, LFConnection connection, ConnectionProfile profile, PropertyBag cache)
        {
            this.entry = entry;
            this.entryLoaded = entry != null;
            Connection = connection;
            PropertyCache = cache;
            CacheHelper.SetEntryEvent(this, PropertyCache);
        }

        /// <summary>The repository activity of the event; null for an event made from an entry alone.</summary>
        public LFActivity Activity { get; set; }

        public LFConnection Connection { get; private set; }

        public PropertyBag PropertyCache { get; private set; }

        /// <summary>Gives the user name when it is first asked for, in place of the activity's user.</summary>
        public Func<ObnevioEntryEvent, string> UserNameCallback { get; set; }

        public string UserName
        {
            get
            {
                if (this.userName == null)
                {
                    // Taken off before the call, so that a callback that reads UserName gets the activity's user.
                    Func<ObnevioEntryEvent, string> callback = UserNameCallback;
                    UserNameCallback = null;
                    this.userName = callback != null ? callback(this) : Activity != null ? LFActivity.GetCachedUserName(Activity) : null;
                }
                return this.userName;
            }
            set { this.userName = value; }
        }

        public string UserSid
        {
            get { return this.userSid ?? (Activity != null ? Activity.SID : null); }
            set { this.userSid = value; }
        }

        public long SequenceNumber
        {
            get { return Activity != null ? Activity.SequenceNumber : 0; }
        }

        /// <summary>What the activity tells of its entry (a copy's of the copy, a move's of the entry where it went); null
        /// for an activity on no entry.</summary>
        private LFActivityData ActivityData
        {
            get { return Activity != null ? LFActivityData.Create(Activity) : null; }
        }

        public int EntryId
        {
            get { return this.entry != null ? this.entry.ID : ActivityData?.GetProperty<int>(LFActivityProperty.EntryId) ?? 0; }
        }

        public string FullPath
        {
            get { return this.entry != null ? this.entry.FullPath : (string)ActivityData?.GetProperty(LFActivityProperty.EntryPath); }
        }

        public string EntryName
        {
            get
            {
                if (this.entry != null)
                {
                    return this.entry.Name;
                }
                string path = FullPath;
                return path == null ? null : path.Substring(path.LastIndexOf('\\') + 1);
            }
        }

        public string EntryGuid
        {
            get { return this.entry != null ? this.entry.EntryGUID : (string)ActivityData?.GetProperty(LFActivityProperty.EntryGuid); }
        }

        /// <summary>The entry, read from the repository on first use; null when it no longer exists.</summary>
        public ILFEntry Entry
        {
            get
            {
                EnsureEntryLoaded();
                return this.entry;
            }
        }

        /// <summary>Whether the entry itself has been read from the repository.</summary>
        public bool IsRealEntryLoaded
        {
            get { return this.entry != null; }
        }

        public void EnsureEntryLoaded()
        {
            if (this.entryLoaded)
            {
                return;
            }
            this.entryLoaded = true;
            int id = EntryId;
            if (id > 0)
            {
                Connection.Repository.TryGetEntryById(id, out this.entry);
            }
        }

        /// <summary>Forgets the user names looked up for activities' users, so that renamed users show their new names.</summary>
        public static void ClearTrusteeNameCache()
        {
            LFActivity.ClearCachedNames();
        }

        public void Dispose()
        {
            if (this.entry != null)
            {
                this.entry.Dispose();
                this.entry = null;
            }
        }
    }
}
