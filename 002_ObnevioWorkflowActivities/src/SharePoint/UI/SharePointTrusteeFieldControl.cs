using System; using System.ComponentModel; using System.Windows.Forms; using Obnevio.Collections; using Obnevio.UI; using static Obnevio.UI.ControlWithTokens; using Obnevio.Workflow.UI; using static Obnevio.UI.MultivaluedControl;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
  public partial class SharePointTrusteeFieldControl : RtlUserControl, IValueControl, ISpecifyTextBoxTarget
  {
    public SharePointTrusteeFieldControl()
      : this(false)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="SharePointTrusteeFieldControl"/> class.
    /// </summary>
    /// <param name="allowUserSelectionOnly">if set to <c>true</c>, only allow users to be entered.</param>
    public SharePointTrusteeFieldControl(bool allowUserSelectionOnly)
    {
      InitializeComponent();
      // Typing in the inner token box drives the commit and modified events.
      this.uxTrusteeName.TextBox.TextChanged += HandleTrusteeNameValueChanged;

      Display<TrusteeTypes> user = new Display<TrusteeTypes>(TrusteeTypes.Trustee, CommonWorkflowStrings.Trustee);
      Display<TrusteeTypes> group = new Display<TrusteeTypes>(TrusteeTypes.Group, Resources.SharePointGroup);
      this.allowUserSelectionOnly = allowUserSelectionOnly;
      // Item order must match SelectedType: index 0 is the user entry and index 1 the group entry.
      uxTrusteeTypeCombo.Items.Add(user);
      uxTrusteeTypeCombo.Items.Add(group);

      // With users only, the selector is hidden and the name box is widened to fill the panel
      // space it leaves.
      uxTrusteeTypeCombo.Visible = !allowUserSelectionOnly;
      uxTrusteeTypeCombo.SelectedIndex = 0;
      if (allowUserSelectionOnly)
      {
        uxTrusteeName.Width = uxFlowPanel.Width - uxTrusteeName.Margin.Right;
      }
      this.uxTrusteeName.TextBox.MaxLength = 512;
    }

    /// <summary>
    /// Occurs when value is modified and committed.
    /// </summary>
    public event System.EventHandler<Obnevio.ChangedEventArgs<string>> ValueCommitted;
    /// <summary>
    /// Gets whether a user can enter group.
    /// </summary>
    /// <value>
    /// <c>true</c> if user selection only; otherwise, <c>false</c>.
    /// </value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ShowUserSelectionOnly
    {
      get { return allowUserSelectionOnly; }
      // Only stores the flag, because selector visibility and name width are set in the
      // constructor alone.
      set { allowUserSelectionOnly = value; }
    }

    #region IValueControl Members

    MultivaluedItem IValueControl.Parent
    {
      get { return this.parent; }
      set { this.parent = value; }
    }
    private MultivaluedItem parent;

    /// <summary>
    /// Gets and sets the value of the control. "User:" and "Group:" prefixes must be used to distinguish user and group trustee.
    /// </summary>
    public string Value
    {
      get
      {
        TrusteeTypes trusteeType = SelectedType;
        string trusteeName = this.uxTrusteeName.Value;

        // A blank or whitespace name yields an empty value whatever type is selected, so a bare
        // prefix is never returned.
        if (String.IsNullOrWhiteSpace(trusteeName))
        {
          return string.Empty;
        }

        // For example, Group selected with the name Editors gives "Group:Editors".
        string prefix = trusteeType == TrusteeTypes.Trustee ? "User:" : "Group:";
        return prefix + trusteeName;
      }
      set
      {
        string setValue = value;
        TrusteeTypes setType = TrusteeTypes.Trustee;
        string setTrustee = null;

        // Prefixes match case-insensitively, so "group:Editors" selects Group with the name
        // Editors. A value with neither prefix leaves the type as user and the name null.
        if (String.IsNullOrEmpty(setValue))
        {
          setType = TrusteeTypes.Trustee;
          setTrustee = string.Empty;
        }
        else if (setValue.StartsWith("User:", StringComparison.OrdinalIgnoreCase))
        {
          setType = TrusteeTypes.Trustee;
          setTrustee = setValue.Substring("User:".Length);
        }
        else if (setValue.StartsWith("Group:", StringComparison.OrdinalIgnoreCase))
        {
          setType = TrusteeTypes.Group;
          setTrustee = setValue.Substring("Group:".Length);
        }

        // Controls are touched only on an actual difference, so setting the same value again
        // raises nothing.
        if (this.SelectedType != setType || this.uxTrusteeName.Value != setTrustee)
        {
          // The old value is captured before the change. Loading must be set before the combo
          // changes, since that raises SelectedIndexChanged; it suppresses ValueCommitted but not
          // ValueModified.
          prevValue = Value; // do not let this raise events
          loading = true;
          this.SelectedType = setType;
          this.uxTrusteeName.Value = setTrustee;
          loading = false;
        }
      }
    }
    private string prevValue;
    private bool loading;
    private bool allowUserSelectionOnly;

    /// <summary>
    /// Occurs when the value of the control is modified.
    /// </summary>
    public event EventHandler ValueModified;

    /// <summary>
    /// Provides a target text box that tokens can be dropped onto.
    /// </summary>
    LfTextBox ISpecifyTextBoxTarget.TextBox
    {
      get { return this.uxTrusteeName.TextBox; }
    }
    #endregion

    /// <summary>
    /// Occurs when tokens are transformed into their runtime values.
    /// </summary>
    public event EventHandler<TokenTextBox.ResolveTokensEventArgs> ResolveTokens
    {
      add { this.uxTrusteeName.TextBox.ResolveTokens += value; }
      remove { this.uxTrusteeName.TextBox.ResolveTokens -= value; }
    }

      /// <summary>
      /// Occurs once per token to determine whether a string should be accepted as a token.
      /// </summary>
      public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken
      {
          add { this.uxTrusteeName.TextBox.ValidateToken += value; }
          remove { this.uxTrusteeName.TextBox.ValidateToken -= value; }
      }

    protected virtual void OnValueCommitted(Obnevio.ChangedEventArgs<string> e)
    {
      // No commit is raised while Value is being set programmatically.
      if (this.ValueCommitted != null && !this.loading)
      {
        this.ValueCommitted(this, e);
      }
    }

    protected virtual void OnValueModified()
    {
      if (this.ValueModified != null)
      {
        this.ValueModified(this, EventArgs.Empty);
      }
    }

    private void uxTrusteeTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
      base.OnTextChanged(e);
      string populatedTrustee = Value;
      // A type switch commits only when the name is non-blank and the composed value differs, e.g.
      // "User:Ann" to "Group:Ann". With a blank name both sides read as empty.
      if (populatedTrustee != prevValue && !String.IsNullOrWhiteSpace(this.uxTrusteeName.Value))
      {
        OnValueCommitted(new Obnevio.ChangedEventArgs<string>(prevValue, Value));
        prevValue = Value;
        OnValueModified();
      }
    }

    private void HandleTrusteeNameValueChanged(object sender, EventArgs e)
    {
      base.OnTextChanged(e);
      OnValueCommitted(new Obnevio.ChangedEventArgs<string>(prevValue, Value));
      OnValueModified();
      // Updated after the events so their arguments carry the old value.
      prevValue = Value;
    }

    /// <summary>
    /// Declaration order does not match the combo indexes, so SelectedType maps them explicitly.
    /// </summary>
    enum TrusteeTypes
    {
      Group, Trustee
    }
    TrusteeTypes SelectedType
    {
      get
      {
        switch (this.uxTrusteeTypeCombo.SelectedIndex)
        {
          case 1:
            return TrusteeTypes.Group;
          // Any other index, including -1 with nothing selected, reads as user.
          case 0:
          default:
            return TrusteeTypes.Trustee;
        }
      }
      set
      {
        switch (value)
        {
          default:
            return;
          case TrusteeTypes.Group:
            this.uxTrusteeTypeCombo.SelectedIndex = 1;
            return;
          case TrusteeTypes.Trustee:
            this.uxTrusteeTypeCombo.SelectedIndex = 0;
            return;
        }
      }
    }

    public event KeyEventHandler KeyPressed;

    protected virtual void OnKeyPressed(System.Windows.Forms.KeyEventArgs e)
    {
      if (KeyPressed != null)
      {
        KeyPressed(this, e);
      }
    }

    /// <summary>
    /// Checks for enter and shift+enter keypresses when the control is focused,
    /// </summary>
    /// <param name="keyData"></param>
    /// <returns></returns>
    protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
    {
      // Enter and Shift+Enter go to the host first, and unhandled keys fall through to normal
      // dialog processing.
      if (keyData == Keys.Enter)
      {
        System.Windows.Forms.KeyEventArgs e = new System.Windows.Forms.KeyEventArgs(keyData);
        OnKeyPressed(e);
        if (e.Handled)
        {
          return true;
        }
      }
      else if (keyData == (Keys.Shift | Keys.Return))
      {
        System.Windows.Forms.KeyEventArgs e = new System.Windows.Forms.KeyEventArgs(keyData);
        OnKeyPressed(e);
        if (e.Handled)
        {
          return true;
        }
      }
      return base.ProcessDialogKey(keyData);
    }

  }
}
