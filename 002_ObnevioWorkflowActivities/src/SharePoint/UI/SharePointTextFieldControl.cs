/*
 * A token text box that exposes its field value as an editable value, raising ValueCommitted then
 * ValueModified on every text change and offering Enter and Ctrl+Enter to KeyPressed listeners
 * first. prevValue holds the last reported value, so each commit carries the old and new text.
 */
using System.Windows.Forms; using static Obnevio.UI.MultivaluedControl;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
  public partial class SharePointTextFieldControl : Obnevio.UI.TokenTextBox, IValueControl
  {
    public SharePointTextFieldControl()
    {
    }

    #region IValueControl Members

    Obnevio.UI.MultivaluedItem IValueControl.Parent
    {
      get { return this.parent; }
      set { this.parent = value; }
    }
    private Obnevio.UI.MultivaluedItem parent;

    public string Value
    {
      get { return this.FieldValue; }
      set
      {
        if (FieldValue != value)
        {
          this.FieldValue = value;
          // Storing the new value here makes it the old value of the next commit: after Value =
          // "a", typing "ab" reports ("a", "ab").
          prevValue = Value;
        }
      }
    }
    private string prevValue;

    public event System.EventHandler<Obnevio.ChangedEventArgs<string>> ValueCommitted;
    protected virtual void OnValueCommitted(Obnevio.ChangedEventArgs<string> e)
    {
      if (ValueCommitted != null)
      {
        ValueCommitted(this, e);
      }
    }
    public event System.EventHandler ValueModified;
    protected virtual void OnValueModified()
    {
      if (ValueModified != null)
      {
        ValueModified(this, System.EventArgs.Empty);
      }
    }

    protected override void OnTextChanged(System.EventArgs e)
    {
      base.OnTextChanged(e);
      // Until Value is first set or text changes, prevValue is null, so the first commit reports
      // null as the old value.
      OnValueCommitted(new Obnevio.ChangedEventArgs<string>(prevValue, Value));
      OnValueModified();
      prevValue = Value;
    }

    public event System.Windows.Forms.KeyEventHandler KeyPressed;
    protected virtual void OnKeyPressed(System.Windows.Forms.KeyEventArgs e)
    {
      if (KeyPressed != null)
      {
        KeyPressed(this, e);
      }
    }

    /// <summary>
    /// Checks for Enter keypress when the control is focused.
    /// </summary>
    /// <param name="keyData"></param>
    /// <returns>true if enter</returns>
    protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
    {
      // A KeyPressed handler that sets Handled consumes the key; otherwise the base dialog-key
      // processing still runs.
      if (keyData == Keys.Enter)
      {
        System.Windows.Forms.KeyEventArgs e = new System.Windows.Forms.KeyEventArgs(keyData);
        OnKeyPressed(e);
        if (e.Handled)
        {
          return true;
        }
      }
      else if (keyData == (Keys.Control | Keys.Return))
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

    #endregion
  }
}
