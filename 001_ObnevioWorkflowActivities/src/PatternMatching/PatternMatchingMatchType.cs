/*
 * Pattern match modes, each with a display-name key: FirstMatch 0, the default, AllMatches 1,
 * AllMatchesMV 2.
 */
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.PatternMatching
{
    public enum PatternMatchingMatchType
    {
        [SRDisplayName("PatternMatching_OneMatch")]
        FirstMatch,
        [SRDisplayName("PatternMatching_AllMatches")]
        AllMatches,
        [SRDisplayName("PatternMatching_AllMatchesMV")]
        AllMatchesMV,
    }
}
