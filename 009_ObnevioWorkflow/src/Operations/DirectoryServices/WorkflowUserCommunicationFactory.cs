/*
 * Handles directory-service requests for user providers (trustee directories). It builds the
 * operations that search users and change providers or their properties. It also serves downloads
 * for a provider, a provider property, and a single user looked up in a provider. Downloads that
 * find nothing return an empty MemoryDownload. A missing required parameter, or an unknown
 * provider where one is required, throws.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.DirectoryServices
{
    internal class WorkflowUserCommunicationFactory : CommunicationServiceFactory
    {
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            if (transferType == KnownTransfer.Provider || transferType == KnownTransfer.TrusteeDirectoryProperty || transferType == KnownTransfer.TrusteeDirectoryUser)
            {
                return true;
            }

            return base.CanCreateDownload(transferType);
        }

        public override bool CanCreateOperation(KnownOperation operation)
        {
            // A range test on KnownOperation's numeric values. Every operation declared between
            // SearchForWorkflowUsers and ChangeTrusteDirectoryProperty is claimed, so the enum's
            // order matters.
            if (operation >= KnownOperation.SearchForWorkflowUsers && operation <= KnownOperation.ChangeTrusteDirectoryProperty)
            {
                return true;
            }

            return base.CanCreateOperation(operation);
        }

        /// <summary>
        /// Unlike CreateDownload, unknown operations are not passed to the base factory; they throw
        /// NotSupportedException here.
        /// </summary>
        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            switch (data.Operation)
            {
                case KnownOperation.SearchForWorkflowUsers:
                    return new SearchForWorkflowUsersOperation();

                case KnownOperation.ApplyWorkflowUserChange:
                    return new ApplyWorkflowUserChangeOperation();

                case KnownOperation.DeleteTrusteeDirectory:
                    return new DeleteUserProviderOperation();

                case KnownOperation.CreateUserProvider:
                    return new AddUserProviderOperation();

                case KnownOperation.ChangeUserProvider:
                    return new ChangeUserProviderOperation();

                case KnownOperation.AddTrusteeDirectoryProperty:
                    return new AddUserProviderPropertyOperation();

                case KnownOperation.RemoveTrusteDirectoryProperty:
                    return new RemoveUserProviderPropertyOperation();

                case KnownOperation.ChangeTrusteDirectoryProperty:
                    return new ChangeUserProviderPropertyOperation();

                default:
                    throw new NotSupportedException();
            }
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            switch (data.ItemType)
            {
                case KnownTransfer.Provider:
                    return CreateProviderDownload(data);

                case KnownTransfer.TrusteeDirectoryProperty:
                    return CreateTrusteeDirectoryPropertyDownload(data);

                case KnownTransfer.TrusteeDirectoryUser:
                    return CreateTrusteeDirectoryUserDownload(data);

                default:
                    return base.CreateDownload(data);
            }
        }

        /// <summary>
        /// Id and Value are required. The provider comes from DirectoryServicesSystem, and an
        /// unknown id throws. When "Type" is given, it must name an existing property of the
        /// provider, and the user is matched on that property's value. Otherwise "Flag" chooses the
        /// lookup. A missing Flag counts as true and resolves Value as a qualified name. False
        /// treats Value as an account name.
        /// </summary>
        private ItemDownloadBase CreateTrusteeDirectoryUserDownload(ItemData data)
        {
            int? id = data.GetIdParameter<int>();
            if (id == null)
            {
                throw WER.NewArgumentNullException("Id");
            }

            string value = data.GetParameter<string>("Value");
            if (string.IsNullOrEmpty(value))
            {
                throw WER.NewArgumentNullException("Value");
            }

            WorkflowUserProvider provider = ServerApplication.GetSystem<DirectoryServicesSystem>().GetProvider(id.Value);
            if (provider == null)
            {
                throw WER.NewInvalidOperationException(WorkflowComponentModelResult.UserManagerProviderNotExists, id.Value);
            }

            WorkflowUser user;
            string propertyName = data.GetParameter<string>("Type");
            if (!string.IsNullOrEmpty(propertyName))
            {
                WorkflowUserProperty workflowUserProperty = provider.FindProperty(propertyName);
                if (workflowUserProperty == null)
                {
                    throw WER.NewInvalidOperationException(WorkflowComponentModelResult.UserManagerProviderPropertyNotExists, propertyName, provider.Name);
                }

                provider.FindUserWithProperty(workflowUserProperty, value, out user);
            }
            else
            {
                bool? resolveQualifiedName = data.GetNullableParameter<bool>("Flag");
                if (resolveQualifiedName ?? true)
                {
                    provider.TryResolveQualifiedName(value, out user);
                }
                else
                {
                    provider.TryGetUserFromAccountName(value, out user);
                }
            }

            // The lookup methods' return values aren't checked. Only a null user counts as not
            // found, and it yields an empty download rather than an error.
            if (user != null)
            {
                return new MemoryDownload<TrusteeData>(DirectoryServicesSystem.CreateDownload(user));
            }

            return new MemoryDownload<TrusteeData>();
        }

        /// <summary>
        /// Both the provider id and the property name are required. An unknown provider throws. An
        /// unknown property name returns an empty download instead of throwing.
        /// </summary>
        private ItemDownloadBase CreateTrusteeDirectoryPropertyDownload(ItemData data)
        {
            int? id = data.GetIdParameter<int>();
            if (id == null)
            {
                throw WER.NewArgumentNullException("Id");
            }

            string value = data.GetNameParameter();
            if (string.IsNullOrEmpty(value))
            {
                throw WER.NewArgumentNullException("Id");
            }

            WorkflowUserProvider provider = ServerApplication.GetSystem<DirectoryServicesSystem>().GetProvider(id.Value);
            if (provider == null)
            {
                throw WER.NewInvalidOperationException(WorkflowComponentModelResult.UserManagerProviderNotExists, id.Value);
            }

            WorkflowUserProperty property = provider.FindProperty(value);
            if (property != null)
            {
                return new MemoryDownload<TrusteePropertyData>(property.CreatePropertyDownload());
            }

            return new MemoryDownload<TrusteePropertyData>();
        }

        /// <summary>
        /// Chooses one of three modes. With an Id, it returns that provider, or an empty download
        /// if the provider is unknown. With neither Id nor name, it returns name data for all
        /// providers. With a name, it looks up one provider. The list mode returns MemoryDownload
        /// of TrusteeDirectoryNameData, and the other modes return TrusteeDirectoryData. Callers
        /// must expect the payload type that matches the parameters they sent.
        /// </summary>
        private ItemDownloadBase CreateProviderDownload(ItemData data)
        {
            int? id = data.GetIdParameter<int>();
            string nameParameter = data.GetNameParameter();
            // Both flags are read even in modes that don't use them. A missing "Flag" means true,
            // and a missing "ForSecurity" means false.
            bool byQualifiedName = data.GetNullableParameter<bool>("Flag") ?? true;
            bool forSecurity = data.GetNullableParameter<bool>("ForSecurity") ?? false;
            if (id.HasValue)
            {
                // This path uses UserManager, not the DirectoryServicesSystem used by the user and
                // property downloads above, and returns empty instead of throwing.
                WorkflowUserProvider provider = UserManager.GetProvider(id.Value);
                if (provider == null)
                {
                    return new MemoryDownload<TrusteeDirectoryData>();
                }

                return new MemoryDownload<TrusteeDirectoryData>(provider.CreateDownload());
            }

            if (string.IsNullOrEmpty(nameParameter))
            {
                List<TrusteeDirectoryNameData> list = new List<TrusteeDirectoryNameData>();
                foreach (WorkflowUserProvider item in UserManager.Providers)
                {
                    // ToProxy is called before any provider property is read for the name data.
                    item.ToProxy();
                    TrusteeDirectoryNameData trusteeDirectoryNameData = new TrusteeDirectoryNameData();
                    trusteeDirectoryNameData.QualifiedName = item.ProviderQualifiedName;
                    trusteeDirectoryNameData.DisplayName = item.ProviderDisplayName;
                    trusteeDirectoryNameData.Context = item.ProviderParam;
                    trusteeDirectoryNameData.Type = item.ProviderType;
                    trusteeDirectoryNameData.DirectoryId = item.Id;
                    // With ForSecurity set, a provider is listed only if
                    // PermissionChecker.IsAuthorizedEO accepts its id. For example, with three
                    // providers and one authorized, the list holds one entry. Without ForSecurity,
                    // all three are listed.
                    if (forSecurity)
                    {
                        if (PermissionChecker.IsAuthorizedEO(item.Id, null))
                        {
                            list.Add(trusteeDirectoryNameData);
                        }
                    }
                    else
                    {
                        list.Add(trusteeDirectoryNameData);
                    }
                }

                return new MemoryDownload<TrusteeDirectoryNameData>(list);
            }

            WorkflowUserProvider workflowUserProvider = null;
            // By default the name is a qualified name. With Flag false, it is matched against each
            // provider's Name, ignoring case, and the first match in UserManager.Providers order
            // wins.
            if (byQualifiedName)
            {
                workflowUserProvider = UserManager.GetProvider(nameParameter);
            }
            else
            {
                foreach (WorkflowUserProvider candidate in UserManager.Providers)
                {
                    if (string.Equals(candidate.Name, nameParameter, StringComparison.OrdinalIgnoreCase))
                    {
                        workflowUserProvider = candidate;
                        break;
                    }
                }
            }

            if (workflowUserProvider == null)
            {
                return new MemoryDownload<TrusteeDirectoryData>();
            }

            return new MemoryDownload<TrusteeDirectoryData>(workflowUserProvider.CreateDownload());
        }
    }
}
