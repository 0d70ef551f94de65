/*
 * Drives a for-each-user loop at run time, one trustee per iteration. The engine calls
 * ShouldExecute first and GetCurrentItem afterwards. The currentUser field passes the trustee from
 * the first call to the second. A single LookupTrustee runs the loop exactly once. A flat-file
 * listing is read by index, using the iteration counter as the index. When the options attached to
 * the activity ask for it, users with a blank working folder are skipped. Each skip records a
 * warning and advances the caller's counter through the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;


namespace Obnevio.Workflow.Activities.LookupUser
{
    public class ForEachUserController : IForEachRuntimeController
    {
        /// <remarks/>
        [NonSerialized]
        LookupTrustee currentUser;

        #region IForEachRuntimeController members

        /// <remarks/>
        public DependencyProperty RuntimeProperty
        {
            // No runtime dependency property is supplied; the current item is exposed only through
            // GetCurrentItem.
            get { return null; }
        }

        /// <summary>
        /// Returns a value indicately whether iteeration should proceed.
        /// </summary>
        /// <param name="collection">The user collection.</param>
        /// <param name="context">The execution context.</param><remarks/>
        public bool ShouldExecute(object collection, ActivityExecutionContext context, ref int currentIteration, List<Exception> exceptions)
        {
            // When no token service is available, the trustee's folder values are used exactly as
            // stored.
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // loop back on itself and do a simple for each loop for one user.
            if (collection is LookupTrustee && currentIteration == 0)
            {
                currentUser = (LookupTrustee)collection;
                // resolve the designated folders
                if (tokenService != null)
                {
                    // Tokens are resolved in place, so the passed trustee object itself ends up
                    // holding the resolved folder strings.
                    currentUser.DefaultFolder = tokenService.ResolveTokens(context.Activity, null, currentUser.DefaultFolder, false);
                    currentUser.WorkingFolder = tokenService.ResolveTokens(context.Activity, null, currentUser.WorkingFolder, false);
                }
                return true;
            }
            // Get the next user from the enumerable.
            else if (collection is WorkflowFileData)
            {
                // The reset ensures every failure path below leaves GetCurrentItem returning null
                // rather than a previous user.
                currentUser = null;
                WorkflowFileData data = (WorkflowFileData)collection;
                // Only flat-file listings are read; any other file data, or a file that does not
                // exist, ends the loop with false.
                if (data.HasFlag(WorkflowFileFlags.FlatFile))
                { // only for flatfiles
                    WFFileInfo file = new WFFileInfo(data.WorkflowPath);
                    if (file.Exists)
                    {
                        ForEachUserOptions options = GetOptions(context);
                        // When no options are attached to the activity, skipping is off.
                        Boolean skipUsersWithNoFolder = options != null && options.SkipUsersWithNoWorkflowFolder;
                        // The file reference is disposed when the method returns from inside the
                        // loop.
                        using ( WindowsFileRef fileRef = file.GetWindowsFileReference() )
                        {
                            while (true)
                            {
                                // The iteration number serves as the index into the listing; a
                                // null result means the listing is exhausted.
                                currentUser = TrusteeListing.GetTrustee(fileRef.WindowsPath, currentIteration);
                                
                                // set the new token values
                                if (currentUser != null && tokenService != null)
                                {
                                    currentUser.DefaultFolder = tokenService.ResolveTokens(context.Activity, null, currentUser.DefaultFolder, false);
                                    currentUser.WorkingFolder = tokenService.ResolveTokens(context.Activity, null, currentUser.WorkingFolder, false);
                                }

                                // The blank test runs after token resolution, so a working folder
                                // whose tokens resolve to whitespace is also skipped.
                                if (currentUser != null && skipUsersWithNoFolder &&
                                    String.IsNullOrWhiteSpace(currentUser.WorkingFolder))
                                {
                                    // we need to warn them and report the issue.
                                    // attempt to track the warning and continue through the loop.
                                    IActivityTracking tracker = context.Activity as IActivityTracking;
                                    Exception ex = WER.NewInvalidOperationException(WFErr.UserHadNoFolder, currentUser.ToString());
                                    if (tracker != null) tracker.TrackWarning(ex);

                                    // move on to the next one.
                                    currentIteration++;
                                    // Example: at iteration 2 with skipping on, a user with a
                                    // blank working folder is reported, the counter becomes 3, and
                                    // the user at index 3 is read; the caller sees 3 through the
                                    // ref parameter.
                                    continue;
                                }

                                // found a trustee, or null, break out of while loop.
                                return currentUser != null;
                            }
                        }
                    }
                }
            }
            // Reached for collections that are neither a trustee at iteration 0 nor readable
            // flat-file data.
            return false;
        }

        /// <remarks/>
        public Object GetCurrentItem(object collection, ActivityExecutionContext context, int currentIteration)
        {
            // Both arguments are ignored; the result is whatever the latest ShouldExecute call
            // stored, which is null after a false result from the file branch.
            return currentUser;
        }

        #endregion

        #region IDynamicDynamicTokenProvider members

        /// <remarks/>
        public Boolean IsDynamicToken(Activity activity, string propertyName)
        {
            // The comparison is ordinal and case-sensitive, so only the exact CurrentUser property
            // is treated as dynamic.
            return String.Equals(propertyName, ForEachUserActivityProxy.CurrentUserPropertyName);
        }

        #endregion

        #region Other Injected Members

        private ForEachUserOptions GetOptions(ActivityExecutionContext context)
        {
            // The value is attached by the activity proxy's Publish; the as cast yields null when
            // nothing is attached.
            return context.Activity.GetValue( ForEachUserOptions.ForEachUserOptionsProperty ) as ForEachUserOptions;
        }


        #endregion
    }
}
