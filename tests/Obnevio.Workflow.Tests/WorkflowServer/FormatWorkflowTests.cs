/*
 * Stores a saved workflow's markup directly in the workflow_code table under a random id. It then
 * runs the format operation on that row in process and checks the HTML download. The operation
 * receives a context built from the command and a principal named after the process's Windows
 * identity, and Initialize runs before Execute. The principal and the row are restored in finally.
 */
using System;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using Npgsql;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Operations.Workflow;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // A published workflow asked for read-only (KnownOperation.FormatWorkflow) comes back as an HTML page of its activities.
    public class FormatWorkflowTests
    {
        [Fact]
        public void APublishedWorkflowIsFormattedAsAPageOfItsActivities()
        {
            var root = new SequentialWorkflowActivityProxy { DisplayName = "Order approval" };
            root.AddChild(new CompositeActivityProxyEx { DisplayName = "Review" });
            var source = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(source))
                WorkflowSerializer.Instance.SaveWorkflow(new SequentialWorkflowCanvas(root), writer, false);
            // Next excludes int.MaxValue itself, so the id lies from one million up to just below
            // it, apart from the ids of other runs.
            int id = new Random().Next(1000000, int.MaxValue);
            // The row is inserted as version 1 with the current time, and it is the only code for
            // this id.
            Sql("insert into workflow_code (workflow_id, version, code, last_update) values (@id, 1, @code, now())", id, source.ToString());

            IPrincipal caller = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(WindowsIdentity.GetCurrent().Name), new string[0]); // the server's own account
            try
            {
                var command = new OperationCommand(KnownOperation.FormatWorkflow);
                command.SetParameter("Id", id);
                command.SetParameter("Value", new FormatWorkflowData { FormatType = FormatWorkflowTypeData.Html, Language = "en-US", OptionFlags = FormatWorkflowOptionsData.Refresh });
                // The context takes the principal just set, so the operation sees the process's
                // own account as the caller.
                var context = new WcfOperationContext(command, Thread.CurrentPrincipal);
                var operation = new FormatWorkflowOperation();
                operation.Initialize(context);
                operation.Execute(context);

                // The result arrives as a pending download, and its bytes are decoded as UTF-8.
                // The checks expect the root's name in an h1 tag and the child's name in a b tag.
                string page = Encoding.UTF8.GetString(context.PendingDownload.GetContent());
                Assert.StartsWith("<html>", page);
                Assert.Contains("<h1>Order approval</h1>", page);
                Assert.Contains("<b>Review</b>", page);
            }
            finally
            {
                Thread.CurrentPrincipal = caller;
                // The delete passes no code, so Sql adds only the id parameter.
                Sql("delete from workflow_code where workflow_id = @id", id, null);
            }
        }

        private static void Sql(string text, int id, string code)
        {
            using (var connection = new NpgsqlConnection(DbHelper.ConnectionString))
            using (var command = new NpgsqlCommand(text, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("id", id);
                if (code != null)
                    command.Parameters.AddWithValue("code", code);
                command.ExecuteNonQuery();
            }
        }
    }
}
