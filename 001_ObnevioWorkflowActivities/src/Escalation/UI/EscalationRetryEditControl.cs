/*
 * Panel for editing an EscalationRetryOptions value: a repeat checkbox, the wait time and its
 * unit, a weekends-and-holidays checkbox and a repeat count. OnLoadValue copies the value into the
 * controls, and each control change calls Save. Save leads to OnSaveValue, which builds a new
 * options object from the controls. AreValuesEqual then compares old and new values field by
 * field. EditValue moves focus through the controls in a fixed order and then to the next
 * property.
 */
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Escalation.UI
{
  public partial class EscalationRetryEditControl : ActivityEditPanelControl
  {
    public EscalationRetryEditControl()
    {
      InitializeComponent();

      // The unit list's order is fixed here, and the default index of 2 selects Days.
      this.uxFrequencyUnits.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Minutes, Resources.TimerEventActivity_Minutes));
      this.uxFrequencyUnits.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Hours, Resources.TimerEventActivity_Hours));
      this.uxFrequencyUnits.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Days, Resources.TimerEventActivity_Days));
      this.uxFrequencyUnits.Items.Add(new Display<UnitsOfTime>(UnitsOfTime.Weeks, Resources.TimerEventActivity_Weeks));
      this.uxFrequencyUnits.SelectedIndex = 2; // Days

      // These spin controls raise ValueChanged, which is wired here, while the other handlers are
      // wired in the designer.
      this.uxFrequency.ValueChanged += HandleFrequencyValueChanged;
      this.uxRepeatCount.ValueChanged += HandleRepeatCountValueChanged;
    }

    public override void EditProperty()
    {
      this.uxEscalate.Focus();
    }

    public override void EditValue()
    {
      // Focus order: escalate, frequency, units, weekend-aware, repeat count, next property. When
      // escalate is unchecked, the other fields are disabled, so focus skips straight to the next
      // property.
      if (uxEscalate.Focused)
      {
        if (uxEscalate.Checked)
        {
          uxFrequency.SelectAll();
          uxFrequency.Focus();
        }
        else
        {
          this.SelectNextProperty();
        }
      }
      else if (uxFrequency.ContainsFocus)
      {
        this.uxFrequencyUnits.Focus();
      }
      else if (this.uxFrequencyUnits.ContainsFocus)
      {
        this.uxWeekendAware.Focus();
      }
      else if (this.uxWeekendAware.Focused)
      {
        this.uxRepeatCount.SelectAll();
        this.uxRepeatCount.Focus();
      }
      else if (uxRepeatCount.ContainsFocus)
      {
        // tabbing from the repeat count should go to the next property since it is the last tabbing element
        this.SelectNextProperty();
      }
    }

    protected override void OnLoadValue()
    {
      base.OnLoadValue();

      // The cast assumes Value is an EscalationRetryOptions. Any other non-null type throws.
      EscalationRetryOptions repeatOptions = (EscalationRetryOptions)this.Value;

      this.uxEscalate.Checked = repeatOptions.RetryMultipleTimes;
      this.uxFrequency.Value = repeatOptions.WaitTime;
      // If the stored unit is not in the list, the current selection stays.
      foreach (Display<UnitsOfTime> item in this.uxFrequencyUnits.Items)
      {
        if (item.Value == repeatOptions.WaitTimeUnit)
        {
          this.uxFrequencyUnits.SelectedItem = item;
          break;
        }
      }

      this.uxWeekendAware.Checked = repeatOptions.ExcludeWeekendsAndHolidays;
      this.uxRepeatCount.Value = repeatOptions.MaximumExecutionCount;
    }

    protected override void OnSaveValue()
    {
      base.OnSaveValue();

      // A new object is built rather than the loaded one being changed, so the old value is left
      // as it was for the equality check.
      EscalationRetryOptions repeatOptions = new EscalationRetryOptions();
      repeatOptions.RetryMultipleTimes = this.uxEscalate.Checked;
      repeatOptions.WaitTime = this.uxFrequency.Value;
      // The list always has a selection, because the constructor sets one and the list allows no
      // free text.
      repeatOptions.WaitTimeUnit = ((Display<UnitsOfTime>)this.uxFrequencyUnits.SelectedItem).Value;
      repeatOptions.ExcludeWeekendsAndHolidays = this.uxWeekendAware.Checked;
      repeatOptions.MaximumExecutionCount = this.uxRepeatCount.Value;

      this.Value = repeatOptions;
    }

    protected override bool AreValuesEqual(object oldValue, object newValue)
    {
      EscalationRetryOptions oldTimerOptions = oldValue as EscalationRetryOptions;
      EscalationRetryOptions newTimerOptions = newValue as EscalationRetryOptions;
      // Value equality applies only when both sides are retry options; otherwise the base
      // comparison is used.
      if (oldTimerOptions != null && newTimerOptions != null)
        return oldTimerOptions.Equals(newTimerOptions);
      return base.AreValuesEqual(oldValue, newValue);
    }

    protected override void OnReadOnlyChanged()
    {
      base.OnReadOnlyChanged();

      this.uxEscalate.Enabled = !this.ReadOnly;
      this.uxRepeatCount.ReadOnly = this.ReadOnly;
      this.uxFrequency.ReadOnly = this.ReadOnly;
      // Uses the same rule as HandleEscalateCheckedChanged: these controls are active only when
      // repeating is on and the panel is not read-only.
      this.uxFrequencyUnits.Enabled = (this.uxEscalate.Checked && !this.ReadOnly);
      this.uxWeekendAware.Enabled = (this.uxEscalate.Checked && !this.ReadOnly);
    }

    protected override void UpdateControlTokens()
    {
      base.UpdateControlTokens();

      // Old tokens are cleared first, then the current activity's tokens are set, then the text is
      // reparsed so existing tokens are recognised again.
      this.uxFrequency.ClearProxyTokens();
      this.uxRepeatCount.ClearProxyTokens();

      // Frequency gets a wider set of token types than the repeat count.
      this.uxFrequency.SetProxyTokens(this.ContextActivity, TokenMetaTypes.Vars, (TokenMetaTypes.Activity | TokenMetaTypes.Process | TokenMetaTypes.Task | TokenMetaTypes.Document | TokenMetaTypes.Variable));
      this.uxRepeatCount.SetProxyTokens(this.ContextActivity, TokenMetaTypes.Vars);

      this.uxFrequency.TextBox.ReparseTokens();
      this.uxRepeatCount.TextBox.ReparseTokens();
    }

    private void HandleEscalateCheckedChanged(object sender, EventArgs e)
    {
      this.uxRepeatContainer.Enabled = this.uxEscalate.Checked;
      this.uxWaitLabel.Enabled = this.uxEscalate.Checked;
      this.uxFrequency.Enabled = this.uxEscalate.Checked;
      this.uxFrequencyUnits.Enabled = (this.uxEscalate.Checked && !this.ReadOnly);
      this.uxWeekendAware.Enabled = (this.uxEscalate.Checked && !this.ReadOnly);
      // Toggling the checkbox both updates which fields are enabled and saves the value at once.
      this.Save();
    }

    private void HandleFrequencyValueChanged(object sender, ChangedEventArgs<string> e)
    {
      this.Save();
    }

    private void HandleFrequencyUnitsSelectedIndexChanged(object sender, EventArgs e)
    {
      this.Save();
    }

    private void HandleWeekendAwareCheckedChanged(object sender, EventArgs e)
    {
      this.Save();
    }

    private void HandleRepeatCountValueChanged(object sender, ChangedEventArgs<string> e)
    {
      this.Save();
    }
  }
}
