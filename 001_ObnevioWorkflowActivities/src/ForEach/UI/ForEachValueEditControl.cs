using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.ForEach.UI
{
  /// <summary>
  /// Activity editor that displays the collection of values of the ForEachValueActivity
  /// </summary>
  public partial class ForEachValueEditControl : ActivityEditPanelControl
  {
    //this doesn't prevent the save when its true
    //it prevents us from updating when the save was triggered
    //by the controls in this class
    private bool isSaving = false;

    /// <summary>
    /// Creates the editor panel
    /// </summary>
    public ForEachValueEditControl()
      : base()
    {
      InitializeComponent();

      //by default MultivaluedTokenControl.AutoScroll = true
      //but that expands the height and we want a single
      //line if the collection is empty.
      uxTokens.AutoScroll = false;
      uxTokens.ItemRemoved += Tokens_ItemRemoved;
      uxTokens.ItemsReordered += Tokens_ItemsReordered;
      uxTokens.ItemValueChanged += Tokens_ItemValueChanged;
      uxTokens.HeightChanged += Tokens_HeightChanged;
    }

    /// <summary>
    /// Focuses the collection if they attempt to SelectNextProperty from the
    /// ForEachEntry binding editor
    /// </summary>
    public override void EditProperty()
    {
      uxTokens.Focus();
    }

    /// <summary>
    /// Moves to the next property if the collection has focus, otherwise
    /// focuses the collection.  This is invoked by the PropertyGrid when the user presses TAB
    /// in the grid.
    /// </summary>
    public override void EditValue()
    {
      if (uxTokens.ContainsFocus)
      {
        SelectNextProperty();
      }
      else
      {
        uxTokens.Focus();
      }
    }

    /// <summary>
    /// Called if the activity's tokens need to be updated
    /// </summary>
    protected override void UpdateControlTokens()
    {
      base.UpdateControlTokens();

      // The token list is given an activity only when the context instance is an IActivityProxyEx,
      // otherwise it gets null.
      var activity = Context != null && Context.Instance is IActivityProxyEx ? (IActivityProxyEx)Context.Instance : null;
      // Assigning the same activity again is skipped in favor of a refresh, which keeps the list
      // bound to that activity.
      if (activity != uxTokens.Activity)
      {
        uxTokens.Activity = activity;
      }
      else
      {
        uxTokens.RefreshTokens();
      }
    }

    /// <summary>
    /// Called when the value needs to be loaded to the form
    /// </summary>
    protected override void OnLoadValue()
    {
      // Skips the reload that a save of our own triggers, so the rows the user is editing are not
      // replaced and focus is not lost.
      if (!isSaving)
      {
        List<string> collection = (List<string>)Value;
        // A null value loads as an empty list, giving one blank row rather than an error.
        uxTokens.Values = (collection != null) ? collection.ToArray() : new string[0];
      }
    }

    /// <summary>
    /// Called when the value needs to be saved from the form
    /// </summary>
    protected override void OnSaveValue()
    {
      isSaving = true;
      try
      {
        // Copies the rows into a new list so the stored value differs from the last one by
        // reference.
        Value = new List<string>(uxTokens.Values);
      }
      finally
      {
        isSaving = false;
      }
    }

    /// <summary>
    /// Called when the ReadOnly property of the designer class changes
    /// </summary>
    protected override void OnReadOnlyChanged()
    {
      base.OnReadOnlyChanged();
      uxTokens.ReadOnly = ReadOnly;
    }

    /// <summary>
    /// Cascades the collection changes to the value, grid, and property grid.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Tokens_ItemRemoved(object sender, EventArgs e)
    {
      Save();
    }

    /// <summary>
    /// Cascades the collection changes to the value, grid, and property grid.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Tokens_ItemsReordered(object sender, EventArgs e)
    {
      Save();
    }

    /// <summary>
    /// Called when the user changes the value in the grid, cascades
    /// to the binding entry.  This prevents cancel events from saving
    /// off in the property grid.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Tokens_ItemValueChanged(object sender, ChangedEventArgs<string> e)
    {
      Save();
    }

    /// <summary>
    /// Called when the <see cref="MultivaluedTokenControl"/> changes its height. 
    /// Sets the <see cref="ForEachValueEditControl"/> to the same height.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Tokens_HeightChanged(object sender, ChangedEventArgs<int> e)
    {
      // The panel follows the token list height because the list's own scrolling is turned off.
      Height = uxTokens.Height;
    }
  }
}
