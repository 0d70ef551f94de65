namespace Obnevio.Workflow
{
  /// <summary>
  /// Represents a process that can be executed and retried
  /// </summary>
  internal interface IProcess
  {
    /// <summary>
    /// Set by the process to request another run after Execute.
    /// </summary>
    bool ShouldRetry { get; set; }

    void Execute(string optionsBinaryFile);
  }
}
