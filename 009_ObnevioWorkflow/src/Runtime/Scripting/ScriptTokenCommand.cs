using System;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>
    /// Command that gets executed when a script accesses tokens
    /// </summary>
    [Serializable]
    public class ScriptTokenCommand : IScriptCallbackCommand
    {
        /// <summary>
        /// Each command gets a fresh unique id by default. The setter lets a caller correlate a
        /// reply with an existing request.
        /// </summary>
        private string requestId = Guid.NewGuid().ToString();
        /// <summary>
        /// Id of requester of this command
        /// </summary>
        public string RequestId
        {
            get { return requestId; }
            set { this.requestId = value; }
        }
        private string text;
        /// <summary>
        /// Text to resolve
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        private ResolveTokenMethod resolveMethod;
        /// <summary>
        /// Resolve method to be used
        /// </summary>
        public ResolveTokenMethod ResolveMethod
        {
            get { return resolveMethod; }
            set { resolveMethod = value; }
        }
        private bool replaceWithBlank;
        /// <summary>
        /// Replace unresolved replacements with blanks
        /// </summary>
        public bool ReplaceWithBlank
        {
            get { return replaceWithBlank; }
            set { replaceWithBlank = value; }
        }

        /// <summary>
        /// Always true
        /// </summary>
        public bool SendReply
        {
            // Token resolution always produces a value, so the caller waits for a reply.
            get { return true; }
        }

        /// <summary>
        /// Execute the token resolve method
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public virtual object Execute(ActivityExecutionContext context)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            ResolveTokenOptions request = new ResolveTokenOptions();
            request.Text = Text;
            request.ResolveMethod = ResolveMethod;
            request.ReplaceWithBlanks = ReplaceWithBlank;
            request.ContextActivity = context.Activity;

            ResolveTokenResults result = tokenService.ResolveTokens(request);
            // For Text resolution the caller receives the resolved string. Every other method
            // returns the typed ResultValue.
            if (request.ResolveMethod == ResolveTokenMethod.Text)
            {
                return result.ResultText;
            }

            return result.ResultValue;
        }
    }
}
