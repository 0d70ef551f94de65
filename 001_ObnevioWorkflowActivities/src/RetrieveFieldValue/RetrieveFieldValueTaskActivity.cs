/*
 * Runtime activity that sends a retrieve-field task for one entry and turns its result into
 * tokens. GetTaskOptions packages the entry, the profile and a clone of the field options.
 * ProcessResults sets a template-name token, then, for each configured field, finds its values
 * case-insensitively and sets tokens under every name QueryCultureInfo returns. One
 * case-insensitive set of names is shared across all fields, so each token name is set once and
 * the first field to produce it decides its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    public sealed class RetrieveFieldValueTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Typed view of the base OptionsBase slot; the getter's cast throws if that slot holds
        /// another type.
        /// </summary>
        public RetrieveFieldValueOptions Options
        {
            get
            {
                return (RetrieveFieldValueOptions)OptionsBase;
            }
            set
            {
                OptionsBase = value;
            }
        }

        /// <summary>
        /// Sets each name in tokensToSet that tokensAdded does not hold yet. The Add inside the
        /// filter claims the name for this field as it is visited. With foundData ["a","b","c"]:
        /// Index null gives "a", 0 gives the array, 2 gives "b", -1 gives "c", -3 gives "a", 5
        /// gives "c" and -5 gives "a".
        /// </summary>
        public static void SetTokenValue(HashSet<string> tokensToSet, HashSet<string> tokensAdded, string[] foundData, FieldNameInformation fieldInfo, ITokenService tokenService, Activity activity)
        {
            // Only set tokens that have not been set yet; names differing only in casing map to the same token.
            foreach (var token in tokensToSet.Where(tokenName => tokensAdded.Add(tokenName)))
            {
                // Handle No return value
                if (foundData.Length == 0)
                {
                    // Unnamed mode is not supported for zero lengh return value
                    var value = (fieldInfo.Index == null) ? (object)string.Empty : new string[0];
                    tokenService.SetTokenValue(activity, token, value);
                    continue;
                }


                // Handle unnamed mode
                if (fieldInfo.Index == null)
                {
                    // Unnamed mode always takes the first value.
                    tokenService.SetTokenValue(activity, token, foundData[0]);
                    continue;
                }

                // Handles named mode
                var orderIndex = Math.Abs(fieldInfo.Index.Value);
                // Index 0 assigns the whole array. An index whose magnitude exceeds the count is
                // clamped to the first or last value by sign.
                if (orderIndex == 0)
                {
                    tokenService.SetTokenValue(activity, token, foundData);
                }
                else if (orderIndex > foundData.Length)
                {
                    // index too large, return the closet results based on the sign of index
                    tokenService.SetTokenValue(activity, token, (fieldInfo.Index < 0) ? foundData[0] : foundData[foundData.Length - 1]);
                }
                else if (fieldInfo.Index > 0)
                {
                    // Positive indexes are 1-based.
                    tokenService.SetTokenValue(activity, token, foundData[orderIndex - 1]);
                }
                else if (fieldInfo.Index < 0)
                {
                    // Counting from the end: with three values, -1 gives position 2 and -3 gives
                    // position 0.
                    var foundIndex = foundData.Length - orderIndex;
                    tokenService.SetTokenValue(activity, token, foundData[foundIndex]);
                }
            }

        }

        /// <summary>
        /// Find retrieved data matched with fieldName.
        /// </summary>
        public static RetrieveFieldValueData FindFieldValueData(string fieldName, IEnumerable<RetrieveFieldValueData> fieldDatas)
        {
            // The first case-insensitive name match wins, and entries whose Data is null are
            // skipped. Returns null when nothing matches.
            return fieldDatas.FirstOrDefault(item => item.Data != null && string.Equals(item.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns every token name the field may carry. For an unindexed field this is just its
        /// name. For an indexed field it adds a name built in each culture from
        /// ActivityUtils.GetEachCultureInfo, since the All text, the from-end text and the number
        /// format depend on the culture. The set compares case-insensitively, so names differing
        /// only in case collapse into one.
        /// </summary>
        public static HashSet<string> QueryCultureInfo(FieldNameInformation fieldInfo, ActivityExecutionContext executionContext)
        {
            // Collect the token names of the field in each supported culture
            var allTokensRemembered = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { fieldInfo.Field }; // a field without an index number denotes a "scalar" field (not "all" or "list")
            if (fieldInfo.Index == null)
            {
                return allTokensRemembered;
            }

            int index = fieldInfo.Index.Value;

            foreach (var cultureInfo in ActivityUtils.GetEachCultureInfo(executionContext, true))
            {
                try
                {
                    string token = null;
                    string formatString = Resources.FieldNameTokenFormat;

                    if (index == 0) // all values
                    {
                        string strAll = Workflow.Resources.ResourceManager.GetString("FieldsDialog_All", cultureInfo);
                        token = string.Format(formatString, fieldInfo.Field, strAll);
                    }
                    else if (index > 0) // nth value
                    {
                        token = string.Format(formatString, fieldInfo.Field, index.ToString(cultureInfo));
                    }
                    else if (index < 0) // nth value from the end
                    {
                        string strFrom = Workflow.Resources.ResourceManager.GetString("FieldNameFromEndTokenFormat", cultureInfo);
                        strFrom = string.Format(strFrom, Math.Abs(index).ToString(cultureInfo));
                        token = string.Format(formatString, fieldInfo.Field, strFrom);
                    }

                    allTokensRemembered.Add(token);
                }
                catch (Exception ex)
                {
                    // A culture whose formatting fails is logged and skipped; the names from the
                    // other cultures are still returned.
                    WfLog.HandleActivityWarning(ex);
                }
            }

            return allTokensRemembered;
        }

        /// <summary>
        /// The field options are cloned, so the task module gets its own copy of the configured
        /// entries.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            var options = new RetrieveFieldValueTaskOptions();

            var entryInformation = GetEntryInformation(context);
            options.Entry = ConvertEntryInformationToTaskEntry(entryInformation);
            options.Options = Options.Clone();
            options.Profile = GetProfile(context);

            // The entry is checked against the profile's repository after the options are filled
            // in.
            ActivityUtils.VerifyEntry(entryInformation, options.Profile.Profile.Repository, context);

            return options;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            var tokenService = ActivityUtils.GetTokenService(executionContext);

            RetrieveFieldValueTaskResult retrievedResult = null;

            string retrievedTemplateName = string.Empty;

            // Without results, the template token gets an empty string and each field takes the
            // empty-data branch of SetTokenValue.
            if (results.SuccessWithResults)
            {
                retrievedResult = results.GetFirstResult<RetrieveFieldValueTaskResult>();
                retrievedTemplateName = retrievedResult.TemplateName;
            }

            tokenService.SetTokenValue(Workflow.Resources.ResourceManager, executionContext.Activity, "RetrieveFieldValueActivity_TemplateToken", retrievedTemplateName);

            var tokensAdded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            //Fill up the tokens with the retrieved results
            foreach (var fieldInfo in Options.FieldNames)
            {
                // Stays empty when there are no results or no data under this name.
                string[] foundData = new string[0];
                if (retrievedResult != null)
                {
                    var retrievedFieldValueData = FindFieldValueData(fieldInfo.Field, retrievedResult.FieldData);
                    if (retrievedFieldValueData != null)
                    {
                        foundData = retrievedFieldValueData.Data;
                    }
                }

                // An indexed field also sets the bare field name to the whole array.
                // QueryCultureInfo includes that bare name, so SetTokenValue then skips it. If an
                // unindexed entry for the same field comes first, the bare token holds the first
                // value instead.
                if ((fieldInfo.Index != null) && (tokensAdded.Add(fieldInfo.Field))) // field without an index indicates "scalar" field
                {
                    tokenService.SetTokenValue(this, fieldInfo.Field, foundData);
                }

                SetTokenValue(QueryCultureInfo(fieldInfo, executionContext), tokensAdded, foundData, fieldInfo, tokenService, this);
            }
        }
    }
}
