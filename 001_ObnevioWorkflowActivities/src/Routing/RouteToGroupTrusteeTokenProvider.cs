/*
 * Builds the list of group-field tokens that a routing activity exposes to later steps. It takes
 * the trustee directory id from the routing options, or from the routing dialog's current choice
 * while that dialog is shown. It looks that id up in the directories attached to the root activity
 * and turns each additional property of the directory into one string output token. Only a
 * RoutingGroupProxy yields tokens; any other activity, a missing directory or an empty directory
 * id gives an empty list.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using System.Globalization;

namespace Obnevio.Workflow.Activities.Routing
{
    public class RouteToGroupTrusteeTokenProvider : IDynamicTokenProvider
    {
        public List<Token> GetTokens(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            List<Token> group_tokens = new List<Token>();
            RoutingActivityProxy activity_proxy = activity as RoutingActivityProxy;

            if (activity_proxy != null)
            {                
                RoutingActivityOptions options = activity_proxy.RoutingOptions;

                try
                {
                    IAttachedPropertyContainer container = activity_proxy.RootActivity as IAttachedPropertyContainer;
                    WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container);
                    string dir_id = options.RoutingDirectoryId;
                    // The dialog's pending directory choice overrides the saved one, so the token
                    // list follows the directory currently picked in the dialog.
                    if (activity_proxy.IsRoutingDialogIsBeingShown)
                    {
                        dir_id = activity_proxy.RoutingDialogTrusteeDirectory;
                    }
                    if (directories != null && options != null && !String.IsNullOrEmpty(dir_id))
                    {
                        WorkflowTrusteeDirectory directory = directories.GetProperty(dir_id);

                        if (directory != null)
                        {
                            foreach (WorkflowTrusteePropertyReference prop_ref in directory.Properties)
                            {
                                // Create a token only if the supplied property is one of the workflow additional properties.
                                // PropertyName has the format AdditionalProperty.<id>, while PropertyDisplayName has the format <display name>.
                                if (prop_ref.IsAdditionalProperty)
                                {
                                    // only support group fields on RoutingGroup
                                    if (activity_proxy is RoutingGroupProxy)
                                    {
                                        // Example: with lookup activity name Lookup1, PropertyName
                                        // AdditionalProperty.5 and display name Dept, Value is
                                        // Lookup1.FoundTrustee.GetProperty(AdditionalProperty.5)
                                        // and Name is Group_Dept.
                                        string Value = String.Format("{0}.FoundTrustee.GetProperty({1})", activity_proxy.LookupUserActivityName, prop_ref.PropertyName);
                                        string Name = String.Format("Group_{0}", prop_ref.PropertyDisplayName);
                                        Token token = new Token(activity.SafeName, Name, typeof(string), Value, false);
                                        token.TypeFlags = TokenMetaTypes.Output | TokenMetaTypes.Group;
                                        token.AddCustomMetaType(prop_ref.PropertyName);
                                        group_tokens.Add(token);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are reported instead of rethrown, so the caller still receives
                    // whatever tokens were added before the failure.
                    ExceptionHandler.ReportSilentUIError(e);
                }
            }

            return group_tokens;
        }
    }
}
