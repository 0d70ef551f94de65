/*
 * Drives the workflow server's management endpoint end to end: each test builds a WCF subsystem,
 * creates its "wcfOperations" part, runs a Server on it, opens a management host on a localhost
 * port and talks to it through a connected WorkflowConnection. Commands go through ExecuteCommand,
 * and downloads go through Transfer or TransferItems with an ItemData naming the item kind and its
 * parameters. Each test closes its host in a finally block. Rows a test puts in the database
 * beforehand, a subscriber condition or a persisted state, are removed in that same finally block.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Text;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's security through the management API, for an account of this machine: its rights set (by the server's
    // own account, as a call from this machine runs) and read back by its SID, in string and in binary form; a download
    // asked for a user without the right to view workflows holds none of theirs, and one asked for a workflow holds
    // nothing of another's.
    public class SecurityInformationTests
    {
        [Fact]
        public void AnAccountOfThisMachineGetsRightsAndTheyAreReadBack()
        {
            // The account's SID is the key its rights are stored under and the key they are read
            // back by.
            SecurityIdentifier sid = IdentityHelper.AccountSid("daemon");
            var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
            // The subsystem's operations are created before the server is started on it.
            wcf.Create("wcfOperations");
            using (new Server(wcf))
            {
                var registration = new WorkflowServerRegistration("localhost:19303");
                // Each test opens its host on a port of its own (19303, 19306, 19307), so the
                // tests' hosts never share an endpoint.
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Security test"))
                    {
                        connection.Connect();
                        // Two flags combined: the read-back value must equal exactly this
                        // combination, so a dropped or an extra flag fails the test.
                        var rights = WorkflowServerPermissionTypes.UseClient | WorkflowServerPermissionTypes.ManageItems;
                        var set = new OperationCommand(KnownOperation.SetSecurityInformationOperation);
                        // The name is set here so it can be checked when the user is read back.
                        set.SetParameter("Value", new WorkflowUserInformation(sid, new WorkflowPermission { Permissions = rights }) { Name = "daemon" });
                        Assert.True(connection.ExecuteCommand(set).Executed);

                        var byString = new ItemData(KnownTransfer.WorkflowUser);
                        // The SID in its string form, the same identity that is given in binary
                        // form further on.
                        byString.SetParameter("Id", sid.Value);
                        WorkflowUserInformation read = Assert.Single(connection.TransferItems<WorkflowUserInformation>(byString));
                        Assert.Equal("daemon", read.Name);
                        Assert.Equal(rights, read.Permission.Permissions);

                        var binary = new byte[sid.BinaryLength];
                        // GetBinaryForm fills the array sized by BinaryLength from offset 0, so
                        // the whole SID is sent as the id.
                        sid.GetBinaryForm(binary, 0);
                        var byBinary = new ItemData(KnownTransfer.WorkflowUser);
                        byBinary.SetParameter("Id", binary);
                        Assert.Equal(rights, Assert.Single(connection.TransferItems<WorkflowUserInformation>(byBinary)).Permission.Permissions);
                    }
                }
                finally
                {
                    host.Close();
                }
            }
        }

        // A wait condition asked for by its id: the server's own account gets its condition, a user who may not view its workflow does not.
        [Fact]
        public void AConditionIsDownloadedOnlyForWhoMayViewItsWorkflow()
        {
            // The text is compared with the UTF-8 decoded download, so it must come back character
            // for character.
            const string condition = "<Composite Conjunction=\"true\" Negated=\"false\"><Condition Operator=\"StartsWith\" Value=\"Pen\" Type=\"Name\" /></Composite>";
            long conditionId;
            // The helper writes the condition row and returns its id, which the finally block uses
            // to remove it.
            using (var helper = new SubscriberConditionHelper())
                conditionId = helper.Create(Guid.NewGuid(), 1, Guid.NewGuid(), condition, "Arrived", 5, SubscriberConditionType.Normal);
            var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
            wcf.Create("wcfOperations");
            using (new Server(wcf))
            {
                var registration = new WorkflowServerRegistration("localhost:19306");
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Security test"))
                    {
                        connection.Connect();
                        var data = new ItemData(KnownTransfer.SubscriberCondition);
                        data.SetParameter("Id", conditionId);
                        Assert.Equal(condition, Encoding.UTF8.GetString(connection.Transfer(data).Content));
                        // The same ItemData is sent again with only the delegated user added, so
                        // the refusal comes from that user alone; it surfaces as an exception
                        // whose message says the item has not been found.
                        data.SetParameter("DelegatedUser", "nobody");
                        Assert.Contains("has not been found", Assert.ThrowsAny<Exception>(() => connection.Transfer(data)).Message);
                    }
                }
                finally
                {
                    host.Close();
                    using (var helper = new SubscriberConditionHelper())
                        helper.Remove(conditionId);
                }
            }
        }

        // A persisted instance's state asked for with its own workflow is downloaded; asked for with another workflow, it is not.
        [Fact]
        public void AnInstanceStateIsDownloadedOnlyWithItsOwnWorkflow()
        {
            var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
            wcf.Create("wcfOperations");
            using (Server server = new Server(wcf))
            {
                // Tick-suffixed names keep the two workflows distinct from each other and from
                // those of earlier runs.
                int viewed = server.Publish("Viewed" + DateTime.UtcNow.Ticks, FlakyModule.Workflow(0, 0));
                int other = server.Publish("Other" + DateTime.UtcNow.Ticks, FlakyModule.Workflow(0, 0));
                var state = new PersistWorkItem { InstanceId = Guid.NewGuid(), SerializedActivity = new byte[] { 1, 2, 3 }, Unlocked = true, ActivityVersion = "Version=1.0.1" };
                // The state is stored under the "other" workflow only, so only that id should
                // release it.
                new PersistenceDBHelper(true).InsertInstanceState(state, other);
                var registration = new WorkflowServerRegistration("localhost:19307");
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Security test"))
                    {
                        connection.Connect();
                        var data = new ItemData(KnownTransfer.PersistedInstanceData);
                        data.SetParameter("Value", state.InstanceId.ToString());
                        data.SetParameter("WorkflowId", other);
                        Assert.NotEmpty(connection.Transfer(data).Content);
                        data.SetParameter("WorkflowId", viewed);
                        // With the wrong workflow the download succeeds but its content is empty;
                        // no error is raised.
                        Assert.Empty(connection.Transfer(data).Content);
                    }
                }
                finally
                {
                    host.Close();
                    // Saved as completed, the instance's state is deleted.
                    state.Status = 1;
                    // The same InstanceId and workflow as the first insert, so it is the row made
                    // for this test that goes.
                    new PersistenceDBHelper(true).InsertInstanceState(state, other);
                }
            }
        }
    }
}
