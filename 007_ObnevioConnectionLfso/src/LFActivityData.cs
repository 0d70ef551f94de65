/*
 * Snapshots one repository activity into a flat object array whose slots are addressed by
 * LFActivityProperty values. Create is the public entry: it accepts eight activity types and
 * returns null for every other, and only then runs the constructor. The constructor copies type,
 * SID and sequence number before Initialize downcasts the activity to its concrete class and fills
 * slots through SetProperty. Readers pull values back with GetProperty; which value sits in which
 * slot is decided per activity type in Initialize, so a reader has to know the type it holds.
 */
using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents Obnevio Server or Database Activities
    /// </summary>
    public class LFActivityData
    {
        #region Private Members

        /// <summary>
        /// Slot storage sized per activity type in Initialize; a slot's index is the numeric value
        /// of an LFActivityProperty, and slots a case does not write stay null.
        /// </summary>
        private object[] data;
        private LFActivityType type;
        private string userSID;
        private long sequenceNumber;

        #endregion

        #region Constructor

        /// <summary>
        /// Outside this class and its subclasses only Create reaches this constructor; type must be
        /// assigned before Initialize runs, because Initialize switches on it.
        /// </summary>
        protected LFActivityData(LFActivity activity)
        {
            type = activity.Type;
            this.userSID = activity.SID;
            this.sequenceNumber = activity.SequenceNumber;
            Initialize(activity);
        }

        /// <summary>
        /// Creates a new LFActivityData object
        /// </summary>
        /// <param name="activity">This is an LFActivity object</param>
        public static LFActivityData Create(LFActivity activity)
        {
            // Returns null, not an exception, for any type outside these eight, so callers must
            // check for null; each listed type has a matching case in Initialize.
            switch (activity.Type)
            {
                case LFActivityType.CopyEntry:
                case LFActivityType.CreateDocumentSignature:
                case LFActivityType.CreateEntry:
                case LFActivityType.DeleteEntry:
                case LFActivityType.MoveEntry:
                case LFActivityType.RestoreEntry:
                case LFActivityType.ReleaseEntry:
                case LFActivityType.Versioning:
                    return new LFActivityData(activity);
                default:
                    return null;
            }
        }
        #endregion

        #region Public Methods

        public long SequenceNumber
        {
            get
            {
                return sequenceNumber;
            }
        }

        internal string UserSID
        {
            get
            {
                return userSID;
            }
        }

        internal LFActivityType ActivityType
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Gets the LFActivityType.
        /// </summary>
        public LFActivityType GetActivityType()
        {
            return type;
        }

        /// <summary>
        /// Unboxing cast: throws InvalidCastException if the stored object is not exactly a T (for
        /// example reading a boxed long as int), NullReferenceException if T is a value type and
        /// the slot is null, and IndexOutOfRangeException if the property's number is not below
        /// this activity's array length.
        /// </summary>
        internal T GetProperty<T>(LFActivityProperty property)
        {
            return (T)data[(int)property];
        }

        /// <summary>
        /// Untyped read with the same bounds rule; returns null for an in-range slot that the
        /// activity's case did not set.
        /// </summary>
        internal object GetProperty(LFActivityProperty property)
        {
            return data[(int)property];
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Each case casts the activity to the class for its type, so an LFActivity whose Type
        /// disagrees with its runtime class throws InvalidCastException here.
        /// </summary>
        private void Initialize(LFActivity activity)
        {
            switch (type)
            {
                case LFActivityType.CreateEntry:
                    LFCreateEntryActivity createActivity = (LFCreateEntryActivity)activity;
                    // The array length must exceed the largest LFActivityProperty number written
                    // in this case, otherwise SetProperty throws IndexOutOfRangeException; in
                    // every case the length equals the number of SetProperty calls that follow.
                    data = new object[5];
                    SetProperty(LFActivityProperty.EntryId, createActivity.EntryId);
                    SetProperty(LFActivityProperty.EntryGuid, createActivity.EntryGUID);
                    SetProperty(LFActivityProperty.EntryPath, createActivity.EntryPath);
                    SetProperty(LFActivityProperty.EntryType, createActivity.EntryType);
                    SetProperty(LFActivityProperty.SourcePath, createActivity.IsLocked);
                    break;
                case LFActivityType.DeleteEntry:
                    LFDeleteEntryActivity deleteEntry = (LFDeleteEntryActivity)activity;
                    // Seven slots for the seven properties written below; besides the entry
                    // itself, this case records the parent's GUID and path.
                    data = new object[7];
                    SetProperty(LFActivityProperty.SourceEntryGuid, deleteEntry.ParentGuid);
                    SetProperty(LFActivityProperty.EntryGuid, deleteEntry.EntryGUID);
                    SetProperty(LFActivityProperty.EntryId, deleteEntry.EntryID);
                    SetProperty(LFActivityProperty.EntryPath, deleteEntry.EntryPath);
                    SetProperty(LFActivityProperty.EntryType, deleteEntry.EntryType);
                    SetProperty(LFActivityProperty.SourcePath, deleteEntry.ParentPath);
                    SetProperty(LFActivityProperty.IsVersionControlled, deleteEntry.ParentId);                    
                    break;
                case LFActivityType.CopyEntry:
                    LFCopyEntryActivity copyActivity = (LFCopyEntryActivity)activity;
                    data = new object[7];
                    // The Entry slots describe the copy at its destination and the Source slots
                    // the original, so EntryId here is the new entry's id, not the copied one's.
                    SetProperty(LFActivityProperty.EntryGuid, copyActivity.DestEntryGUID);
                    SetProperty(LFActivityProperty.EntryId, copyActivity.DestEntryID);
                    SetProperty(LFActivityProperty.EntryPath, copyActivity.DestEntryPath);
                    SetProperty(LFActivityProperty.EntryType, copyActivity.EntryType);
                    SetProperty(LFActivityProperty.SourceEntryGuid, copyActivity.SourceEntryGUID);
                    SetProperty(LFActivityProperty.SourcePath, copyActivity.SourceEntryPath);
                    SetProperty(LFActivityProperty.IsVersionControlled, copyActivity.SourceEntryID);                    
                    break;
                case LFActivityType.MoveEntry:
                    LFMoveEntryActivity moveActivity = (LFMoveEntryActivity)activity;
                    data = new object[5];
                    SetProperty(LFActivityProperty.EntryGuid, moveActivity.EntryGUID);
                    SetProperty(LFActivityProperty.EntryId, moveActivity.EntryID);
                    // EntryPath takes the path after the move and SourcePath the path before it;
                    // id and GUID belong to the one entry that moved.
                    SetProperty(LFActivityProperty.EntryPath, moveActivity.DestEntryPath);
                    SetProperty(LFActivityProperty.EntryType, moveActivity.EntryType);
                    SetProperty(LFActivityProperty.SourcePath, moveActivity.SourceEntryPath);
                    break;
                case LFActivityType.ReleaseEntry:
                    LFReleaseEntryActivity releaseActivity = (LFReleaseEntryActivity)activity;
                    data = new object[6];
                    SetProperty(LFActivityProperty.EntryGuid, releaseActivity.EntryGUID);
                    SetProperty(LFActivityProperty.EntryId, releaseActivity.EntryID);
                    SetProperty(LFActivityProperty.EntryPath, releaseActivity.EntryPath);
                    SetProperty(LFActivityProperty.EntryType, releaseActivity.EntryType);
                    SetProperty(LFActivityProperty.SourcePath, releaseActivity.Activities);
                    SetProperty(LFActivityProperty.IsVersionControlled, releaseActivity.IsVersionControlled);
                    break;
                case LFActivityType.RestoreEntry:
                    LFRestoreEntryActivity restoreActivity = (LFRestoreEntryActivity)activity;
                    // Four slots only: this case writes no Source values.
                    data = new object[4];
                    SetProperty(LFActivityProperty.EntryGuid, restoreActivity.EntryGUID);
                    SetProperty(LFActivityProperty.EntryId, restoreActivity.EntryID);
                    SetProperty(LFActivityProperty.EntryPath, restoreActivity.EntryPath);
                    SetProperty(LFActivityProperty.EntryType, restoreActivity.EntryType);
                    break;
                case LFActivityType.CreateDocumentSignature:
                    LFCreateDocumentSignatureActivity createDsActivity = (LFCreateDocumentSignatureActivity)activity;
                    data = new object[4];
                    SetProperty(LFActivityProperty.EntryGuid, createDsActivity.EntryGUID);
                    SetProperty(LFActivityProperty.EntryId, createDsActivity.EntryId);
                    SetProperty(LFActivityProperty.EntryPath, createDsActivity.EntryPath);
                    SetProperty(LFActivityProperty.EntryType, createDsActivity.SignatureId);
                    break;
                case LFActivityType.Versioning:
                    LFVersioningActivity versioningActivity = (LFVersioningActivity)activity;
                    data = new object[5];
                    SetProperty(LFActivityProperty.EntryGuid, versioningActivity.EntryGUID);
                    SetProperty(LFActivityProperty.EntryId, versioningActivity.EntryId);
                    SetProperty(LFActivityProperty.EntryPath, versioningActivity.EntryPath);
                    SetProperty(LFActivityProperty.EntryType, versioningActivity.Version);
                    SetProperty(LFActivityProperty.SourcePath, versioningActivity.VersioningAction);
                    break;
                // Leaves data null, unlike the default's empty array, so any GetProperty call
                // would throw NullReferenceException; Create never builds an instance for Unknown.
                case LFActivityType.Unknown:
                    break;
                default:
                    // Empty array: every GetProperty call then throws IndexOutOfRangeException;
                    // none of the types Create admits reaches this branch.
                    data = new object[0];
                    break;
            }
        }

        /// <summary>
        /// The slot index is the enum's numeric value with no range check, so a property beyond
        /// this activity's array surfaces as IndexOutOfRangeException.
        /// </summary>
        private void SetProperty(LFActivityProperty property, object value)
        {
            int index = (int)property;
            data[index] = value;
        }
        #endregion
    }
}
