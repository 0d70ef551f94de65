/*
 * Declares one method that records an exception raised by a named activity in a workflow instance.
 */
using System;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel
{
    public interface ISearchTrackingService
    {
        void TrackInstanceError(Guid instanceId, string activityName, Type activityType, Exception exception, ActivityMessageType activityMessageType);
    }
}
