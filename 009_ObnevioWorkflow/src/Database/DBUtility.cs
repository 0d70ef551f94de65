using System;

namespace Obnevio.Workflow.Database
{
    public static class DBUtility
    {
        /// <summary>
        /// A difference of two times as the database's aggregates give it: in days, on either platform.
        /// </summary>
        public static TimeSpan ConvertDateDiffToTimespan(double difference, bool oracle)
        {
            return TimeSpan.FromDays(difference);
        }
    }
}
