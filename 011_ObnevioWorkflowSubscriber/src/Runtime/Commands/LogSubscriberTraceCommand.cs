/*
 * Carries one trace record from the notification side to the workflow server. The constructor
 * captures the trace's type, sequence number, content and repository Guid, and Run forwards them
 * to the workflow subscriber, together with the name taken from the ObnevioSubscriber82 singleton.
 * Once it has been logged, the command drops its reference to the content.
 */
using System;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Subscriber;
using Obnevio.Workflow.Objects.Diagnostics;

namespace Obnevio.Workflow.Subscriber.Runtime.Commands
{
	/// <summary>
	/// Command used to Log a subscriber trace.
	/// </summary>
	public class LogSubscriberTraceCommand : Workflow.Subscriber.Runtime.Threads.WorkflowManagerCommand
	{
		TraceContentType traceContentType;
		long sequenceNumber;
		object traceContent;
        string repositoryGuid;

		/// <summary>
		/// Constructs a LogSubscriberTraceCommand.
		/// </summary>
		/// <param name="traceContentType">
		/// The type of the trace content
		/// </param>
		/// <param name="sequenceNumber">
		/// The sequence number of the incoming notification. 
		/// </param>
		/// <param name="traceContent">
		/// A generic <see cref="System.Object"/> that contains the trace content to log. 
		/// </param>
        /// <param name="repositoryGuid">
        /// The repository Guid
        /// </param>
        public LogSubscriberTraceCommand(TraceContentType traceContentType, long sequenceNumber, object traceContent, string repositoryGuid)
		{
			this.traceContentType = traceContentType;
			this.traceContent = traceContent;
			this.sequenceNumber = sequenceNumber;
            this.repositoryGuid = repositoryGuid;
      
        }

		/// <summary>
		/// Method that logs a trace to the Obnevio Workflow 8 database.
		/// </summary>
		/// <param name="connection">
		/// Workflow server connection to execute the inserts on.
		/// </param>
		/// <param name="subscriber">
		/// A Workflow subscriber object.
		/// </param>
		protected internal override void Run(WorkflowConnection connection, WorkflowSubscriber subscriber)
		{
            // The subscriber name is read from the singleton at run time, not at construction
            // time.
            subscriber.LogSubscriberTrace(ObnevioSubscriber82.Instance.SubscriberName, repositoryGuid, traceContentType, sequenceNumber, traceContent);
	
		    // Releases the reference to the content once it has been logged; a second Run on the
		    // same instance would pass null.
		    traceContent = null;
			
		}
		
	}
}
