using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The design-time tokens of a workflow: an activity can use the tokens of the activities that
    /// run before it (those earlier in the tree, its ancestors included) and its own; the tokens of
    /// an activity visible to its children only reach the activities inside it (and itself when
    /// VisibleToSelf).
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
                ISupportAdvancedReachability reach = each as ISupportAdvancedReachability;
                if (reach == null || !reach.VisibleToChildrenOnly || (each == activity ? reach.VisibleToSelf : IsInside(activity, each)))
                    AddGroup(tokens, each);
                if (each == activity)
                    break;
            }
            return tokens;
        }

        public TokenCollection RetrieveActivityTokens(IActivityProxyEx activity, bool includeChildren)
        {
            TokenCollection tokens = new TokenCollection();
            foreach (IActivityProxyEx each in includeChildren ? ActivityProxyEx.GetDescendants(activity, true) : new[] { activity })
                AddGroup(tokens, each);
            return tokens;
        }

        public TokenCollection RetrieveActivityTokens(IActivityProxyEx activity)
        {
            return this.RetrieveActivityTokens(activity, false);
        }

        public bool ActivityHasTokens(IActivityProxyEx activity)
        {
            return this.RetrieveActivityTokens(activity, false).GetAllTokens().Count > 0;
        }

        /// <summary>Whether the activity stands (at any depth) within the ancestor.</summary>
        internal static bool IsInside(IActivityProxyEx activity, IActivityProxyEx ancestor)
        {
            for (IActivityProxyEx parent = activity.Parent; parent != null; parent = parent.Parent)
                if (parent == ancestor)
                    return true;
            return false;
        }

        private static void AddGroup(TokenCollection tokens, IActivityProxyEx activity)
        {
            TokenData group = new TokenData(activity);
            group.ManagedTokens.UnionWith(Managed(activity));
            if (group.HasTokens)
                tokens.Add(group);
        }

        private static IEnumerable<Token> Managed(IActivityProxyEx activity)
        {
            return ActivityTokenUtil.GetDeclaredTokens(activity, CultureInfo.CurrentUICulture);
        }
    }
}

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>An event about a value that a handler may take care of (Handled).</summary>
    public class HandledEventArgs<T> : System.ComponentModel.HandledEventArgs
    {
        public HandledEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }

    /// <summary>
    /// Builds the token list of a token control from tokens: MenuList holds one submenu per
    /// activity (tokens without an activity stand on their own), AllTokens every token.
    /// </summary>
    public class TokenMenuBuilder
    {
        public TokenMenuBuilder()
            : this(new List<Obnevio.UI.ControlWithTokens.TokenListMenuItem>())
        {
        }

        public TokenMenuBuilder(List<Obnevio.UI.ControlWithTokens.TokenListMenuItem> menuList)
        {
            this.MenuList = menuList;
            this.AllTokens = new List<Obnevio.UI.ControlWithTokens.TokenListMenuItem>();
        }

        public List<Obnevio.UI.ControlWithTokens.TokenListMenuItem> MenuList { get; private set; }

        public List<Obnevio.UI.ControlWithTokens.TokenListMenuItem> AllTokens { get; private set; }

        /// <summary>Tokens with any of these meta types are left out of the lists.</summary>
        public TokenMetaTypes ExcludeFilter { get; set; }

        /// <summary>Adds a submenu per group of the collection (its tokens under its display name).</summary>
        public void BuildList(TokenCollection tokens)
        {
            foreach (TokenData group in tokens)
            {
                var menu = new Obnevio.UI.ControlWithTokens.TokenListMenuItem(group.DisplayName, null);
                foreach (Token token in group.GetAllTokens())
                {
                    if (this.ExcludeFilter != TokenMetaTypes.None && token.HasAnyMetaType(this.ExcludeFilter))
                        continue;
                    var item = new Obnevio.UI.ControlWithTokens.TokenListMenuItem(token.Name, token.FullName, token.IsMultiValue, token.TypeFlags) { ProgramTokenType = string.Join(";", token.CustomMetaTypes) };
                    menu.Children.Add(item);
                    this.AllTokens.Add(item);
                }
                if (menu.Children.Count > 0)
                    this.MenuList.Add(menu);
            }
        }

        /// <summary>The token list of the tokens that the activity can use.</summary>
        public static List<Obnevio.UI.ControlWithTokens.TokenListMenuItem> BuildTokenListMenu(IActivityProxyEx proxy)
        {
            TokenMenuBuilder builder = new TokenMenuBuilder();
            IProxyTokenService service = proxy == null ? null : proxy.GetTokenService();
            if (service != null)
                builder.BuildList(service.RetrieveTokenDataFromContextActivity(proxy));
            return builder.MenuList;
        }
    }
}
