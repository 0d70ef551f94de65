using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.ForEach.UI
{
  /// <summary>
  /// Edit panel for AdvancedForEachOptions
  /// </summary>
  public partial class ParallelOptions : EditPanelControlBase
  {
    /// <summary>
    /// Set during Load so control change events fired by loading do not save straight back into
    /// Value.
    /// </summary>
    bool isLoading;
    /// <summary>
    /// Invokes the designer to initialize the controls
    /// </summary>
    public ParallelOptions()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Casts the value field to AdvancedForEachOptions
    /// </summary>
    protected AdvancedForEachOptions Options
    {
      get 
      {
        return (AdvancedForEachOptions) this.Value;
      }
    }

    /// <summary>
    /// Persists the value to the object
    /// </summary>
    public override void Save()
    {
      if (!isLoading)
      {
        AdvancedForEachOptions options = new AdvancedForEachOptions();
        options.ParallelExecution = uxParallelEnabled.Checked;
        // The spinner allows 1 to 32, so the stored branch count always falls within that range.
        options.SimultaneousBranches = decimal.ToInt32(uxNumberOfThreads.Value);
        this.Value = options;
      }
    }

    /// <summary>
    /// Loads the value to the form
    /// </summary>
    public override void Load()
    {
      isLoading = true;
      try
      {
        uxParallelEnabled.Checked = Options.ParallelExecution;
        // A stored count outside 1 to 32 makes NumericUpDown throw; the error is shown and the
        // spinner keeps its previous value.
        uxNumberOfThreads.Value = Options.SimultaneousBranches;
      }
      catch (System.Exception e)
      {
        BaseProject.ShowErrorMessage(e, false);
      }
      finally
      {
        isLoading = false;
      }
    }

    /// <summary>
    /// Called when the ReadOnly property of the designer class changes
    /// </summary>
    protected override void OnReadOnlyChanged()
    {
      // The spinner is only editable when parallel execution is on and the panel is writable.
      uxNumberOfThreads.Enabled = !ReadOnly && uxParallelEnabled.Checked;
      uxParallelEnabled.Enabled = !ReadOnly;

      base.OnReadOnlyChanged();
    }

    /// <summary>
    /// Called when the value property of this instance changed
    /// </summary>
    protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
    {
      base.OnValueChanged(e);

      // Each new Value reloads the controls; the isLoading guard stops that reload from saving
      // again.
      Load();
    }

    /// <summary>
    /// Called when the number of threads is changed
    /// </summary>
    private void HandleNumberOfThreadsChanged(object sender, System.EventArgs e)
    {
      Save();
    }

    /// <summary>
    /// Called when the user toggles the check box
    /// </summary>
    private void HandleCheckChanged(object sender, System.EventArgs e)
    {
      uxNumberOfThreads.Enabled = !ReadOnly && uxParallelEnabled.Checked;
      Save();
    }
  }
}
