/*
 * Builds a sequential workflow in code, publishes it through Server and runs it with a repository
 * entry as its starting entry. It then resolves the tokens each step set and reads the output
 * parameter back from the tracking tables. The steps are chained so that later ones consume
 * earlier tokens: the Order XML feeds ReadOrder, and ReadOrder's tokens feed the formula, the
 * pattern match, the JSON filter and one routing condition. Branch builds routing branches whose
 * single condition tests the starting entry's name. The repository, its connection profile
 * external object and the workflow's profile all share one generated name.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Activities.CreateDateTime;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.Formula;
using Obnevio.Workflow.Activities.Json;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.Activities.Xml;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A published workflow of first-commit activities (a token made, XML read into tokens by match type, a formula over
    // them, a pattern match, a routing decision on the starting entry) runs to completion through RuntimeHost on the
    // engine stand-in; its tokens and output parameter are read back.
    public class WorkflowRunTests
    {
        /// <summary>
        /// One id shared by the workflow's connection profile and every branch condition, which
        /// ties the conditions to that profile.
        /// </summary>
        private static readonly Guid ProfileId = Guid.NewGuid();

        // A branch that runs its formula when the starting entry's name starts with the value.
        private static SequenceActivity Branch(string name, string namePrefix)
        {
            // With Conjunction true all entry conditions must hold; each branch has only one.
            CompositeConditionEx condition = new CompositeConditionEx { Conjunction = true };
            condition.EntryConditions.Add(new EntryNameCondition { Operator = EntryConditionOperator.StartsWith, Value = namePrefix });
            SequenceActivity branch = new SequenceActivity { Name = name };
            branch.SetValue(WorkflowActivityCondition.ConditionProperty, new WorkflowActivityCondition { Condition = condition, ProfileId = ProfileId });
            FormulaActivityOptions formula = new FormulaActivityOptions();
            // The expression is the branch name in quotes, so a branch that ran leaves its lane
            // token, such as PensLane_Lane, holding its own name.
            formula.FormulaTokenProxies.Add(new FormulaTokenProxy { TokenName = "Lane", Expression = "\"" + name + "\"" });
            branch.Activities.Add(new FormulaActivity { Name = name + "Lane", Options = formula });
            return branch;
        }

        private static SequentialWorkflow ReadOrder(string profileName)
        {
            CreateTokenOptions order = new CreateTokenOptions();
            // The Order token holds a two-item XML document that ReadOrder parses.
            order.CreateTokens.Add(new CreateTokenInformation("Order", new[] { "<order><item>Pen</item><item>Ink</item></order>" }, false, Guid.NewGuid()));
            ReadXmlOptions options = new ReadXmlOptions { InputXml = "%(Order)" };
            // Token names are the activity name, an underscore and the option name, giving
            // ReadOrder_Items, ReadOrder_First and ReadOrder_Count. AllMatchesMV keeps both items
            // as one multivalued token, while FirstMatch keeps only Pen.
            options.ParsingOptionsList.Add(new XmlParsingOptions { Name = "Items", XPathExpression = "/order/item", MatchType = PatternMatchingMatchType.AllMatchesMV, GenerateToken = true });
            options.ParsingOptionsList.Add(new XmlParsingOptions { Name = "First", XPathExpression = "/order/item", MatchType = PatternMatchingMatchType.FirstMatch, GenerateToken = true });
            // count() yields a number rather than nodes, and FirstMatch takes it as the single
            // value 2.
            options.ParsingOptionsList.Add(new XmlParsingOptions { Name = "Count", XPathExpression = "count(/order/item)", MatchType = PatternMatchingMatchType.FirstMatch, GenerateToken = true });
            FormulaActivityOptions formula = new FormulaActivityOptions();
            // With Count 2 and First Pen, 2 * 3 gives 6, and the & operator joins the text into "6
            // PEN".
            formula.FormulaTokenProxies.Add(new FormulaTokenProxy { TokenName = "Total", Expression = "%(ReadOrder_Count) * 3 & \" \" & UPPER(%(ReadOrder_First))" });
            // Declares the count token as a number so the formula multiplies it as one.
            formula.FormulaTokenTypes.Add(new FormulaTokenType("%(ReadOrder_Count)", TokenMetaTypes.Number));
            SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow", UserDefinedParameters = new WorkflowUserParameters() };
            workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = profileName, ProfileId = ProfileId } });
            // The Out parameter takes the multivalued items token; its two values are what the
            // tracking row holds at the end.
            workflow.UserDefinedParameters.Add(new WorkflowUserParameter { TokenName = "Items", Value = { "%(ReadOrder_Items)" }, IsMultivalued = true, Style = ParameterStyle.Out });
            workflow.Activities.Add(new CreateTokenActivity { Name = "NewOrder", Options = order });
            workflow.Activities.Add(new ReadXmlTaskActivity { Name = "ReadOrder", Options = options });
            workflow.Activities.Add(new FormulaActivity { Name = "Price", Options = formula });
            PatternMatchingOptions patterns = new PatternMatchingOptions();
            // The test expects Ink, the only item that begins with an i in either case.
            patterns.Patterns.Add(new PatternMatchingInformation("Inks", "%(ReadOrder_Items)", "(i\\w+)", false, PatternMatchingMatchType.FirstMatch, Guid.NewGuid()));
            workflow.Activities.Add(new PatternMatchingActivity { Name = "Match", Options = patterns });
            // Once ReadOrder_First is replaced, the first line's sku is Pen.
            ReadJsonOptions json = new ReadJsonOptions { InputJson = "{\"lines\":[{\"sku\":\"%(ReadOrder_First)\",\"qty\":2},{\"sku\":\"Ink\",\"qty\":5}]}" };
            // After replacement the filter reads qty > 2, so only the line with qty 5 passes and
            // Big resolves to Ink.
            json.ParsingOptionsList.Add(new JsonParsingOptions { Name = "Big", JPathExpression = "$.lines[?(@.qty > %(ReadOrder_Count))].sku", MatchType = PatternMatchingMatchType.AllMatchesMV, GenerateToken = true });
            workflow.Activities.Add(new ReadJsonTaskActivity { Name = "ReadLines", Options = json });
            // A time by its parts: 3:15 PM is read on the 24-hour clock.
            CreateDateTimeActivityOptions due = new CreateDateTimeActivityOptions();
            // No date is given, and the test expects today's 15:15 formatted with
            // ToLongTimeString.
            due.DateTimes.Add(new CreateDateTimeToken("At", null, new ComponentTime("3", "15", "00", Obnevio.ComponentModel.HourStyle.Pm, string.Empty), null));
            workflow.Activities.Add(new CreateDateTimeActivity { Name = "Due", Options = due });
            // The condition task evaluates the branches in order on the entry read from the repository stand-in;
            // a condition's value may be a token of the run.
            RoutingDecisionActivity route = new RoutingDecisionActivity { Name = "Route" };
            route.Activities.Add(Branch("Rush", "Rush"));
            // "Pen order" does not start with Rush, but it does start with this branch's prefix
            // once ReadOrder_First resolves to Pen. So only PensLane sets its token.
            route.Activities.Add(Branch("Pens", "%(ReadOrder_First)"));
            workflow.Activities.Add(route);
            return workflow;
        }

        [Fact]
        public void PublishedWorkflowRunsToCompletionAndSetsItsTokens()
        {
            // The tick-based name keeps the repository, profile, external object and workflow
            // distinct between runs.
            string profileName = "Order" + DateTime.UtcNow.Ticks;
            var repository = Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(profileName, "admin", "secret");
            // The entry's name, "Pen order", decides which routing branch runs.
            var entry = repository.Create(null, repository.Root, "Pen order", EntryKind.Document, false);
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Server server = new Server(tasks))
            {
                // Registers the connection profile under the same name as the workflow's profile,
                // so the conditions can open that repository.
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = profileName, Type = WorkflowExternalObjectType.ConnectionProfile,
                    Value = new ConnectionProfile(profileName, "localhost", profileName, "admin", "secret").ToXML() });
                int workflowId = server.Publish(profileName, ReadOrder(profileName));
                // The starting entry as a creation request names it.
                Dictionary<string, object> parameters = new Dictionary<string, object> { { "LfEntryId", entry.Id } };
                WorkflowCompletedEventArgs completed = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId, parameters));
                Activity root = completed.WorkflowDefinition;
                ITokenService tokens = WorkflowTokenManager.ForActivity(root);
                // Multivalued tokens resolve to their values joined with a comma and a space.
                Assert.Equal("Pen, Ink", tokens.ResolveTokens(root, "%(ReadOrder_Items)"));
                Assert.Equal("Pen", tokens.ResolveTokens(root, "%(ReadOrder_First)"));
                Assert.Equal("6 PEN", tokens.ResolveTokens(root, "%(Price_Total)"));
                Assert.Equal("Ink", tokens.ResolveTokens(root, "%(Match_Inks)"));
                Assert.Equal("Ink", tokens.ResolveTokens(root, "%(ReadLines_Big)"));
                // The Rush lane token was never set and resolves to nothing, leaving only the
                // separator before Pens.
                Assert.Equal("|Pens", tokens.ResolveTokens(root, "%(RushLane_Lane)|%(PensLane_Lane)"));
                Assert.Equal(DateTime.Today.AddHours(15).AddMinutes(15).ToLongTimeString(), tokens.ResolveTokens(root, "%(Due_At)"));

                // The output parameters the completion handler resolved from the tokens, in the ended instance's tracking.
                using (DbHelper helper = new DbHelper())
                using (DbConnection connection = helper.CreateSqlConnection())
                using (DbCommand command = connection.CreateCommand())
                {
                    // Joins the parameter log to the instance log on search_id to reach this
                    // instance's row.
                    command.CommandText = "select p.parameters from search_parameters_log p join search_instance_log i using (search_id) where i.instance_id = @instance_id and p.direction = 1";
                    CommandBuilder.AddParameterValue(command, "instance_id", completed.WorkflowInstance.InstanceId);
                    // The multivalued Out parameter is stored with one Value element per item.
                    Assert.Equal("<Parameters><Parameter Name=\"Items\" Type=\"Multivalued\"><Value>Pen</Value><Value>Ink</Value></Parameter></Parameters>", CommandExecutor.ExecuteScalar(command, true));
                }
            }
        }
    }
}
