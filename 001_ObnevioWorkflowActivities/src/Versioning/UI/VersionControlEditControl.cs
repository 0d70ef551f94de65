namespace Obnevio.Workflow.Activities.Versioning.UI
{
  using Obnevio.Workflow.ComponentModel;

  /// <summary>
  /// User Control displayed when edit version control activity.
  /// </summary>
  public partial class VersionControlEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl
  {
    private System.DateTime? timeOfGotFocus;

    /// <summary>
    /// Initializes a new instance of the <see cref="VersionControlEditControl"/> class.
    /// </summary>
    public VersionControlEditControl()
    {
      this.InitializeComponent();
      // The comment and labels fields save as soon as their values change, not only when the panel
      // closes.
      this.uxComment.ValueChanged += new System.EventHandler<Obnevio.ChangedEventArgs<string>>(this.uxComment_ValueChanged);
      this.uxLabels.ValueChanged += new System.EventHandler<Obnevio.ChangedEventArgs<string>>(this.uxLabels_ValueChanged);
      this.uxLabels.TextBox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
      this.uxLabels.TextBox.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
      // The focus time recorded here lets a mouse click that gave focus also select all the text.
      this.uxLabels.TextBox.MouseUp += TextBox_MouseUp;
      this.uxGhostLabel.GotFocus += new System.EventHandler(this.uxGhostLabel_GotFocus);
    }

    protected override void OnLoadValue()
    {
      base.OnLoadValue();
      VersionControlOptions options = (VersionControlOptions)this.Value;
      this.uxComment.Value = options.Comment;
      this.uxLabels.Value = options.Labels;
      this.CheckGhostLabel();
    }

    protected override void OnSaveValue()
    {
      base.OnSaveValue();
      var oldValue = (VersionControlOptions)this.Value;
      var newValue = new VersionControlOptions()
      {
        Comment = this.uxComment.Value,
        Labels = this.uxLabels.Value,
      };

      // The value is replaced only when it really changed, which avoids needless change
      // notifications.
      if (!oldValue.Equals(newValue))
      {
        this.Value = newValue;
      }
    }

    /// <summary>
    /// select all on mouse up shortly after the text box got focus
    /// </summary>
    void TextBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (this.timeOfGotFocus != null)
      {
        // as an heuristic, the event must within 500ms of got focus, for select all
        if ((System.DateTime.Now - this.timeOfGotFocus.Value).TotalMilliseconds < 500)
        {
          this.uxLabels.TextBox.SelectAll();
        }

        // Cleared after the first mouse up, so later clicks place the caret as usual.
        this.timeOfGotFocus = null;
      }
    }

    protected override void OnReadOnlyChanged()
    {
      base.OnReadOnlyChanged();
      this.uxComment.ReadOnly = this.ReadOnly;
      this.uxLabels.ReadOnly = this.ReadOnly;
      this.CheckGhostLabel();
    }

    protected override void UpdateControlTokens()
    {
      base.UpdateControlTokens();

      // Old tokens are cleared first so a null ContextActivity leaves no stale tokens.
      this.uxComment.ClearProxyTokens();
      this.uxLabels.ClearProxyTokens();

      if (this.ContextActivity != null)
      {
        this.uxComment.SetProxyTokens(this.ContextActivity);

        this.uxLabels.SetProxyTokens(this.ContextActivity);

        // Existing text is parsed again so tokens match the new context activity.
        this.uxComment.TextBox.ReparseTokens();
        this.uxLabels.TextBox.ReparseTokens();
      }
    }

    public override void RefreshValue()
    {
      this.Load();
      base.RefreshValue();
    }

    private void uxLabels_ValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
    {
      this.CheckGhostLabel();
      this.Save();
    }

    private void uxComment_ValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
    {
      this.Save();
    }

    private void TextBox_LostFocus(object sender, System.EventArgs e)
    {
      this.CheckGhostLabel();

      // in case it's the change control focus, we want to clear this as well
      this.timeOfGotFocus = null;
    }

    private void TextBox_GotFocus(object sender, System.EventArgs e)
    {
      this.CheckGhostLabel();

      // select all is not trivial
      // because changing focus will selectAll, not only mouse click
      // so we have to wait til mouse up and accept if within short interval
      this.uxLabels.TextBox.SelectAll();
      this.timeOfGotFocus = System.DateTime.Now;
    }

    private void uxGhostLabel_GotFocus(object sender, System.EventArgs e)
    {
      // The ghost label sits over the labels box, so focus and clicks are handed on to the text
      // box.
      this.uxLabels.TextBox.Focus();
    }

    private void uxGhostLabel_Click(object sender, System.EventArgs e)
    {
      this.uxLabels.TextBox.Focus();
    }

    private void CheckGhostLabel()
    {
      // the ghost label shows only for an empty, unfocused and editable labels box
      this.uxGhostLabel.Visible = (!this.uxLabels.TextBox.Focused && string.IsNullOrEmpty(this.uxLabels.Value) && !this.ReadOnly);
    }
  }
}
