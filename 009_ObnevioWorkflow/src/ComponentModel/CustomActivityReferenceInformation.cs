namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A custom activity assembly registered with the server: its name and the file's path there.</summary>
    public class CustomActivityReferenceInformation
    {
        public string AssemblyName { get; set; }

        public string AssemblyPath { get; set; }
    }
}
