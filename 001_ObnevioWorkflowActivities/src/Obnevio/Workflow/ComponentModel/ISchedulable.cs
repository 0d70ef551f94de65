namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A workflow (or activity) that may be started by a schedule, without a starting entry.</summary>
    public interface ISchedulable
    {
        bool IsSchedulable { get; }
    }
}
