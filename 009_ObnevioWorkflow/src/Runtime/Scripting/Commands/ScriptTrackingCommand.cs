using System;
using System.Linq;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Scripting.Commands
{
    /// <summary>
    /// Represents a tracking message passed from the script controller to the activity being executed by the controller.
    /// Only valid in the context of a synchronous or asynchronous script execution.
    /// </summary>
    [Serializable]
    public class ScriptTrackingCommand : IScriptCallbackCommand
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trackingKey">Key for this tracking message</param>
        /// <param name="trackingData">Data for this tracking message</param>
        public ScriptTrackingCommand(string trackingKey, object trackingData)
        {
            // Tracking data is captured at construction and replayed later in the activity's
            // context, so it must stay valid until Execute runs.
            this.trackingKey = trackingKey;
            this.trackingData = trackingData;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="trackingKey">Key for this tracking message</param>
        /// <param name="trackingData">Data for this tracking message</param>
        public ScriptTrackingCommand(string requestId, string trackingKey, object trackingData)
            : this(trackingKey, trackingData)
        {
            this.requestId = requestId;
        }

        /// <summary>
        /// The initializer runs before the constructor body, so the three-argument constructor
        /// overrides this generated id.
        /// </summary>
        private string requestId = Guid.NewGuid().ToString();

        /// <summary>
        /// Identifier for this request message
        /// </summary>
        public string RequestId
        {
            get { return requestId; }
        }

        /// <summary>
        /// No reply commands
        /// </summary>
        public bool SendReply
        {
            // Tracking is fire-and-forget: Execute returns null and no reply is expected.
            get { return false; }
        }

        private string trackingKey;
        private object trackingData;

        /// <summary>
        /// Execute by tracking the data via the activity's context.TrackData method.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object Execute(ActivityExecutionContext context)
        {
            // Runs inside the activity's execution context, so the tracking record is attributed
            // to the activity executing the script.
            context.TrackData(this.trackingKey, this.trackingData);
            return null;
        }
    }
}
