namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>
    /// How scripts share application domains (the server option ScriptingDomainLevel, default 1).
    /// </summary>
    public enum ScriptIsolationLevel
    {
        /// <summary>All scripts run in one shared domain.</summary>
        MatchingRevisionsSharedVersion = 1,
        /// <summary>One domain per workflow, version and language.</summary>
        MatchingRevisionsIndependantVersion = 2,
        /// <summary>A domain of its own for every script instance.</summary>
        AllScriptsIndividually = 3,
    }
}
