using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using TokenListMenuItem = Obnevio.UI.ControlWithTokens.TokenListMenuItem;

namespace Obnevio.UI
{
    /// <summary>A form or control whose token controls ask their owner, through ShowTokenEditor, for the token editor.</summary>
    public interface ITokenEditorHost
    {
        event EventHandler<ShowTokenEditorArgs> ShowTokenEditor;
    }

    /// <summary>Asks for the token editor of a token control.</summary>
    public class ShowTokenEditorArgs : CancelEventArgs
    {
        public ShowTokenEditorArgs(Obnevio.Workflow.UI.ControlWithTokensMenu control)
        {
            this.Control = control;
        }

        public Obnevio.Workflow.UI.ControlWithTokensMenu Control { get; private set; }
    }

    /// <summary>Tells of the token chosen (its text, as it goes into the input).</summary>
    public class TokenSelectedEventArgs : EventArgs
    {
        public TokenSelectedEventArgs(string tokenText)
        {
            this.TokenText = tokenText;
        }

        public string TokenText { get; private set; }
    }
}

namespace Obnevio.Workflow.UI
{
    /// <summary>The tokens of a token control, for a handler of CustomizeTokens to change.</summary>
    public class CustomizeTokensArgs : EventArgs
    {
        public CustomizeTokensArgs(ControlWithTokensMenu control, TokenCollection tokens)
        {
            this.Control = control;
            this.Tokens = tokens;
        }

        public ControlWithTokensMenu Control { get; private set; }

        public TokenCollection Tokens { get; private set; }
    }

    /// <summary>
    /// An input with a token button beside it: the button lists the tokens of the activity being
    /// edited (as SetProxyTokens gives it, filtered by meta types and TokenFilter and changed by
    /// CustomizeTokens and TokenMenuModifier) and inserts the one chosen; the list can also open
    /// the token dialog.
    /// </summary>
    public class ControlWithTokensMenu : ControlWithTokens
    {
        private readonly FlatButton tokenButton = new FlatButton();
        private readonly ContextMenuStrip menu = new ThemedContextMenuStrip();
        private Control inputControl;
        private IActivityProxyEx proxy;
        private TokenMetaTypes includeTypes, excludeTypes;
        private ReadOnlyCollection<TokenListMenuItem> tokens = new ReadOnlyCollection<TokenListMenuItem>(new TokenListMenuItem[0]);
        private ReadOnlyCollection<TokenListMenuItem> allTokens = new ReadOnlyCollection<TokenListMenuItem>(new TokenListMenuItem[0]);

        public ControlWithTokensMenu()
        {
            this.tokenButton.Text = ">";
            this.tokenButton.Size = new Size(20, 20);
            this.tokenButton.Margin = new Padding(2, 0, 0, 0);
            this.tokenButton.TabStop = false;
            this.tokenButton.TabIndex = 2;
            this.tokenButton.Click += (s, e) => this.ShowTokenMenu();
            this.Controls.Add(this.tokenButton);
            this.ResizeControlsToFitHorizontally = AutoResize.First;
            this.LoadChildrentActivityTokens = true;
            this.ShowTokenButton = true;
        }

        /// <summary>Lets a handler add or remove tokens before the list is built.</summary>
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        /// <summary>Raised when the token dialog is asked for; a handler that shows its own sets Handled.</summary>
        public event HandledEventHandler ShowTokenDialogEvent;

        /// <summary>Raised before the token list opens; Cancel keeps it closed.</summary>
        public event CancelEventHandler ShowingMenu;

        /// <summary>Raised before the token dialog shows; a handler that shows its own sets Cancel.</summary>
        public event CancelEventHandler BeforeShowTokenDialog;

        public event EventHandler AfterShowTokenDialog;

        /// <summary>The control the tokens go into; placed first in the panel.</summary>
        [Browsable(false)]
        /// <summary>Selects all the text of the input (a text box or an editable combo box).</summary>
        public void SelectAll()
        {
            TextBoxBase box = this.inputControl as TextBoxBase;
            if (box != null)
                box.SelectAll();
            else
                (this.inputControl as ComboBox)?.SelectAll();
        }

        public Control InputControl
        {
            get { return this.inputControl; }
            set
            {
                if (this.inputControl == value)
                    return;
                if (this.inputControl != null)
                    this.Controls.Remove(this.inputControl);
                this.inputControl = value;
                if (value != null)
                {
                    this.Controls.Add(value);
                    this.Controls.SetChildIndex(value, 0);
                    value.TabIndex = 0;
                }
            }
        }

        public FlatButton TokenButton
        {
            get { return this.tokenButton; }
        }

        public bool ShowTokenButton
        {
            get { return this.tokenButton.Visible; }
            set { this.tokenButton.Visible = value; }
        }

        /// <summary>Whether the input and the token button refuse changes.</summary>
        public virtual bool ReadOnly
        {
            get { return this.inputControl != null && !this.inputControl.Enabled; }
            set
            {
                if (this.inputControl != null) this.inputControl.Enabled = !value;
                this.tokenButton.Enabled = !value;
            }
        }

        /// <summary>Whether the tokens of the activity's children are listed too.</summary>
        public bool LoadChildrentActivityTokens { get; set; }

        public bool ShowFieldsTokenItem { get; set; }

        /// <summary>The control only picks tokens: choosing one replaces the input's value.</summary>
        public bool UseAsTokenSelector { get; set; }

        public Action<TokenMenuBuilder> TokenMenuModifier { get; set; }

        public Func<Token, object, bool> TokenFilter { get; set; }

        public object TokenFilterUserState { get; set; }

        /// <summary>Whether the token dialog offers only the tokens TokenFilter accepts (else all the others the control offers).</summary>
        public bool TokenFilterAppliesToTokenDialog { get; set; } = true;

        /// <summary>The activity whose tokens are offered.</summary>
        [Browsable(false)]
        public IActivityProxyEx Proxy
        {
            get { return this.proxy; }
            set
            {
                this.proxy = value;
                this.RefreshTokens();
            }
        }

        /// <summary>The token list as it is shown (activities with their tokens).</summary>
        [Browsable(false)]
        public ReadOnlyCollection<TokenListMenuItem> Tokens
        {
            get { return this.tokens; }
            set { this.tokens = value ?? new ReadOnlyCollection<TokenListMenuItem>(new TokenListMenuItem[0]); }
        }

        /// <summary>Every token offered, in one list.</summary>
        [Browsable(false)]
        public ReadOnlyCollection<TokenListMenuItem> AllTokens
        {
            get { return this.allTokens; }
            set { this.allTokens = value ?? new ReadOnlyCollection<TokenListMenuItem>(new TokenListMenuItem[0]); }
        }

        public void SetProxyTokens(IActivityProxyEx activity)
        {
            this.SetProxyTokens(activity, TokenMetaTypes.None, TokenMetaTypes.None);
        }

        /// <summary>Offers the tokens of the activity that have one of the included meta types (all for None) and none of the excluded.</summary>
        public void SetProxyTokens(IActivityProxyEx activity, TokenMetaTypes includeTypes, TokenMetaTypes excludeTypes)
        {
            this.proxy = activity;
            this.includeTypes = includeTypes;
            this.excludeTypes = excludeTypes;
            this.RefreshTokens();
        }

        /// <summary>Offers the tokens of the activity that have one of the meta types.</summary>
        public void SetProxyTokens(IActivityProxyEx activity, TokenMetaTypes includeTypes)
        {
            this.SetProxyTokens(activity, includeTypes, TokenMetaTypes.None);
        }

        public void SetProxyTokens(IActivityProxyEx activity, Func<Token, object, bool> filter, object filterState)
        {
            this.TokenFilter = filter;
            this.TokenFilterUserState = filterState;
            this.SetProxyTokens(activity);
        }

        public void SetProxyTokens(IActivityProxyEx activity, bool loadChildren, TokenMetaTypes includeTypes, TokenMetaTypes excludeTypes, Func<Token, object, bool> filter, object filterState)
        {
            this.LoadChildrentActivityTokens = loadChildren;
            this.TokenFilter = filter;
            this.TokenFilterUserState = filterState;
            this.SetProxyTokens(activity, includeTypes, excludeTypes);
        }

        /// <summary>Offers the tokens of the activity, with or without those of its children.</summary>
        public void SetProxyTokens2(IActivityProxyEx activity, bool loadChildren)
        {
            this.LoadChildrentActivityTokens = loadChildren;
            this.SetProxyTokens(activity);
        }

        public void ClearProxyTokens()
        {
            this.proxy = null;
            this.Tokens = null;
            this.AllTokens = null;
        }

        /// <summary>Builds the token list again from the activity's tokens.</summary>
        public void RefreshTokens()
        {
            TokenCollection collected = this.CollectTokens();
            TokenMenuBuilder builder = new TokenMenuBuilder();
            builder.BuildList(collected);
            this.TokenMenuModifier?.Invoke(builder);
            this.Tokens = builder.MenuList.AsReadOnly();
            this.AllTokens = builder.AllTokens.AsReadOnly();
        }

        private TokenCollection CollectTokens(bool forTokenDialog = false)
        {
            bool useFilter = !forTokenDialog || this.TokenFilterAppliesToTokenDialog;
            TokenCollection collected = new TokenCollection();
            IProxyTokenService service = this.proxy == null ? null : this.proxy.GetTokenService();
            if (service != null)
            {
                this.AddAccepted(collected, service.RetrieveTokenDataFromContextActivity(this.proxy), useFilter);
                if (this.LoadChildrentActivityTokens)
                    foreach (IActivityProxyEx child in ActivityProxyEx.GetDescendants(this.proxy, false))
                        this.AddAccepted(collected, service.RetrieveActivityTokens(child), useFilter);
            }
            RequestEventArgs<TokenCollection> e = new RequestEventArgs<TokenCollection>(collected, this);
            this.CustomizeTokens?.Invoke(this, e);
            return e.Value ?? collected;
        }

        private void AddAccepted(TokenCollection target, TokenCollection source, bool useFilter)
        {
            foreach (TokenData group in source)
            {
                TokenData accepted = new TokenData(group.Owner, group.DisplayName);
                foreach (Token token in group.GetAllTokens())
                    if (this.Accepts(token, useFilter))
                        accepted.ManagedTokens.Add(token);
                if (accepted.HasTokens)
                    target.Add(accepted);
            }
        }

        private bool Accepts(Token token, bool useFilter)
        {
            if (this.includeTypes != TokenMetaTypes.None && token.TypeFlags != TokenMetaTypes.None && !token.HasAnyMetaType(this.includeTypes))
                return false;
            if (this.excludeTypes != TokenMetaTypes.None && token.HasAnyMetaType(this.excludeTypes))
                return false;
            return !useFilter || this.TokenFilter == null || this.TokenFilter(token, this.TokenFilterUserState);
        }

        /// <summary>Raised when a token is chosen from the list or the token dialog, before it goes into the input.</summary>
        public event EventHandler<TokenSelectedEventArgs> TokenSelected;

        private void SelectToken(string tokenText)
        {
            this.TokenSelected?.Invoke(this, new TokenSelectedEventArgs(tokenText));
            this.InsertToken(tokenText);
        }

        /// <summary>Puts the token text into the input; derived controls with other inputs override this.</summary>
        protected virtual void InsertToken(string tokenText)
        {
            TextBoxBase box = this.inputControl as TextBoxBase;
            ComboBox combo = this.inputControl as ComboBox;
            ITokenDialogValueHandler handler = this.inputControl as ITokenDialogValueHandler;
            if (this.UseAsTokenSelector && handler != null)
                handler.Value = tokenText;
            else if (box != null)
            {
                if (this.UseAsTokenSelector)
                    box.Text = tokenText;
                else
                    InsertTokenIntoTextBox(box, tokenText);
            }
            else if (combo != null)
                InsertTokenIntoComboBox(combo, tokenText);
            else if (handler != null)
                handler.Value = (handler.Value ?? string.Empty) + tokenText;
        }

        /// <summary>Opens the token list under the token button.</summary>
        public void ShowTokenMenu()
        {
            CancelEventArgs e = new CancelEventArgs();
            this.ShowingMenu?.Invoke(this, e);
            if (e.Cancel)
                return;
            if (this.proxy != null)
                this.RefreshTokens();
            this.menu.Items.Clear();
            foreach (TokenListMenuItem item in this.tokens)
                this.menu.Items.Add(this.CreateMenuItem(item));
            if (this.ShowTokenDialogItem)
            {
                if (this.menu.Items.Count > 0)
                    this.menu.Items.Add(new ToolStripSeparator());
                this.menu.Items.Add("Token Dialog...", null, (s, a) => this.HandleShowTokenDialog());
            }
            this.menu.Show(this.tokenButton, new Point(0, this.tokenButton.Height));
        }

        private ToolStripMenuItem CreateMenuItem(TokenListMenuItem item)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Text);
            if (item.Children.Count > 0)
            {
                foreach (TokenListMenuItem child in item.Children)
                    menuItem.DropDownItems.Add(this.CreateMenuItem(child));
            }
            else
            {
                menuItem.Click += (s, e) => this.RaiseTokenClicked(item, this.SelectToken);
            }
            return menuItem;
        }

        /// <summary>Shows the token dialog (or lets a ShowTokenDialogEvent handler show its own).</summary>
        public void HandleShowTokenDialog()
        {
            this.HandleShowTokenDialog(null, null);
        }

        /// <summary>Shows the token dialog with the custom tokens besides the control's; callback hears of a custom token chosen.</summary>
        public void HandleShowTokenDialog(IEnumerable<Token> customTokens, EventHandler<RequestEventArgs<Token, TokenParserMatch>> callback)
        {
            HandledEventArgs e = new HandledEventArgs();
            this.OnShowTokenDialog(e);
            if (e.Handled)
                return;
            TokenCollection available = this.CollectTokens(true);
            if (customTokens != null)
            {
                TokenData custom = new TokenData(this.proxy);
                custom.ManagedTokens.UnionWith(customTokens);
                available.Add(custom);
            }
            CancelEventArgs before = new CancelEventArgs();
            this.BeforeShowTokenDialog?.Invoke(this, before);
            if (before.Cancel)
                return;
            string token = ShowTokenDialog(this, this.proxy, available);
            this.AfterShowTokenDialog?.Invoke(this, EventArgs.Empty);
            if (!string.IsNullOrEmpty(token))
                this.SelectToken(token);
        }

        protected virtual void OnShowTokenDialog(HandledEventArgs e)
        {
            this.FireOnShowTokenDialogEvent(e);
        }

        protected void FireOnShowTokenDialogEvent(HandledEventArgs e)
        {
            this.ShowTokenDialogEvent?.Invoke(this, e);
        }

        /// <summary>Lets the CustomizeTokens handlers add to or remove from the tokens in place.</summary>
        protected void OnCustomizeTokens(TokenCollection tokens)
        {
            this.CustomizeTokens?.Invoke(this, new RequestEventArgs<TokenCollection>(tokens, this));
        }

        protected void OnAfterShowTokenDialog(object sender, EventArgs e)
        {
            this.AfterShowTokenDialog?.Invoke(sender, e);
        }

        /// <summary>The token service of the activity whose tokens are offered; null without one.</summary>
        protected IProxyTokenService TokenDesignerService
        {
            get { return this.proxy == null ? null : this.proxy.GetTokenService(); }
        }

        /// <summary>Whether a derived control's own token dialog offers the activity's own tokens too.</summary>
        public bool AlsoLoadActivityTokens { get; set; }

        public TokenResolver TokenResolver { get; set; }

        /// <summary>
        /// Shows the token dialog with the tokens (and the custom tokens) that pass the filter;
        /// returns the token chosen, or null.
        /// </summary>
        public static string ShowTokenDialog(ControlWithTokens control, IActivityProxyEx proxy, TokenCollection tokens, IEnumerable<Token> customTokens, EventHandler<RequestEventArgs<Token, TokenParserMatch>> unhandledTokenHandler, TokenResolver resolver, Func<Token, object, bool> filter, object filterState)
        {
            TokenCollection shown = new TokenCollection();
            foreach (TokenData group in tokens ?? new TokenCollection())
            {
                TokenData accepted = new TokenData(group.Owner, group.DisplayName);
                foreach (Token token in group.GetAllTokens())
                    if (filter == null || filter(token, filterState))
                        accepted.ManagedTokens.Add(token);
                if (accepted.HasTokens)
                    shown.Add(accepted);
            }
            if (customTokens != null)
            {
                TokenData custom = new TokenData(proxy);
                // A prefix token (the repository's fields) is offered as the tokens under it.
                foreach (Token token in customTokens)
                {
                    List<Token> under = token is CustomToken ? ((CustomToken)token).LoadTokens() : new List<Token>();
                    custom.ManagedTokens.UnionWith(under.Count > 0 ? under : new List<Token> { token });
                }
                shown.Add(custom);
            }
            return ShowTokenDialog(control, proxy, shown);
        }

        /// <summary>The token dialog for a value that is one token: returns the token chosen, or the value when none is.</summary>
        public static string ShowTokenDialog(ControlWithTokens control, IActivityProxyEx proxy, string value, TokenCollection tokens, IEnumerable<Token> customTokens, EventHandler<RequestEventArgs<Token, TokenParserMatch>> unhandledTokenHandler, TokenResolver resolver, Func<Token, object, bool> filter, object filterState)
        {
            return ShowTokenDialog(control, proxy, tokens, customTokens, unhandledTokenHandler, resolver, filter, filterState) ?? value;
        }

        /// <summary>Shows the token dialog with the tokens (and the custom tokens) and puts the token chosen into the control.</summary>
        public static void ShowTokenDialog(ControlWithTokens control, IActivityProxyEx proxy, TokenCollection tokens, IEnumerable<Token> customTokens)
        {
            string token = ShowTokenDialog(control, proxy, tokens, customTokens, null, null, null, null);
            if (!string.IsNullOrEmpty(token) && control is ControlWithTokensMenu)
                ((ControlWithTokensMenu)control).SelectToken(token);
        }

        /// <summary>Shows the token dialog over the control; returns the token chosen, or null.</summary>
        public static string ShowTokenDialog(ControlWithTokens control, IActivityProxyEx proxy, TokenCollection tokens)
        {
            using (TokenDialog dialog = new TokenDialog(tokens ?? new TokenCollection()))
            {
                dialog.RightToLeft = control == null ? RightToLeft.No : control.RightToLeft;
                return dialog.ShowDialog(control == null ? null : control.FindForm()) == DialogResult.OK ? dialog.SelectedTokenText : null;
            }
        }

        /// <summary>Something that takes a token's text as its value from the token dialog.</summary>
        public interface ITokenDialogValueHandler
        {
            string Value { get; set; }
        }
    }

    /// <summary>A list of tokens to pick one from, narrowed by the text typed above it.</summary>
    public class TokenDialog : Form
    {
        private readonly TextBox filter = new TextBox();
        private readonly ListBox list = new ListBox();
        private readonly TokenCollection tokens;

        public TokenDialog(TokenCollection tokens)
        {
            this.tokens = tokens;
            this.Text = "Tokens";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(320, 360);
            this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
            this.filter.Dock = DockStyle.Top;
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.Controls.Add(this.list);
            this.Controls.Add(this.filter);
            this.Controls.Add(buttons);
            this.filter.TextChanged += (s, e) => this.Fill();
            this.list.DoubleClick += (s, e) => { if (this.list.SelectedItem != null) { this.DialogResult = DialogResult.OK; } };
            this.Fill();
        }

        /// <summary>The chosen token as written in text, or null.</summary>
        public string SelectedTokenText
        {
            get { return this.list.SelectedItem == null ? null : ((Token)this.list.SelectedItem).ToString(); }
        }

        private void Fill()
        {
            this.list.BeginUpdate();
            this.list.Items.Clear();
            foreach (Token token in this.tokens.GetAllTokens())
                if (token.FullName.IndexOf(this.filter.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                    this.list.Items.Add(token);
            this.list.EndUpdate();
            if (this.list.Items.Count > 0)
                this.list.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// The token dialog over the tokens an activity can use (its token service's); TokenValue is the token chosen, as
    /// written in text (at first, the value given).
    /// </summary>
    public class TokenBindingDialog : TokenDialog
    {
        private string tokenValue;

        public TokenBindingDialog(IActivityProxyEx proxy, IProxyTokenService tokenService, List<Token> customTokens, Type tokenType)
            : this(proxy, tokenService, customTokens, tokenType, null, null, null)
        {
        }

        public TokenBindingDialog(IActivityProxyEx proxy, IProxyTokenService tokenService, List<Token> customTokens, Type tokenType, TokenResolver resolver, Func<Token, object, bool> filter, object filterState)
            : base(tokenService == null ? new TokenCollection() : tokenService.RetrieveTokenDataFromContextActivity(proxy))
        {
        }

        public string TokenValue
        {
            get { return this.SelectedTokenText ?? this.tokenValue; }
            set { this.tokenValue = value; }
        }

        /// <summary>Whether the value given is shown selected; the dialog shows the token list, where nothing is typed.</summary>
        public bool SelectAllTextInitially { get; set; }
    }

    /// <summary>A token text box with its token button: Value is the text, ValueChanged tells of each change.</summary>
    public class TokenTextboxWithMenu : ControlWithTokensMenu, ISupportEditMenu, ICustomSelectionFocus
    {
        private readonly TokenTextBox textBox = new TokenTextBox();
        private string prevValue = string.Empty;
        private int multilineCount = 1;
        private bool autoSizeWidth;

        public TokenTextboxWithMenu()
        {
            this.textBox.Margin = new Padding(0);
            this.textBox.TextChanged += this.HandleTextChanged;
            this.textBox.ResolveTokens += (s, e) => e.Tokens = this.AllTokens;
            this.InputControl = this.textBox;
        }

        public event EventHandler<ChangedEventArgs<string>> ValueChanged;

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken
        {
            add { this.textBox.ValidateToken += value; }
            remove { this.textBox.ValidateToken -= value; }
        }

        public TokenTextBox TextBox
        {
            get { return this.textBox; }
        }

        [DefaultValue("")]
        public string Value
        {
            get { return this.textBox.Text; }
            set { this.textBox.Text = value ?? string.Empty; }
        }

        public override bool ReadOnly
        {
            get { return this.textBox.ReadOnly; }
            set { this.textBox.ReadOnly = value; this.TokenButton.Enabled = !value; this.OnReadOnlyChanged(); }
        }

        /// <summary>Called when ReadOnly was set; a derived row follows it here.</summary>
        protected virtual void OnReadOnlyChanged()
        {
        }

        public int MaxLength
        {
            get { return this.textBox.MaxLength; }
            set { this.textBox.MaxLength = value; }
        }

        /// <summary>The lines the box shows; more than one makes it multi-line.</summary>
        public int MultilineCount
        {
            get { return this.multilineCount; }
            set
            {
                this.multilineCount = Math.Max(1, value);
                this.textBox.Multiline = this.multilineCount > 1;
                this.textBox.ScrollBars = this.multilineCount > 1 ? ScrollBars.Vertical : ScrollBars.None;
                if (this.multilineCount > 1)
                    this.textBox.Height = this.textBox.Font.Height * this.multilineCount + 6;
            }
        }

        /// <summary>Whether the box widens and narrows with its text (never under MinimumSize); the token button keeps its place beside it.</summary>
        [DefaultValue(false)]
        public bool AutoSizeWidth
        {
            get { return this.autoSizeWidth; }
            set
            {
                this.autoSizeWidth = value;
                this.FitWidthToText();
            }
        }

        private void FitWidthToText()
        {
            if (!this.autoSizeWidth)
                return;
            // The text, room for the caret, and the box's border; the rest of the row keeps its width.
            int text = TextRenderer.MeasureText(this.textBox.Text + "W", this.textBox.Font).Width + this.textBox.Width - this.textBox.ClientSize.Width;
            this.Width = Math.Max(this.MinimumSize.Width, this.Width - this.textBox.Width + text);
        }

        public bool SupportsAcceptsReturn
        {
            get { return this.textBox.AcceptsReturn; }
            set { this.textBox.AcceptsReturn = value; }
        }

        public bool CacheTokensForTextBox
        {
            get { return this.textBox.CacheTokens; }
            set { this.textBox.CacheTokens = value; }
        }

        public bool SupportsGoToDefinition
        {
            get { return this.textBox.SupportsGoToDefinition; }
            set { this.textBox.SupportsGoToDefinition = value; }
        }

        public bool SupportsTokenEditor
        {
            get { return this.textBox.SupportsTokenEditor; }
            set { this.textBox.SupportsTokenEditor = value; }
        }

        public string ShowTokenEditorText { get; set; }

        public string NoTokensAvailableMessage { get; set; }

        /// <summary>The tokens of the text, each with the meta types of the offered token of that name (none when the box does not offer it).</summary>
        public List<Tuple<TokenParserMatch, TokenMetaTypes>> GetParsedTokens()
        {
            List<Tuple<TokenParserMatch, TokenMetaTypes>> parsed = new List<Tuple<TokenParserMatch, TokenMetaTypes>>();
            foreach (TokenParserMatch token in this.textBox.GetParsedTokens())
                parsed.Add(Tuple.Create(token, FindMetaTypes(this.AllTokens, token.TokenName)));
            return parsed;
        }

        private static TokenMetaTypes FindMetaTypes(IEnumerable<TokenListMenuItem> items, string tokenName)
        {
            foreach (TokenListMenuItem item in items ?? Enumerable.Empty<TokenListMenuItem>())
            {
                if (string.Equals(item.Value as string, tokenName, StringComparison.OrdinalIgnoreCase))
                    return item.MetaTypes;
                TokenMetaTypes child = FindMetaTypes(item.Children, tokenName);
                if (child != default(TokenMetaTypes))
                    return child;
            }
            return default(TokenMetaTypes);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.textBox.Focus();
        }

        /// <summary>A multi-line box given its height by its parent fills that height.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (this.textBox.Multiline && this.HeightSetByParent)
                this.textBox.Height = Math.Max(this.textBox.Font.Height + 6, this.ClientSize.Height - this.Padding.Vertical);
            base.OnLayout(levent);
        }

        /// <summary>Focuses the text box keeping its selection; reached going backwards, the caret goes to the end.</summary>
        public void SetSelectionFocus(bool fromBack)
        {
            if (fromBack)
                this.textBox.Select(this.textBox.TextLength, 0);
            this.textBox.Focus();
        }

        private void HandleTextChanged(object sender, EventArgs e)
        {
            string old = this.prevValue;
            this.prevValue = this.textBox.Text;
            this.FitWidthToText();
            this.OnValueChanged(new ChangedEventArgs<string>(old, this.prevValue));
        }

        protected virtual void OnValueChanged(ChangedEventArgs<string> e)
        {
            this.ValueChanged?.Invoke(this, e);
        }

        public bool CanUndo() { return ((ISupportEditMenu)this.textBox).CanUndo(); }
        public bool CanRedo() { return ((ISupportEditMenu)this.textBox).CanRedo(); }
        public bool CanCut() { return ((ISupportEditMenu)this.textBox).CanCut(); }
        public bool CanCopy() { return ((ISupportEditMenu)this.textBox).CanCopy(); }
        public bool CanPaste() { return ((ISupportEditMenu)this.textBox).CanPaste(); }
        public bool CanDelete() { return ((ISupportEditMenu)this.textBox).CanDelete(); }
        public bool CanSelectAll() { return ((ISupportEditMenu)this.textBox).CanSelectAll(); }
        public void Undo() { this.textBox.Undo(); }
        public void Redo() { }
        public void Cut() { this.textBox.Cut(); }
        public void Copy() { this.textBox.Copy(); }
        public void Paste() { this.textBox.Paste(); }
        public void Delete() { ((ISupportEditMenu)this.textBox).Delete(); }
    }

    /// <summary>
    /// A number box with spin buttons that also takes tokens: Value is its text, kept between
    /// Minimum and Maximum when it is a number (and, with ReplaceNonTokenValues, reset to Minimum
    /// when it is neither a number nor tokens).
    /// </summary>
    public class TokenSpinControlWithMenu : ControlWithTokensMenu, ISupportEditMenu
    {
        private readonly TokenTextBox textBox = new TokenTextBox();
        private readonly VScrollBar spin = new VScrollBar();
        private string prevValue = string.Empty;
        private decimal minimum, maximum = 100;

        public TokenSpinControlWithMenu()
        {
            this.textBox.Margin = new Padding(0);
            this.textBox.TextChanged += this.HandleTextChanged;
            this.textBox.LostFocus += (s, e) => this.Normalize();
            this.textBox.KeyDown += this.HandleKeyDown;
            this.textBox.ResolveTokens += (s, e) => e.Tokens = this.AllTokens;
            this.spin.Width = 16;
            this.spin.Height = this.textBox.Height;
            this.spin.Margin = new Padding(0);
            this.spin.Minimum = 0;
            this.spin.Maximum = 2;
            this.spin.Value = 1;
            this.spin.Scroll += this.HandleSpin;
            this.InputControl = this.textBox;
            this.Controls.Add(this.spin);
            this.Controls.SetChildIndex(this.spin, 1);
            this.spin.TabIndex = 1;
            this.ReplaceBlankWithMinimum = true;
        }

        public event EventHandler<ChangedEventArgs<string>> ValueChanged;

        public TokenTextBox TextBox
        {
            get { return this.textBox; }
        }

        public string Value
        {
            get { return this.textBox.Text; }
            set { this.textBox.Text = value ?? string.Empty; }
        }

        public decimal Minimum
        {
            get { return this.minimum; }
            set { this.minimum = value; }
        }

        public decimal Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; }
        }

        /// <summary>The format numbers are shown in (as decimal.ToString takes it); null for plain.</summary>
        public string DisplayFormat { get; set; }

        public Color WarningTokenColor
        {
            get { return this.textBox.WarningTokenColor; }
            set { this.textBox.WarningTokenColor = value; }
        }

        /// <summary>A value that is neither a number nor tokens becomes Minimum when the box is left.</summary>
        public bool ReplaceNonTokenValues { get; set; }

        /// <summary>An empty box becomes Minimum when it is left.</summary>
        public bool ReplaceBlankWithMinimum { get; set; }

        public override bool ReadOnly
        {
            get { return this.textBox.ReadOnly; }
            set { this.textBox.ReadOnly = value; this.spin.Enabled = !value; this.TokenButton.Enabled = !value; }
        }

        public bool SupportsGoToDefinition
        {
            get { return this.textBox.SupportsGoToDefinition; }
            set { this.textBox.SupportsGoToDefinition = value; }
        }

        public bool SupportsTokenEditor
        {
            get { return this.textBox.SupportsTokenEditor; }
            set { this.textBox.SupportsTokenEditor = value; }
        }

        public bool CacheTokensForTextBox
        {
            get { return this.textBox.CacheTokens; }
            set { this.textBox.CacheTokens = value; }
        }

        private string Format(decimal value)
        {
            return this.DisplayFormat == null ? value.ToString(CultureInfo.CurrentCulture) : value.ToString(this.DisplayFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>Adds the step to the number, within Minimum and Maximum; tokens are left alone.</summary>
        public void Step(decimal step)
        {
            if (this.ReadOnly)
                return;
            decimal value;
            if (this.textBox.TextLength == 0)
                value = this.minimum;
            else if (!decimal.TryParse(this.textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
                return;
            this.Value = this.Format(Math.Max(this.minimum, Math.Min(this.maximum, value + step)));
        }

        private void Normalize()
        {
            string text = this.textBox.Text.Trim();
            decimal value;
            if (text.Length == 0)
            {
                if (this.ReplaceBlankWithMinimum)
                    this.Value = this.Format(this.minimum);
            }
            else if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                decimal clamped = Math.Max(this.minimum, Math.Min(this.maximum, value));
                if (clamped != value)
                    this.Value = this.Format(clamped);
            }
            else if (this.ReplaceNonTokenValues && !TokenParser.HasTokens(text))
            {
                this.Value = this.Format(this.minimum);
            }
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up) { this.Step(1); e.Handled = true; }
            else if (e.KeyCode == Keys.Down) { this.Step(-1); e.Handled = true; }
        }

        private void HandleSpin(object sender, ScrollEventArgs e)
        {
            if (e.Type == ScrollEventType.SmallDecrement)
                this.Step(1);
            else if (e.Type == ScrollEventType.SmallIncrement)
                this.Step(-1);
            this.spin.Value = 1;
        }

        private void HandleTextChanged(object sender, EventArgs e)
        {
            string old = this.prevValue;
            this.prevValue = this.textBox.Text;
            this.ValueChanged?.Invoke(this, new ChangedEventArgs<string>(old, this.prevValue));
        }

        public bool CanUndo() { return ((ISupportEditMenu)this.textBox).CanUndo(); }
        public bool CanRedo() { return false; }
        public bool CanCut() { return ((ISupportEditMenu)this.textBox).CanCut(); }
        public bool CanCopy() { return ((ISupportEditMenu)this.textBox).CanCopy(); }
        public bool CanPaste() { return ((ISupportEditMenu)this.textBox).CanPaste(); }
        public bool CanDelete() { return ((ISupportEditMenu)this.textBox).CanDelete(); }
        public bool CanSelectAll() { return ((ISupportEditMenu)this.textBox).CanSelectAll(); }
        public void Undo() { this.textBox.Undo(); }
        public void Redo() { }
        public void Cut() { this.textBox.Cut(); }
        public void Copy() { this.textBox.Copy(); }
        public void Paste() { this.textBox.Paste(); }
        public void Delete() { ((ISupportEditMenu)this.textBox).Delete(); }
    }
}

namespace Obnevio.Workflow.UI
{
    /// <summary>A token combo box with its token button: Value is the text, ValueChanged tells of each change.</summary>
    public class TokenComboBoxWithMenu : ControlWithTokensMenu
    {
        private readonly TokenComboBoxControl comboBox = new TokenComboBoxControl();
        private string prevValue = string.Empty;

        public TokenComboBoxWithMenu()
        {
            this.comboBox.Margin = new Padding(0);
            this.comboBox.TextChanged += this.HandleTextChanged;
            this.comboBox.ResolveTokens += (s, e) => e.Tokens = this.AllTokens;
            this.InputControl = this.comboBox;
        }

        public event EventHandler<ChangedEventArgs<string>> ValueChanged;

        public TokenComboBoxControl ComboBox
        {
            get { return this.comboBox; }
        }

        public string Value
        {
            get { return this.comboBox.Text; }
            set { this.comboBox.Text = value ?? string.Empty; }
        }

        public override bool ReadOnly
        {
            get { return !this.comboBox.Enabled; }
            set { this.comboBox.Enabled = !value; this.TokenButton.Enabled = !value; }
        }

        public AutoCompleteMode AutoCompleteMode
        {
            get { return this.comboBox.AutoCompleteMode; }
            set { this.comboBox.AutoCompleteMode = value; }
        }

        public AutoCompleteSource AutoCompleteSource
        {
            get { return this.comboBox.AutoCompleteSource; }
            set { this.comboBox.AutoCompleteSource = value; }
        }

        public AutoCompleteStringCollection AutoCompleteCustomSource
        {
            get { return this.comboBox.AutoCompleteCustomSource; }
            set { this.comboBox.AutoCompleteCustomSource = value; }
        }

        public bool CacheTokensForTextBox { get; set; }

        public bool SupportsGoToDefinition
        {
            get { return this.comboBox.SupportsGoToDefinition; }
            set { this.comboBox.SupportsGoToDefinition = value; }
        }

        public bool SupportsTokenEditor { get; set; }

        private void HandleTextChanged(object sender, EventArgs e)
        {
            string old = this.prevValue;
            this.prevValue = this.comboBox.Text;
            this.ValueChanged?.Invoke(this, new ChangedEventArgs<string>(old, this.prevValue));
        }
    }
}
