/*
 * Test that registers an instance queue through InstanceQueueSystem, reads it back by instance id
 * with its name, activity and flags, and deletes it with the token returned at registration. The
 * token links the two ends: its QueueId has to match the stored row, and the token collection is
 * the only thing passed for deletion.
 */
using System;
using System.Linq;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // An instance that waits for a message from outside keeps its queue in the workflow database until the instance ends.
    public class InstanceQueueTests
    {
        [Fact]
        public void QueueIsRegisteredAndRemovedWithItsInstance()
        {
            var system = new InstanceQueueSystem();
            Guid instance = Guid.NewGuid(), queue = Guid.NewGuid();
            InstanceQueueToken token = system.RegisterInstanceQueue(7, instance, queue, "Invoke1", "InvokeWorkflowCallback", "group",
                null, ActivityQueueServiceFlags.RemoveEntryWhenInstanceCompleted);

            InstanceQueueData stored = system.GetInstanceQueues(instance, true).Single();
            Assert.Equal(token.QueueId, stored.QueueId);
            Assert.Equal(queue, stored.QueueName);
            Assert.Equal("Invoke1", stored.ActivityName);
            // Flags are stored as an int, so the enum value is cast before comparing.
            Assert.Equal((int)ActivityQueueServiceFlags.RemoveEntryWhenInstanceCompleted, stored.QueueFlags);

            system.DeleteInstanceQueues(new InstanceQueueTokenCollection { token });
            Assert.Empty(system.GetInstanceQueues(instance, true));
        }
    }
}
