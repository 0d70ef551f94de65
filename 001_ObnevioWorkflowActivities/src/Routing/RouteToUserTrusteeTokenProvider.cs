/*
 * Builds the user-field tokens that a routing activity exposes, using the same directory lookup as
 * the group token provider: the routing dialog's current directory wins over the saved
 * RoutingDirectoryId. Each additional property of that directory becomes one string output token
 * flagged User. What the token's expression reads depends on the activity. A RoutingUserProxy, or
 * a RoutingGroupProxy with style None, reads the lookup activity's FoundTrustee; RoundRobin reads
 * its RoundRobinTrustee; any other group style reads the CurrentUser of the for-each activity.
 * Activities of other types, or a missing directory, give an empty list.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using System.Globalization;

namespace Obnevio.Workflow.Activities.Routing
{
    public class RouteToUserTrusteeTokenProvider : IDynamicTokenProvider
    {
        public List<Token> GetTokens(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            List<Token> user_tokens = new List<Token>();
            // An activity that is not a RoutingActivityProxy skips everything and gets an empty
            // list.
            RoutingActivityProxy activity_proxy = activity as RoutingActivityProxy;

            if (activity_proxy != null)
            {
                RoutingActivityOptions options = activity_proxy.RoutingOptions;

                try
                {
                    IAttachedPropertyContainer container = activity_proxy.RootActivity as IAttachedPropertyContainer;
                    WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container);
                    string dir_id = options.RoutingDirectoryId;
                    if (activity_proxy.IsRoutingDialogIsBeingShown)
                    {
                        dir_id = activity_proxy.RoutingDialogTrusteeDirectory;
                    }
                    // Both a directory collection and a non-empty directory id are needed;
                    // otherwise the loop is skipped and the list stays empty.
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
                                    // only support user fields on RoutingUser
                                    if (activity_proxy is RoutingUserProxy)
                                    {
                                        // Example: lookup activity Lookup1, PropertyName
                                        // AdditionalProperty.5 and display name Dept give Value
                                        // Lookup1.FoundTrustee.GetProperty(AdditionalProperty.5)
                                        // and Name User_Dept.
                                        string Value = String.Format("{0}.FoundTrustee.GetProperty({1})", activity_proxy.LookupUserActivityName, prop_ref.PropertyName);
                                        string Name = String.Format("User_{0}", prop_ref.PropertyDisplayName);
                                        Token token = new Token(activity.SafeName, Name, typeof(string), Value, false);
                                        token.TypeFlags = TokenMetaTypes.Output | TokenMetaTypes.User;
                                        token.AddCustomMetaType(prop_ref.PropertyName);
                                        user_tokens.Add(token);
                                    }
                                    else if (activity_proxy is RoutingGroupProxy)
                                    {
                                        // we support user routing on the Group. the user fields that are available
                                        // depend on the group RouteToGroupMembersStyle
                                        // first, one is found => Found trustee
                                        if (activity_proxy.RoutingOptions.GroupRoutingOption == RouteToGroupMembersStyle.None)
                                        {
                                            string Value = String.Format("{0}.FoundTrustee.GetProperty({1})",activity_proxy.LookupUserActivityName, prop_ref.PropertyName);
                                            string Name = String.Format("User_{0}", prop_ref.PropertyDisplayName);
                                            Token token = new Token(activity.SafeName, Name, typeof(string), Value, false);
                                            token.TypeFlags = TokenMetaTypes.Output | TokenMetaTypes.User;
                                            token.AddCustomMetaType(prop_ref.PropertyName);
                                            user_tokens.Add(token);
                                        }
                                        else if (activity_proxy.RoutingOptions.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
                                        {
                                            // With round robin the chosen member is read from
                                            // RoundRobinTrustee rather than FoundTrustee, so the
                                            // expression becomes, for example,
                                            // Lookup1.RoundRobinTrustee.GetProperty(AdditionalProperty.5).
                                            string Value = String.Format("{0}.RoundRobinTrustee.GetProperty({1})", activity_proxy.LookupUserActivityName, prop_ref.PropertyName);
                                            string Name = String.Format("User_{0}", prop_ref.PropertyDisplayName);
                                            Token token = new Token(activity.SafeName, Name, typeof(string), Value, false);
                                            token.TypeFlags = TokenMetaTypes.Output | TokenMetaTypes.User;
                                            token.AddCustomMetaType(prop_ref.PropertyName);
                                            user_tokens.Add(token);
                                        }
                                        else
                                        // all => For for each (CurentUser)
                                        {
                                            // This branch takes every style other than None and
                                            // RoundRobin, including All, and switches to
                                            // ForEachUserActivityName, so with a for-each activity
                                            // named ForEach1 the Value is
                                            // ForEach1.CurrentUser.GetProperty(AdditionalProperty.5).
                                            string Value = String.Format("{0}.CurrentUser.GetProperty({1})", activity_proxy.ForEachUserActivityName, prop_ref.PropertyName);
                                            string Name = String.Format("User_{0}", prop_ref.PropertyDisplayName);
                                            Token token = new Token(activity.SafeName, Name, typeof(string), Value, false);
                                            token.TypeFlags = TokenMetaTypes.Output | TokenMetaTypes.User;
                                            token.AddCustomMetaType(prop_ref.PropertyName);
                                            user_tokens.Add(token);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception is reported rather than rethrown, and the tokens added before
                    // it are still returned.
                    ExceptionHandler.ReportSilentUIError(e);
                }
            }
            return user_tokens;
        }
    }
}
