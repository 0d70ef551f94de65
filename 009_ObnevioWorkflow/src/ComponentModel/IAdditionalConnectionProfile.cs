using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>An activity with a second connection profile (besides its own ProfileId), which shared connection tooling treats as another repository.</summary>
    public interface IAdditionalConnectionProfile
    {
        Guid ProfileId { get; set; }
    }
}
