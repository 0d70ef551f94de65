/*
 * Adapts one activity-log record to LFActivity and also serves as the factory for activity
 * wrappers. Create chooses a specialised subclass from the record's ActivityType and casts the
 * record to the matching library type. Any other type falls back to this general class. Because
 * the constructor is private, instances of this class itself are made only through Create.
 */
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
	internal class LFActivityRA : LFActivity
	{
		private LFActivityRA(ActivityRecord record, LFConnection connection) : base(record, connection) { }

		public override long SequenceNumber
		{
			get
			{
				return Record.SequenceNumber;
			}
		}

		public override string SID
		{
			get
			{
				return Record.UserSid.Value;
			}
		}

		public override LFActivityType Type
		{
			get
			{
				return EnumRA.ParseActivityType(Record.ActivityType);
			}
		}

		public override string UserName
		{
			get
			{
				// The name is resolved on every read through the connection's session. The order
				// is account name, then LDAP friendly name, then distinguished name, as set out in
				// GetTrusteeDisplayName.
				return Record.UserSid.GetTrusteeDisplayName(Extensions.GetSession(this));
			}
		}

		protected ActivityRecord Record
		{
			get
			{
				return (ActivityRecord)BackingObject;
			}
		}

		/// <summary>
		/// These checks compare the raw record type, so they give the same answer whichever wrapper
		/// class Create chose.
		/// </summary>
		public override bool IsMoveEntry()
		{
			return Record.ActivityType == ActivityType.MoveEntry;
		}

		public override bool IsDeleteEntry()
		{
			return Record.ActivityType == ActivityType.DeleteEntry;
		}

		public override bool IsCreateEntry()
		{
			return Record.ActivityType == ActivityType.CreateEntry;
		}

		public override bool IsCopyEntry()
		{
			return Record.ActivityType == ActivityType.CopyEntry;
		}

		public override bool IsReleaseEntry()
		{
			return Record.ActivityType == ActivityType.ReleaseEntry;
		}

		/// <summary>
		/// Each case casts the record to its concrete class, so a record whose ActivityType does
		/// not match its runtime class throws InvalidCastException. For example,
		/// ActivityType.AddVersion yields an LFVersioningActivityRA, while a type not listed, such
		/// as one without its own case, yields a plain LFActivityRA.
		/// </summary>
		internal static LFActivity Create(ActivityRecord record, LFConnection connection)
		{
			switch (record.ActivityType)
			{
				case ActivityType.CopyEntry:
					return new LFCopyEntryActivityRA((CopyEntryActivity)record, connection);
				case ActivityType.CreateDocumentSignature:
					return new LFCreateDocumentSignatureActivityRA((CreateDocumentSignatureActivity)record, connection);
				case ActivityType.CreateEntry:
					return new LFCreateEntryActivityRA((CreateEntryActivity)record, connection);
				case ActivityType.DeleteEntry:
					return new LFDeleteEntryActivityRA((DeleteEntryActivity)record, connection);
				case ActivityType.MoveEntry:
					return new LFMoveEntryActivityRA((MoveEntryActivity)record, connection);
				case ActivityType.ReleaseEntry:
					return new LFReleaseEntryActivityRA((ReleaseEntryActivity)record, connection);
				case ActivityType.RestoreEntry:
					return new LFRestoreEntryActivityRA((RestoreEntryActivity)record, connection);
				case ActivityType.AddVersion:
					return new LFVersioningActivityRA((VersioningActivity)record, connection);
			}

			return new LFActivityRA(record, connection);
		}
	}
}
