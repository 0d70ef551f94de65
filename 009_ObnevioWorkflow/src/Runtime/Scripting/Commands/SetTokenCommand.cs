using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime.Scripting.Commands
{
    /// <summary>
    /// Represents a command that resolves its value by getting the token value 
    /// </summary>
    [Serializable]
    public class SetTokenCommand : IScriptCallbackCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tokenName">
        /// Name of the token
        /// </param>
        /// <param name="tokenValue">
        /// Token's value
        /// </param>
        /// <param name="activityToken">
        /// True if the token is scoped to an activity, false if workflow
        /// </param>
        public SetTokenCommand(string tokenName, object tokenValue, bool activityToken)
        {
            this.tokenName = tokenName;
            this.tokenValue = tokenValue;
            this.activityToken = activityToken;
        }

        /// <summary>
        /// Set only in the constructor. It chooses between activity scope and workflow scope in
        /// Execute.
        /// </summary>
        private bool activityToken;
        private string tokenName;
        private object tokenValue;

        private string requestId = Guid.NewGuid().ToString();
        /// <summary>
        /// Unique identifier for this command
        /// </summary>
        public string RequestId
        {
            get { return requestId; }
            set { this.requestId = value; }
        }

        /// <summary>
        /// Command does not produce a reply
        /// </summary>
        public bool SendReply
        {
            // Setting a token yields nothing to return, so the script does not wait for a reply.
            get { return false; }
        }

        /// <summary>
        /// Executes command by setting a token
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object Execute(ActivityExecutionContext context)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // An activity-scoped token is bound to context.Activity. Otherwise the token is set at
            // workflow level, where all activities can see it.
            if (activityToken)
            {
                tokenService.SetTokenValue(context.Activity, this.tokenName, this.tokenValue);
            }
            else
            {
                tokenService.SetTokenValue(this.tokenName, this.tokenValue);
            }

            return null;
        }
    }
}
