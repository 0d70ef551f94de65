using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The subscriber traces its events to the server's tracing service; the server keeps, per subscriber and
    // repository, the last event it was told of, and the subscriber's own stats win over it.
    public class SubscriberTracingTests
    {
        [Fact]
        public void TracedEventsRaiseTheLastEventNumberAndReportedStatsWin()
        {
            var system = new SubscriberSystem();
            var service = new SubscriberTracingService { SubscriberSystem = system };
            Assert.Equal(-1, system.GetLastEventNumber("Subscriber1", "Repo"));

            service.Trace("Subscriber1", "Repo", NotificationTraceType.EventInformation, 12, new EntryEventInformation(5, "Doc", "Repo", "localhost", 12, "Created", "alice"), null);
            service.Trace("Subscriber1", "Repo", NotificationTraceType.EventInformation, 9, new EntryEventInformation(6, "Doc2", "Repo", "localhost", 9, "Created", "alice"), null);
            Assert.Equal(12, system.GetLastEventNumber("Subscriber1", "Repo"));
            Assert.Equal(-1, system.GetLastEventNumber("Subscriber1", "Other"));

            system.SetUsageData(new SubscriberStatData
            {
                SubscriberName = "Subscriber1",
                NotificationStats = new Dictionary<string, NotificationStatData> { { "Repo", new NotificationStatData { LastEventProcessed = 20 } } },
            });
            Assert.Equal(20, system.GetLastEventNumber("Subscriber1", "Repo"));
        }
    }
}
