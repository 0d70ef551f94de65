namespace Obnevio.Workflow.Objects
{
    /// <summary>An email server of the workflow server, by name.</summary>
    public class EmailServer
    {
        internal EmailServer(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
