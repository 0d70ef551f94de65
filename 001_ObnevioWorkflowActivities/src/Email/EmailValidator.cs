/*
 * Checks an email activity's settings in two passes. The token pass validates recipients, subject,
 * body and attachment names through a TokenValidatorBase. The settings pass returns a list of
 * messages for missing recipients or subject, a malformed sender or reply-to address, email server
 * problems, and attachments that lack a connection profile. Attachment names accept extra tokens
 * through IsTokenValidForEmailAttachment. That method reads the caller's callback from a static
 * field, which the token pass sets before each attachment and clears after it.
 */
namespace Obnevio.Workflow.Activities.Email
{
  using System;
  using System.Collections.Generic;
  using System.Net.Mail;

  using Obnevio.Collections;
  using Obnevio.Workflow.ComponentModel;
  using Obnevio.Workflow.ComponentModel.AttachedProperties;

  public class EmailValidator : TokenValidatorBase
  {
    /// <summary>
    /// Shared by every instance and thread. It holds the caller's token callback only while one
    /// attachment name is being validated, and is null otherwise.
    /// </summary>
    private static Func<string, ValidationContext, bool> isTokenValid;

    public override bool RequiresProfile()
    {
      return false;
    }

    public override void Validate(ValidationContext context)
    {
      base.Validate(context);

      // Proxies of any other type get only the base validation and skip the email checks.
      EmailSequenceProxy proxy = context.Proxy as EmailSequenceProxy;

      if (proxy == null)
      {
        return;
      }

      // The format "{0}" makes each label the bare field name, such as "Subject". Callers of the
      // static overload can pass a format that adds context around it.
      Validate(this, context, proxy.Email, "{0}");
    }

    /// <summary>
    /// Each address in every recipient list is checked separately and labelled by its list. The
    /// isTokenValid callback is passed unchanged to the recipient, subject and body checks.
    /// </summary>
    public static void Validate(TokenValidatorBase validator, ValidationContext context, Email email, string format, Func<string, ValidationContext, bool> isTokenValid = null)
    {
      foreach (string toAddress in email.ToAddresses)
      {
        ValidateTokenString(validator, context, toAddress, string.Format(format, CommonWorkflowStrings.To), isTokenValid);
      }

      foreach (string ccAddress in email.CCAddresses)
      {
        ValidateTokenString(validator, context, ccAddress, string.Format(format, CommonWorkflowStrings.CC), isTokenValid);
      }

      foreach (string bccAddress in email.BCCAddresses)
      {
        ValidateTokenString(validator, context, bccAddress, string.Format(format, CommonWorkflowStrings.BCC), isTokenValid);
      }

      ValidateTokenString(validator, context, email.Subject, string.Format(format, CommonWorkflowStrings.Subject), isTokenValid);

      ValidateTokenString(validator, context, email.Body, string.Format(format, CommonWorkflowStrings.Body), isTokenValid);

      foreach (var exportedEntry in email.Attachments.ExportedEntries)
      {
        // It is a little hacky but there isn't a better way to thread validation results
        EmailValidator.isTokenValid = isTokenValid;

        string prefix = string.Format("{0}: {1}", CommonWorkflowStrings.Attachment, exportedEntry.DisplayName);
        // The name check goes through IsTokenValidForEmailAttachment, so the callback has to be
        // stored in the static field first. The field is reset after each entry.
        ValidateTokenString(validator, context, exportedEntry.Options.Name, string.Format(format, prefix), IsTokenValidForEmailAttachment);

        EmailValidator.isTokenValid = null;
      }
    }

    /// <summary>
    /// Collects every problem instead of stopping at the first one; an empty list means all checks
    /// passed.
    /// </summary>
    public static IEnumerable<string> Validate(Email email, IActivityProxyEx activity)
    {
      List<string> errorMessages = new List<string>();

      if (email.ToAddresses.Count == 0 && email.CCAddresses.Count == 0 && email.BCCAddresses.Count == 0)
      {
        errorMessages.Add(ActivityWarnings.Validation_EmailAddressRequired);
      }

      if (string.IsNullOrEmpty(email.Subject))
      {
        errorMessages.Add(ActivityWarnings.Validation_EmailSubjectRequired);
      }

      string fromAddress = email.FromAddress;

      // Addresses containing tokens are skipped, so only literal values are checked here.
      if (!string.IsNullOrEmpty(fromAddress) && !TokenParser.HasTokens(fromAddress))
      {
        int indexOfAtSign = fromAddress.IndexOf('@');

        // For example, "admin" fails because the index is -1, and "@host" fails because the part
        // before '@' is empty.
        if (indexOfAtSign == -1
            || fromAddress.Substring(0, indexOfAtSign).Length == 0
            || fromAddress.Substring(indexOfAtSign).Length == 0)
        {
          string error = string.Format(ActivityWarnings.Validation_MustBeSpecified, Resources.EmailFromAddress.ToLowerInvariant());

          errorMessages.Add(error);
        }
      }

      string replyTo = email.ReplyTo;

      if (!string.IsNullOrEmpty(replyTo) && !TokenParser.HasTokens(replyTo))
      {
        int indexOfAtSign = replyTo.IndexOf('@');

        if (indexOfAtSign == -1
            || replyTo.Substring(0, indexOfAtSign).Length == 0
            || replyTo.Substring(indexOfAtSign).Length == 0)
        {
          errorMessages.Add(ActivityWarnings.Validation_EmailReplyToInvalid);
        }
      }

      string serverReference = email.ServerReference;

      IAttachedPropertyContainer attachedProperties = activity.RootActivity as IAttachedPropertyContainer;

      EmailServerReferenceCollection emailServers = AttachedPropertyUtils.SynchronizeEmailServers(attachedProperties, new PropertyDesignerOptions(), false);

      // Only an empty string, not null, counts as using the default. In that case one of the
      // synchronized references must be flagged IsDefault.
      if (serverReference == string.Empty)
      {
        bool foundDefaultServerReference = false;
        foreach (EmailServerReference emailServerReference in emailServers)
        {
          if (emailServerReference.IsDefault)
          {
            foundDefaultServerReference = true;
            break;
          }
        }

        if (!foundDefaultServerReference)
        {
          errorMessages.Add(ActivityWarnings.Validation_NoDefaultEmailServer);
        }
      }

      // The live server lookup runs only when the application is connected and the root activity
      // carries attached properties.
      if (attachedProperties != null && WorkflowApplication.Default.IsConnected)
      {
        EmailServerReferenceCollection attachedEmailServers = AttachedPropertyUtils.GetEmailServers(attachedProperties);
        if (attachedEmailServers != null)
        {
          EmailServerReference emailServerReference = attachedEmailServers.GetProperty(serverReference);

          // Any exception during the lookup is swallowed, so a failed server query adds no
          // message.
          try
          {
            Obnevio.Workflow.Objects.EmailServer emailServer = null;

            // A reference that is unset or not found falls back to the default server. A found
            // reference is matched by exact name against the server list.
            if (emailServerReference == null)
            {
              emailServer = Obnevio.Workflow.Actions.ActivityActions.GetDefaultEmailServer();
            }
            else
            {
              foreach (Obnevio.Workflow.Objects.EmailServer server in Obnevio.Workflow.Actions.ActivityActions.GetEmailServers())
              {
                if (string.Equals(server.Name, emailServerReference.Name))
                {
                  emailServer = server;
                  break;
                }
              }
            }

            // A named reference with no matching server reports that name. Otherwise, having no
            // default server means a server must be specified.
            if (emailServer == null && emailServerReference != null)
            {
              string error = string.Format(WER.FormatErrorMessage(WFErr.EmailServerNotFound, emailServerReference.Name));
              errorMessages.Add(error);
            }
            else if (emailServer == null)
            {
              string error = string.Format(ActivityWarnings.Validation_MustBeSpecified, CommonWorkflowStrings.Property_SMTP_Server);
              errorMessages.Add(error);
            }
          }
          catch
          {
            // Ignore errors
          }
        }
      }

      // Validate attachments
      if (email.Attachments != null && email.Attachments.ExportedEntries.Count > 0)
      {
        foreach (var exportedEntry in email.Attachments.ExportedEntries)
        {
          // An attachment whose entry is not resolved needs at least one connection profile. The
          // message is prefixed with the attachment's display name.
          if (exportedEntry.Entry == null && attachedProperties != null)
          {
            WorkflowConnectionProfileCollection profiles = AttachedPropertyUtils.GetProfiles(attachedProperties);

            if (profiles == null || profiles.Count == 0)
            {
              string message = ActivityWarnings.Validation_AttachmentsRequireConnectionProfile;
              string result = string.Format(ActivityWarnings.Validation_Prefix, exportedEntry.DisplayName, message);
              errorMessages.Add(result);
            }
          }
        }
      }

      return errorMessages;
    }

    /// <summary>
    /// Accepts a token name that exactly matches any culture's string for the attached entry name
    /// or ID token. Otherwise it defers to the stored callback, or returns false when none is set.
    /// </summary>
    private static bool IsTokenValidForEmailAttachment(string tokenName, ValidationContext context)
    {
      foreach (Pair<string, System.Globalization.CultureInfo> pair in Token.GetAllCustomTokenStringVersions(context.Proxy, CommonWorkflowTokens.ResourceManager, "AttachedEntryNameToken"))
      {
        if (tokenName == pair.First)
        {
          return true;
        }
      }

      foreach (Pair<string, System.Globalization.CultureInfo> pair in Token.GetAllCustomTokenStringVersions(context.Proxy, CommonWorkflowTokens.ResourceManager, "AttachedEntryIDToken"))
      {
        if (tokenName == pair.First)
        {
          return true;
        }
      }

      if (isTokenValid != null)
      {
        return isTokenValid(tokenName, context);
      }

      return false;
    }
  }
}
