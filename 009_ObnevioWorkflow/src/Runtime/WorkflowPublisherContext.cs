using Obnevio.Connection;
using System;
using System.Collections.Generic;
using System.Globalization;

using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using System.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using System.IO;
using System.Data.SqlClient;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Common;
using System.ServiceModel;
using System.Workflow.Runtime.Hosting;
using System.Data.Common;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Publisher for workflows and templates.
    /// </summary>
    public class WorkflowPublisherContext : IDisposable
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public WorkflowPublisherContext()
        {
            // Options and publisher data are created in both constructors, so they are never null
            // on a new context.
            this.WorkflowOptions = new Dictionary<WorkflowServerOptionType, object>();
            this.PublisherData = new WorkflowPublisherData();
        }

        /// <summary>
        /// Create a context from inputs.
        /// </summary>
        /// <param name="source">Source data.</param>
        /// <param name="isFile">Specifies whether the source is a file or stream.</param>
        /// <param name="culture">Culture info of the data.</param>
        /// <param name="isNew">Specifies whether or not the data is a new workflow.</param>
        /// <param name="isTemplate">Specifies whether or not this data is a template.</param>
        public WorkflowPublisherContext(string source, bool isFile, CultureInfo culture, bool isNew, bool isTemplate)
        {
            this.Source = source;
            this.SourceIsFile = isFile;
            this.CultureInfo = culture;
            this.IsNewWorkflow = isNew;
            this.IsTemplate = isTemplate;
            this.WorkflowOptions = new Dictionary<WorkflowServerOptionType, object>();
            this.PublisherData = new WorkflowPublisherData();
        }

        /// <summary>
        /// A publish of a designer source file, as the server's publishing calls give it; every
        /// published workflow is listed, so displayWorkflow changes nothing here.
        /// </summary>
        public WorkflowPublisherContext(string source, bool displayWorkflow, CultureInfo culture, bool generateNewWorkflow)
            : this(source, true, culture, generateNewWorkflow, false)
        {
        }

        #region Public Resources

        public ConnectionProfile BusinessProcessProfile { get; set; }

        public Dictionary<WorkflowServerOptionType, object> WorkflowOptions { get; set; }

        public Obnevio.Workflow.ComponentModel.Parser.WfxParser Parser { get; set; }

        public Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessOptions BusinessProcessOptions { get; set; }

        /// <summary>
        /// Gets or sets the source of the workflow's code (content or filepath).
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets whether the source is a file path or content.
        /// </summary>
        public bool SourceIsFile { get; set; }

        /// <summary>
        /// Gets or sets the culture info to use when compiling.
        /// </summary>
        public CultureInfo CultureInfo { get; set; }

        /// <summary>
        /// Gets or sets whether the published item is a template.
        /// </summary>
        public bool IsTemplate { get; set; }

        /// <summary>
        /// Gets or sets whether this is a new workflow that is being published ( no version parameter has been provided ).
        /// </summary>
        public bool IsNewWorkflow { get; set; }

        public DbConnection Connection
        {
            get; set;
        }

        public DbTransaction Transaction
        {
            get; set;
        }

        public int WorkflowId { get; set; }

        public int WorkflowVersion { get; set; }

        public string AssemblyVersion { get; set; }

        public string WorkflowKey { get; set; }

        public string RootProxyType { get; set; }

        public WcfOperationContext OperationContext { get; set; }

        /// <summary>
        /// Gets or sets the workflow publisher data.
        /// </summary>
        public WorkflowPublisherData PublisherData { get; set; }

        #endregion

        #region IDisposable pattern
        /// <summary>
        /// Disposes the connection/transaction and deletes the source file, if any.
        /// </summary>
        public void Dispose()
        {
            // Disposes the transaction before its connection, and nulls both so a repeated Dispose
            // skips them.
            if (Transaction != null)
            {
                Transaction.Dispose();
                Transaction = null;
            }
            if (Connection != null)
            {
               Connection.Dispose();
                Connection = null;
            }
            // When the source is a file path, Dispose deletes that file, so the context owns it.
            // Delete failures are ignored, so Dispose never throws for this step.
            if (this.SourceIsFile)
            {
                try
                {
                    File.Delete(this.Source);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Commit the associated transaction.
        /// </summary>
        public void Commit()
        {
            // With no transaction Commit does nothing, so a context without a database connection
            // can still be committed.
            if (Transaction != null)
            {
                Transaction.Commit();
            }
        }

        /// <summary>
        /// Rollback the associated transaction.
        /// </summary>
        public void Rollback()
        {
            if (Transaction != null)
            {
                Transaction.Rollback();
            }
        }

        #endregion
    }
}
