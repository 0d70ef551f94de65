namespace Obnevio.Workflow.Activities.Data
{
  using System; using System.Workflow.ComponentModel; using System.Workflow.ComponentModel.Compiler; using System.Workflow.ComponentModel.Serialization; using System.Workflow.ComponentModel.Design; using System.Drawing; using System.Drawing.Design; using System.Workflow.Runtime; using System.Workflow.Runtime.Hosting; using Obnevio.Workflow.ComponentModel; using Obnevio.Workflow; using Obnevio.Workflow.ComponentModel.IO; using Obnevio.Workflow.ComponentModel.Data; using System.Drawing.Drawing2D; using Obnevio.Workflow.ComponentModel.AttachedProperties; using Obnevio.Project; using Obnevio.Workflow.Activities.Data.Runtime; using System.Xml; using System.Xml.XPath; using System.Runtime.Serialization; using System.IO; using Obnevio.Serialization; using Obnevio.Project.Data; using System.Xml.Serialization; using Obnevio.ComponentModel;
  /// <summary>
  /// Represents the settings that will be used to query a data source from certain activities
  /// </summary>
  [PrimitiveSerializable]
  [Serializable]
  public class DataSourceData
  {
    /// <summary>
    /// The name is cached so a data source deleted from the database can still be found by name.
    /// </summary>
    private string dataSourceName;
    /// <summary>
    /// The id is kept as a string; GetSourceInformation parses it as an integer with invariant
    /// culture, falling back to -1.
    /// </summary>
    private string dataSourceId;
    /// <summary>
    /// The query type decides how DataActivity builds the command and whether result tokens are
    /// read.
    /// </summary>
    private DataQueryType queryType;

    public DataSourceData()
    {
    }

    public DataSourceData(string dataSourceName, string dataSourceId, DataQueryType queryType)
    {
      this.dataSourceName = dataSourceName;
      this.dataSourceId = dataSourceId;
      this.queryType = queryType;
    }

    /// <summary>
    /// Gets or sets data source name
    /// </summary>
    public string DataSourceName
    {
      get { return this.dataSourceName; }
      set { this.dataSourceName = value; }
    }

    /// <summary>
    /// Gets or sets data source id
    /// </summary>
    public string DataSourceId
    {
      get { return this.dataSourceId; }
      set { this.dataSourceId = value; }
    }

    /// <summary>
    /// Gets or sets query type
    /// </summary>
    public DataQueryType QueryType
    {
      get { return this.queryType; }
      set { this.queryType = value; }
    }
  }
}
