/*
 * Rich-text edit control that shows a summary of a version history retrieval's options and opens
 * RetrieveVersionHistoryDialog to change them. ShowEditor passes the current options and the
 * context proxy to the dialog, and stores the result only when OK is pressed and the result
 * differs. WriteValueText writes a version-count line, then a bulleted list of the selected
 * columns, using the fonts registered in InitializeWriter. When no columns are selected, it shows
 * the blank-value message instead.
 */
namespace Obnevio.Workflow.Activities.Versioning.UI
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// User Control displayed when edit a retrieve version history activity.
  /// </summary>
  public partial class RetrieveVersionHistoryEditControl : Obnevio.Workflow.UI.RichTextBoxEditControl
  {
    /// <summary>
    /// InitializeWriter registers a font or color under each of these keys, and WriteValueText
    /// refers to the fonts by key.
    /// </summary>
    private const string TitleFontKey = "TitleFontKey";
    private const string ItemFontKey = "ItemFontKey";
    private const string ListNameColorKey = "ListName";

    /// <summary>
    /// Initializes a new instance of the <see cref="RetrieveVersionHistoryEditControl"/> class.
    /// </summary>
    public RetrieveVersionHistoryEditControl()
    {
      this.BlankValueMessage = Obnevio.Workflow.Resources.RetrieveVersionHistory_NothingSelected;
    }

    public override Type ExpectedValueType
    {
      get { return typeof(RetrieveVersionHistoryOptions); }
    }

    protected override void ShowEditor()
    {
      Focus();

      try
      {
        RetrieveVersionHistoryOptions options = (RetrieveVersionHistoryOptions)this.Value;
        DocumentVersionColumns whichColumnsToRetrieve = (DocumentVersionColumns)options.WhichColumnsToShow;

        using (Workflow.Activities.Versioning.UI.RetrieveVersionHistoryDialog form = new Versioning.UI.RetrieveVersionHistoryDialog(this.Context.Instance as Obnevio.Workflow.ComponentModel.IActivityProxyEx, options))
        {
          form.ReadOnly = this.ReadOnly;

          // Any result other than OK leaves Value unchanged.
          if (form.ShowDialogRtl(this) == DialogResult.OK)
          {
            var newValue = form.GetOptions();
            // Value is reassigned only when Equals reports that the new options differ from the
            // current ones.
            if (!newValue.Equals(options))
            {
              this.Value = newValue;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception in this block, such as a failed cast of Value, is shown in an error dialog
        // instead of propagating.
        ShortErrorDialog.ShowDialog(ex, this);
      }
    }

    protected override void InitializeWriter(Obnevio.RtfWriter writer)
    {
      base.InitializeWriter(writer);
      writer.SetColor(RetrieveVersionHistoryEditControl.ListNameColorKey, Color.Blue);
      writer.SetFont(RetrieveVersionHistoryEditControl.TitleFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
      writer.SetFont(RetrieveVersionHistoryEditControl.ItemFontKey, new Font(this.TextBox.Font, FontStyle.Regular));
    }

    protected override void WriteValueText(Obnevio.RtfWriter writer, out bool showBlankValueMessage)
    {
      base.WriteValueText(writer, out showBlankValueMessage);

      RetrieveVersionHistoryOptions options = (RetrieveVersionHistoryOptions)this.Value;
      DocumentVersionColumns whichColumnsToRetrieve = (DocumentVersionColumns)options.WhichColumnsToShow;

      // No selected columns counts as a blank value, even when a version count is set.
      if (whichColumnsToRetrieve == DocumentVersionColumns.None)
      {
        showBlankValueMessage = true;
        return;
      }

      // A null count reads as all versions. Otherwise the count is formatted into the ReturningN
      // text, so a count of 5 places 5 in that message.
      string summary = options.NumberOfVersionsToGet == null ? Obnevio.Workflow.Resources.RetrieveVersionHistory_ReturningAllVersions : string.Format(Obnevio.Workflow.Resources.RetrieveVersionHistory_ReturningN, options.NumberOfVersionsToGet);
      writer.Add(summary, ItemFontKey, ItemFontKey);
      writer.AddLineBreak();
      writer.AddLineBreak();

      writer.Add(Obnevio.Workflow.Resources.RetrieveVersionHistory_RetrievingFollowingInformation, TitleFontKey, TitleFontKey);
      writer.AddLineBreak();
      // Enum.GetValues returns values sorted by numeric value, so the bullets follow that order
      // and not the order in which the columns were checked.
      foreach (DocumentVersionColumns value in Enum.GetValues(typeof(DocumentVersionColumns)))
      {
        if (value != DocumentVersionColumns.None &&
            whichColumnsToRetrieve.HasFlag(value))
        {
          string name = AttributeHelper.GetEnumDisplayName(value);
          writer.Add(string.Format("  • {0}", name), ItemFontKey, ItemFontKey);
          writer.AddLineBreak();
        }
      }
    }
  }
}
