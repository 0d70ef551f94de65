using System;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A token value that stands for the text of a workflow file, or of the part between two
    /// character positions (an end below zero: to the end); the text is read when it is shown.
    /// </summary>
    [Serializable]
    public class WFFileToken
    {
        public WFFileToken(string path)
            : this(path, 0, -1)
        {
        }

        public WFFileToken(string path, long startPosition, long endPosition)
        {
            Path = path;
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        public string Path { get; private set; }

        public long StartPosition { get; private set; }

        public long EndPosition { get; private set; }

        public override string ToString()
        {
            string text = WFFile.ReadAllText(Path);
            int start = (int)Math.Min(StartPosition, text.Length);
            int end = EndPosition < 0 ? text.Length : (int)Math.Min(EndPosition, text.Length);
            return text.Substring(start, Math.Max(0, end - start));
        }
    }
}
