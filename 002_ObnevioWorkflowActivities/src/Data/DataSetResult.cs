/*
 * Holds the path of a data query's result file, flagged as activity data and a regular file,
 * together with a result count that can only be set when the object is constructed.
 */
namespace Obnevio.Workflow.Activities.Data
{
  using System; using System.Workflow.ComponentModel; using System.Workflow.ComponentModel.Compiler; using System.Workflow.ComponentModel.Serialization; using System.Workflow.ComponentModel.Design; using System.Drawing; using System.Drawing.Design; using System.Workflow.Runtime; using System.Workflow.Runtime.Hosting; using Obnevio.Workflow.ComponentModel; using Obnevio.Workflow; using Obnevio.Workflow.ComponentModel.IO; using Obnevio.Workflow.ComponentModel.Data; using System.Drawing.Drawing2D; using Obnevio.Workflow.ComponentModel.AttachedProperties; using Obnevio.Project; using Obnevio.Workflow.Activities.Data.Runtime; using System.Xml; using System.Xml.XPath; using System.Runtime.Serialization; using System.IO; using Obnevio.Serialization; using Obnevio.Project.Data; using System.Xml.Serialization; using Obnevio.ComponentModel; using Obnevio.Workflow.Activities.Common;
  /// <summary>
  /// Represents the results from the execution of the executed query
  /// </summary>
  [PrimitiveSerializable]
  [Serializable]
  public class DataSetResult : WorkflowFileData
  {
    private int resultCount;

    /// <summary>
    /// The count stays 0 here, because no setter exists to change it later.
    /// </summary>
    public DataSetResult()
    {
    }

    /// <summary>
    /// DataActivity builds this with the generated result path and a count of 0 before it queues
    /// the query.
    /// </summary>
    public DataSetResult(string path, int count) : base(path, WorkflowFileFlags.ActivityData | WorkflowFileFlags.RegularFile)
    {
      this.resultCount = count;
    }

    public int ResultCount
    {
      get { return this.resultCount; }
    }
  }
}
