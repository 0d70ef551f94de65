using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Specifies the summary for a property gathered from an entry.
    /// </summary>
    internal class SREntryInformationSummaryAttribute : EntryInformationSummaryAttribute
    {
        /// <summary>
        /// Once true, base.Format holds localized text rather than the resource key, so the lookup
        /// must not run again.
        /// </summary>
        private bool replaced;

        /// <summary>
        /// Specifies a given string is a key to string resources.
        /// </summary>
        /// <param name="formatID">The summary format of the property.</param>
        /// <param name="prefixStartingEntryWithThe">True if replacing [StartingEntry] with "the document" or "the folder".</param>
        public SREntryInformationSummaryAttribute(string formatID, bool prefixStartingEntryWithThe) : base(formatID, prefixStartingEntryWithThe) { }

        /// <summary>
        /// Gets the summary format, replaced once with the string for the current language.
        /// </summary>
        public sealed override string Format
        {
            get
            {
                // Until the first read, base.Format still holds the key passed to the constructor.
                this.CheckReplacement();
                return base.Format;
            }
            // A value set before the first read is treated as a resource key; one set afterwards
            // is kept as given.
            protected set
            {
                base.Format = value;
            }
        }

        /// <summary>
        /// Replaces the original strings with ones that exist in the current language.
        /// </summary>
        private void CheckReplacement()
        {
            if(!replaced)
            {
                // Always uses this assembly's resources; there is no common-resources option here.
                base.Format = SummaryResources.GetString(base.Format);
                replaced = true;
            }
        }
    }

    /// <summary>
    /// Specifies the summary for a list property.
    /// </summary>
    internal class SRListSummaryAttribute : ListSummaryAttribute
    {
        /// <summary>
        /// One flag covers both formats, so reading either Format or ItemFormat translates both.
        /// </summary>
        private bool replaced;

        /// <summary>
        /// Initializes a new instance of the ListSummaryAttribute class.
        /// </summary>
        /// <param name="formatID">The summary format of the list.</param>
        public SRListSummaryAttribute(string formatID) : base(formatID) { }

        /// <summary>
        /// Initializes a new instance of the ListSummaryAttribute class.
        /// </summary>
        /// <param name="formatID">The summary format of the list.</param>
        /// <param name="itemFormatID">The summary format for list items.</param>
        public SRListSummaryAttribute(string formatID, string itemFormatID) : base(formatID, itemFormatID) { }

        /// <summary>
        /// Gets the summary format, replaced once with the string for the current language.
        /// </summary>
        public sealed override string Format
        {
            get
            {
                this.CheckReplacement();
                return base.Format;
            }
            protected set
            {
                base.Format = value;
            }
        }

        /// <summary>
        /// Gets the list item format, replaced once with the string for the current language.
        /// </summary>
        public override string ItemFormat
        {
            get
            {
                this.CheckReplacement();
                return base.ItemFormat;
            }
            protected set
            {
                base.ItemFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating if this should replace the summaries using Common Workflow
        /// resources instead of the Translation Services resources for this project. 
        /// </summary>
        public bool UseCommonWorkflowResources { get; set; }

        /// <summary>
        /// Replaces the original strings with ones that exist in the current language.
        /// </summary>
        private void CheckReplacement()
        {
            if(!replaced)
            {
                // UseCommonWorkflowResources must be set before the first read of either format;
                // changing it later has no effect.
                base.Format = SummaryResources.GetString(base.Format, this.UseCommonWorkflowResources);
                base.ItemFormat = SummaryResources.GetString(base.ItemFormat, this.UseCommonWorkflowResources);
                // The texts reflect the UI culture current at the first read; later culture
                // changes are not picked up.
                replaced = true;
            }
        }
    }
}
