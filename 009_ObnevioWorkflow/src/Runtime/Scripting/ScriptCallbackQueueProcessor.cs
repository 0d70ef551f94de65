using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime.Scripting
{
	///<summary>
	/// Command queue processor for the script runtime.
	/// </summary>
	public static class ScriptCallbackQueueProcessor
	{
		/// <param name="context">Execution context. Used to get to IScriptService instance</param>
		/// <param name="queue">WorkflowQueue instance, obtained from the WorkflowExecutor</param>
		/// <param name="taskToken">Task Token to be sent to the IScriptService for identification of
		/// this script instance.</param>

		public static void ProcessQueue (ActivityExecutionContext context, WorkflowQueue queue, Guid taskToken)
		{
			IScriptService service = ActivityUtils.GetService<IScriptService>(context);
			while (queue.Count >0)
			{
				// Every command is removed from the queue; commands of other types are dropped
				// silently.
				object command = queue.Dequeue();
				try
				{
					if (command is IScriptCallbackCommand)
					{
						var rcommand = (IScriptCallbackCommand) command;
						var output = rcommand.Execute(context);
						if (rcommand.SendReply)
						{
							// A reply goes back only when the command asks for one, tagged with
							// its request id.
							service.SendTaskData(taskToken, rcommand.RequestId, output);
						}
					}
				}
				catch (Exception ex)
				{
					// A failing command is recorded and the loop goes on with the rest of the
					// queue.
					context.TrackData("{21}", ex);	
				}
			} 
		}
	}
}
