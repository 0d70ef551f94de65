using System;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // Round-robin routing keeps, per subscription and group, the trustee it last routed to in the workflow database.
    public class GroupRoutingTests
    {
        [Fact]
        public void LastTrusteeOfAGroupIsStoredAndMoved()
        {
            var helper = new GroupRoutingHelper();
            string subscription = Guid.NewGuid().ToString(), group = "Reviewers";
            Assert.Null(helper.RetreiveGroupItem(subscription, group));

            helper.CreateSubscription(subscription, group, "alice");
            helper.UpdateSubscription(subscription, group, "bob");

            GroupRoutingItem item = helper.RetreiveGroupItem(subscription, group);
            Assert.Equal("bob", item.LastTrustee);
            Assert.Null(helper.RetreiveGroupItem(subscription, "Approvers"));
        }
    }
}
