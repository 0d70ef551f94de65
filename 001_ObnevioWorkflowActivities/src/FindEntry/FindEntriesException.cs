/*
 * Exception derived from ActivityException that adds no members of its own; each constructor only
 * passes a message, an inner exception or serialization data to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [Serializable]
	public class FindEntriesException : ActivityException
	{
		public FindEntriesException()
		{
		}

		public FindEntriesException(string message) : base(message)
		{
		}

		public FindEntriesException(string message, Exception innerException) : base(message, innerException)
		{
		}

		// This constructor is needed for serialization.
		public FindEntriesException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
