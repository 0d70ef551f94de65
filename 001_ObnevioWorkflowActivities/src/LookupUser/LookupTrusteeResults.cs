using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.LookupUser.Runtime;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// The trustees a lookup found, kept on the activity for its output properties: copied from the
    /// task's result.
    /// </summary>
    [Serializable]
    public class LookupTrusteeResults
    {
        public static readonly DependencyProperty LookupTrusteeResultsProperty = DependencyProperty.Register("Result", typeof(LookupTrusteeResults), typeof(LookupTrusteeResults));

        public LookupTrusteeResults(LookupTrusteeTaskResult result)
        {
            FirstUser = result.FirstUser;
            RoundRobinUser = result.RoundRobinUser;
            ResultFile = result.ResultFile;
            ResultCount = result.ResultCount;
        }

        public LookupTrustee FirstUser { get; private set; }

        public LookupTrustee RoundRobinUser { get; private set; }

        public string ResultFile { get; private set; }

        public int ResultCount { get; private set; }
    }
}
