using System;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // The server keeps the subscribers registered with it and the repository connections they watch.
    public class SubscriberRegistrationTests
    {
        [Fact]
        public void SubscriberIsRegisteredOnceLinkedAndRemovedWithItsLinks()
        {
            var system = new ObnevioManagementSystem();
            string name = "Subscriber-" + Guid.NewGuid().ToString("N");
            int connection = new Random().Next(100000, int.MaxValue);

            Assert.True(system.AddRegisteredSubscriber(name));
            Assert.False(system.AddRegisteredSubscriber(name));
            Assert.Equal(name, system.GetRegisteredSubscriber(name.ToUpperInvariant()).Single().Name);

            system.LinkSubscriberToRepository(name, connection);
            system.LinkSubscriberToRepository(name, connection + 1);
            system.DeleteSubscriberLink(new ObnevioSubscriberLinkData { Name = name, ConnectionId = connection + 1 });
            Assert.Equal(new[] { name }, system.GetSubscriberLinks(connection).Select(l => l.Name));
            Assert.Empty(system.GetSubscriberLinks(connection + 1));
            Assert.Empty(system.GetMonitoredRepository(connection + 1));
            Assert.Contains(system.GetAllSubscriberLinks(), l => l.Name == name && l.ConnectionId == connection);

            system.DeleteRegisteredSubscriber(name);
            Assert.Empty(system.GetSubscriberLinks(connection));
            Assert.Empty(system.GetRegisteredSubscriber(name));
            Assert.True(system.AddRegisteredSubscriber(name));
            system.DeleteRegisteredSubscriber(name);
        }
    }
}
