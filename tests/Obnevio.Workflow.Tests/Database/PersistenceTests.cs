/*
 * Tests that save an instance's serialized state through PersistenceDBHelper and read it back with
 * the same owner id 7, check the workflow version read from the stored activity version string,
 * and check how an unknown instance id is answered.
 */
using System;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // The runtime keeps an idle instance's state in the workflow database and loads it back for its owner.
    public class PersistenceTests
    {
        [Fact]
        public void InstanceStateIsSavedAndLoadedBack()
        {
            var helper = new PersistenceDBHelper(true);
            var item = new PersistWorkItem
            {
                InstanceId = Guid.NewGuid(),
                SerializedActivity = new byte[] { 1, 2, 3 },
                ActivityVersion = "Workflow0000000007, Version=1.0.12.0",
                Unlocked = true
            };
            helper.InsertInstanceState(item, 7);

            Assert.Equal(new byte[] { 1, 2, 3 }, helper.RetrieveInstanceState(item.InstanceId, 7));
            bool mustUpdate;
            Assert.Equal(12, helper.RetrieveInstanceWorkflowVersion(item.InstanceId, out mustUpdate));
            Assert.False(mustUpdate);
            // An unknown instance gives -1 here, while RetrieveInstanceState throws
            // WorkflowNotPersistedException for one in the next test.
            Assert.Equal(-1, helper.RetrieveInstanceWorkflowVersion(Guid.NewGuid(), out mustUpdate));
        }

        [Fact]
        public void MissingInstanceIsNotPersisted()
        {
            Guid missing = Guid.NewGuid();
            var error = Assert.Throws<WorkflowNotPersistedException>(() => new PersistenceDBHelper(true).RetrieveInstanceState(missing, 7));
            Assert.Equal(missing, error.InstanceId);
        }
    }
}
