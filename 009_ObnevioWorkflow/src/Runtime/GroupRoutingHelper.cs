using Obnevio.Workflow.Database;
using System;
using System.Data.Common;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Internal class for group routing helper methods.
    /// </summary>
    class GroupRoutingHelper : DbHelper
    {
        /// <summary>
        /// Retrieves a GroupRoutingItem from the database.
        /// </summary>
        /// <param name="subscriptionId">The subscription id to retrieve.</param>
        /// <param name="groupId">The group id to retrieve.</param>
        /// <returns>The GroupRoutingItem, or null if none is found.</returns>
        public GroupRoutingItem RetreiveGroupItem(string subscriptionId, string groupId)
        {
            // A new connection is opened for each call and released when the call ends.
            using (var connection = CreateSqlConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    CommandBuilder.GroupRouting.BuildRetrieveGroupRoutingItemCommand(command);
                    CommandBuilder.AddParameterValue(command, "subscription_id", subscriptionId, default(CommandBuilder.OracleProxyType));
                    CommandBuilder.AddParameterValue(command, "group_id", groupId, default(CommandBuilder.OracleProxyType));
                    using (var reader = CommandExecutor.ExecuteReader(command))
                    {
                        // Only the first row is read. Any further rows for the same subscription
                        // and group are ignored.
                        if (reader.Read())
                            return GroupRoutingItem.FromDataReader(reader);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a subscription to a workflow instance.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="trusteeId">The trustee id.</param>
        /// <returns>The GroupRoutingItem stored.</returns>
        public GroupRoutingItem CreateSubscription(string subscriptionId, string groupId, string trusteeId)
        {
            using (var connection = CreateSqlConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    // The time stamp is taken in this process in UTC and only used on the returned
                    // item. No time parameter is sent with the insert.
                    GroupRoutingItem item = new GroupRoutingItem(DateTime.UtcNow, subscriptionId, groupId, trusteeId);
                    CommandBuilder.GroupRouting.BuildInsertGroupRoutingItemCommand(command);
                    CommandBuilder.AddParameterValue(command, "subscription_id", item.SubscriptionId, default(CommandBuilder.OracleProxyType));
                    CommandBuilder.AddParameterValue(command, "group_id", item.GroupId, default(CommandBuilder.OracleProxyType));
                    CommandBuilder.AddParameterValue(command, "trustee_id", item.LastTrustee, default(CommandBuilder.OracleProxyType));
                    // The insert does not check whether a row already exists. Callers use
                    // RetreiveGroupItem and choose Create or Update.
                    CommandExecutor.ExecuteNonQuery(command);
                    return item;
                }
            }
        }

        /// <summary>
        /// Updates the subscription.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="trusteeId">The trustee id.</param>
        /// <returns>The group routing item.</returns>
        public GroupRoutingItem UpdateSubscription(string subscriptionId, string groupId, string trusteeId)
        {
            using (var connection = CreateSqlConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    CommandBuilder.GroupRouting.BuildUpdateGroupRoutingItemCommand(command);
                    GroupRoutingItem item = new GroupRoutingItem(DateTime.UtcNow, subscriptionId, groupId, trusteeId);
                    // Parameters are added in the order trustee, subscription, group. A provider
                    // that binds by position needs this order to match the update command.
                    CommandBuilder.AddParameterValue(command, "trustee_id", item.LastTrustee, default(CommandBuilder.OracleProxyType));
                    CommandBuilder.AddParameterValue(command, "subscription_id", item.SubscriptionId, default(CommandBuilder.OracleProxyType));
                    CommandBuilder.AddParameterValue(command, "group_id", item.GroupId, default(CommandBuilder.OracleProxyType));
                    CommandExecutor.ExecuteNonQuery(command);
                    // Returned whether or not any row was updated, because the count from
                    // ExecuteNonQuery is ignored.
                    return item;
                }
            }
        }
    }
}
