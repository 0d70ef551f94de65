/*
 * Drives one for-each step over entries: ShouldExecute picks the entry for the current iteration
 * and caches it in currentEntry, either by index from an in-memory EntryInformationCollection or
 * by reading it from the file behind a WorkflowFileData flagged as Entry. GetCurrentItem then
 * returns that cached entry, so it must follow ShouldExecute for the same iteration.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.ForEach.Controllers
{
	/// <devdoc>
	///     The ForEachEntryController controls workflow enumeration over an EntryInformation collection.  The controller
	///     can also resolve the entry information for a particular workflow path.  Allowing it to enumerate on both 
	///     collections of data and particular documents.
	/// </devdoc>
	public sealed class ForEachEntryController : IForEachRuntimeController
	{
		/// <summary>
		/// Holds only the entry chosen by the latest ShouldExecute call and is excluded from
		/// serialization.
		/// </summary>
		[NonSerialized]
		private EntryInformation82 currentEntry = null;

		public DependencyProperty RuntimeProperty
		{
			get { return null; }
		}

		/// <summary>
		/// Returns false for any other collection type, an out-of-range index, an unflagged or
		/// missing file, or a null entry; currentIteration and the exceptions list are never
		/// changed here.
		/// </summary>
		public bool ShouldExecute(object collection, ActivityExecutionContext context, ref int currentIteration, List<Exception> exceptions)
		{
			// reset between workflow runs
			this.currentEntry = null;

			if (collection is EntryInformationCollection)
			{
				EntryInformationCollection lst = (EntryInformationCollection)collection;
				if (currentIteration >= 0 && currentIteration < lst.Count)
				{
					this.currentEntry = lst[currentIteration];
					return true;
				}
			}
			else if (collection is WorkflowFileData)
			{
				var data = (WorkflowFileData)collection;
				if (data.HasFlag(WorkflowFileFlags.Entry))
				{
					var file = new WFFileInfo(data.WorkflowPath);
					if (file.Exists)
					{
						// Tracking stays off when no ForEachEntryOptions is attached to the
						// activity.
						ForEachEntryOptions options = this.GetOptions(context);
						bool logEntries = options != null && options.TrackEntries;
						using (var path = file.GetWindowsFileReference())
						{
							this.currentEntry = EntryListing.GetEntry(path.WindowsPath, currentIteration);
							if (logEntries && this.currentEntry != null)
							{
								context.TrackData("{11}", this.currentEntry);
							}
							return this.currentEntry != null;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null after any ShouldExecute that returned false, because that call cleared the
		/// field first.
		/// </summary>
		public object GetCurrentItem(object collection, ActivityExecutionContext context, int currentIteration)
			=> this.currentEntry;

		/// <summary>
		/// The comparison is exact and case-sensitive, and the activity argument is not used.
		/// </summary>
		public bool IsDynamicToken(Activity activity, string propertyName) 
			=> string.Equals(propertyName, "CurrentEntry");

		private ForEachEntryOptions GetOptions(ActivityExecutionContext context)
		{
			return context.Activity.GetValue(ForEachEntryOptions.ForEachEntryOptionsProperty) as ForEachEntryOptions;
		}
	}
}
