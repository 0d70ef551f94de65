/*
 * Checks how a security policy evaluator decides whether a user may start a process. A fixed
 * policy XML is built from single-item snippets, and a fake group provider maps each identifier to
 * its direct groups. Each assertion asks for a Start token for one user, and the cases fix a
 * precedence. The user's own item decides first, then any denied group, then an allowed group
 * reached through another group. An Everyone item set to Denied overrides an allowed group.
 */
using System.Collections.Generic;
using Obnevio.Workflow.BusinessProcess.Security;
using Xunit;

namespace Obnevio.Workflow.Tests.BusinessProcess
{
    // Who may start a business process, as the server decides it from the policy XML of the
    // starting rule and the repository's group memberships.
    public class SecurityPolicyTests
    {
        /// <summary>
        /// The policy holds four items, and only the allowed group's item carries entry rights (R).
        /// The nested case expects those rights to come back in its token.
        /// </summary>
        private static readonly string Policy =
            "<SecurityPolicy><SecurityPolicyItems>" +
            Item("S-1-5-21-1", "Allowed", "") +           // user 1 directly allowed
            Item("S-1-5-21-G-DENY", "Denied", "") +
            Item("S-1-5-21-G-ALLOW", "Allowed", "<EntryAccessRights R=\"true\" />") +
            Item("S-1-1-0", "NotSet", "") +                // Everyone: no decision
            "</SecurityPolicyItems></SecurityPolicy>";

        /// <summary>
        /// Every item carries exactly one Start access right. The entryRights text is appended as
        /// raw XML inside the item, and an empty string means the item has none.
        /// </summary>
        private static string Item(string sid, string start, string entryRights)
        {
            return "<SecurityPolicyItem Identifier=\"" + sid + "\" ItemType=\"User\"><AccessRights>" +
                "<AccessRight AccessType=\"Start\" Authorization=\"" + start + "\" /></AccessRights>" + entryRights + "</SecurityPolicyItem>";
        }

        private class Groups : ISecurityGroupProvider
        {
            public Dictionary<string, string[]> Of = new Dictionary<string, string[]>();

            public string[] GetAllGroupIdentifiers(string securityIdentifier, bool isGroup)
            {
                string[] groups;
                // An unknown identifier yields an empty array, not null, so users without
                // memberships (S-1-5-21-4) still evaluate. The fake ignores isGroup.
                return this.Of.TryGetValue(securityIdentifier, out groups) ? groups : new string[0];
            }
        }

        [Fact]
        public void UserEntryWinsThenAnyDeniedGroupThenNestedAllowedGroup()
        {
            Groups groups = new Groups();
            groups.Of["S-1-5-21-1"] = new[] { "S-1-5-21-G-DENY" };
            groups.Of["S-1-5-21-2"] = new[] { "S-1-5-21-G-NESTED", "S-1-5-21-G-DENY" };
            groups.Of["S-1-5-21-3"] = new[] { "S-1-5-21-G-NESTED" };
            // G-NESTED has no item of its own. The fake returns only direct groups, so user 3
            // reaches G-ALLOW only if the evaluator asks again for G-NESTED's groups.
            groups.Of["S-1-5-21-G-NESTED"] = new[] { "S-1-5-21-G-ALLOW" };
            SecurityPolicyEvaluator evaluator = new SecurityPolicyEvaluator(groups);

            // User 1 belongs to G-DENY but is allowed, because the user's own item is expected to
            // win over groups.
            Assert.True(evaluator.GetSecurityPolicyToken(Policy, "S-1-5-21-1", SecurityPolicyAccessType.Start).IsAuthorized);
            // User 2 has no item of its own. G-DENY refuses the user even though G-NESTED leads on
            // to an allowed group.
            Assert.False(evaluator.GetSecurityPolicyToken(Policy, "S-1-5-21-2", SecurityPolicyAccessType.Start).IsAuthorized);
            SecurityPolicyToken nested = evaluator.GetSecurityPolicyToken(Policy, "S-1-5-21-3", SecurityPolicyAccessType.Start);
            Assert.True(nested.IsAuthorized);
            Assert.Equal(new[] { "R" }, nested.RequiredEntryRights);
            // User 4 matches only Everyone, which is NotSet, so having no decision means no start.
            Assert.False(evaluator.GetSecurityPolicyToken(Policy, "S-1-5-21-4", SecurityPolicyAccessType.Start).IsAuthorized);
        }

        [Fact]
        public void EveryoneDeniedOverridesAnAllowedGroup()
        {
            Groups groups = new Groups();
            groups.Of["S-1-5-21-3"] = new[] { "S-1-5-21-G-ALLOW" };
            // Replace finds the Everyone item because Item builds the same text for the same
            // arguments.
            string policy = Policy.Replace(Item("S-1-1-0", "NotSet", ""), Item("S-1-1-0", "Denied", ""));

            Assert.False(new SecurityPolicyEvaluator(groups).GetSecurityPolicyToken(policy, "S-1-5-21-3", SecurityPolicyAccessType.Start).IsAuthorized);
        }
    }
}
