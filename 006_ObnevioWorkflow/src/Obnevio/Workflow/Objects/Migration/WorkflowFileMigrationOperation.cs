using System;
using System.Collections.Generic;
using System.IO;
using Obnevio.Workflow.ComponentModel.DataContracts.Migration;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.Migration
{
    /// <summary>
    /// Has the workflow server convert a workflow file (.wfx) or workflow export (.wfi) of an older
    /// format: the file is uploaded to the server's migration operation, which keeps the converted
    /// file; the result downloads it. Runs asynchronously (BeginMigration/EndMigration).
    /// </summary>
    public class WorkflowFileMigrationOperation
    {
        private readonly WorkflowConnection connection;
        private readonly Func<Stream, bool, WorkflowFileMigrationResult> migrate;

        public WorkflowFileMigrationOperation(WorkflowConnection connection)
        {
            this.connection = connection;
            this.migrate = this.Migrate;
        }

        public IAsyncResult BeginMigration(Stream source, bool isWfx)
        {
            return this.migrate.BeginInvoke(source, isWfx, null, null);
        }

        /// <summary>The migration's result; throws what the migration failed with.</summary>
        public WorkflowFileMigrationResult EndMigration(IAsyncResult asyncResult)
        {
            return this.migrate.EndInvoke(asyncResult);
        }

        private WorkflowFileMigrationResult Migrate(Stream source, bool isWfx)
        {
            MemoryStream content = new MemoryStream();
            source.CopyTo(content);
            var uploads = new Dictionary<string, BinaryFileUpload>
            {
                { "Source", new BinaryFileUpload { FileName = isWfx ? "Source.wfx" : "Source.wfi", Content = content.ToArray() } }
            };
            OperationResult result = this.connection.ExecuteCommand(
                new OperationCommand(isWfx ? KnownOperation.MigrateWfx : KnownOperation.MigrateWfi), uploads);
            var data = (MigrationResultData)result.Value;

            // The converted file stays on the server under the id the operation answers with.
            var item = new ItemData(KnownTransfer.LogFile);
            item.SetParameter(ParameterSet.NameParameter, data.MigratedXmlFileId);
            return new WorkflowFileMigrationResult(data, this.connection.Transfer(item).Content);
        }
    }

    /// <summary>A finished migration: what the server reported and the converted file.</summary>
    public class WorkflowFileMigrationResult
    {
        private readonly byte[] migratedXml;

        internal WorkflowFileMigrationResult(MigrationResultData data, byte[] migratedXml)
        {
            this.Data = data;
            this.migratedXml = migratedXml;
        }

        public MigrationResultData Data { get; private set; }

        public StreamWrapper DownloadMigratedXml()
        {
            return new StreamWrapper(new MemoryStream(this.migratedXml, false));
        }
    }
}
