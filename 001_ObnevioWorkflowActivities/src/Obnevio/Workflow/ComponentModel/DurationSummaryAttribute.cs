using Obnevio.Workflow.Activities;
using System;
using System.Text;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Extension of the SummaryGenerationAttribute that builds a summary string for a <see cref="DurationInformation"/> object.
    /// </summary>
    public class DurationSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DurationSummaryAttribute(string specificDateTimeText, string durationText)
        {
            this.SpecificDateTimeText = specificDateTimeText;
            this.DurationText = durationText;
        }

        /// <summary>
        /// Gets the specific datetime text.
        /// </summary>
        /// <value>
        /// The specific date time text.
        /// </value>
        public virtual string SpecificDateTimeText { get; protected set; }

        /// <summary>
        /// Gets the duration text.
        /// </summary>
        /// <value>
        /// The duration text.
        /// </value>
        public virtual string DurationText { get; protected set; }

        /// <summary>
        /// Gets the summary of the specified value
        /// </summary>
        /// <param name="context">Context of the summary.</param>
        /// <returns>
        /// The value's summary.
        /// </returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            DurationInformation durationInfo = context.Value as DurationInformation;
            if (durationInfo != null)
            {
                StringBuilder builder = new StringBuilder();
                if (durationInfo.UseSpecificDateTime)
                {
                    string specifiedDateTimeString = durationInfo.SpecifiedDateTime;
                    // If the stored text cannot be converted, it is shown unchanged.
                    CurrentCultureDateTime specifiedDateTime = new CurrentCultureDateTime(specifiedDateTimeString, true, true);
                    if (specifiedDateTime.ConversionSuccessful)
                    {
                        specifiedDateTimeString = CommonWorkflowSR.Convert.GetShortDateTimeStringWithSeconds(specifiedDateTime.LocalTime);
                    }


                    // With no label text, only the date is shown, without a property label.
                    if (string.IsNullOrEmpty(SpecificDateTimeText))
                    {
                        builder.Append(specifiedDateTimeString);
                    }
                    else
                    {
                        builder.AppendPropertySummary(SpecificDateTimeText, specifiedDateTimeString, ActivitySummaryFormatFlags.Translate);
                    }
                }
                else
                {
                    // The weekend and holiday note applies only to durations, never to a specific
                    // date and time.
                    builder.AppendDurationProperty(DurationText, durationInfo.Days, durationInfo.Hours, durationInfo.Minutes, null);
                    if (durationInfo.ExcludeWeekendsAndHolidays)
                    {
                        builder.AppendBulletLine(Obnevio.Workflow.Summaries.ExcludeWeekendsAndHolidays, false);
                    }
                }
                return builder.ToString();
            }
            // Values that are not DurationInformation, including null, give an empty summary.
            return String.Empty;
        }
    }
}
