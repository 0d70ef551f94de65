using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LFSO = LFSO90Lib;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Base class for LFActivity
	/// </summary>
	public abstract class LFActivity : LFObject
	{
		#region Static

		#region Fields
		/// <summary>
		/// Process-wide cache shared by every connection, keyed by SID with case ignored. Entries
		/// stay until ClearCachedNames runs, so a renamed user keeps the old name until then.
		/// </summary>
		private static Dictionary<string, string> cacheOfTrusteeSidToName = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
		/// <summary>
		/// This one lock guards the dictionary above, which is not safe for concurrent writes.
		/// </summary>
		private static ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
		#endregion
		#endregion

		#region Class
		#region Constructor(s)
		protected LFActivity(object backingObject, LFConnection connection) : base(backingObject, connection)
		{
		}
		#endregion
		#region Protected Property(s)
		/// <summary>
		/// Get the cached Interop Object
		/// </summary>
		protected LFActivityData CachedData
		{
			get
			{
				return this.BackingObject as LFActivityData;
			}
		}
		#endregion
		#region Public Property(s)
		/// <summary>
		/// Sequence number for this change
		/// </summary>
		public abstract long SequenceNumber { get; }
		/// <summary>
		/// SID of user who made this change
		/// </summary>
		public abstract string SID { get; }
		/// <summary>
		/// Type of activity this activity represents
		/// </summary>
		public abstract LFActivityType Type { get; }
		/// <summary>
		/// User name of user who made this change (if caller has necessary access)
		/// </summary>
		public abstract string UserName { get; }
		#endregion
		#region Public Method(s)
		/// <summary>Return the user name for the current activity, caching the result by SID.
		/// </summary>
		/// <param name="activity">LFActivity object.</param>
		/// <param name="doNotFallBackToUserName">If true, the SID is returned when the trustee name cannot be
		/// obtained. Otherwise, the activity's user name is tried first, and the SID is returned when that fails too.</param>
		public static string GetCachedUserName(LFActivity activity, bool doNotFallBackToUserName = false)
		{
			string sid = activity.SID;

			//See if name is already cached
			string name;
			// Cache hits take only a shared lock, so they don't block each other. The read scope
			// ends before the write lock below is taken.
			using (new ReadLock(LFActivity.cacheLock))
			{
				if (LFActivity.cacheOfTrusteeSidToName.TryGetValue(sid, out name))
					return name;
			}

			// Another thread may have added this SID between the two locks, so the cache is
			// checked again under the exclusive lock.
			using (WriteLock write = new WriteLock(LFActivity.cacheLock))
			{
				//Check cache again, this time exclusive
				if (LFActivity.cacheOfTrusteeSidToName.TryGetValue(sid, out name))
					return name;

				//if not in cache, lookup

				//First lookup Trustee
				try
				{
					// This server call runs while the write lock is held, so every other name
					// lookup waits for it to finish.
					ILFSecurableTrustee trustee = activity.Connection.Repository.GetTrusteeBySID(sid);
					name = trustee.Name;
				}
				catch
				{
					//For deleted users we can't look up the name, as activities don't retain the name
					if (!doNotFallBackToUserName)
					{
						try
						{
							name = activity.UserName;
						}
						catch
						{
							//Cache that name can't be retrieved
							LFActivity.cacheOfTrusteeSidToName[sid] = activity.SID;
							// A failed lookup is cached as the SID itself, so later calls return
							// the SID without asking the server again.
							return activity.SID;
						}
					}
					else
					{
						name = activity.SID;
					}
				}

				// The result is cached whichever way it was found, even when it is the SID. A
				// first call with doNotFallBackToUserName true for a deleted user therefore makes
				// later calls with false return the SID too.
				LFActivity.cacheOfTrusteeSidToName[sid] = name;
				return name;
			}
		}

		/// <summary>
		/// Clear the cache of activity SIDs to names
		/// </summary>
		public static void ClearCachedNames()
		{
			using (WriteLock write = new WriteLock(LFActivity.cacheLock))
			{
				LFActivity.cacheOfTrusteeSidToName.Clear();
			}
		}
		/// <summary>
		/// Activity is a Move Entry type activity
		/// </summary>
		/// <returns>True if the activity is a MoveEntry type activity</returns>
		public virtual bool IsMoveEntry()
		{
			return (this.Type == LFActivityType.MoveEntry);
		}
		/// <summary>
		/// Activity is a Delete Entry type activity
		/// </summary>
		/// <returns>True if the activity is a Delete Entry type activity</returns>
		public virtual bool IsDeleteEntry()
		{
			return (this.Type == LFActivityType.DeleteEntry);
		}
		/// <summary>
		/// Activity is a Create Entry type activity
		/// </summary>
		/// <returns>True if the activity is a CreateEntry type activity</returns>
		public virtual bool IsCreateEntry()
		{
			return (this.Type == LFActivityType.CreateEntry);
		}
		/// <summary>
		/// Activity is a Copy Entry type activity
		/// </summary>
		/// <returns>True if the activity is a Copy Entry type activity</returns>
		public virtual bool IsCopyEntry()
		{
			return (this.Type == LFActivityType.CopyEntry);
		}
		/// <summary>
		/// Activity is a Release Entry type activity
		/// </summary>
		/// <returns>True if the activity is a ReleaseEntry type activity</returns>
		public virtual bool IsReleaseEntry()
		{
			return (this.Type == LFActivityType.ReleaseEntry);
		}
		/// <summary>
		/// Activity is a Restore Entry type activity
		/// </summary>
		/// <returns>True if the activity is a RestoreEntry type activity</returns>
		public virtual bool IsRestoreEntry()
		{
			return (this.Type == LFActivityType.RestoreEntry);
		}

		#endregion
		#region Protected Method(s)

		/// <summary>
		/// Reload activity from Server, updating backing object
		/// </summary>
		/// <returns>True if activity reloaded successfully, False otherwise</returns>
		protected virtual bool ReloadActivity()
		{
			// Asks for the range that starts and ends at this sequence number. If that yields
			// nothing, the backing object stays unchanged and false is returned.
			using (LFActivityStream s = this.Connection.Repository.GetActivities(this.SequenceNumber, this.SequenceNumber))
			{
				if (!s.Eof)
				{
					LFActivity refreshed = s.Next;
					if (refreshed != null)
					{
						this.BackingObject = refreshed.BackingObject;
						return true;
					}

				}
			}

			return false;
		}
		#endregion
		#endregion
	}
}
