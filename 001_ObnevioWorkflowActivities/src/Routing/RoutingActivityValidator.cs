/*
 * Checks a routing activity's options at design time. It records each metadata lookup on the form,
 * adds any MetadataValidationError from ValidationCacheHelper to the context, and checks token
 * strings with one of the private predicates. Validate goes through the options in a fixed order:
 * recipient, trustee lookup against the workflow's attached trustee directories, user/group
 * tokens, custom folder maps, destination folder, template, fields, tags to add and remove,
 * routing emails, then wait conditions. The predicates build on each other: field and email
 * content rules fall back to the template/tag rule, which falls back to the folder-collection
 * rule, which reads the proxy's current routing options.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow.Activities.Email;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.Activities.Escalation;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// The validator for the Routing Activity.
    /// </summary>
    /// <seealso cref="T:Obnevio.Workflow.ComponentModel.TokenValidatorBase"/>
    public class RoutingActivityValidator : TokenValidatorBase
    {
        /// <summary>
        /// The validation for Routing Activity and Routing Group Activity.
        /// </summary>
        /// <param name="context">The validation context.</param>
        public override void Validate(ValidationContext context)
        {
            // Base validation runs before the proxy type check, so its checks apply to every proxy
            // type. Only a RoutingActivityProxy gets the routing-specific checks below.
            base.Validate(context);

            RoutingActivityProxy proxy = context.Proxy as RoutingActivityProxy;
            if (proxy == null)
            {
                return;
            }
            RoutingActivityOptions options = proxy.RoutingOptions;
            if (options.RouteToUser || options.RouteToGroup)
            {
                // Picks what is recorded on the form. Any selection other than SingleUser records
                // the directory name. SingleUser records RoutingUserName as a Group when
                // RouteToGroup is set, otherwise as a User. For example, SingleUser with
                // RouteToGroup true gives MetadataType.Group.
                if (options.RoutingSelectionOption != RoutingActivityUserSelectionOption.SingleUser)
                {
                    SetAction(context.Form, MetadataType.TrusteeDirectory, options.RoutingDirectoryName);
                }
                else
                {
                    if (options.RouteToGroup)
                    {
                        SetAction(context.Form, MetadataType.Group, options.RoutingUserName);
                    }
                    else
                    {
                        SetAction(context.Form, MetadataType.User, options.RoutingUserName);
                    }
                }

                string qualifiedUserName = null;
                string qualifiedDirectoryName = null;
                // The cast gives null when the root activity is not an attached property
                // container. The folder-map step at the end of this branch tests for that before
                // using it.
                IAttachedPropertyContainer workflowPropertyContainer = proxy.RootActivity as IAttachedPropertyContainer;
                WorkflowTrusteeDirectoryCollection trusteeDirectories = AttachedPropertyUtils.GetTrusteeDirectories(workflowPropertyContainer);
                if (trusteeDirectories != null)
                {
                    // The directory is looked up by RoutingDirectoryId. The trustee check below
                    // runs only when a directory with a qualified name is found; otherwise no
                    // trustee error can be raised here.
                    WorkflowTrusteeDirectory trustee = trusteeDirectories.Find(options.RoutingDirectoryId);
                    if (trustee != null)
                        qualifiedDirectoryName = trustee.QualifiedName;
                }

                if (qualifiedDirectoryName != null)
                {
                    bool bUser;
                    bool bAdmin;
                    // For SingleUser, bAdmin takes the value of RouteToGroup and bUser takes its
                    // opposite. Other selection modes pass both as false and leave
                    // qualifiedUserName null.
                    if (options.RoutingSelectionOption == RoutingActivityUserSelectionOption.SingleUser)
                    {
                        bAdmin = options.RouteToGroup;
                        bUser = !options.RouteToGroup;

                        WorkflowTrusteeReferenceCollection trustees = AttachedPropertyUtils.GetTrustees(workflowPropertyContainer);
                        if (trustees != null)
                        {
                            // The trustee is matched on RoutingUserData plus the directory id. If
                            // there is no match, qualifiedUserName stays null and GetTrustee still
                            // receives the display names.
                            WorkflowTrusteeReference trustee = trustees.Find(options.RoutingUserData, options.RoutingDirectoryId);
                            if (trustee != null)
                            {
                                qualifiedUserName = trustee.QualifiedName;
                            }
                        }
                    }
                    else
                    {
                        bAdmin = false;
                        bUser = false;
                    }

                    object user = ValidationCacheHelper.GetTrustee(qualifiedUserName, qualifiedDirectoryName, options.RoutingUserName, bAdmin, bUser, options.RoutingDirectoryName, context.Proxy, context.Cache);
                    if (user is MetadataValidationError)
                    {
                        MetadataValidationError error = (MetadataValidationError)user;
                        error.IsFirst = true;
                        AddError(error, context);
                    }
                }

                // With FromToken, RoutingUserName holds token text. Only Fields. tokens are
                // accepted, and the reported label is User or Group depending on RouteToUser.
                if (options.RoutingSelectionOption == RoutingActivityUserSelectionOption.FromToken)
                {
                    ValidateTokenString(context, options.RoutingUserName, (options.RouteToUser ? CommonWorkflowStrings.User : CommonWorkflowStrings.Group), IsTokenValidForUserOrGroup);
                }

                // Requires both custom folders and a property container. The map comes from
                // GetMap(null, null), and each item's folder text is checked against the
                // folder-collection rule. The error label is formatted with the map's name.
                if (options.UseCustomFolders && workflowPropertyContainer != null)
                {
                    WorkflowFolderMapCollection folderMaps = AttachedPropertyUtils.GetFolderMaps(workflowPropertyContainer);
                    if (folderMaps != null)
                    {
                        WorkflowFolderMap folderMap = folderMaps.GetFolderMap(options.FolderMapOptions.CustomMappingId);
                        if (folderMap != null)
                        {
                            TrusteeFolderMap map = folderMap.GetMap(null, null);
                            if (map != null)
                            {
                                foreach (TrusteeFolderMapItem folderItem in map.Items)
                                {
                                    ValidateTokenString(context, folderItem.Folder, string.Format(ActivityWarnings.Validation_InvalidTokenInFolderCollection, map.Name), IsTokenValidForFolderCollection);
                                }
                            }
                        }
                    }
                }
            }//END IF route to user or group

            if (options.RouteToFolder || options.RouteToSpecifiedFolder)
            {
                // Destination tokens always accept Fields., accept User. only when routing to a
                // user, and accept Group. only when routing to a group.
                ValidateTokenString(context, options.SpecifiedFolder, CommonWorkflowStrings.Destination, IsTokenValidForDestination);
            }

            TemplateOptions template = options.Template;
            if (template.Action == AssignTemplateAction.AssignByName)
            {
                // A template name without tokens is treated as a literal and looked up in
                // metadata. A name with tokens is only token-checked, so no metadata lookup is
                // made for it.
                if (!TokenParser.HasTokens(template.TemplateName))
                {
                    SetAction(context.Form, MetadataType.Template, template.TemplateName);
                    object validationResult = ValidationCacheHelper.GetTemplate(template.TemplateName, context.ConnectionProfile, context.Proxy, context.Cache);
                    if (validationResult is MetadataValidationError)
                    {
                        AddError((MetadataValidationError)validationResult, context);
                    }
                }
                else
                {
                    ValidateTokenString(context, template.TemplateName, CommonWorkflowStrings.Template, IsTokenValidForTemplateTagsAndEmailRecurrence);
                }
            }

            // Each field name is recorded and looked up. Then each of its values is token-checked
            // under a label such as "<ObnevioField>: Status" for a field named Status.
            foreach (var item in options.FieldDataInformation)
            {
                SetAction(context.Form, MetadataType.Field, item.Field.Name);

                object validationResult = ValidationCacheHelper.GetField(item.Field.Name, context.ConnectionProfile, context.Proxy, context.Cache);
                if (validationResult is MetadataValidationError)
                {
                    AddError((MetadataValidationError)validationResult, context);
                }

                foreach (string itemValue in item.Value)
                {
                    string itemValueCollectionName = string.Format("{0}: {1}", CommonWorkflowStrings.ObnevioField, item.Field.Name);
                    ValidateTokenString(context, itemValue, itemValueCollectionName, IsTokenValidForFields);
                }
            }

            // Tags to add are looked up and their comment is token-checked. Tags to remove, in the
            // next loop, are only looked up.
            foreach (TagValue item in options.TagsToAddInformation)
            {
                SetAction(context.Form, MetadataType.Tag, item.Name);
                object validationResult = ValidationCacheHelper.GetTag(item.Name, context.ConnectionProfile, context.Proxy, context.Cache);
                if (validationResult is MetadataValidationError)
                {
                    AddError((MetadataValidationError)validationResult, context);
                }

                string itemValueCollectionName = string.Format("{0}: {1}", CommonWorkflowStrings.ObnevioTag, item.Name);
                ValidateTokenString(context, item.Comment, itemValueCollectionName, IsTokenValidForTemplateTagsAndEmailRecurrence);
            }

            foreach (TagValue item in options.TagsToRemoveInformation)
            {
                SetAction(context.Form, MetadataType.Tag, item.Name);
                object validationResult = ValidationCacheHelper.GetTag(item.Name, context.ConnectionProfile, context.Proxy, context.Cache);
                if (validationResult is MetadataValidationError)
                {
                    AddError((MetadataValidationError)validationResult, context);
                }
            }

            foreach (RoutingEmailOptions item in options.RoutingEmails)
            {
                string baseFieldCollectionName = string.Format("{0}: {1}", CommonWorkflowStrings.Email, item.Name);
                // The label keeps a literal {0} placeholder, for example "<Email>: Reminder
                // ({0})". It is filled with the recurrence options label only for the timer-event
                // check. The email and duration validators receive the unfilled pattern.
                string fieldCollectionName = string.Format("{0} ({1})", baseFieldCollectionName, "{0}");

                EmailValidator.Validate(this, context, item.Email, fieldCollectionName, IsTokenValidForEmailContent);
                DurationValidator.Validate(this, context, item.TimerOptions.InitialWait, fieldCollectionName, IsTokenValidForTemplateTagsAndEmailRecurrence);
                TimerEventValidator.Validate(this, context, item.TimerOptions.RepeatOptions, string.Format(fieldCollectionName, Resources.RecurrenceOptions), IsTokenValidForTemplateTagsAndEmailRecurrence);
            }

            // The counter starts at -1 and is passed by reference, so GetConditionNames may change
            // it. The label pattern keeps a {0} placeholder for that call.
            int number = -1;
            string conditionCollectionName = string.Format("{0}: {1}", CommonWorkflowStrings.WaitConditions, "{0}");
            ConditionValidator.GetConditionNames(this, context, options.ConditionEx, ref number, conditionCollectionName);
        }

        /// <summary>
        /// Determines where or not the given token name can be used for a user or a group.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="context">The validation context.</param>
        /// <returns><c>true</c> if the token name is valid.</returns>
        private bool IsTokenValidForUserOrGroup(string tokenName, ValidationContext context)
        {
            // Only a case-insensitive "Fields." prefix passes. For example, "fields.Owner" is
            // accepted and "User.Name" is rejected.
            if (tokenName.StartsWith("Fields.", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines where or not the given token name can be used for a destination.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="context">The validation context.</param>
        /// <returns><c>true</c> if the token name is valid.</returns>
        private bool IsTokenValidForDestination(string tokenName, ValidationContext context)
        {
            // The cast relies on Validate having already confirmed the proxy type before passing
            // this predicate to ValidateTokenString.
            RoutingActivityOptions options = ((RoutingActivityProxy)context.Proxy).RoutingOptions;

            if (tokenName.StartsWith("Fields.", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (tokenName.StartsWith("User.", StringComparison.OrdinalIgnoreCase) && options.RouteToUser)
            {
                return true;
            }

            if (tokenName.StartsWith("Group.", StringComparison.OrdinalIgnoreCase) && options.RouteToGroup)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines where or not the given token name can be used for a folder collection.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="context">The validation context.</param>
        /// <returns><c>true</c> if the token name is valid.</returns>
        private bool IsTokenValidForFolderCollection(string tokenName, ValidationContext context)
        {
            RoutingActivityOptions options = ((RoutingActivityProxy)context.Proxy).RoutingOptions;

            // User. tokens pass when routing to a user. When routing to a group, they pass only
            // with round-robin plus either member folders, or custom folders without the group
            // folder. Example: RouteToGroup, RoundRobin, UseCustomFolders true, RouteToGroupFolder
            // false gives true. Fields. tokens are not accepted by this rule.
            if (tokenName.StartsWith("User.", StringComparison.OrdinalIgnoreCase))
            {
                if (options.RouteToUser)
                {
                    return true;
                }
                else if (options.RouteToGroup)
                {
                    if (options.RouteToGroupMemberFolders && options.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
                    {
                        return true;
                    }
                    else if (options.UseCustomFolders && !options.RouteToGroupFolder && options.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
                    {
                        return true;
                    }
                }
            }

            // Group. tokens pass whenever RouteToGroup is set, whatever the group routing style.
            if (tokenName.StartsWith("Group.", StringComparison.OrdinalIgnoreCase) && options.RouteToGroup)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines where or not the given token name can be used inside a template or tag comment or email recurrence.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="context">The validation context.</param>
        /// <returns><c>true</c> if the token name is valid.</returns>
        private bool IsTokenValidForTemplateTagsAndEmailRecurrence(string tokenName, ValidationContext context)
        {
            // Adds Fields. tokens to everything the folder-collection rule accepts, so User. and
            // Group. tokens follow the same routing conditions here.
            if (tokenName.StartsWith("Fields.", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return IsTokenValidForFolderCollection(tokenName, context);
        }

        /// <summary>
        /// Determines where or not the given token name can be used inside a field collection.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="context">The validation context.</param>
        /// <returns><c>true</c> if the token name is valid.</returns>
        private bool IsTokenValidForFields(string tokenName, ValidationContext context)
        {
            // This is an exact, case-insensitive match on Parent, not a prefix test. Anything else
            // falls back to the template/tag rule.
            if (string.Equals(tokenName, "Parent", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return IsTokenValidForTemplateTagsAndEmailRecurrence(tokenName, context);
        }

        /// <summary>
        /// Determines where or not the given token name can be used inside an email message.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="context">The validation context.</param>
        /// <returns><c>true</c> if the token name is valid.</returns>
        private bool IsTokenValidForEmailContent(string tokenName, ValidationContext context)
        {
            // This is an exact match on the reminder count token. All other email content tokens
            // follow the template/tag rule.
            if (string.Equals(tokenName, "E-mail.Reminder Count", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return IsTokenValidForTemplateTagsAndEmailRecurrence(tokenName, context);
        }
    }
}
