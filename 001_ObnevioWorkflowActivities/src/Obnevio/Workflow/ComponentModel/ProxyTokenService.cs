using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The design-time tokens of a workflow: an activity can use the tokens of the activities that
    /// run before it (those earlier in the tree, its ancestors included) and its own.
    /// </summary>
    public class ProxyTokenService : IProxyTokenService
    {
        private readonly IWorkflow workflow;

        private ProxyTokenService(IWorkflow workflow)
        {
            this.workflow = workflow;
            workflow.ActivityPropertyChanged += this.HandleActivityPropertyChanged;
        }

        public event EventHandler TokensChanged;

        /// <summary>The token service of the workflow, made on first use and raising TokensChanged when any activity changes.</summary>
        public static ProxyTokenService For(IWorkflow workflow)
        {
            return services.GetValue(workflow, w => new ProxyTokenService(w));
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IWorkflow, ProxyTokenService> services = new System.Runtime.CompilerServices.ConditionalWeakTable<IWorkflow, ProxyTokenService>();

        private void HandleActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.TokensChanged?.Invoke(this, EventArgs.Empty);
        }

        public TokenCollection RetrieveTokenDataFromContextActivity(IActivityProxyEx activity)
        {
            TokenCollection tokens = new TokenCollection();
            if (this.workflow.RootActivity == null)
                return tokens;
            foreach (IActivityProxyEx each in ActivityProxyEx.GetDescendants(this.workflow.RootActivity, true))
            {
                tokens.AddRange(Managed(each));
                if (each == activity)
                    break;
            }
            return tokens;
        }

        public TokenCollection RetrieveActivityTokens(IActivityProxyEx activity, bool includeChildren)
        {
            TokenCollection tokens = new TokenCollection();
            foreach (IActivityProxyEx each in includeChildren ? ActivityProxyEx.GetDescendants(activity, true) : new[] { activity })
                tokens.AddRange(Managed(each));
            return tokens;
        }

        public TokenCollection RetrieveActivityTokens(IActivityProxyEx activity)
        {
            return this.RetrieveActivityTokens(activity, false);
        }

        public bool ActivityHasTokens(IActivityProxyEx activity)
        {
            return this.RetrieveActivityTokens(activity, false).Count > 0;
        }

        private static IEnumerable<Token> Managed(IActivityProxyEx activity)
        {
            return ActivityTokenUtil.GetDeclaredTokens(activity, CultureInfo.CurrentUICulture);
        }
    }
}
