using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.ImportEDoc
{
    public enum ImportEdocConflictResolution
    {
        /// <summary>
        /// The values 1 to 3 must keep matching the import API they are passed to.
        /// </summary>
        [SRDisplayName("ImportEdocConflictResolution_OverrideNoWarning")]
        OverrideAndDontWarn = 1,    // matches enum from LFRA import edoc API
        [SRDisplayName("ImportEdocConflictResolution_OverrideandWarn")]
        OverrideAndWarn = 2,        // matches enum from LFRA import edoc API
        [SRDisplayName("ImportEdocConflictResolution_DoNotOverride")]
        DoNotOverride = 3           // matches enum from LFRA import edoc API
    }
}
