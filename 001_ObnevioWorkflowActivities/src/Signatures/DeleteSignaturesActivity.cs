/*
 * Turns a configured signature-deletion step into the options a runtime task receives. It gathers
 * the profile and target entry, checks the entry against the profile's repository, and copies the
 * design-time options. When a token service exists and IDs are in use, it resolves each ID string
 * and adds the resulting integers to the task's ID set. ProcessIdValue flattens single values,
 * arrays and other sequences, and turns unusable values into tracked warnings instead of failures.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Signatures;
using Obnevio.Workflow.Activities.Signatures.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Provides an activity that delete digital signatures and countersignatures based on their ID or filter parameters.
    /// </summary>
    public class DeleteSignaturesActivity : SingleEntryTaskObnevioActivityBase
    {
        public DeleteSignatureOptions Options
        {
            get { return (DeleteSignatureOptions)this.OptionsBase; }
            set { this.OptionsBase = value; }
        }
            
        protected override Obnevio.Workflow.ComponentModel.IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            Runtime.DeleteSignaturesTaskOptions options = new Runtime.DeleteSignaturesTaskOptions();
            options.Profile = GetProfile(context);
            var entry = this.GetEntryInformation(context);
            options.Entry = ConvertEntryInformationToTaskEntry(entry);
            // Reads options.Profile, so the profile must be assigned before this check.
            ActivityUtils.VerifyEntry(entry, options.Profile.Profile.Repository, context);
            // The task gets its own copy, so later edits to this activity's Options do not reach
            // it.
            options.ProxyOptions = this.Options.Clone();

            // resolve tokens in ids
            ITokenService service = ActivityUtils.GetTokenService(context);
            // With no token service, no signature IDs are added here.
            if (service != null)
            {
                if (options.ProxyOptions.Target.IncludeSignatureIds && options.ProxyOptions.Target.TargetSignatureIds != null)
                {
                    foreach (var signatureId in options.ProxyOptions.Target.TargetSignatureIds)
                    {
                        var tokenResult = service.ResolveTokens(context.Activity, signatureId, ResolveTokenMethod.AsSingle, false);
                        this.ProcessIdValue(options.TargetSignatureIds, tokenResult.ResultValue, context);
                    }
                }
            }
            
            return options;
        }

        /// <summary>
        /// reportWarning is true only at the top level, so nested calls rethrow failed numeric
        /// conversions and the enclosing loop logs them and moves on. The HashSet drops repeats, so
        /// "7" appearing twice adds 7 once.
        /// </summary>
        private void ProcessIdValue(System.Collections.Generic.HashSet<int> targetSignatures, object value, ActivityExecutionContext context, bool reportWarning = true)
        {
            if (value == null)
            {
                return;
            }
            else if (value is System.Array)
            {
                System.Array array = (System.Array)value;
                try
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        try
                        {
                            object item = array.GetValue(i);
                            this.ProcessIdValue(targetSignatures, item, context, false);
                        }
                        catch (FormatException fe)
                        {
                            this.TrackWarning(fe);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An item exception other than FormatException lands here, logging one warning
                    // and skipping the remaining items.
                    this.TrackWarning(ex);
                }
            }
            else if ((!(value is string)) && value is System.Collections.IEnumerable)
            {
                // Strings are excluded because they are IEnumerable too and would otherwise be
                // split into characters.
                try
                {
                    foreach (object item in ((System.Collections.IEnumerable)value))
                    {
                        try
                        {
                            this.ProcessIdValue(targetSignatures, item, context ,false);
                        }
                        catch (FormatException fe)
                        {
                            this.TrackWarning(fe);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.TrackWarning(ex);
                }                
            }
            else if (value is string)
            {
                string stringValue = (string)value;
                
                // An empty string is skipped without a warning.
                if (!(string.IsNullOrEmpty(stringValue)))
                {
                    int result;
                    // "12" adds 12; "abc" fails TryParse and is logged as CouldNotParseId, and
                    // nothing is added.
                    if (!int.TryParse((string)value, out result))
                    {
                        this.TrackWarning(WER.NewInvalidOperationException(WFErr.CouldNotParseId, value));
                        return;
                    }
                    else
                    {
                        targetSignatures.Add(result);
                    }
                }
                return;
            }
            else
            {
                // try convert to int
                try
                {
                    // Other values, such as boxed numbers, go through Convert.ToInt32, so a double
                    // 3.7 becomes 4.
                    int result = System.Convert.ToInt32(value);
                    targetSignatures.Add(result);
                }
                catch (Exception ex)
                {
                    // At the top level the failure becomes a warning; in a nested call it is
                    // rethrown to the caller's loop.
                    if (reportWarning)
                        this.TrackWarning(ex);
                    else
                        throw;                }
            }
        }
    }
}
