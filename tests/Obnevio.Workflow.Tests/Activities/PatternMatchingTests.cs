using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // The pattern matching activity's rule (001 PatternMatchingModule over 009's RegExUtility): groups are
    // extracted, case is honoured, and the match type picks first, all joined, or all as a list.
    public class PatternMatchingTests
    {
        [Fact]
        public void PatternMatchingExtractsGroupsByCaseAndMatchType()
        {
            using (var module = new PatternMatchingModule())
            {
                const string input = "see inv-12, INV-345";
                Assert.Equal("12", module.Evaluate(@"INV-(\d+)", input, false, PatternMatchingMatchType.FirstMatch));
                Assert.Equal("345", module.Evaluate(@"INV-(\d+)", input, true, PatternMatchingMatchType.FirstMatch));
                Assert.Equal("12345", module.Evaluate(@"INV-(\d+)", input, false, PatternMatchingMatchType.AllMatches));
                Assert.Equal(new[] { "12", "345" }, module.Evaluate(@"INV-(\d+)", input, false, PatternMatchingMatchType.AllMatchesMV));
                Assert.Equal(string.Empty, module.Evaluate(@"PO-(\d+)", input, false, PatternMatchingMatchType.FirstMatch));
            }
        }

        // A pattern that resolves tokens names a step's tokens in its expression as in its input: renaming the step
        // renames them in both, or the expression keeps a token that no longer resolves when the workflow runs.
        [Fact]
        public void RenamingAStepRenamesItsTokensInAPatternThatResolvesTokens()
        {
            PatternMatchingActivityProxy source = new PatternMatchingActivityProxy { DisplayName = "Invoice" };
            PatternMatchingActivityProxy step = new PatternMatchingActivityProxy { DisplayName = "Match" };
            step.PatternMatching = new List<PatternMatchingInformation> { new PatternMatchingInformation("Number", "%(Invoice_Text)", @"%(Invoice_Prefix)-(\d+)", false, PatternMatchingMatchType.FirstMatch, Guid.NewGuid(), true) };
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Invoices" };
            new SequentialWorkflowCanvas(designed);
            designed.AddChild(source);
            designed.AddChild(step);

            source.DisplayName = "Bill";

            Assert.Equal("%(Bill_Text)", step.PatternMatching.Single().InputData);
            Assert.Equal(@"%(Bill_Prefix)-(\d+)", step.PatternMatching.Single().RegExp);
        }
    }
}
