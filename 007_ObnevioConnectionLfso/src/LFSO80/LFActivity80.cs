/*
 * Wraps an LFSO80Lib activity record with its sequence number, SID, user name and type. Callers
 * can also test which specialised activity interface the backing object implements. CreateActivity
 * is the entry point: it reads the activity's Type once and returns a type-specific wrapper for
 * copy, create, delete, move, release and restore entries, and a plain LFActivity80 for anything
 * else. Because the constructor is private, plain instances come only from that factory.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFActivity80 : LFActivity
	{
		private LFActivity80( LFSO80Lib.ILFActivity activity, LFConnection conn )
			: base( activity, conn ) { }

		private LFSO80Lib.ILFActivity LFSO
		{
			get
			{
				return ( LFSO80Lib.ILFActivity ) this.BackingObject;
			}
		}

		public override long SequenceNumber
		{
			get
			{
				return LFSO.SequenceNumber;
			}
		}

		public override string SID
		{
			get
			{
				return LFSO.SID;
			}
		}

		public override LFActivityType Type
		{
			get
			{
				// Goes through Enum80.ParseActivityType, so a backing type with no mapping throws
				// ArgumentException on read instead of returning Unknown.
				return Enum80.ParseActivityType( this.LFSO.Type );
			}
		}

		public override string UserName
		{
			get
			{
				return LFSO.UserName;
			}
		}

		/// <summary>
		/// These checks test which interface the backing object implements, not the Type value. A
		/// true result here means the backing object can be cast to that interface.
		/// </summary>
		public override bool IsRestoreEntry()
		{
			return this.BackingObject is LFSO80Lib.ILFRestoreEntryActivity;
		}

		public override bool IsMoveEntry()
		{
			return this.BackingObject is LFSO80Lib.ILFMoveEntryActivity;
		}

		public override bool IsDeleteEntry()
		{
			return this.BackingObject is LFSO80Lib.ILFDeleteEntryActivity;
		}

		public override bool IsCreateEntry()
		{
			return this.BackingObject is LFSO80Lib.ILFCreateEntryActivity;
		}

		public override bool IsCopyEntry()
		{
			return this.BackingObject is LFSO80Lib.ILFCopyEntryActivity;
		}

		public override bool IsReleaseEntry()
		{
			return this.BackingObject is LFSO80Lib.ILFReleaseEntryActivity;
		}

		/// <summary>
		/// Each specialised case casts the backing object to the matching interface. If Type says,
		/// for example, MoveEntry but the object does not implement ILFMoveEntryActivity, the cast
		/// throws InvalidCastException.
		/// </summary>
		internal static LFActivity CreateActivity( LFSO80Lib.ILFActivity activity, LFConnection connection )
		{
			switch ( activity.Type )
			{
				case LFSO80Lib.Activity_Type.CopyEntry:
					return new LFCopyEntryActivity80( ( LFSO80Lib.ILFCopyEntryActivity ) activity, connection );
				case LFSO80Lib.Activity_Type.CreateEntry:
					return new LFCreateEntryActivity80( ( LFSO80Lib.ILFCreateEntryActivity ) activity, connection );
				case LFSO80Lib.Activity_Type.DeleteEntry:
					return new LFDeleteEntryActivity80( ( LFSO80Lib.ILFDeleteEntryActivity ) activity, connection );
				case LFSO80Lib.Activity_Type.MoveEntry:
					return new LFMoveEntryActivity80( ( LFSO80Lib.ILFMoveEntryActivity ) activity, connection );
				case LFSO80Lib.Activity_Type.ReleaseEntry:
					return new LFReleaseEntryActivity80( ( LFSO80Lib.ILFReleaseEntryActivity ) activity, connection );
				case LFSO80Lib.Activity_Type.RestoreEntry:
					return new LFRestoreEntryActivity80( ( LFSO80Lib.ILFRestoreEntryActivity ) activity, connection );
				// These listed types, SetTemplateFieldValue (which has no case here) and any other
				// value all fall through to default and get the plain wrapper.
				case LFSO80Lib.Activity_Type.AssignTag:
				case LFSO80Lib.Activity_Type.AssignTemplate:
				case LFSO80Lib.Activity_Type.CopyPage:
				case LFSO80Lib.Activity_Type.CreateAnnotation:
				case LFSO80Lib.Activity_Type.CreatePage:
				case LFSO80Lib.Activity_Type.DeleteAnnotation:
				case LFSO80Lib.Activity_Type.DeletePage:
				case LFSO80Lib.Activity_Type.DeleteTemplateField:
				case LFSO80Lib.Activity_Type.MigrateDoc:
				case LFSO80Lib.Activity_Type.ModifyAnnotation:
				case LFSO80Lib.Activity_Type.ModifyDatabaseOption:
				case LFSO80Lib.Activity_Type.ModifyTemplateField:
				case LFSO80Lib.Activity_Type.MovePage:
				case LFSO80Lib.Activity_Type.UnassignTag:
				case LFSO80Lib.Activity_Type.Unknown:
				case LFSO80Lib.Activity_Type.UnsetTemplateFieldValue:
				case LFSO80Lib.Activity_Type.WriteEdoc:
				case LFSO80Lib.Activity_Type.WritePage:
				default:
					return new LFActivity80( activity, connection );
			}
		}
	}
}
