/*
 * Combinable bit flags describing a missing-notification check: its attempt stage, a retry, and a
 * following create event.
 */
using System;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    [Flags]
    public enum MissingNotificationFlags
    {
        None = 0,
        SecondAttempt = 1,
        FinalAttempt = 2,
        Retry = 4,
        FollowedByCreateEvent = 4096
    }
}
