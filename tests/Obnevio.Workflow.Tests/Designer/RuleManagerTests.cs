/*
 * A full round trip through a test server, run inside a separate server domain. It starts a WCF
 * subsystem and a server, opens a management host on a local address, and publishes a minimal
 * workflow under a unique name through a default connection. It then creates a condition starting
 * rule for that workflow. Next it initialises the designer on a main window, refreshes the rule
 * manager's tree and returns the texts of the nodes under the workflow's node. The test expects
 * exactly one rule, named after the workflow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.IdentityModel.Tokens;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // View > Rule manager: the designer's rule manager lists a rule made on the server under its workflow.
    public class RuleManagerTests : IClassFixture<EditControlTests.Display>
    {

        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>
            /// name is an out parameter so the caller on the other side of the domain boundary
            /// receives the generated workflow name to compare against.
            /// </summary>
            public string[] RulesShown(out string name)
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Obnevio.Workflow.Tests.Runtime.Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18796");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        // The registration is set before the default connection is created, and
                        // set once more after the designer is initialised, whatever Initialize
                        // leaves in place.
                        WorkflowApplication.Default.Registration = registration;
                        WFSettings.Current = WFSettings.Current ?? new WFSettings();
                        // A GUID in "N" format (32 hex digits, no hyphens) makes the name unique
                        // per run, so workflows left on the server by earlier runs do not match.
                        name = "Ruled " + Guid.NewGuid().ToString("N");
                        using (var connection = WorkflowConnection.CreateDefaultConnection())
                        using (MainForm form = new MainForm())
                        {
                            var publish = new OperationCommand(KnownOperation.PublishDefinition);
                            // The upload's content is a minimal workflow file that holds only its
                            // name, encoded as UTF-8 and passed under the "Source" key.
                            var source = new BinaryFileUpload { FileName = "ruled.wfx", Content = Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>" + name + "</Name></SequentialWorkflowActivityProxy>") };
                            connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } });
                            // Reads the just-published workflow back by name, with the true
                            // argument as given, and constructs a rule of Condition type on it.
                            StartingRule rule = connection.Database.GetPublishedWorkflow(name, true).ConstructNewStartingRule(StartingRuleType.Condition);
                            rule.Name = "Rule " + name;
                            rule.Create();

                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            // The cast to RuleManagerView reaches CanRefresh, RefreshWorkflowTree
                            // and Nodes; the Same assertion checks that both singletons hand out
                            // the same view.
                            var manager = (RuleManagerView)DUIManagerBase.Instance.RuleManager;
                            Assert.Same(manager, DUIManager.Instance.RuleManager);
                            Assert.True(manager.CanRefresh);
                            manager.RefreshWorkflowTree();
                            string workflow = name;
                            // Single fails if the workflow's node is missing or appears twice; the
                            // texts of its child nodes are the rules.
                            return manager.Nodes.Cast<TreeNode>().Single(node => node.Text == workflow).Nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
                        }
                    }
                    finally
                    {
                        // The host is closed whether the refresh succeeds or throws, and this
                        // happens before the server's using block disposes the server.
                        host.Close();
                    }
                }
            }
        }

        [Fact]
        public void ARuleOnTheServerShowsUnderItsWorkflow()
        {
            string name;
            // InServerDomain supplies an IsolatedRun in a domain named "Rules", and the call runs
            // there.
            string[] rules = ManagementHost.InServerDomain<IsolatedRun>("Rules").RulesShown(out name);
            // Assert.Single fails unless exactly one rule node was returned, and that node must
            // carry the workflow's rule name.
            Assert.Equal("Rule " + name, Assert.Single(rules));
        }
    }
}
