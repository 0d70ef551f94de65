using System;
using System.Text;

namespace Obnevio.Workflow.Activities {
  /// <summary>
  /// Provides extension methods to assist an activity with generating its 
  /// summary text.
  /// </summary>
  public static class SummaryExtensions {
    /// <summary>
    /// Appends a line to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="summaryLine">The line of summary text to append.</param>
    public static void AppendSummaryLine(this StringBuilder summaryBuilder,
      string summaryLine, bool indent = false) {
      // Null or empty lines are dropped, and no separator is added for them.
      if (!string.IsNullOrEmpty(summaryLine)) {
        // A newline comes before each line except the first, so the text never ends with a
        // trailing newline.
        if (summaryBuilder.Length > 0) {
          summaryBuilder.AppendLine();
        }

        if (indent) {
          // The indent is eight spaces, matching the Indent format in AppendPropertySummary.
          summaryBuilder.Append("        ");
        }
        summaryBuilder.Append(summaryLine);
      }
    }

    /// <summary>
    /// Appends a line to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="summaryLine">
    /// The format string to be used to create the summary line. For example:
    /// "SQL statement: \"{0}\"".
    /// </param>
    /// <param name="formatArgs">
    /// The arguments to use with the format string.
    /// </param>
    public static void AppendSummaryLine(this StringBuilder summaryBuilder,
      string summaryLine, params object[] formatArgs) {
      if (!string.IsNullOrEmpty(summaryLine)) {
        // Without arguments the line is not formatted, so literal braces need no escaping.
        if (formatArgs != null && formatArgs.Length > 0) {
          summaryLine = string.Format(summaryLine, formatArgs);
        }
        // The named argument picks the bool overload; otherwise a call that passes only a bool
        // could bind to this params overload again.
        AppendSummaryLine(summaryBuilder, summaryLine, indent: false);
      }
    }

    /// <summary>
    /// Appends a bulleted line to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="summaryLine">The line of summary text to append.</param>
    public static void AppendBulletLine(this StringBuilder summaryBuilder,
      string summaryLine, bool indent = false) {
      if (!string.IsNullOrEmpty(summaryLine)) {
        if (summaryBuilder.Length > 0) {
          summaryBuilder.AppendLine();
        }
        if (indent) {
          summaryBuilder.Append("        ");
        }
        summaryBuilder.AppendFormat("• {0}", summaryLine);
      }
    }

    /// <summary>
    /// Appends a bulleted line to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="summaryLine">
    /// The format string to be used to create the summary line. For example:
    /// "SQL statement: \"{0}\"".
    /// </param>
    /// <param name="formatArgs">
    /// The arguments to use with the format string.
    /// </param>
    public static void AppendBulletLine(this StringBuilder summaryBuilder,
      string summaryLine, params object[] formatArgs) {
      if (!string.IsNullOrEmpty(summaryLine)) {
        if (formatArgs != null && formatArgs.Length > 0) {
          summaryLine = string.Format(summaryLine, formatArgs);
        }
        // Unlike AppendBulletLine with indent, this overload never indents.
        if (summaryBuilder.Length > 0) {
          summaryBuilder.AppendLine();
        }
        summaryBuilder.AppendFormat("• {0}", summaryLine);
      }
    }

    /// <summary>
    /// Appends an entry setting.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="entrySummary">The entry setting to append.</param>
    public static void AppendEntrySummary(this StringBuilder summaryBuilder,
      string entrySummary) {
      AppendPropertySummary(summaryBuilder, CommonWorkflowStrings.Entry, entrySummary);
    }

    /// <summary>
    /// Appends a line for the specified property to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="propertyValue">The property value.</param>
    /// <param name="flags">The flags to use when generating the summary.</param>
    public static void AppendPropertySummary(this StringBuilder summaryBuilder,
      string propertyName, object propertyValue,
      ActivitySummaryFormatFlags flags = ActivitySummaryFormatFlags.Default) {
      // Convert the value to a string. If the property does not use the empty
      // string semantic, this should be caught by whatever is calling us, and 
      // instead use the AppendPropertySummary that takes a string.
      string propertyText = Convert.ToString(propertyValue);

      // A null value becomes an empty string, so the line is shown only with IncludeEvenWhenBlank.
      AppendPropertySummary(summaryBuilder, propertyName, propertyText, flags);
    }

    /// <summary>
    /// Appends a line for the specified property to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="propertyValue">The property value.</param>
    /// <param name="flags">The flags to use when generating the summary.</param>
    public static void AppendPropertySummary(this StringBuilder summaryBuilder,
      string propertyName, Enum propertyValue,
      ActivitySummaryFormatFlags flags = ActivitySummaryFormatFlags.Default) {
      // Enums show their display name, not the member name that ToString would give.
      string propertyText = AttributeHelper.GetEnumDisplayName(propertyValue);

      AppendPropertySummary(summaryBuilder, propertyName, propertyText, flags);
    }

    /// <summary>
    /// Appends a bulleted line for the specified property to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="propertyValue">The property value.</param>
    public static void AppendBulletProperty(this StringBuilder summaryBuilder,
      string propertyName, string propertyValue) {
      AppendPropertySummary(summaryBuilder, propertyName, propertyValue, 
        flags: ActivitySummaryFormatFlags.BulletPoint);
    }

    public static void AppendNonEmptyNumber(this StringBuilder summaryBuilder, string propertyName, string propertyValue,
      ActivitySummaryFormatFlags flags = ActivitySummaryFormatFlags.BulletPoint) {
      int retryTimeoutValue;
      // Only values that parse as non-zero integers are shown; "0", empty text and non-numbers are
      // all skipped.
      if (!String.IsNullOrEmpty(propertyValue) && Int32.TryParse(propertyValue, out retryTimeoutValue)) {
        if (retryTimeoutValue != 0) {
          AppendPropertySummary(summaryBuilder, propertyName, propertyValue, flags);
        }
      }
    }

    /// <summary>
    /// Appends a line for the specified property to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="propertyValue">The property value.</param>
    /// <param name="flags">The flags to use when generating the summary.</param>
    public static void AppendPropertySummary(this StringBuilder summaryBuilder,
      string propertyName, string propertyValue,
      ActivitySummaryFormatFlags flags = ActivitySummaryFormatFlags.Default) {
      string summaryLine = propertyValue;

      // Only display the property if it has a value, or we're told that we
      // should display it even when it's blank.
      if (!string.IsNullOrEmpty(summaryLine) ||
        flags.HasFlag(ActivitySummaryFormatFlags.IncludeEvenWhenBlank)) {
        // Add a new line if this isn't the first line of the summary. 
        if (summaryBuilder.Length > 0) {
          summaryBuilder.AppendLine();
        }

        // Format the summary line, based on the flags passed in.
        string format = "{0}: {1}";
        // BulletPoint takes precedence over ColonNewLine; Indent changes only the bullet and plain
        // forms.
        if (flags.HasFlag(ActivitySummaryFormatFlags.BulletPoint)) {
          if (flags.HasFlag(ActivitySummaryFormatFlags.Indent)) {
            format = "        • {0}: {1}";
          } else {
            format = "• {0}: {1}";
          }
        } else if (flags.HasFlag(ActivitySummaryFormatFlags.ColonNewLine)) {
          // The value goes on its own line after the label. This is how duration values with their
          // bullet get their own line.
          format = "{0}:\r\n{1}";
        } else if (flags.HasFlag(ActivitySummaryFormatFlags.Indent)) {
          format = "        {0}: {1}";
        }

        // Reached only with IncludeEvenWhenBlank, so the label is shown with an empty value.
        summaryLine = summaryLine ?? string.Empty;
        if (flags.HasFlag(ActivitySummaryFormatFlags.QuoteValue)) {
          summaryLine = "\"" + summaryLine + "\"";
        }
        summaryBuilder.AppendFormat(format, propertyName, summaryLine);
      }
    }

    /// <summary>
    /// Appends a line for a property about timing to the summary text.
    /// </summary>
    /// <param name="summaryBuilder">
    /// The StringBuilder builder, which is the object that contains the 
    /// summary text.
    /// </param>
    /// <param name="propertyName">
    /// The label that appears in the configuration to the left of the days, 
    /// hours, minutes, and seconds values. If an empty or null string is 
    /// passed in then no label will be added and instead it will be on it's
    /// own line.
    /// </param>
    /// <param name="days">
    /// A string containing a number or possibly the word "days".
    /// </param>
    /// <param name="hours">
    /// A string containing a number or possibly the word "hours".
    /// </param>
    /// <param name="minutes">
    /// A string containing a number or possibly the word "minutes".
    /// </param>
    /// <param name="seconds">
    /// A string containing a number or possibly the word "seconds".
    /// </param>
    public static void AppendDurationProperty(this StringBuilder summaryBuilder,
      string propertyName, string days, string hours, string minutes,
      string seconds) {
      // We are going to build this summary up in a separate StringBuilder so
      // that when we call AppendPropertySummary, it writes the whole property 
      // value atomically. If it writes it piecemeal, then the bullet point 
      // needed to indent the number of seconds only gets written before the
      // second value (either days, hours, or minutes).
      StringBuilder durationSummary = new StringBuilder();

      // Append each of the duration properties to the summary of the property 
      // value. We skip empty values or values that are 0, unless the value is 
      // not a number (such as 0 days... we have to accept that, because it is 
      // our strings we are creating).
      AppendDurationValue(durationSummary, days, 
        CommonWorkflowStrings.Duration_Day, 
        CommonWorkflowStrings.Duration_Days);
      // The order days, hours, minutes, seconds sets the display order, for example "• 1 day, 2
      // hours, 15 minutes".
      AppendDurationValue(durationSummary, hours, 
        CommonWorkflowStrings.Duration_Hour, 
        CommonWorkflowStrings.Duration_Hours);
      AppendDurationValue(durationSummary, minutes, 
        CommonWorkflowStrings.Duration_Minute, 
        CommonWorkflowStrings.Duration_Minutes);
      AppendDurationValue(durationSummary, seconds, 
        CommonWorkflowStrings.Duration_Second, 
        CommonWorkflowStrings.Duration_Seconds);

      // With no label, a newline is written even when the builder is empty or the duration has no
      // parts.
      if (string.IsNullOrEmpty(propertyName)) {
        summaryBuilder.AppendLine();
        summaryBuilder.Append(durationSummary.ToString());
      } else {
        // The StringBuilder goes to the object overload, which turns it into a string; an empty
        // duration then shows no line.
        AppendPropertySummary(summaryBuilder, propertyName, durationSummary, 
          flags: ActivitySummaryFormatFlags.ColonNewLine);
      }
    }

    /// <summary>
    /// Append duration properties to the property value. For example, "• 1
    /// day, 2 hours, 15 minutes"
    /// </summary>
    /// <param name="propertyValue">
    /// Where the property value for the duration is being built and appended. 
    /// For example, "• 1 day, 2 hours, 15 minutes" would have been built using 
    /// multiple calls to this method.
    /// </param>
    /// <param name="value">
    /// The number for a given duration property - or the word the user typed
    /// into the configuration UI. For example, this value might be "10", from
    /// the user typing "10 minutes" into the configuration UI.
    /// </param>
    /// <param name="singularForm">
    /// The singular form of the localized word for the duration property
    /// represented by 'value'. For example: "day" or "second" or "minute".
    /// </param>
    /// <param name="pluralForm">
    /// The plural form of the localized word for the duration property
    /// represented by 'value'. For example: "days" or "seconds" or "minutes".
    /// </param>
    private static void AppendDurationValue(StringBuilder propertyValue,    
      string value, string singularForm, string pluralForm) {        
      if (!string.IsNullOrEmpty(value)) {
        int number;
        bool parsed = int.TryParse(value, out number);
        // Zero and negative numbers are skipped, but text that does not parse is kept so user
        // wording is shown.
        if (!parsed || number > 0) {
          if (propertyValue.Length > 0) {
            propertyValue.Append(", ");
          } else {
            // The bullet is written only before the first part; later parts are joined with
            // commas.
            propertyValue.Append("• ");
          }

          if (parsed) {
            // Only exactly 1 takes the singular form, so 2 gives "2 hours".
            propertyValue.AppendFormat("{0} {1}", 
              number, 
              number == 1 ? singularForm : pluralForm);
          } else {
            // Otherwise, display what the user typed. This will be a string
            // such as "test".
            if (!string.IsNullOrWhiteSpace(value)) {
              // Whitespace-only text adds nothing, though a separator or bullet has already been
              // appended.
              propertyValue.AppendFormat("{0} {1}", value, pluralForm);
            }
          }
        }
      }
    }
  }
}
