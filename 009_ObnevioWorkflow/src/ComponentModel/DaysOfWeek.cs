/*
 * Each day is a separate bit, so days combine with bitwise OR, e.g. Monday|Friday is 34.
 */
using System;

namespace Obnevio.Workflow.ComponentModel
{
    [Flags]
    public enum DaysOfWeek
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
    }
}
