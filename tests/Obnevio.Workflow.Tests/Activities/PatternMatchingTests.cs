using Obnevio.Workflow.Activities.PatternMatching;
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
    }
}
