using System;
using System.Windows.Forms;
using Obnevio.Workflow.UI;


namespace Obnevio.Workflow.Activities.ForEach.UI
{
  /// <summary>
  /// Activity editor that displays properties of the ForEachValueActivity.Entry property
  /// </summary>
  public class ForEachEntryEditControl : BindingEditControl
  {
    /// <summary>
    /// Creates the editor panel
    /// </summary>
    public ForEachEntryEditControl()
      : base()
    {
    }

    /// <summary>
    /// Creates the editor panel, allows caller to specify binding types not supported
    /// </summary>
    /// <param name="allowedBindingTypes"></param>
    public ForEachEntryEditControl(params Type[] allowedBindingTypes)
      : base(allowedBindingTypes)
    {
      // Only this constructor sets the entries label; the parameterless one keeps the base text.
      EntryLabelText = Workflow.Resources.ForEachValueActivity_Collection_Entries;
    }

    /// <summary>
    /// Not called by either constructor, so its resources are not applied.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForEachEntryEditControl));
      this.SuspendLayout();
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Name = "ForEachEntryEditControl";
      this.ResumeLayout(false);

    }
  }
}
