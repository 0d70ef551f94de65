/*
 * Tests of the workflow publisher: each publish builds a WorkflowPublisherContext from designer
 * source, creates a publisher over it, and then calls ValidateWfx, BeginPublishingActions,
 * FinishPublishingActions and the context's Commit in that order. Only after Commit does the test
 * read the workflow id and version from the context. The test publishes one name twice, with a
 * workflow_code row inserted in between, and expects the same id with versions 1 and 2.
 */
using System;
using Npgsql;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // A published designer source becomes version 1 of a workflow of its name; publishing the same name again gives the
    // next version of that workflow; a source that is no workflow is refused.
    public class PublisherTests
    {
        [Fact]
        public void RepublishingANameGivesTheNextVersionOfTheSameWorkflow()
        {
            // A GUID in the name makes every run publish a workflow the database has not seen, so
            // the first publish gives version 1.
            string name = "Publish test " + Guid.NewGuid().ToString("N");
            string wfx = "<SequentialWorkflowActivityProxy><Name>" + name + "</Name><Description>Orders</Description></SequentialWorkflowActivityProxy>";

            int first = Publish(wfx, out int firstVersion);
            // Between the two publishes the test writes a version-1 workflow_code row for the new
            // workflow id straight into the database; the second publish is then expected to give
            // version 2.
            using (var connection = new NpgsqlConnection(DbHelper.ConnectionString))
            using (var command = new NpgsqlCommand("insert into workflow_code (workflow_id, version, last_update) values (@id, 1, now())", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("id", first);
                command.ExecuteNonQuery();
            }
            int second = Publish(wfx, out int secondVersion);

            Assert.Equal(1, firstVersion);
            Assert.Equal(first, second);
            Assert.Equal(2, secondVersion);
            Assert.Contains(name, WorkflowDbHelper.Instance.RetrievePastWorkflowNames(false));
            // A source whose root is "<Canvas/>" rather than a workflow is expected to make
            // ValidateWfx throw.
            Assert.ThrowsAny<Exception>(() => DefaultWorkflowPublisher.CreatePublisher(new WorkflowPublisherContext("<Canvas/>", false, null, true, false)).ValidateWfx());
        }

        private static int Publish(string wfx, out int version)
        {
            using (var context = new WorkflowPublisherContext(wfx, false, null, true, false))
            using (var publisher = DefaultWorkflowPublisher.CreatePublisher(context))
            {
                publisher.ValidateWfx();
                publisher.BeginPublishingActions();
                publisher.FinishPublishingActions();
                context.Commit();
                // Id and version are read after Commit and before the context and publisher are
                // disposed at the end of the using blocks.
                version = context.WorkflowVersion;
                return context.WorkflowId;
            }
        }
    }
}
