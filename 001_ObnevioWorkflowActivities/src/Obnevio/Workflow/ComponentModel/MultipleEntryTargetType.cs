/*
 * Serializable choice of four target kinds, numbered 0 to 3, defaulting to Entry.
 */
using System;

namespace Obnevio.Workflow.ComponentModel
{
    [Serializable]
	public enum MultipleEntryTargetType
	{
		Entry = 0,
		EntryListing,
		StartingEntry,
		EntryCollection
	}
}
