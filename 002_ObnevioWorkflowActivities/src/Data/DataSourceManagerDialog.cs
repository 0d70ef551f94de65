using System.Linq;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>The workflow server's data sources, by name, to choose one from.</summary>
    public class DataSourceManagerDialog : PropertyManagerDialog
    {
        public DataSourceManagerDialog(WorkflowConnection connection)
            : base(connection.TransferItems<ExternalObjectData>(new ItemData(KnownTransfer.DataSource)).Select(source => source.Name).ToList())
        {
        }

        /// <summary>The name offered for a new data source; the server takes no new data sources from the designer, so none is made under it.</summary>
        public string SuggestedNewDataSourceName { get; set; }

        /// <summary>The name of the data source chosen, or null.</summary>
        public string SelectedDataSource
        {
            get { return this.SelectedItem as string; }
        }
    }
}
