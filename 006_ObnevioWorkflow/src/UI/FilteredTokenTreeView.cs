/*
 * Keeps a copy of the tokens passed to SetContext and rebuilds the tree whenever that copy or the
 * filter text changes. ShowTokens keeps the tokens whose FullName contains the trimmed filter
 * text, ignoring case. It groups them by ActivityName, makes one parent node per group and one
 * child node per token. Only child nodes carry a token in Tag, so clicks on group headers raise no
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Tokens as a tree, the workflow's own first and then by activity, narrowed to those whose name holds the text typed
    /// above it; clicking a token raises TokenClicked and gives the focus to PostClickFocusTarget.
    /// </summary>
    public class FilteredTokenTreeView : UserControl
    {
        private readonly TextBox filter = new TextBox { Dock = DockStyle.Top };
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private List<Token> tokens = new List<Token>();

        public FilteredTokenTreeView()
        {
            this.Controls.Add(this.tree);
            this.Controls.Add(this.filter);
            this.filter.TextChanged += (s, e) => this.ShowTokens();
            this.tree.NodeMouseClick += (s, e) =>
            {
                Token token = e.Node.Tag as Token;
                if (token == null)
                    return;
                this.TokenClicked?.Invoke(this, new Obnevio.EventArgs<Token>(token));
                if (this.PostClickFocusTarget != null)
                    this.PostClickFocusTarget.Focus();
            };
        }

        public event EventHandler<Obnevio.EventArgs<Token>> TokenClicked;

        /// <summary>The control that takes the focus after a token is clicked.</summary>
        public Control PostClickFocusTarget { get; set; }

        public void SetContext(IActivityProxyEx currentProxy, IEnumerable<Token> availableTokens)
        {
            // A snapshot: later changes to the caller's sequence do not show until SetContext is
            // called again.
            this.tokens = availableTokens.ToList();
            this.ShowTokens();
        }

        private void ShowTokens()
        {
            string text = this.filter.Text.Trim();
            // BeginUpdate/EndUpdate stop the tree from redrawing once per added node.
            this.tree.BeginUpdate();
            this.tree.Nodes.Clear();
            // An empty filter matches every token because IndexOf of an empty string returns 0.
            // Sorting on Key.Length > 0 puts false before true, so the tokens without an activity
            // come first. For example, groups "", "Review" and "Approve" appear as "", then
            // "Approve", then "Review".
            foreach (IGrouping<string, Token> group in this.tokens.Where(token => token.FullName.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .GroupBy(token => token.ActivityName ?? string.Empty).OrderBy(group => group.Key.Length > 0).ThenBy(group => group.Key, StringComparer.CurrentCultureIgnoreCase))
            {
                // The group without an activity is titled with the control's own Text.
                TreeNode parent = new TreeNode(group.Key.Length > 0 ? group.Key : this.Text);
                foreach (Token token in group.OrderBy(token => token.Name, StringComparer.CurrentCultureIgnoreCase))
                    parent.Nodes.Add(new TreeNode(token.FullName) { Tag = token });
                this.tree.Nodes.Add(parent);
            }
            // Groups are expanded only while a filter is typed, so the matches show at once; with
            // no filter the groups stay collapsed.
            if (text.Length > 0)
                this.tree.ExpandAll();
            this.tree.EndUpdate();
        }
    }
}
