/*
 * Validates a trustee lookup activity. After the base checks, it decides which kind of trustee or
 * directory is looked up and records that as the validation action. It then finds the qualified
 * names of the trustee and its directory in the root activity's attached properties, and asks the
 * validation cache whether the trustee resolves. Finally it checks the tokens in the search value,
 * the custom folder value and every folder of a selected folder map. Proxies that are not lookup
 * activities get only the base validation.
 */
using Obnevio;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

#pragma warning disable 1573,1587,1591

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// Validates string tokens replace with string variable
    /// </summary>
    public class LookupTrusteeValidator
        : TokenValidatorBase
    {
        /// <summary>
        /// See <see cref="Obnevio.Workflow.ComponentModel.IActivityValidator.Validate()"/>
        /// </summary>
        public override void Validate(ValidationContext context)
        {
            // Runs before the lookup-specific checks, and also runs for proxies that are not
            // lookup activities.
            base.Validate(context);
            LookupTrusteeActivityProxyBase lookupActivity = context.Proxy as LookupTrusteeActivityProxyBase;
            if (lookupActivity == null)
            {
                return;
            }

            LookupTrusteeProxyOptions lookupOptions = lookupActivity.ProxyOptions;
            bool shouldLookupUser = false;
            bool shouldLookupGroup = false;
            // Without a trustee ID both flags stay false, so the directory itself is validated.
            // With an ID, a User style looks up users only, a Group style looks up groups only,
            // and any other style looks up both.
            if (!string.IsNullOrEmpty(lookupOptions.TrusteeInternalId))
            {
                shouldLookupUser = lookupActivity.TrusteeStyle != ProxyTrusteeStyle.Group;
                shouldLookupGroup = lookupActivity.TrusteeStyle != ProxyTrusteeStyle.User;
            }

            // Get an identifier to the trustee being looked up
            if (shouldLookupUser)
            {
                if (shouldLookupGroup)
                {
                    base.SetAction(context.Form, MetadataType.UserOrGroup, lookupOptions.LookupValueDisplay);
                }
                else
                {
                    base.SetAction(context.Form, MetadataType.User, lookupOptions.LookupValueDisplay);
                }
            }
            else
            {
                if (shouldLookupGroup)
                {
                    base.SetAction(context.Form, MetadataType.Group, lookupOptions.LookupValueDisplay);
                }
                else
                {
                    // No trustee is selected on this path, so the action names the directory by
                    // its provider display name instead of by a lookup value.
                    base.SetAction(context.Form, MetadataType.TrusteeDirectory, lookupOptions.ProviderNameDisplay);
                }
            }

            IAttachedPropertyContainer container = context.Proxy.RootActivity as IAttachedPropertyContainer;
            string directoryQualifiedName = null;
            string trusteeQualifiedName = null;

            // Get the qualified name information
            WorkflowTrusteeDirectoryCollection trusteeDirectories = AttachedPropertyUtils.GetTrusteeDirectories(container);
            if (trusteeDirectories != null)
            {
                WorkflowTrusteeDirectory directory = trusteeDirectories.Find(lookupOptions.ProviderInternalId);
                if (directory != null)
                {
                    directoryQualifiedName = directory.QualifiedName;
                }
            }

            // The trustee's qualified name is resolved only when a user or group lookup applies;
            // otherwise it stays null in the cache query.
            if (shouldLookupUser || shouldLookupGroup)
            {
                WorkflowTrusteeReferenceCollection trustees = AttachedPropertyUtils.GetTrustees(container);
                if (trustees != null)
                {
                    WorkflowTrusteeReference reference = trustees.Find(lookupOptions.TrusteeInternalId);
                    if (reference != null)
                    {
                        trusteeQualifiedName = reference.QualifiedName;
                    }
                }
            }

            // The result is typed as object. Only a MetadataValidationError is reported, and any
            // other returned value is ignored.
            object error = ValidationCacheHelper.GetTrustee(trusteeQualifiedName, directoryQualifiedName, lookupOptions.LookupValueDisplay,
                shouldLookupGroup, shouldLookupUser, lookupOptions.ProviderNameDisplay, context.Proxy, context.Cache);

            if (error is MetadataValidationError)
            {
                this.AddError((MetadataValidationError)error, context);
            }

            // Validate search options if they appear
            if (lookupOptions.SearchForUserChecked)
            {
                base.ValidateTokenString(context, lookupOptions.LookupValue, Obnevio.Workflow.Resources.LookupTrustee_Options);
            }

            // Validate folder options
            if (lookupActivity.FolderOptions.CustomFolderValueChecked)
            {
                base.ValidateTokenString(context, lookupActivity.FolderOptions.CustomFolderValue, Obnevio.Workflow.Resources.LookupTrustee_FolderOptions);
            }

            // Validate the mapping.
            if (lookupActivity.FolderOptions.FolderMapChecked && container != null)
            {
                // Reached only when a folder map is selected and the root activity is an attached
                // property container. The map is found by its custom mapping ID, and each item's
                // folder is token-checked with a message that names the map.
                WorkflowFolderMapCollection folderMaps = AttachedPropertyUtils.GetFolderMaps(container);
                if (folderMaps != null)
                {
                    WorkflowFolderMap workflowFolderMap = folderMaps.GetFolderMap(lookupActivity.FolderOptions.FolderMapOptions.CustomMappingId);
                    if (workflowFolderMap != null)
                    {
                        TrusteeFolderMap map = workflowFolderMap.GetMap();
                        if (map != null)
                        {
                            foreach (TrusteeFolderMapItem item in map.Items)
                            {
                                base.ValidateTokenString(context, item.Folder,
                                    string.Format(ActivityWarnings.Validation_InvalidTokenInFolderCollection, map.Name));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// See <see cref="Obnevio.Workflow.ComponentModel.IActivityValidator.RequiresProfile()"/>
        /// </summary>
        public override bool RequiresProfile()
        {
            // We load the trustees from the project regardless of the current profile
            return false;
        }
    }
}
#pragma warning restore 1573,1587,1591
