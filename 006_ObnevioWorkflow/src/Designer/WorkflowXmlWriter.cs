using System.IO;
using System.Text;
using Obnevio.Serialization;
using Obnevio.Workflow.Designer.UI;

namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// Writes a workflow file into a stream that stays open for its reader (the upload of a publish), recording the
    /// file's path and what the workflow is written for.
    /// </summary>
    public class WorkflowXmlWriter : LfXmlTextWriter
    {
        public WorkflowXmlWriter(Stream stream, string filePath, SaveType saveType)
            : base(new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
        {
            this.FilePath = filePath;
            this.SaveType = saveType;
        }

        public string FilePath { get; private set; }

        public SaveType SaveType { get; private set; }
    }
}
