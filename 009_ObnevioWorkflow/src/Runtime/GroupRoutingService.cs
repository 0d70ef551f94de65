/*
 * Picks the next member of a group in round-robin order for a subscription. It keeps the last
 * chosen member in a stored routing record keyed by subscription and group. RequestNextUser sorts
 * the members with this class's own Compare and reads the record. It then either creates the
 * record pointing at the first member or moves it one place on, wrapping to the first member at
 * the end of the list or when the stored member is gone. The read and the following create or
 * update run under one static lock, so concurrent calls in this process cannot both act on the
 * same last member.
 */
using System;
using System.Collections.Generic;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Configuration;
using System.Workflow.Runtime.Hosting;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Configuration;
using System.Data.Common;

namespace Obnevio.Workflow.Runtime
{
	public sealed class GroupRoutingService : WorkflowRuntimeService, IGroupRoutingService, IComparer<WorkflowUserProxy>
	{
		/// <summary>
		/// Static, so every instance of the service shares it; it serializes the read-then-write of
		/// routing records across all groups and subscriptions, not per group.
		/// </summary>
		private static object serviceLock = new object();

		#region IGroupRoutingService Members

		public WorkflowUser RequestNextUser(string subscriptionId, WorkflowUser group)
		{
			if (group == null)
				throw WER.NewArgumentNullException("group");

			// The list is sorted below with Compare (nulls first, then by account name), so first
			// and last mean lowest and highest account name, and the empty check only runs after
			// sorting.
			List<WorkflowUserProxy> users = group.GroupMembers;

			// Users are sorted based on their account name
			users.Sort(this);

			// Resolve the user that should be next in line for routing
			if (users.Count == 0)
				throw WER.NewInvalidOperationException(155, group.DisplayName);

			// Both ends are taken after sorting: firstUser is where a new or reset subscription
			// starts, and lastUser marks where the cycle wraps.
			string firstUser = users[0].QualifiedName;
			string lastUser = users[users.Count - 1].QualifiedName;

			GroupRoutingItem item;
			WorkflowUser result;

			lock (serviceLock)
			{
                // get routing item
                item = RequestSubscription(subscriptionId, group.Id);

                // No record yet for this subscription and group: one is created pointing at the
                // first user, so the next call moves on to the second.
                if (item == null)
                {
                    // create and default to the first user
                    CreateSubscription(subscriptionId, group.Id, firstUser);

                    result = UserManager.TryResolveUser(firstUser);
                }
                else
                {
                    string lastTrustee = item.LastTrustee;
                    string currentTrustee = string.Empty;
                    int lastTrusteeIndex = -1;

                    // determining where the last trustee is in the list and then determin the next user based on next index
                    foreach (WorkflowUserProxy user in users)
                    {
                        // The index is bumped before the match test, so on a match it is the
                        // stored trustee's position; if nothing matches it ends at users.Count - 1
                        // and currentTrustee holds the last user's name.
                        lastTrusteeIndex++;

                        currentTrustee = user.QualifiedName;

                        if (currentTrustee == lastTrustee)
                            break;
                    }

                    // Only reached when the name at which the loop stopped is empty; routing
                    // restarts at the first user.
                    if (currentTrustee == string.Empty)
                    {
                        UpdateSubscription(subscriptionId, group.Id, firstUser);
                        result = UserManager.TryResolveUser(firstUser);
                    }
                    else if (currentTrustee == lastUser && currentTrustee != lastTrustee)
                    {
                        // The last trustee is no longer in the list,
                        // so start again with the first user
                        UpdateSubscription(subscriptionId, group.Id, firstUser);

                        result = UserManager.TryResolveUser(firstUser);
                    }
                    else if (currentTrustee == lastUser && currentTrustee == lastTrustee)
                    {
                        // This is the last user in the list so reset back to the first user
                        UpdateSubscription(subscriptionId, group.Id, firstUser);

                        result = UserManager.TryResolveUser(firstUser);
                    }
                    else
                    {
                        // The stored trustee was found before the end, so the following member is
                        // stored and returned. With sorted [a, b, c] and last trustee b, c is
                        // chosen; with last trustee c the branch above resets to a; with a trustee
                        // z no longer present the loop runs out at c and the reset branch also
                        // picks a.
                        UpdateSubscription(subscriptionId, group.Id, users[lastTrusteeIndex + 1].QualifiedName);

                        // The stored name and the returned user come from the same proxy, while
                        // the other branches resolve by name through TryResolveUser.
                        result = UserManager.TryResolveUserProxy(users[lastTrusteeIndex + 1]);
                    }
                }
			}

			// The routing record is written before the user is resolved, so the rotation has
			// already advanced even if resolution throws afterwards.
			return result;
		}

		#endregion

        #region Subscription Methods

        /// <summary>
        /// Create, read and update share one pattern: a fresh GroupRoutingHelper per call, disposed
        /// on exit, with only DbException wrapped into an InvalidOperationException carrying the
        /// database error; other exceptions pass through unchanged.
        /// </summary>
        private void CreateSubscription(string subscriptionId, string groupId, string userId)
        {
            using (GroupRoutingHelper helper = new GroupRoutingHelper())
            {
                try
                {
                    helper.CreateSubscription(subscriptionId, groupId, userId);
                }
                catch (DbException dbe)
                {
                    throw WER.NewInvalidOperationException(152, dbe);
                }
            }
        }

        /// <summary>
        /// RequestNextUser treats a null result as no record for this subscription and group pair.
        /// </summary>
        private GroupRoutingItem RequestSubscription(string subscriptionId, string groupId)
        {
            using (GroupRoutingHelper helper = new GroupRoutingHelper())
            {
                try
                {
                    return helper.RetreiveGroupItem(subscriptionId, groupId);
                }
                catch (DbException dbe)
                {
                    throw WER.NewInvalidOperationException(153, dbe);
                }
            }
        }

        private void UpdateSubscription(string subscriptionId, string groupId, string userId)
        {
            using (GroupRoutingHelper helper = new GroupRoutingHelper())
            {
                try
                {
                    helper.UpdateSubscription(subscriptionId, groupId, userId);
                }
                catch (DbException dbe)
                {
                    throw WER.NewInvalidOperationException(154, dbe);
                }
            }
        }

        #endregion

        #region IComparer<WorkflowUserProxy> Members

        /// <summary>
        /// Null proxies sort before any non-null one; otherwise the account names from
        /// WorkflowUserProvider are compared with String.Compare, which by default is
        /// culture-sensitive and case-sensitive.
        /// </summary>
        public int Compare(WorkflowUserProxy x, WorkflowUserProxy y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            string name1 = WorkflowUserProvider.GetAccountName(x);
            string name2 = WorkflowUserProvider.GetAccountName(y);

            return String.Compare(name1, name2);
        }

        #endregion
	}
}
