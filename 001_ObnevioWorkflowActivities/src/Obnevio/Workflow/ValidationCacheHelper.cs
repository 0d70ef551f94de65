using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.DirectoryServices;

namespace Obnevio.Workflow
{
    /// <summary>
    /// The repository lookups of the validators, each made once per validation run and profile: the
    /// object found, or the <see cref="MetadataValidationError"/> that tells why it was not.
    /// </summary>
    public static class ValidationCacheHelper
    {
        /// <summary>The link type with the given source and target names; with anyAllowed, the name "Any" needs none.</summary>
        public static object GetLink(string displayName, Pair<string, string> names, IConnectionProfile profile, IActivityProxyEx proxy, Dictionary<string, object> cache, bool anyAllowed)
        {
            if (anyAllowed && string.Equals(names.First, CommonWorkflowStrings.Any, StringComparison.OrdinalIgnoreCase))
                return null;
            return Lookup("Link", names.First + "\n" + names.Second, profile, proxy, cache, database =>
            {
                LFLinkType linkType;
                return database.TryGetLinkType(names.First, names.Second, out linkType) ? (object)linkType : WER.FormatErrorMessage(WFErr.LinkTypeNotExist, displayName);
            });
        }

        /// <summary>The template field of the given name.</summary>
        public static object GetField(string name, IConnectionProfile profile, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return Lookup("Field", name, profile, proxy, cache, database => (object)database.GetTemplateFieldByName(name) ?? WER.FormatErrorMessage(WFErr.FieldNotFound, name));
        }

        /// <summary>The template of the given name.</summary>
        public static object GetTemplate(string name, IConnectionProfile profile, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return Lookup("Template", name, profile, proxy, cache, database => database.GetTemplateByName(name));
        }

        /// <summary>The tag of the given name.</summary>
        public static object GetTag(string name, IConnectionProfile profile, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return Lookup("Tag", name, profile, proxy, cache, database => database.GetTagByName(name));
        }

        /// <summary>The volume of the given name.</summary>
        public static object GetVolume(string name, IConnectionProfile profile, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return Lookup("Volume", name, profile, proxy, cache, database => database.GetVolumeByName(name));
        }

        /// <summary>The volume of the given name on a profile of the workflow (profileId is the id it has there).</summary>
        public static object GetVolume(string name, ConnectionProfile connectionProfile, Guid profileId, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return Lookup("Volume", name, connectionProfile, proxy, cache, database => database.GetVolumeByName(name));
        }

        /// <summary>Null when a connection of the profile opens (or none is named), else the error.</summary>
        public static object ValidateProfile(ConnectionProfile connectionProfile, Guid profileId, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return Lookup("Profile", string.Empty, connectionProfile, proxy, cache, database => null);
        }

        /// <summary>
        /// The trustee directory of the given qualified name on the default workflow server and, when
        /// a user or group is named, its trustee of that qualified name (searched by display name).
        /// </summary>
        public static object GetTrustee(string trusteeQualifiedName, string directoryQualifiedName, string displayName, bool group, bool user, string directoryDisplayName, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            if (directoryQualifiedName == null)
                return null;
            return ServerLookup("Trustee\n" + directoryQualifiedName + "\n" + trusteeQualifiedName, proxy, cache, connection =>
            {
                TrusteeDirectory directory = connection.Settings.Directories.GetAllAuthorizedItems().FirstOrDefault(d => string.Equals(d.Properties.BackingObject.QualifiedName, directoryQualifiedName, StringComparison.OrdinalIgnoreCase));
                if (directory == null)
                    return WER.FormatErrorMessage(WFErr.TrusteeDirectoryNotFound, directoryDisplayName);
                if (trusteeQualifiedName == null || !(user || group))
                    return directory;
                return (object)directory.Search(null, displayName, null).FirstOrDefault(t => string.Equals(t.QualifiedName, trusteeQualifiedName, StringComparison.OrdinalIgnoreCase))
                    ?? WER.FormatErrorMessage(WFErr.Migration_CouldNotFindTrustee, displayName);
            });
        }

        /// <summary>The attachment of the given server id, as the default workflow server gives it; none is looked up before it is stored there.</summary>
        public static object GetAttachment(string name, int id, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            if (id < 0)
                return null;
            return ServerLookup("Attachment\n" + id, proxy, cache, connection =>
            {
                ItemData item = new ItemData(KnownTransfer.Attachment);
                item.SetParameter(ParameterSet.IdParameter, id);
                TransferData file = connection.Transfer(item);
                return file == null ? (object)WER.FormatErrorMessage(WFErr.AttachmentNotFound, name) : new Attachment(name, id, file);
            });
        }

        /// <summary>The workflow published under the name on the named workflow server (whatever its user may see of it).</summary>
        public static object GetWorkflow(string name, int id, string serverName, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return Cached("Workflow\n" + serverName + "\n" + name, proxy, cache, () =>
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateConnection(serverName, null))
                    return (object)connection.Database.GetPublishedWorkflowBypassSecurity(name) ?? WER.FormatErrorMessage(WFErr.WorkflowDoesNotExist);
            });
        }

        /// <summary>The certificate of that name in the default workflow server's certificate store.</summary>
        public static object GetCertificate(string name, int id, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return ServerLookup("Certificate\n" + name, proxy, cache, connection =>
            {
                foreach (string raw in connection.TransferItems<string>(new ItemData(KnownTransfer.FetchCertificates)))
                {
                    var found = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(raw));
                    if (string.Equals(found.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false), name, StringComparison.OrdinalIgnoreCase))
                        return new WFX509Certificate(found);
                }
                return WER.FormatErrorMessage(WFErr.CertificateWasNotFoundInStore, name);
            });
        }

        /// <summary>The default workflow server's data source of that name.</summary>
        public static object GetDataSource(string name, int id, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return ServerLookup("DataSource\n" + name, proxy, cache, connection =>
                (object)Obnevio.Workflow.Actions.ActivityActions.GetDataSource(name, false) ?? WER.FormatErrorMessage(WFErr.DataSourceNotFound, name));
        }

        /// <summary>The error of reaching the data source (listing its tables), null when it answers; tried once a run.</summary>
        public static MetadataValidationError TestConnection(DataSource dataSource, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return ServerLookup("DataSourceConnection\n" + dataSource.Name, proxy, cache, connection =>
            {
                dataSource.GetTables();
                return null;
            }) as MetadataValidationError;
        }

        /// <summary>The default workflow server's distributed-processing server of that name.</summary>
        public static object GetDistributedProcessingServer(string name, int id, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return ServerLookup("DistributedProcessingServer\n" + name, proxy, cache, connection =>
                (object)Obnevio.Workflow.Actions.ActivityActions.GetDistributedProcessingServer(name) ?? WER.FormatErrorMessage(WFErr.Dps_ServerNotFound, name));
        }

        /// <summary>The error of reaching the distributed-processing server's endpoint, null when it answers; tried once a run.</summary>
        public static MetadataValidationError TestConnection(DistributedProcessingServer server, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            return ServerLookup("DistributedProcessingServerConnection\n" + server.Name, proxy, cache, connection =>
            {
                server.TestConnection();
                return null;
            }) as MetadataValidationError;
        }

        /// <summary>
        /// What opening the attachment as a PDF gave (write access, or the error), as stored under that
        /// password or for every password; null when it was not tried yet.
        /// </summary>
        public static object GetPDFResult(string name, int id, string passwordCipher, IActivityProxyEx proxy, Dictionary<string, object> cache)
        {
            object result;
            if (!cache.TryGetValue(PDFKey(id, passwordCipher), out result) && !cache.TryGetValue(PDFKey(id), out result))
                return null;
            string message = result as string;
            return message == null ? result : new MetadataValidationError(message, proxy);
        }

        /// <summary>Stores the result under that password; an exception becomes the error returned.</summary>
        public static MetadataValidationError SetPDFResult(string name, int id, IActivityProxyEx proxy, object result, string passwordCipher, Dictionary<string, object> cache)
        {
            return SetPDFResult(PDFKey(id, passwordCipher), proxy, result, cache);
        }

        /// <summary>Stores the result for every password; an exception becomes the error returned.</summary>
        public static MetadataValidationError SetPDFResult(string name, int id, IActivityProxyEx proxy, object result, Dictionary<string, object> cache)
        {
            return SetPDFResult(PDFKey(id), proxy, result, cache);
        }

        private static MetadataValidationError SetPDFResult(string key, IActivityProxyEx proxy, object result, Dictionary<string, object> cache)
        {
            Exception error = result as Exception;
            cache[key] = error == null ? result : error.Message;
            return error == null ? null : new MetadataValidationError(error.Message, proxy);
        }

        private static string PDFKey(int id, string passwordCipher = null)
        {
            return "PDF\n" + id + (passwordCipher == null ? string.Empty : "\n" + passwordCipher);
        }

        /// <summary>Runs the lookup on a connection to the default workflow server unless the run has made it already; a text it gives, or an exception, becomes the error.</summary>
        private static object ServerLookup(string key, IActivityProxyEx proxy, Dictionary<string, object> cache, Func<WorkflowConnection, object> find)
        {
            return Cached(key, proxy, cache, () =>
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    return find(connection);
            });
        }

        /// <summary>Runs the lookup on a connection of the profile unless the run has made it already; a text it gives, or an exception, becomes the error.</summary>
        private static object Lookup(string kind, string name, IConnectionProfile profile, IActivityProxyEx proxy, Dictionary<string, object> cache, Func<LFDatabase, object> find)
        {
            return Lookup(kind, name, profile == null ? null : profile.ConnectionProfile, proxy, cache, find);
        }

        private static object Lookup(string kind, string name, ConnectionProfile connectionProfile, IActivityProxyEx proxy, Dictionary<string, object> cache, Func<LFDatabase, object> find)
        {
            if (connectionProfile == null)
                return null;
            return Cached(kind + "\n" + connectionProfile.ProfileName + "\n" + name, proxy, cache, () =>
            {
                ConnectionInfo info = connectionProfile.ToConnectionInfo();
                using (LFConnection connection = LFConnection.OpenConnection(info, info.Version))
                    return find(connection.Repository);
            });
        }

        /// <summary>The lookup's result under the key, run once per validation run; a text it gives, or an exception's message, becomes the error.</summary>
        private static object Cached(string key, IActivityProxyEx proxy, Dictionary<string, object> cache, Func<object> find)
        {
            object result;
            if (!cache.TryGetValue(key, out result))
            {
                try
                {
                    result = find();
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
                cache[key] = result;
            }
            string message = result as string;
            return message == null ? result : new MetadataValidationError(message, proxy);
        }
    }
}
