namespace Obnevio.Workflow.Objects.Options
{
    /// <summary>The settings of a web service of the server, as the server's test operations take them.</summary>
    public class WebServiceOptions
    {
        /// <summary>The WebServiceProperties XML the server keeps for the service.</summary>
        public string Value { get; set; }
    }
}
