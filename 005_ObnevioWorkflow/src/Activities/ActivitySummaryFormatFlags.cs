using System;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Specifies format options used when converting activities to summary strings.
    /// </summary>
    [Flags]
    public enum ActivitySummaryFormatFlags
    {
        /// <summary>
        /// No special formatting.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Format object names as bullet points.
        /// </summary>
        BulletPoint = 1,

        /// <summary>
        /// Insert a colon after object names and a new line before object attribute values.
        /// </summary>
        ColonNewLine = 2,

        /// <summary>
        /// Include the attribute, even when the value is blank.
        /// </summary>
        IncludeEvenWhenBlank = 4,

        /// <summary>
        /// Indent attribute values.
        /// </summary>
        Indent = 8,

        /// <summary>
        /// Show the value in italics.
        /// </summary>
        Italize = 16,

        /// <summary>
        /// Separate the value from the one before it with a comma.
        /// </summary>
        AddCommaIfRequired = 32,

        /// <summary>
        /// The property and its value may stand on one line.
        /// </summary>
        AllowCollapsedToOneLine = 64,

        /// <summary>
        /// The text asks to be translated (the summary texts come translated already).
        /// </summary>
        Translate = 128,

        /// <summary>
        /// The value in its short form (the summaries give it as it is).
        /// </summary>
        Short = 256,

        /// <summary>
        /// Show the value in quotes.
        /// </summary>
        QuoteValue = 512,

        /// <summary>
        /// Show the value as it is, without quotes.
        /// </summary>
        NoQuotes = 1024,

        /// <summary>
        /// No special formatting.
        /// </summary>
        None = Default,
    }
}
