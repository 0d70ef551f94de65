using Obnevio.Workflow.Activities.MoveEntry;
using System;

namespace Obnevio.Workflow.Activities.Routing
{
  /// <summary>
  /// Serializable because these options are stored together with the workflow definition.
  /// </summary>
  [Serializable]
  public class RoutingPerformActionOnOptions
  {
    /// <summary>
    /// Gets and/or sets the subject for moving
    /// </summary>
    public MoveActionSubject MoveSubject { get; set; }

    /// <summary>
    /// Gets and/or sets the level for subject
    /// </summary>
    public int SubjectLevel { get; set; }
  }
}
