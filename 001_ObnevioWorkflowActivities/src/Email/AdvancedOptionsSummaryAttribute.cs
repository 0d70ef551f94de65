namespace Obnevio.Workflow.Activities.Email
{
  using System.IO.Compression;
  using System.Text;

  using Obnevio.Workflow.Activities.DownloadEntry;
  using Obnevio.Workflow.ComponentModel;
  using Obnevio.Workflow.ComponentModel.AttachedProperties;

  /// <summary>
  /// Extends <see cref="ExportedEntryCollectionOptionsSummaryAttribute"/> to add an additional
  /// summary item about email-specific members of <see cref="Email"/>.
  /// </summary>
  public class AdvancedOptionsSummaryAttribute : ExportedEntryCollectionOptionsSummaryAttribute
  {
    /// <summary>
    /// Gets a summary for the specified <see cref="ExportedEntryCollectionOptions"/> object.
    /// </summary>
    /// <param name="summary">A <see cref="StringBuilder"/> object that contains the summary.</param>
    /// <param name="context">A context from which a collapsed summary can be obtained.</param>
    /// <param name="options">The <see cref="ExportedEntryCollectionOptions"/> object to get a summary for.</param>
    protected override void SummarizeCustomOptions(StringBuilder summary, ActivitySummaryContext context, ExportedEntryCollectionOptions options)
    {
      // Run the base summary first so these email-specific bullets follow the generic attachment
      // options.
      base.SummarizeCustomOptions(summary, context, options);

      if (context.Activity != null)
      {
        // The summary is built from the activity's "Email" property; anything other than an Email
        // instance contributes nothing here.
        Email email = context.Activity.GetProperty("Email") as Email;
        if (email != null)
        {
          if (!string.IsNullOrEmpty(email.FromAddress))
          {
            summary.AppendPropertySummary(Summaries.SenderAddress, email.FromAddress);
          }

          if (!string.IsNullOrEmpty(email.ServerReference))
          {
            // Server references resolve only against the root activity's attached properties, so a
            // nested activity must look upward for the server list.
            IAttachedPropertyContainer attachedProperties = context.Activity.RootActivity as IAttachedPropertyContainer;
            if (attachedProperties != null)
            {
              EmailServerReferenceCollection emailServers = AttachedPropertyUtils.GetEmailServers(attachedProperties, false);
              if (emailServers != null)
              {
                EmailServerReference emailServer = emailServers.GetProperty(email.ServerReference);
                if (emailServer != null)
                {
                  // Shows the server's display name rather than the raw reference string; an
                  // unknown reference adds no line.
                  summary.AppendPropertySummary(CommonWorkflowStrings.SMTPServer, emailServer.Name);
                }
              }
            }
          }

          // Only an explicit false is reported; null (unset) and true both mean the normal limit
          // applies.
          if (email.UseBodyLengthLimit.HasValue && !email.UseBodyLengthLimit.Value)
          {
            summary.AppendBulletLine(Summaries.EmailActivity_Summary_DontUseBodyLengthLimit);
          }

          if (!string.IsNullOrEmpty(email.ReplyTo))
          {
            summary.AppendPropertySummary(Summaries.EmailActivitySummary_ReplyTo, email.ReplyTo);
          }
        }
      }
    }
  }
}
