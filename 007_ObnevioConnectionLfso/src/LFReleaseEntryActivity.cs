using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// LFReleaseEntryActivity represents an activity that releases (check-in, release-lock etc) a Obnevio entry
    /// </summary>
    public abstract class LFReleaseEntryActivity : LFActivity
    {
        /// <summary>
        /// Inherited by child classes to initialize an instance of this class.
        /// </summary>
        /// <param name="backingObject">The object that should back this object.  Argument cannot be null.</param>
        /// <param name="conn">Connection object associated with this object.</param>
        /// <seealso cref="LFObject.LFObject(Object, LFConnection)"/>
        protected LFReleaseEntryActivity( object backingObject, LFConnection conn )
            : base( backingObject, conn )
        {
        }

        /// <summary>
        /// Gets the type and combined type of activities that apply to releasing an Entry.
        /// </summary>
        public abstract uint Activities { get; }

        /// <summary>
        /// Gets the entry that is referenced by this object.
        /// </summary>
        public abstract ILFEntry Entry { get; }

        /// <summary>
        /// Gets the path of the entry t he activity is occurring on.  Check-in activities have this as null.
        /// </summary>
        public abstract string EntryPath { get; }

        /// <summary>
        /// Gets the entry ID of the checked-out entry for check-in activities, or null otherwise.
        /// </summary>
        public abstract int EntryID { get; }

        /// <summary>
        /// Gets the Globally Unique Identifier (GUID) of the checked-out entry for check-in activities, or null otherwise.
        /// </summary>
        public abstract string EntryGUID { get; }

        /// <summary>
        /// Gets the entry type of this activity.
        /// </summary>
        public abstract LFEntryType EntryType { get; }

        /// <summary>
        /// Gets a value indicating whether this entry is version controlled or not.
        /// </summary>
        public abstract bool IsVersionControlled { get; }

        /// <summary>
        /// Checks whether the current <code>LFEntryReleaseActivity</code> has the specified activity type set, as an individual activity or as as part of the combined activity flags.
        /// </summary>
        public bool HasActivity(LFActivityType activity)
        {
            // Zero names no activity, so it is answered false without asking the backing object.
            if (activity == 0)
                return false;
            // Any nonzero value, single or combined, is passed to the derived test.
            return HasActivityInternal(activity);
        }

        /// <summary>
        /// Disposing this wrapper leaves the backing COM object unreleased.
        /// </summary>
        protected override bool ReleaseCOMObjectOnDispose
        {
            get {return false;}
        }
        /// <summary>
        /// HasActivity screens out zero before it calls this method.
        /// </summary>
        protected abstract bool HasActivityInternal(LFActivityType activity);
    }
}
