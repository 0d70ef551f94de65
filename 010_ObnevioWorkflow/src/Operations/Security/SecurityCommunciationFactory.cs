/*
 * Routes security-related transfer and operation requests for the communication layer. The Can
 * methods tell the caller which downloads and operations this factory serves, and the Create
 * methods build them. CreateDownload sends every type other than a single user or external object
 * permissions to the all-users path, so it relies on CanCreateDownload having screened the type.
 * Each download checks the ModifyWorkflowUser permission while querying users through a
 * UserDbHelper, which is disposed once the download object has been built.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Operations.Security
{
    internal class SecurityCommunciationFactory : CommunicationServiceFactory
    {
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            switch (transferType)
            {
                case KnownTransfer.WorkflowUser:
                case KnownTransfer.WorkflowUsers:
                case KnownTransfer.ExternalObjectPermissions:
                    return true;
            }
            return false;
        }

        public override bool CanCreateOperation(KnownOperation operation)
        {
            switch(operation)
            {
                case KnownOperation.SetSecurityInformationOperation:
                case KnownOperation.SetEOSecurityInformationOperation:
                case KnownOperation.RemoveSecuredUserOperation:
                case KnownOperation.GetEffectiveRights:
                case KnownOperation.GetEffectivePermissions:
                    return true;
            }
            // The decision for operations not listed here is left to the base factory.
            return base.CanCreateOperation(operation);
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            if(data.ItemType == KnownTransfer.WorkflowUser)
                return TransferWorkflowUser(data);
            if (data.ItemType == KnownTransfer.ExternalObjectPermissions)
                return TransferExternalObjectPermissions(data);
            return TranfserAllUsers(data);
        }

        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            switch (data.Operation)
            {
                case KnownOperation.SetSecurityInformationOperation:
                    return new SetSecurityInformationOperation();
                case KnownOperation.SetEOSecurityInformationOperation:
                    return new SetEOSecurityInformationOperation();
                case KnownOperation.RemoveSecuredUserOperation:
                    return new RemoveSecuredUserOperation();
                case KnownOperation.GetEffectiveRights:
                    return new GetEffectiveRightsOperation();
                case KnownOperation.GetEffectivePermissions:
                    return new GetEffectivePermissions();
            }
            // Only the five operations above are built here; any other request throws.
            throw new System.NotSupportedException();
        }

        private ItemDownloadBase TranfserAllUsers(ItemData data)
        {
            using (UserDbHelper helper = new UserDbHelper())
            {
                bool? flag = data.GetNullableParameter<bool>("Flag");
                //we return modify workflow users so require the same permission to read the data.
                PermissionChecker.CheckPermission(Obnevio.Workflow.ComponentModel.WorkflowServerActionTypes.ModifyWorkflowUser);
                List<KeyValuePair<byte[], Obnevio.Workflow.ComponentModel.WorkflowServerPermissionTypes>> archivedData = new List<KeyValuePair<byte[], Obnevio.Workflow.ComponentModel.WorkflowServerPermissionTypes>>();
                var result = helper.GetAllUsers();
                // A missing or true Flag returns the full user records in memory. False returns
                // only each user's SID bytes paired with its permission flags, as a binary file.
                if (flag ?? true)
                {
                    return new MemoryDownload<Obnevio.Workflow.ComponentModel.DataContracts.WorkflowUserInformation>(result);
                }
                foreach (var key in result)
                {
                    archivedData.Add(new KeyValuePair<byte[], Obnevio.Workflow.ComponentModel.WorkflowServerPermissionTypes>(key.Sid, key.Permission.Permissions));
                }
                return new BinaryFileDownload(archivedData);
            }
        }

        private ItemDownloadBase TransferWorkflowUser(ItemData data)
        {
            // The helper is opened before the permission check, and its using block also covers
            // building the returned download.
            using (UserDbHelper helper = new UserDbHelper())
            {
                //we return workflow user permission data so require the same permission as the other user downloads.
                PermissionChecker.CheckPermission(Obnevio.Workflow.ComponentModel.WorkflowServerActionTypes.ModifyWorkflowUser);
                // Id is read both as a byte array and as a string. The binary form wins when
                // present, and an error is thrown only when neither is supplied.
                var blob = data.GetParameter<byte[]>("Id");
                var assemblyName = data.GetParameter<string>("Id");
                if (blob == null && String.IsNullOrEmpty(assemblyName))
                    throw WER.NewArgumentNullException("Id");
                Obnevio.Workflow.ComponentModel.DataContracts.WorkflowUserInformation info = null;
                System.Security.Principal.SecurityIdentifier sid = null;
                if (blob != null)
                {
                    // The binary SID is parsed from offset 0, while the string branch expects the
                    // textual S-1-... form. Either constructor throws ArgumentException on
                    // malformed input.
                    sid = new System.Security.Principal.SecurityIdentifier(blob, 0);
                    info = helper.GetUser(sid);
                }
                else
                {
                    sid = new System.Security.Principal.SecurityIdentifier(assemblyName);
                    info = helper.GetUser(sid);
                }
                // An unknown SID still yields a record holding that SID and a newly constructed
                // WorkflowPermission, so callers always get a user back.
                if (info == null)
                    info = new Obnevio.Workflow.ComponentModel.DataContracts.WorkflowUserInformation(sid, new Obnevio.Workflow.ComponentModel.DataContracts.WorkflowPermission());
                return new MemoryDownload<Obnevio.Workflow.ComponentModel.DataContracts.WorkflowUserInformation>(info);
            }
        }

        private ItemDownloadBase TransferExternalObjectPermissions(ItemData data)
        {
            var blob = data.GetParameter<byte[]>("Id");
            var assemblyName = data.GetParameter<string>("Id");
            if (blob == null && String.IsNullOrEmpty(assemblyName))
                throw WER.NewArgumentNullException("Id");
            // The SID is parsed before the helper is created and before the permission check, so
            // malformed input throws at this point.
            System.Security.Principal.SecurityIdentifier id = blob != null ? new System.Security.Principal.SecurityIdentifier(blob, 0) : new System.Security.Principal.SecurityIdentifier(assemblyName);
            // the permission is workflow user permission not LFSO. 
            using (UserDbHelper helper = new UserDbHelper())
            {
                PermissionChecker.CheckPermission(Obnevio.Workflow.ComponentModel.WorkflowServerActionTypes.ModifyWorkflowUser);
                var result = helper.GetUserEORights(id);
                // Fewer than 100 ACL objects are returned in memory. For example, 99 gives a
                // MemoryDownload, while 100 or more are sent as a BinaryFileDownload.
                if (result.ACLObjects.Count < 100)
                    return new MemoryDownload<Obnevio.Workflow.ComponentModel.DataContracts.WorkflowPermission>(result);
                return new BinaryFileDownload(result);
            }
        }
    }
}
