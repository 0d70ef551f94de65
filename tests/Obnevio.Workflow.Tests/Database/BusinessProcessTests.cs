/*
 * Tests that run BusinessProcessDBHelper against the workflow database: each one creates a
 * business process instance keyed by the current UTC ticks, then opens and closes steps inside
 * BusinessProcessTransaction objects and reads the rows back. WithInstance registers the server
 * cache and initializes the type kernel before it builds the helper, so the first two tests use it
 * for setup. The third test instead starts a Runtime.Server over a WCF subsystem and reads the
 * same rows through a WorkflowConnection. Every transaction is disposed by a using block, and the
 * tests expect only the committed ones to leave rows behind.
 */
using System;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime.Caching;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // A business process step is opened with its participant in one transaction, closed in another, and read back.
    public class BusinessProcessTests
    {
        [Fact]
        public void StepIsOpenedAndClosedWithItsParticipant()
        {
            // Ticks change with every run, so each run gets its own instance id in a database that
            // keeps rows from earlier runs.
            long instanceId = DateTime.UtcNow.Ticks;
            BusinessProcessDBHelper helper = WithInstance(instanceId, "Order 17");
            int roleId = helper.InsertBusinessProcessRole(7, "Approver", 0);
            // The SID suffix is the instance id modulo 100000: ticks ending in 12345 give
            // "S-1-5-21-1-2-3-12345", so the trustee's SID varies from run to run.
            int trusteeId = helper.InsertBusinessProcessTrustee("S-1-5-21-1-2-3-" + (instanceId % 100000), "alice", "Alice", "alice@example.com", false);

            long stepId;
            // The step id is read from the transaction before Commit, so it exists as soon as the
            // creation transaction starts; the later update transaction is opened with it.
            using (BusinessProcessTransaction tx = helper.StartTransactionForStepCreation(instanceId, "Approve", "approve-report", null, "Check the order", null, 0))
            {
                stepId = tx.StepId;
                // The participant goes into the same transaction as its step, so both are kept or
                // dropped together.
                helper.InsertBusinessProcessParticipant(tx, roleId, trusteeId, null, 0);
                tx.Commit();
            }
            using (BusinessProcessTransaction tx = helper.StartTransactionForStepUpdate(stepId))
            {
                helper.CloseBusinessProcessStep(tx, tx.TimeStampUTC, TimeSpan.FromMinutes(3), 1, "Approved", null);
                // Participants are closed in the same transaction as the step; the test later
                // checks that the participant's EndTime is set.
                helper.CloseBusinessProcessStepParticipants(tx);
                tx.Commit();
            }

            Assert.Equal("Order 17", helper.GetInstance(instanceId, true).InstanceName);
            // Single fails unless exactly one step was kept for the instance.
            var step = helper.GetInstanceSteps(instanceId, true).Single();
            Assert.Equal(stepId, step.Id);
            Assert.Equal("Check the order", step.Instructions);
            Assert.Equal(180000L, step.Duration);
            Assert.Equal("Approved", step.Resolution);
            Assert.NotNull(step.EndDate);
            var participant = helper.GetInstanceParticipants(instanceId, true).Single();
            Assert.NotNull(participant.EndTime);
            Assert.Equal("alice", participant.TrusteeData.AccountName);
            Assert.Equal("Approver", participant.RoleData.RoleName);
        }

        // A step created for a reporting id not yet in the statistics cache, its transaction not committed, is not kept.
        [Fact]
        public void StepOfANewReportingIdIsNotKeptWithoutCommit()
        {
            long instanceId = DateTime.UtcNow.Ticks;
            BusinessProcessDBHelper helper = WithInstance(instanceId, "Order 19");
            // The using body is empty, so the transaction is disposed without Commit; adding the
            // instance id to the reporting id makes it new on every run.
            using (BusinessProcessTransaction tx = helper.StartTransactionForStepCreation(instanceId, "Check", "check-" + instanceId, null, "Check the order", null, 0))
            {
            }
            Assert.Empty(helper.GetInstanceSteps(instanceId, true));
        }

        // A client downloads an instance's steps and participants from the workflow server.
        [Fact]
        public void StepsAndParticipantsAreDownloadedFromTheServer()
        {
            // The WCF subsystem is created for "wcfOperations" before the server is built on it.
            var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
            wcf.Create("wcfOperations");
            using (new Runtime.Server(wcf))
            {
                var helper = new BusinessProcessDBHelper();
                long instanceId = DateTime.UtcNow.Ticks;
                // The instance is inserted through a step-update transaction opened with step id
                // 0, as WithInstance does.
                using (BusinessProcessTransaction tx = helper.StartTransactionForStepUpdate(0))
                {
                    helper.InsertBusinessProcessInstance(tx, instanceId, "Order 18", "Open", 7, 0, null, TimeSpan.Zero);
                    tx.Commit();
                }
                int roleId = helper.InsertBusinessProcessRole(7, "Reviewer", 0);
                int trusteeId = helper.InsertBusinessProcessTrustee("S-1-5-21-1-2-4-" + (instanceId % 100000), "bob", "Bob", "bob@example.com", false);
                using (BusinessProcessTransaction tx = helper.StartTransactionForStepCreation(instanceId, "Review", "review-report", null, "Read the order", null, 0))
                {
                    helper.InsertBusinessProcessParticipant(tx, roleId, trusteeId, null, 0);
                    tx.Commit();
                }

                // The host and the client connection share this registration, so the client
                // reaches the host opened on localhost:19502.
                var registration = new WorkflowServerRegistration("localhost:19502");
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Process test"))
                    {
                        connection.Connect();
                        var steps = new ItemData(KnownTransfer.BusinessProcessInstanceSteps);
                        steps.SetParameter("SearchId", instanceId);
                        // Assert.Single fails unless the server returns exactly one step for the
                        // SearchId given.
                        Assert.Equal("Read the order", Assert.Single(connection.TransferItems<BusinessProcessStepData>(steps)).Instructions);
                        var participants = new ItemData(KnownTransfer.BusinessProcessInstanceParticipants);
                        participants.SetParameter("SearchId", instanceId);
                        Assert.Equal("bob", Assert.Single(connection.TransferItems<BusinessProcessParticipantData>(participants)).TrusteeData.AccountName);
                    }
                }
                finally
                {
                    // The host is closed in finally, so a failed assertion still releases the
                    // endpoint before the server is disposed.
                    host.Close();
                }
            }
        }

        // The database helper as the server sets it up, with a new business process instance of the given name.
        private static BusinessProcessDBHelper WithInstance(long instanceId, string name)
        {
            // PrimaryServerCache is registered as the IServerCache singleton before the kernel is
            // initialized, so whatever the initializer builds gets this cache.
            TypeKernel.DefaultKernel.RegisterSingleton<IServerCache, PrimaryServerCache>();
            RuntimeTypeKernelInitializer.InitializeKernel(TypeKernel.DefaultKernel);
            var helper = new BusinessProcessDBHelper();
            using (BusinessProcessTransaction tx = helper.StartTransactionForStepUpdate(0))
            {
                helper.InsertBusinessProcessInstance(tx, instanceId, name, "Open", 7, 0, null, TimeSpan.Zero);
                tx.Commit();
            }
            return helper;
        }
    }
}
