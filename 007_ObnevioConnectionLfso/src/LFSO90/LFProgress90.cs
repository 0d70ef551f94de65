using System;
namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// Progress adapter for a long-running server operation; values are as of the last refresh of
	/// the COM object.
	/// </summary>
	internal sealed class LFProgress90 : Obnevio.Connection.Lfso.LFProgress
	{
		internal LFProgress90(global::LFSO90Lib.ILFProgress backingObject, Obnevio.Connection.Lfso.LFConnection connection) : base(backingObject, connection)
		{
		}
		private global::LFSO90Lib.ILFProgress LFSO
		{
			get
			{
				return (global::LFSO90Lib.ILFProgress)this.BackingObject;
			}
		}
		public override bool IsComplete
		{
			get
			{
				return this.LFSO.IsComplete;
			}
		}
		public override bool HasLog
		{
			get
			{
				return this.LFSO.HasLog;
			}
		}
		public override int Percentage
		{
			get
			{
				return this.LFSO.Percentage;
			}
		}
		public override int SecondsElapsed
		{
			get
			{
				return this.LFSO.SecondsElapsed;
			}
		}
		public override long StepsCompleted
		{
			get
			{
				return this.LFSO.StepsCompleted;
			}
		}
		public override long TotalSteps
		{
			get
			{
				return this.LFSO.TotalSteps;
			}
		}
		public override System.DateTime TimeBegan
		{
			get
			{
				return this.LFSO.TimeBegan;
			}
		}
		public override int WarningCount
		{
			get
			{
				return this.LFSO.WarningCount;
			}
		}
		public override void Cancel()
		{
			this.LFSO.Cancel();
		}
		protected override void Dispose(bool disposing)
		{
			this.LFSO.Dispose();
			// Disposes the COM object first, then the base object.
			base.Dispose(disposing);
		}
		public override void CreateLogFile(string filePath)
		{
			// Without a log nothing is exported and no file is created, so callers cannot rely on
			// the file existing.
			if (this.HasLog)
			{
				global::LFSO90Lib.ILFLogFileReadStream logReadStream = this.LFSO.LogFileReadStream;
				logReadStream.Export(filePath);
			}
		}
		public override void Refresh()
		{
			this.LFSO.Refresh();
		}
		public override void ThrowLastError()
		{
			this.LFSO.ThrowLastError();
		}
	}
}
