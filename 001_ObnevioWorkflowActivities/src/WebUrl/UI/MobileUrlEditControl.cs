/*
 * Edits a MobileOptions value with two radio buttons, default or custom mobile host, and a token
 * text box for the host. A radio change or a text change calls Save at once. OnLoadValue copies
 * Options into the controls. OnSaveValue builds a new MobileOptions and assigns it to Value only
 * when it is not Equal to the current one.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.WebUrl.UI
{
  public partial class MobileUrlEditControl : ActivityEditPanelControl
  {
    public MobileUrlEditControl()
    {
      InitializeComponent();
      // Each change to the host text saves immediately.
      this.uxMobileHost.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.uxMobileHost_ValueChanged);
    }

    public MobileOptions Options
    {
      get { return (MobileOptions)this.Value; }
      set { this.Value = value; }
    }

    /// <summary>
    /// Called opon activity.EditProperty.
    /// </summary>
    public override void EditProperty()
    {
      this.uxUseDefault.Focus();
      base.EditProperty();
    }

    public override void EditValue()
    {
      // The host text box is selected and focused only when the custom-host option is checked;
      // otherwise the base behaviour runs.
      if (this.uxUseMobileHost.Checked == true)
      {
        this.uxMobileHost.SelectAll();
        this.uxMobileHost.Focus();
      }
      else
        base.EditValue();
    }

    protected override void OnReadOnlyChanged()
    {
      this.uxMobileHost.ReadOnly = this.ReadOnly;
      this.uxUseDefault.Enabled = !this.ReadOnly;
      this.uxUseMobileHost.Enabled = !this.ReadOnly;
      base.OnReadOnlyChanged();
    }

    protected override void OnLoadValue()
    {
      // Value must hold a MobileOptions here; a null Value fails at Options.MobileHost.
      uxMobileHost.Value = Options.MobileHost;
      // Setting Checked raises CheckedChanged when the state changes, which runs
      // HandleCheckChanged and so keeps the text box's Enabled state in step.
      uxUseDefault.Checked = !Options.UseMobileHost;
      uxUseMobileHost.Checked = Options.UseMobileHost;
    }

    protected override void OnSaveValue()
    {
      //If new MobileOption is different than old MobileOption, make this edit new MobileOption
      MobileOptions newMobileWebUrlOptions = new MobileOptions()
      {
        MobileHost = uxMobileHost.Value,
        UseMobileHost = uxUseMobileHost.Checked
      };

      // A new object is assigned only when the values differ, so an unchanged save leaves Value as
      // the same instance.
      if (!newMobileWebUrlOptions.Equals(Options))
      {
        this.Value = newMobileWebUrlOptions;
      }
    }

    protected override void UpdateControlTokens()
    {
      // we need to add existing activity tokens to the menu
      this.uxMobileHost.ClearProxyTokens();
      // Clearing first makes the context activity's tokens replace, rather than add to, the
      // earlier ones. Reparsing lets the existing text be read against the new token set.
      this.uxMobileHost.SetProxyTokens(this.ContextActivity);
      this.uxMobileHost.TextBox.ReparseTokens();
    }

    private void HandleCheckChanged(object sender, EventArgs e)
    {
      // Enabled state is updated before the save runs.
      UpdateControls();
      this.Save();
    }

    private void UpdateControls()
    {
      // The host text box is usable only while the default option is not selected.
      this.uxMobileHost.Enabled = !this.uxUseDefault.Checked;
    }

    private void uxMobileHost_ValueChanged(object sender, ChangedEventArgs<string> e)
    {
      this.Save();
    }
  }
}
