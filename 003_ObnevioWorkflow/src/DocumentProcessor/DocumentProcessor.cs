using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.DownloadEntry.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;

namespace Obnevio.Workflow.DocumentProcessor
{
    /// <summary>
    /// Export step for the external process. Only repository errors whose code is in the retry list
    /// are swallowed, and they set ShouldRetry so the host can tell a retryable failure from a
    /// fatal one.
    /// </summary>
    public class DownloadEntryExporter : DownloadEntryVolumeRA, IProcess
    {
        /// <summary>
        /// Creates a new instance of DownloadEntryExporter
        /// </summary>
        public DownloadEntryExporter()
        {
            // Each instance copies the provider's default list, so adding or removing codes here
            // never changes the shared default.
            var provider = new ConnectionOptionsProvider();
            // create a new copy of the list so that the original list is unmodified.
            retryErrorCodes = new List<int>(provider.DefaultErrorList);
        }

        /// <summary>
        /// Creates a new instance of DownloadEntryExporter
        /// </summary>
        public DownloadEntryExporter(string destination, ExportedEntryOptions options, ConnectionProfile profile, EntryInformation82 entryInfo)
            : base(destination, options, profile, entryInfo)
        {
            var provider = new ConnectionOptionsProvider();
            // create a new copy of the list so that the original list is unmodified.
            retryErrorCodes = new List<int>(provider.DefaultErrorList);
        }
        // list of error this package will retry on.
        List<int> retryErrorCodes;

        private bool shouldRetry;

        /// <summary>
        /// Flag for indicating if the post receive actions should run the retry steps
        /// </summary>
        public bool ShouldRetry
        {
           get { return shouldRetry; }
           set { shouldRetry = value; }
        }


        /// <summary>
        /// Method that actually does the EntryDownload operation.
        /// </summary>
        public void Export()
        {
            ExportEntry();
        }


        /// <summary>
        /// Performs the operation of exporting an entry from a repository
        /// </summary>
        public override void ExportEntry()
        {
            try
            {
                base.ExportEntry();
            }
            catch (Exception e)
            {
                // Only repository errors carry an error code. Any other exception is never retried
                // and is rethrown unchanged.
                if (LFSOException.IsLFSOException(e))
                {
                    LFSOException l = new LFSOException(e);
                    if (retryErrorCodes.Contains(l.ErrorCode))
                    {
                        // The error is swallowed here, so Export returns normally. Callers must
                        // check ShouldRetry, because no exception reaches them.
                        shouldRetry = true;
                    }
                    else
                    {
                        // The flag is cleared before rethrowing, so an earlier retry state never
                        // survives a later fatal error.
                        shouldRetry = false;
                        throw;
                    }
                }
                else
                {
                    shouldRetry = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Overriden so we can make sure the actions handled the update and no LfApplication is called
        /// </summary>
        /// <param name="status"></param>
        /// <param name="progress"></param>
        /// <param name="totalProgress"></param>
        protected override void UpdateStatus(string status, int progress, int totalProgress)
        {
            // Don't do anything here so that actions now handle the status and trace message updates.
        }

        /// <summary>
        /// Overriden so we can make sure the actions handled the update and no LfApplication is called
        /// </summary>
        /// <param name="message"></param>
        /// <param name="formatArgs"></param>
        protected override void TraceMessage(string message, params object[] formatArgs)
        {
            // Don't do anything here so that actions now handle the status and trace message updates.
        }

        #region IProcess Members

        /// <summary>
        /// Executes the processor with the options in a file on disk
        /// </summary>
        /// <param name="optionsBinary"></param>
        public void Execute(string optionsBinary)
        {
            // If the file has no element named opts.ElementName, opts keeps its defaults and the
            // export still runs with them.
            DownloadEntryTaskOptions opts = new DownloadEntryTaskOptions();
            // The options file is opened with write and delete sharing, so the process that wrote
            // it can still hold it open or remove it.
            using (FileStream fs = new FileStream(optionsBinary, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
            {
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                xmlSettings.IgnoreWhitespace = true;
                xmlSettings.IgnoreComments = true;
                // CheckCharacters is off so that control characters in stored values do not stop
                // the read.
                xmlSettings.CheckCharacters = false;
                using (XmlReader xml = XmlReader.Create(fs, xmlSettings))
                {
                    if (xml.ReadToFollowing(opts.ElementName))
                    {
                        opts.ReadXml(xml, CommonConstants.WorkflowFileVersion, null);
                    }
                }
            }

            // All four properties are copied from the parsed options before ExportEntry runs,
            // because the base export reads them.
            this.Options = opts.Options;
            this.ConnectionProfile = opts.ConnectionProfile;
            this.EntryInformation = opts.EntryInformation;
            this.DestinationDirectory = opts.DownloadEntryDestination;

            this.ExportEntry();
        }

        #endregion
    }

    /// <summary>
    /// Matches text against a separator-delimited list of wildcard patterns. Any one part is enough
    /// for a match, except when a part has an inner star. Matching ignores case.
    /// </summary>
    public class FilterHelper
    {
        #region Constructors
        /// <summary>
        /// Default constructor for FilterHelper
        /// </summary>
        /// <param name="filter">filter to use to verify if text matches the filter</param>
        public FilterHelper(string filter)
            : this(filter, ";")
        {
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Filter for this filter helper.
        /// </summary>
        private string filter;

        /// <summary>
        /// Filter separator for this filter helper.
        /// </summary>
        private string filterSeparator;

        /// <summary>
        /// If this filter is a star filter i.e. "*" ";" "**" etc...
        /// </summary>
        private bool isStarFilter;

        /// <summary>
        /// List of filters that the input text needs to start with to match this filter helper.
        /// </summary>
        private List<string> startsWith = new List<string>();

        /// <summary>
        /// List of filters that the input text needs to end with to match this filter helper.
        /// </summary>
        private List<string> endsWith = new List<string>();

        /// <summary>
        /// List of filters that the input text needs to contain to match this filter helper.
        /// </summary>
        private List<string> contains = new List<string>();

        /// <summary>
        /// List of filters that the input text needs to equal to match this filter helper.
        /// </summary>
        private List<string> equals = new List<string>();

        /// <summary>
        /// List of sub filter helpers to use to match this filter helper.
        /// </summary>
        private List<FilterHelper> subFilters = new List<FilterHelper>();
        #endregion

        /// <summary>
        /// Constructor allowing inputting of filterSeparators
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="filterSeparator"></param>
        public FilterHelper(string filter, string filterSeparator)
        {
            this.filterSeparator = filterSeparator;
            this.filter = filter;
            CreateFilterParts();
        }

        #region Public Methods
        /// <summary>
        /// Method that filters text based of the filter
        /// </summary>
        /// <param name="text">text to use to verify if it matches the using filter</param>
        /// <returns></returns>
        public bool MatchesFilter(string text)
        {
            // When sub filters exist, only they decide the result and every one of them must
            // match. Any equals, starts-with or ends-with lists built from other parts are then
            // ignored.
            if (subFilters.Count > 0)
            {
                bool matchesAll = true;
                foreach (FilterHelper sub in subFilters)
                {
                    matchesAll = matchesAll && sub.MatchesFilter(text);
                    if (!matchesAll)
                    {
                        break;
                    }
                }
                return matchesAll;
            }

            // Null or empty text matches every filter, including an empty one.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            if (isStarFilter)
            {
                return true;
            }

            foreach (string equalFilter in equals)
            {
                if (text.Equals(equalFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            foreach (string startsWithFilter in startsWith)
            {
                if (text.StartsWith(startsWithFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            foreach (string endsWithFilter in endsWith)
            {
                if (text.EndsWith(endsWithFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            // Contains-filters are stored in lower case, so only the text needs lowering here.
            string lowerCaseText = text.ToLowerInvariant();
            foreach (string containsFilter in contains)
            {
                if (lowerCaseText.Contains(containsFilter))
                {
                    return true;
                }
            }

            // An empty or null filter adds no parts, so it matches only empty text.
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Method that creates filter parts for the filter helper based on the filter loaded into the filter helper
        /// </summary>
        private void CreateFilterParts()
        {
            // An empty filter leaves every list empty.
            if (string.IsNullOrEmpty(this.filter))
            {
                return;
            }

            // With no separator, the whole filter, stars included, is one literal substring to
            // look for. It is not lowered, so any capital letter in it can never match the lowered
            // text.
            if (string.IsNullOrEmpty(this.filterSeparator))
            {
                // if no filter separator is defined then we will use the entire filter
                contains.Add(this.filter);
                return;
            }

            //we want to break up the filters based on the trim separator
            foreach (string filterPart in this.filter.Split(new string[] { filterSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                bool startsWithStar = false;
                bool endsWithStar = false;

                string filterText = filterPart;
                string filterFinal = filterPart;

                // check to see if this filter part starts with a "*"
                while (filterText.StartsWith("*"))
                {
                    startsWithStar = true;

                    int startIndex = filterText.IndexOf("*");
                    startIndex++;
                    filterText = filterText.Substring(startIndex, filterText.Length - startIndex);
                }

                // check to see if this filter part ends with a "*"
                while (filterText.EndsWith("*"))
                {
                    endsWithStar = true;

                    int endIndex = filterText.LastIndexOf("*");
                    filterText = filterText.Substring(0, endIndex);
                }


                // create sub filter helpers and filter parts for ** type filters.
                if (filterText.Contains("*"))
                {
                    #region Sub filters
                    string[] starFilterSplitter = filterText.Split(new string[] { "*" }, StringSplitOptions.RemoveEmptyEntries);
                    int size = starFilterSplitter.Length;
                    // With one piece, as in "a**" reduced to "a", no sub filter is added and the
                    // part adds nothing.
                    if (size > 1)
                    {
                        if (!startsWithStar)
                        {
                            subFilters.Add(new FilterHelper(string.Format("{0}*", starFilterSplitter[0])));
                        }
                        else
                        {
                            subFilters.Add(new FilterHelper(string.Format("*{0}*", starFilterSplitter[0])));
                        }

                        if (size > 2)
                        {
                            for (int i = 1; i < size - 1; i++)
                            {
                                subFilters.Add(new FilterHelper(string.Format("*{0}*", starFilterSplitter[i])));
                            }
                        }

                        if (!endsWithStar)
                        {
                            subFilters.Add(new FilterHelper(string.Format("*{0}", starFilterSplitter[size - 1])));
                        }
                        else
                        {
                            subFilters.Add(new FilterHelper(string.Format("*{0}*", starFilterSplitter[size - 1])));
                        }
                    }

                    foreach (string starFilter in filterText.Split(new string[] { "*" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        FilterHelper full = new FilterHelper(starFilter);
                    }
                    #endregion
                }
                // we have a simple filter part so determine what contition we need to use to use this filter part.
                else
                {
                    #region Filter Parts
                    // All stars are removed, so "*" or "**" leaves an empty string and marks the
                    // filter as match-all.
                    string removedFilter = filterPart.Replace("*", string.Empty);
                    if (removedFilter == string.Empty)
                    {
                        this.isStarFilter = true;
                    }
                    // Stars at both ends mean contains, stored in lower case. A trailing star
                    // alone means starts-with, a leading star alone means ends-with, and no stars
                    // means exact equality.
                    if (startsWithStar && endsWithStar != false)
                    {
                        contains.Add(removedFilter.ToLowerInvariant());
                    }
                    else if (endsWithStar)
                    {
                        this.startsWith.Add(removedFilter);
                    }
                    else if (startsWithStar)
                    {
                        this.endsWith.Add(removedFilter);
                    }
                    else
                    {
                        this.equals.Add(removedFilter);
                    }
                    #endregion
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Class to help with page number filtering.
    /// </summary>
    class PageFilter
    {
        /// <summary>
        /// Parses a page list like "1,8,3-5,7" and answers whether a page is in it.
        /// </summary>
        PageRange pageRange = new PageRange();

        /// <summary>
        /// Construct a new PageFilter with a given page range.
        /// </summary>
        /// <param name="pageRange">Should be in the form of: 1,8,3-5,7</param>
        public PageFilter(string pageRange)
        {
            this.pageRange.Range = pageRange;
        }

        /// <summary>
        /// Check to see if the given page number is in filter.
        /// </summary>
        /// <param name="pageNumber">Page number to check</param>
        /// <returns></returns>
        internal bool IsInFilter(int pageNumber)
        {
            // Any failure in the range check is logged as a warning and the page counts as
            // included, so a bad range never drops pages.
            try
            {
                return pageRange.IsInRange(pageNumber);
            }
            catch (Exception e)
            {
                // Log error and move on.
                WfLog.HandleActivityWarning(e);
            }
            // Assume we are in range in the event of an error.
            return true;
        }
    }
}
