using System;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Contains information for a briefcase request.
	/// </summary>
	public abstract class LFBriefcaseRequest : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		internal LFBriefcaseRequest(object backingObject, LFConnection connection) : base(backingObject, connection) { }

		#region Implementation

		/// <summary>
		/// When processing a ltWriteData request, this property returns the number of bytes left to import for processing.
		/// </summary>
		public abstract int DataAmount { get; }

		/// <summary>
		/// When processing a ltProcess request, this property retrieves the current progress for the processing operation.
		/// </summary>
		public abstract int ProcessingProgress { get; }

		/// <summary>
		/// When processing a ltSeekLocation request, this property returns the location relative to the beginning of the briefcase.
		/// </summary>
		/// <seealso cref="LFBriefcaseImporter.TellLocation"/>
		public abstract long SeekOffset { get; }

		/// <summary>
		/// When processing a ltSeekLocation request, this property returns the origin for the seek.
		/// </summary>
		/// <seealso cref="LFBriefcaseImporter.TellLocation"/>
		public abstract LFSeekOrigin SeekOrigin { get; }

		/// <summary>
		/// Determines the next action that must be taken to continue the import process.
		/// </summary>
		public abstract LFBriefcaseRequestType Type { get; }

		/// <summary>
		/// When processing a wait request, how long to wait before FinishedWait; the importers here never ask to wait.
		/// </summary>
		public virtual long TimeToWaitInMs { get { return 0; } }

		#endregion
	}
}
