/*
 * Opens a management host in an isolated domain and publishes a minimal workflow definition to it
 * through a workflow connection. It then picks that workflow in the invoke step's edit control and
 * reads back the parameters the step received. The definition has one single-valued input and one
 * multivalued output. The fact checks that each one's style, token name, source names and
 * multivalued flag come through the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.IdentityModel.Tokens;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.InvokeWorkflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Tests.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // The invoke-workflow step's edit control lists the workflows published on the current server; choosing one
    // gives the step that workflow's parameters as the server reads them from its source: the input (standing for
    // its own name) and the output.
    public class InvokeWorkflowServerTests : IClassFixture<UI.EditControlTests.Display>
    {

        public class IsolatedRun : MarshalByRefObject
        {
            public string[] ChooseWorkflow()
            {
                // The WCF subsystem is created from the wcfOperations section before the Server
                // wraps it and before the host opens on it.
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Server(wcf))
                {
                    // One registration serves three purposes: the host opens on it, the connection
                    // publishes through it, and, once set as the default application's
                    // registration, it makes this the server whose workflows the edit control
                    // lists.
                    var registration = new WorkflowServerRegistration("localhost:18752");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        // A fresh GUID in the name tells this definition apart from any published
                        // earlier, since the selection below searches by name.
                        string name = "Invoked " + Guid.NewGuid().ToString("N");
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Invoke test"))
                        {
                            connection.Connect();
                            var publish = new OperationCommand(KnownOperation.PublishDefinition);
                            publish.SetParameter(ParameterSet.NameParameter, name);
                            // The source declares Who as a single input and Result as a
                            // multivalued output; the server is expected to report each one with
                            // its own name as the source name.
                            var source = new BinaryFileUpload { FileName = "invoked.wfx", Content = Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>" + name + "</Name><Parameters>"
                                + "<Parameter Name=\"Who\" Type=\"Single\" Style=\"In\" TokenTags=\"String\" /><Parameter Name=\"Result\" Type=\"Multivalued\" Style=\"Out\" TokenTags=\"String\" /></Parameters></SequentialWorkflowActivityProxy>") };
                            connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } });
                        }
                        WorkflowApplication.Default.Registration = registration;
                        InvokeWorkflowActivityProxy step = new InvokeWorkflowActivityProxy { DisplayName = "Invoke", IsSynchronous = true };
                        // The step is added to a caller workflow before the pane opens it.
                        new SequentialWorkflowActivityProxy { DisplayName = "Caller" }.AddChild(step);
                        using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
                        {
                            pane.SelectedObject = step;
                            ComboBoxEx workflows = (ComboBoxEx)((Control)pane.GetProperty("Workflow").EditControl).Controls.Find("uxWorkflows", true).Single();
                            // UpdateList fills the list from the server, and selecting an item
                            // sets step.Workflow; if the name is missing, FindIndex gives -1,
                            // nothing is selected and the assertion below fails.
                            workflows.UpdateList();
                            workflows.SelectedIndex = workflows.Items.Cast<InvokeWorkflowReference>().ToList().FindIndex(w => w.WorkflowName == name);
                        }
                        Assert.Equal(name, step.Workflow.WorkflowName);
                        // Each parameter becomes its style, token name, comma-joined source names
                        // and multivalued flag, for example in Who Who False.
                        return step.Workflow.Parameters.Select(p => (p.Style == ParameterStyle.In ? "in " : "out ") + p.TokenName + " " + string.Join(",", p.SourceNames) + " " + p.IsMultivalued).ToArray();
                    }
                    finally
                    {
                        // Closes the host even when an assertion throws, before the Server's using
                        // block ends.
                        host.Close();
                    }
                }
            }
        }

        [Fact]
        public void ChoosingAWorkflowGivesTheStepItsParameters()
        {
            string[] parameters = ManagementHost.InServerDomain<IsolatedRun>("Invoke").ChooseWorkflow();
            Assert.Equal(new[] { "in Who Who False", "out Result Result True" }, parameters);
        }
    }
}
