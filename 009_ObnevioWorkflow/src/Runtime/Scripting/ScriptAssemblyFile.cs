using Obnevio.ComponentModel;
using System;
using System.IO;

namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>
    /// Descriptor for a newly compiled script assembly
    /// </summary>
	public class ScriptAssemblyFile
	{
		///<summary>The script assembly location</summary>
		public FileInfo Location { get; set; }
		///<summary>Workflow definition ID of the script instance that was just compiled</summary>
		public int WorkflowId { get; set; }
		///<summary>Workflow instance id when a new script is compiled.</summary>
		public Guid InstanceId { get; set; }
		///<summary>Language of the script that was just compiled</summary>
		public ScriptLanguage Language { get; set; }
		///<summary>Workflow definition version</summary>
		public int Version { get; set; }
	}
}
