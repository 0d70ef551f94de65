using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects.DirectoryServices;

namespace Obnevio.Workflow.Objects
{
    /// <summary>The trustee directories (user providers) of the server.</summary>
    public class TrusteeDirectorySettings
    {
        private readonly WorkflowConnection connection;

        internal TrusteeDirectorySettings(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>The directories the connection's user is authorized for, each with its full data.</summary>
        public IEnumerable<TrusteeDirectory> GetAllAuthorizedItems()
        {
            var names = new ItemData(KnownTransfer.Provider);
            names.SetParameter("ForSecurity", true);
            return connection.TransferItems<TrusteeDirectoryNameData>(names).Select(name =>
            {
                var item = new ItemData(KnownTransfer.Provider);
                item.SetParameter(ParameterSet.IdParameter, name.DirectoryId);
                return connection.TransferItems<TrusteeDirectoryData>(item).FirstOrDefault();
            }).Where(data => data != null).Select(data => new TrusteeDirectory(connection, data)).ToList();
        }

        /// <summary>The authorized directory of the qualified name; null when there is none.</summary>
        public TrusteeDirectory GetItemByQualifiedName(string qualifiedName)
        {
            return GetAllAuthorizedItems().FirstOrDefault(d => string.Equals(d.Properties.BackingObject.QualifiedName, qualifiedName, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
