using System;
using System.Data.Common;
using Obnevio.Project.Data;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    [Flags]
    public enum WorkflowDataSourceInfoFlags
    {
        None = 0,
        /// <summary>The connection string names no host: the source is known by its provider alone.</summary>
        IsProvider = 1
    }

    /// <summary>How the workflow server reaches a data source (provider and connection string), as the designer describes it.</summary>
    public class WorkflowDataSourceInfo
    {
        public WorkflowDataSourceInfo(SourceInformation source)
        {
            this.Source = source ?? new SourceInformation();
            this.Connection = new DbConnectionStringBuilder();
            if (!string.IsNullOrEmpty(this.Source.ConnectionString))
                this.Connection.ConnectionString = this.Source.ConnectionString;
        }

        public SourceInformation Source { get; private set; }

        /// <summary>The connection string's keys and values.</summary>
        public DbConnectionStringBuilder Connection { get; private set; }

        /// <summary>The value of the first of the connection string keys that it holds, or null.</summary>
        public string GetValue(params string[] keys)
        {
            object value;
            foreach (string key in keys)
                if (this.Connection.TryGetValue(key, out value) && !string.IsNullOrEmpty(Convert.ToString(value)))
                    return Convert.ToString(value);
            return null;
        }

        public bool HasFlag(WorkflowDataSourceInfoFlags flag)
        {
            WorkflowDataSourceInfoFlags flags = GetValue("Host", "Server", "Data Source") == null ? WorkflowDataSourceInfoFlags.IsProvider : WorkflowDataSourceInfoFlags.None;
            return (flags & flag) == flag;
        }
    }

    public partial class WorkflowDataSource
    {
        /// <summary>How the workflow server reaches the source; empty while the designer is not connected or the server has no source of this name.</summary>
        public WorkflowDataSourceInfo Info
        {
            get
            {
                Obnevio.Workflow.Objects.DataSource source = WorkflowApplication.Default.IsConnected ? Obnevio.Workflow.Actions.ActivityActions.GetDataSource(this.Name, true) : null;
                return new WorkflowDataSourceInfo(source == null ? null : source.Source);
            }
        }
    }
}

namespace Obnevio.Workflow.ComponentModel.AttachedProperties.Design
{
    /// <summary>The summary lines of a data source: its provider, its host (the provider when it names no host) and whom it signs in as.</summary>
    public class WorkflowDataSourceInfoSummaryProvider
    {
        private readonly WorkflowDataSourceInfo info;

        public WorkflowDataSourceInfoSummaryProvider(WorkflowDataSourceInfo info)
        {
            this.info = info;
        }

        public string Source
        {
            get { return info.Source.Provider; }
        }

        public string Host
        {
            get { return info.HasFlag(WorkflowDataSourceInfoFlags.IsProvider) ? info.Source.Provider : info.GetValue("Host", "Server", "Data Source"); }
        }

        public string Authentication
        {
            get { return info.GetValue("User ID", "Username", "User Name", "UID") ?? (info.GetValue("Integrated Security", "Trusted_Connection") != null ? "Integrated Security" : null); }
        }
    }
}
