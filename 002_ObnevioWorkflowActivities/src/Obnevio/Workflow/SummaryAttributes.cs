/*
 * Attributes whose constructor arguments are resource IDs rather than display text; the first read
 * of a value property swaps every stored ID for its localized string through
 * SummaryResources.GetString, and a per-instance flag stops the lookup from running again. The
 * Boolean variant always reads this assembly's Summaries resources, while the format variant can
 * switch to CommonWorkflowSR instead.
 */
#region Using Directives

using System;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Resources;
using Obnevio.Workflow.ComponentModel;

#endregion

namespace Obnevio.Workflow
{
    internal class SRBooleanSummaryAttribute : BooleanSummaryAttribute
    {
        public SRBooleanSummaryAttribute(string trueValueID, string falseValueID) : base(trueValueID, falseValueID)
        {
        }

        public SRBooleanSummaryAttribute(string trueValueID, string falseValueID, string nullValueID) : base(trueValueID, falseValueID, nullValueID)
        {
        }

        public SRBooleanSummaryAttribute(string format) : base(format)
        {
        }

        public override sealed string TrueValue
        {
            get
            {
                // Runs the one-time lookup before reading, so a first read of TrueValue,
                // FalseValue or NullValue returns resource text for all three, not the ID passed
                // to the constructor.
                CheckReplacement();
                return base.TrueValue;
            }
            protected set
            {
                base.TrueValue = value;
            }
        }

        public override sealed string FalseValue
        {
            get
            {
                CheckReplacement();
                return base.FalseValue;
            }
            protected set
            {
                base.FalseValue = value;
            }
        }

        public override sealed string NullValue
        {
            get
            {
                CheckReplacement();
                return base.NullValue;
            }
            protected set
            {
                base.NullValue = value;
            }
        }

        public override sealed string Format
        {
            get
            {
                // Format is looked up only when FormatOnly is true; otherwise the base value is
                // returned as stored.
                if (FormatOnly)
                {
                    CheckReplacement();
                }
                return base.Format;
            }
            set
            {
                base.Format = value;
            }
        }


        /// <summary>
        /// Becomes true after the first lookup; values stored later through the setters are
        /// returned as given and never looked up.
        /// </summary>
        private bool replaced;
        private void CheckReplacement()
        {
            if (!replaced)
            {
                // GetString turns a null or empty ID into an empty string, so a NullValue never
                // supplied becomes empty text, while an ID missing from the resources comes back
                // as null.
                base.TrueValue = SummaryResources.GetString(base.TrueValue, false);
                base.FalseValue = SummaryResources.GetString(base.FalseValue, false);
                base.NullValue = SummaryResources.GetString(base.NullValue, false);
                if(FormatOnly)
                {
                    Format = SummaryResources.GetString(base.Format, false);
                }
                replaced = true;
            }
        }
    }

    internal class SRFormatSummaryAttribute : FormatSummaryAttribute
    {
        public SRFormatSummaryAttribute(string formatID, params string[] propertyNames) : base(formatID, propertyNames)
        {
        }

        public override sealed string Format
        {
            get
            {
                CheckReplacement();
                return base.Format;
            }
            protected set
            {
                base.Format = value;
            }
        }

        private bool replaced;
        private void CheckReplacement()
        {
            if (!replaced)
            {
                // Null or empty values are left as they are here, unlike in the Boolean attribute,
                // which turns them into empty strings.
                if(!string.IsNullOrEmpty(base.Format))
                    base.Format = SummaryResources.GetString(base.Format, UseCommonWorkflowResources);
                if(!string.IsNullOrEmpty(base.EmptyValueReplacement))
                    base.EmptyValueReplacement = SummaryResources.GetString(base.EmptyValueReplacement, UseCommonWorkflowResources);
                replaced = true;
            }
        }

        /// <summary>
        /// Chooses CommonWorkflowSR over this assembly's Summaries resources; it has to be set
        /// before the first read of Format or EmptyValueReplacement, because the lookup runs only
        /// once.
        /// </summary>
        public bool UseCommonWorkflowResources { get; set; }

        public override String EmptyValueReplacement
        {
            get
            {
                CheckReplacement();
                return base.EmptyValueReplacement;
            }
            set
            {
                base.EmptyValueReplacement = value;
            }
        }
    }
}
