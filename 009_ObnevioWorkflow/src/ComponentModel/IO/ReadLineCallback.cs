namespace Obnevio.Workflow.ComponentModel.IO
{
    /// <summary>
    /// Represents the method to be called when reading a line from a file.
    /// </summary>
    /// <param name="lineNumber">The line number.</param>
    /// <param name="line">The line read from the file.</param>
    /// <returns>True to continue reading and processing the file or false to stop the processing.</returns>
    public delegate bool ReadLineCallback(int lineNumber, string line);
}
