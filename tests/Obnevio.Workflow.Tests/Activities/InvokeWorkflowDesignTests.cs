/*
 * Runs one designed workflow from another, synchronously, inside an isolated server domain. It
 * then reads the tracking database to check which output the child recorded and which parent it
 * names. The child turns its Who input into a Greeting token and returns that token as its Result
 * output. The caller creates a Name token and invokes the child. The child's input gets its value
 * only through the grid of the step's edit control, not on the reference itself. After the caller
 * completes, the test polls the child's tracked parameters until they appear and returns them
 * across the domain boundary.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.InvokeWorkflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // An invoke-workflow step as the designer makes it: the invoked workflow's input argument given a value in the step's
    // edit control (its input grid), the invoke synchronous; caller and child published through the server, the caller
    // started: it starts the child on the current server with the argument and ends once the child's end is sent back to
    // its step; the child's instance records the caller's as its parent.
    public class InvokeWorkflowDesignTests : IClassFixture<UI.EditControlTests.Display>
    {
        /// <summary>
        /// Derives from MarshalByRefObject so that the proxy ManagementHost.InServerDomain returns
        /// can be called across an application domain boundary; only the returned string array
        /// comes back to the fact.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The child's output parameters as tracked, and whether the child's instance names the caller's as its parent.</summary>
            public string[] InvokeAChild()
            {
                using (DesignedRun run = new DesignedRun(19112, new WorkflowConnectionSystem()))
                {
                    CreateTokenActivityProxy greet = new CreateTokenActivityProxy { DisplayName = "Greet" };
                    greet.CreateToken.Add(new CreateTokenInformation("Greeting", new[] { "Hello %(Who)" }, false, Guid.NewGuid()));
                    LfSequentialWorkflowProxy child = run.Design(greet);
                    child.DisplayName = run.Name + "Child";
                    // Who holds no value of its own and Result takes the Greeting token, so when
                    // Who is given Ada the child's Result becomes Hello Ada, the value the fact
                    // expects.
                    child.Parameters = new ParameterCollection(new IWorkflowParameter[]
                    {
                        new WorkflowParameter("Who", new string[0], false, TokenMetaTypes.String, true),
                        new WorkflowParameter("Result", new[] { "%(Greeting)" }, false, TokenMetaTypes.String, false),
                    }, false);
                    // The returned id is used twice: the caller's reference names the child by it,
                    // and the tracking query filters the child's rows by it.
                    int childId = run.Publish(child);

                    CreateTokenActivityProxy name = new CreateTokenActivityProxy { DisplayName = "Name" };
                    name.CreateToken.Add(new CreateTokenInformation("Name", new[] { "Ada" }, false, Guid.NewGuid()));
                    InvokeWorkflowActivityProxy step = new InvokeWorkflowActivityProxy { DisplayName = "Invoke", IsSynchronous = true };
                    LfSequentialWorkflowProxy caller = run.Design(name, step);
                    // The reference's Who starts without a value, and its last argument lists the
                    // name Who; its value is filled in below through the edit control, not here.
                    step.Workflow = new InvokeWorkflowReference { WorkflowId = childId, WorkflowName = child.DisplayName, Parameters = new List<IWorkflowParameter>
                    {
                        new WorkflowParameter("Who", new string[0], false, TokenMetaTypes.String, new[] { "Who" }),
                        new WorkflowParameter("Result", new string[0], false, TokenMetaTypes.String, false),
                    }.AsReadOnly() };
                    // The pane builds the Workflow property's edit control for the selected step,
                    // so it must stay open until the grid cell has been edited.
                    using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
                    {
                        pane.SelectedObject = step;
                        Control control = (Control)pane.GetProperty("Workflow").EditControl;
                        // Walks down to the one input grid: the uxInputContainer control, then its
                        // ParametersControl, then that control's DataGridView; each Single throws
                        // if the layout holds more or fewer than one.
                        DataGridView inputs = control.Controls.Find("uxInputContainer", true).Single().Controls.OfType<Obnevio.Workflow.UI.Parameters.ParametersControl>().Single().Controls.OfType<DataGridView>().Single();
                        // Row 0 is Who, because Who comes first in the reference's list; column 1
                        // is its value, and %(Name) resolves to Ada, which the caller's Name step
                        // creates.
                        inputs.Rows[0].Cells[1].Value = "%(Name)";
                    }

                    // The caller is started on a new document entry, Claim, at the repository's
                    // root.
                    var entry = run.Repository.Create(null, run.Repository.Root, "Claim", Obnevio.RepositoryServer.EntryKind.Document, false);
                    // The completion's instance id is the value the child's parent_instance_id
                    // must equal.
                    WorkflowCompletedEventArgs completed = run.Complete(caller, entry);
                    using (DbHelper helper = new DbHelper())
                    using (DbConnection connection = helper.CreateSqlConnection())
                    using (DbCommand command = connection.CreateCommand())
                    {
                        // Joins the child's instance log to its parameter log on search_id and
                        // keeps only rows with direction 1, which hold the parameters XML the fact
                        // compares.
                        command.CommandText = "select i.parent_instance_id, p.parameters from search_instance_log i join search_parameters_log p using (search_id) where i.workflow_id = @workflow_id and p.direction = 1";
                        CommandBuilder.AddParameterValue(command, "workflow_id", childId);
                        // The child's tracking may be written just after its end reached the caller.
                        for (int wait = 0; wait < 300; wait++)
                        {
                            // Polls up to 300 times, 100 ms apart (about 30 seconds), and returns
                            // on the first row; the second element gives either the match or the
                            // parent id actually found.
                            using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                                if (reader.Read())
                                    return new[] { reader.GetString(1), Equals(reader.GetValue(0), completed.WorkflowInstance.InstanceId) ? "parent recorded" : "parent " + reader.GetValue(0) };
                            System.Threading.Thread.Sleep(100);
                        }
                        // Reached only when no row appeared in the polling window, so the fact
                        // fails with this single message.
                        return new[] { "the child did not end" };
                    }
                }
            }
        }

        [Fact]
        public void TheChildRunsWithTheArgumentGivenInTheEditControlAndRecordsItsCaller()
        {
            // The XML holds only Result because the query keeps direction 1 rows alone.
            Assert.Equal(new[] { "<Parameters><Parameter Name=\"Result\" Type=\"Single\"><Value>Hello Ada</Value></Parameter></Parameters>", "parent recorded" },
                ManagementHost.InServerDomain<IsolatedRun>("Invoke").InvokeAChild());
        }
    }
}
