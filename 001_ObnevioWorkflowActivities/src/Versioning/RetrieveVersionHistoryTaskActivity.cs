/*
 * Runtime side of the retrieve version history activity. GetTaskOptions builds a
 * RetrieveVersionHistoryTaskOptions from the entry, the profile and a clone of Options, verifies
 * the entry against the profile's repository, then resolves and normalizes the number of versions
 * to fetch. ProcessResults copies the task outcome into this activity's tokens. With results, it
 * sets Summary and one token per returned column. Otherwise it sets Summary and every selected
 * column token to empty, using the names the proxy advertises.
 */
namespace Obnevio.Workflow.Activities.Versioning
{
    using System;
    using System.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Retrieves the version history of an entry.
    /// </summary>
    public sealed class RetrieveVersionHistoryTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Gets the <see cref="Obnevio.Workflow.Activities.Versioning.Runtime.RetrieveVersionHistoryOptions"/> of this activity.
        /// </summary>
        public RetrieveVersionHistoryOptions Options
        {
            get
            {
                // Options lives in the base OptionsBase; the cast throws if the base holds another
                // type.
                return (RetrieveVersionHistoryOptions)this.OptionsBase;
            }

            set
            {
                this.OptionsBase = value;
            }
        }

        /// <summary>
        /// Gets the Task Options of this activity.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            Runtime.RetrieveVersionHistoryTaskOptions taskOptions = new Runtime.RetrieveVersionHistoryTaskOptions();
            EntryInformation82 entryInfo = this.GetEntryInformation(context);

            taskOptions.Entry = ConvertEntryInformationToTaskEntry(entryInfo);
            // The steps below rewrite NumberOfVersionsToGet on the object returned by Clone rather
            // than on this.Options.
            taskOptions.Options = this.Options.Clone();
            taskOptions.Profile = this.GetProfile(context);

            // This must follow the Profile assignment, because the repository it checks against is
            // read from taskOptions.Profile.
            ActivityUtils.VerifyEntry(entryInfo, taskOptions.Profile.Profile.Repository, context);

            var tokenService = ActivityUtils.GetTokenService(context);
            // Tokens resolve against the executing activity when a context exists, and against
            // this activity when context is null.
            var source = context != null ? context.Activity : this;
            // Null, empty or whitespace-only counts are passed through unchanged.
            if (!string.IsNullOrWhiteSpace(taskOptions.Options.NumberOfVersionsToGet))
            {
                taskOptions.Options.NumberOfVersionsToGet = tokenService.ResolveTokens(source, taskOptions.Options.NumberOfVersionsToGet);
                int numberOfEntriesValue;
                // The resolved text must be a non-negative int. Example: "12" stays "12", " 7 "
                // becomes "7" because TryParse accepts surrounding whitespace, and "007" becomes
                // "7". Both "-2" and "abc" track a warning and become "0".
                if (int.TryParse(taskOptions.Options.NumberOfVersionsToGet, out numberOfEntriesValue))
                {
                    if (numberOfEntriesValue >= 0)
                    {
                        taskOptions.Options.NumberOfVersionsToGet = numberOfEntriesValue.ToString();
                    }
                    else
                    {
                        this.TrackWarning(ActivityWarnings.RetrieveVersionHistory_InvalidNumberOfEntries);
                        taskOptions.Options.NumberOfVersionsToGet = "0";
                    }
                }
                else
                {
                    this.TrackWarning(ActivityWarnings.RetrieveVersionHistory_InvalidNumberOfEntries);
                    taskOptions.Options.NumberOfVersionsToGet = "0";
                }
            }

            return taskOptions;
        }

        /// <summary>
        /// Overrideable method for the activity to process its results.
        /// </summary>
        /// <param name="executionContext">Execution Context</param>
        /// <param name="results">Task Results</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            var tokenService = ActivityUtils.GetTokenService(executionContext);
            // Only SuccessWithResults reads the result object; any other outcome takes the branch
            // that blanks tokens.
            if (results.SuccessWithResults)
            {
                var result = results.GetFirstResult<RetrieveVersionHistoryTaskResult>();

                // set token for summary column fetch for all
                tokenService.SetTokenValue(this, "Summary", result.Summary ?? string.Empty);

                // Token names here are the column keys the task returned, so only returned columns
                // receive values on this path, whatever the selected mask.
                foreach (var item in result.ResultsByColumn.Keys)
                {
                    if (result.ResultsByColumn.ContainsKey(item))
                    {
                        tokenService.SetTokenValue(this, item, result.ResultsByColumn[item]);
                    }
                    else
                    {
                        tokenService.SetTokenValue(this, item, string.Empty);
                    }
                }
            }
            else
            {
                tokenService.SetTokenValue(this, "Summary", string.Empty);

                // set token for summary column fetch if it is selected 
                DocumentVersionColumns documentVersionList = (DocumentVersionColumns)this.Options.WhichColumnsToShow;

                var documentVersionColumnValues = Enum.GetValues(typeof(DocumentVersionColumns));
                foreach (var item in documentVersionColumnValues)
                {
                    if ((DocumentVersionColumns)item != DocumentVersionColumns.None)
                    {
                        if (documentVersionList.HasFlag((DocumentVersionColumns)item))
                        {
                            var tokenInfoAttribute = AttributeHelper.GetEnumValueAttribute<UnlocalizedTokenInfoAttribute>(item);
                            // Same naming rule as the proxy, so the blanked tokens are the ones it
                            // advertised.
                            var name = tokenInfoAttribute != null && !String.IsNullOrEmpty(tokenInfoAttribute.Name)
                              ? tokenInfoAttribute.Name
                              : item.ToString();

                           tokenService.SetTokenValue(this, name, string.Empty);
                        }
                    }
                }
            }
        }
    }
}
