/*
 * Exception derived from ActivityException that adds no members of its own; each constructor only
 * forwards a message, an inner exception or serialization data to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [Serializable]
	public class FindEntryException : ActivityException
	{
		public FindEntryException()
		{
		}

		public FindEntryException(string message) : base(message)
		{
		}

		public FindEntryException(string message, Exception innerException) : base(message, innerException)
		{
		}

		// This constructor is needed for serialization.
		public FindEntryException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
