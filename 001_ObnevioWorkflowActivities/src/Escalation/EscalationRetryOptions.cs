/*
 * Holds the retry settings for an escalation timer, checks them at design time and turns them into
 * a readable summary. TimerEventValidator checks the initial wait and then hands the retry options
 * to the static Validate, which other validators can call too.
 * EscalationRetryOptionsSummaryAttribute reads an EscalationRetryOptions value and writes one line
 * for the count, one line for the frequency and, when set, a bullet for excluding weekends and
 * holidays. The count and wait time are kept as strings so they can hold tokens, which are only
 * resolved when the workflow runs.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Escalation
{
    public class TimerEventValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // Any proxy of another type gets only the base validation. The duration and retry
            // checks below need the InitialWait and RetryOptions of a TimerEventActivityProxy.
            TimerEventActivityProxy proxy = context.Proxy as TimerEventActivityProxy;

            if (proxy == null)
                return;

            DurationValidator.Validate(this, context,
                proxy.InitialWait,
                "{0}");

            Validate(this, context, proxy.RetryOptions, Resources.TimerEventActivity_RetryOptions_Name);
        }

        public static void Validate(TokenValidatorBase validator, ValidationContext context, EscalationRetryOptions retryOptions, string itemName, Func<string, ValidationContext, bool> isTokenValid = null)
        {
            // When retrying is off, neither string is checked. A token that cannot be resolved in
            // WaitTime or MaximumExecutionCount is then only ignored, not reported, because the
            // runtime never reads them on the first execution.
            if (retryOptions.RetryMultipleTimes)
            {
                // Both strings are reported under the same itemName. The optional isTokenValid
                // callback is passed through unchanged to both calls.
                TokenValidatorBase.ValidateTokenString(validator, context, retryOptions.WaitTime, itemName, isTokenValid);
                TokenValidatorBase.ValidateTokenString(validator, context, retryOptions.MaximumExecutionCount, itemName, isTokenValid);
            }
        }
    }

    public class EscalationRetryOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            EscalationRetryOptions value = context.Value as EscalationRetryOptions;

            // A null value, a value of another type, or options with retrying off all produce an
            // empty summary. A single wait then adds nothing to the activity's description.
            if (value != null && value.RetryMultipleTimes)
            {
                StringBuilder summary = new StringBuilder();

                summary.AppendSummaryLine(Obnevio.Workflow.Summaries.EscalationRetries, value.MaximumExecutionCount);
                // The unit is shown by its display name rather than the enum identifier, so the
                // frequency line reads in the user's language.
                string retryFrequency = Obnevio.AttributeHelper.GetDisplayName<UnitsOfTime>(value.WaitTimeUnit);
                summary.AppendSummaryLine(Obnevio.Workflow.Summaries.EscalationRetryFrequency, value.WaitTime, retryFrequency);

                if (value.ExcludeWeekendsAndHolidays)
                {
                    summary.AppendBulletLine(Obnevio.Workflow.Summaries.ExcludeWeekendsAndHolidays, false);
                }

                return summary.ToString();
            }
            return string.Empty;
        }
    }

    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [EscalationRetryOptionsSummary]
    public class EscalationRetryOptions : ICloneable, IEquatable<EscalationRetryOptions>
    {
        private bool retryMultipleTimes = false;
        /// <summary>
        /// Count and wait are strings so that a field can hold a token in place of a number. The
        /// defaults of 2 executions and a wait of 1 Days apply only once RetryMultipleTimes is set
        /// to true.
        /// </summary>
        private string maximumExecutionCount = (2).ToString();

        private string waitTime = (1).ToString();
        private UnitsOfTime waitTimeUnit = UnitsOfTime.Days;
        private bool excludeWeekendsAndHolidays = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        public EscalationRetryOptions() { }

        /// <summary>
        /// Gets or sets retryMutipleTimes.
        /// </summary>
        public bool RetryMultipleTimes
        {
            get { return this.retryMultipleTimes; }
            set { this.retryMultipleTimes = value; }
        }

        /// <summary>
        /// Gets or sets maximumExecutionCount.
        /// </summary>
        public string MaximumExecutionCount
        {
            get { return this.maximumExecutionCount; }
            set { this.maximumExecutionCount = value; }
        }

        /// <summary>
        /// Gets or sets waitTime.
        /// </summary>
        public string WaitTime
        {
            get { return this.waitTime; }
            set { this.waitTime = value; }
        }

        /// <summary>
        /// Gets or sets waitTimeUnit.
        /// </summary>
        public UnitsOfTime WaitTimeUnit
        {
            get { return this.waitTimeUnit; }
            set { this.waitTimeUnit = value; }
        }

        /// <summary>
        /// Gets or sets excludeWeekendsAndHolidays.
        /// </summary>
        public bool ExcludeWeekendsAndHolidays
        {
            get { return this.excludeWeekendsAndHolidays; }
            set { this.excludeWeekendsAndHolidays = value; }
        }

        /// <summary>
        /// Determines whether this instance is equal to another. 
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>A value if whether objects are equal.</returns>
        public bool Equals(EscalationRetryOptions other)
        {
            // All five fields take part, and the strings are compared ordinally. The token text
            // "2" and a token that resolves to 2 are therefore different options.
            if (other == null) return false;
            if (this.retryMultipleTimes != other.retryMultipleTimes) return false;
            if (!string.Equals(this.maximumExecutionCount, other.maximumExecutionCount)) return false;
            if (!string.Equals(this.waitTime, other.waitTime)) return false;
            if (this.waitTimeUnit != other.waitTimeUnit) return false;
            if (this.excludeWeekendsAndHolidays != other.excludeWeekendsAndHolidays) return false;
            return true;
        }

        /// <summary>
        /// Clone the current object.
        /// </summary>
        public EscalationRetryOptions Clone()
        {
            // Every field is a value type or an immutable string, so this shallow copy is fully
            // independent of the original.
            return (EscalationRetryOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
