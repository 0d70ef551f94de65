using System;

namespace Obnevio.Workflow.Activities.UI
{
    /// <summary>A subject drawn over an image (a PDF field's box), known by a name unique among the subjects.</summary>
    internal interface IImageSubjectIndentifier : IDisposable
    {
        string GetSubjectName();
    }
}
