using System;
using System.Data.Common;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Internal class for a group routing item in the database.
    /// </summary>
    class GroupRoutingItem : IComparable<GroupRoutingItem>, IComparable
    {
        /// <summary>
        /// Set by the first change after construction and never cleared by this class, so
        /// changedTime records the first change only.
        /// </summary>
        private bool isChanged = false;
        private DateTime changedTime;
        private DateTime lastUpdateTime;

        private string lastTrustee;
        private string groupId;
        private string subscriptionId;

        /// <summary>
        /// Creates a new GroupRoutingItem, describing a particular subscription.
        /// </summary>
        /// <param name="updateTime">The last time this subscription was updated.</param>
        /// <param name="subscriptionId">The id for this subscription.</param>
        /// <param name="groupId">The group this subscription is tracking.</param>
        /// <param name="trusteeId">The last trustee that updated the subscription.</param>
        public GroupRoutingItem(DateTime updateTime, string subscriptionId, string groupId, string trusteeId)
        {
            this.lastUpdateTime = updateTime;
            this.subscriptionId = subscriptionId;
            this.groupId = groupId;
            this.lastTrustee = trusteeId;
        }

        /// <summary>
        /// Creates a new GroupRoutingItem, describing a particular subscription.
        /// </summary>
        /// <param name="subscriptionId">The id for this subscription.</param>
        /// <param name="groupId">The group this subscription is tracking.</param>
        /// <param name="trusteeId">The last trustee that updated the subscription.</param>
        public GroupRoutingItem(string subscriptionId, string groupId, string trusteeId)
        {
            this.lastUpdateTime = DateTime.UtcNow;
            this.subscriptionId = subscriptionId;
            this.groupId = groupId;
            this.lastTrustee = trusteeId;
        }

        /// <summary>
        /// Creates a new GroupRoutingItem from data in a database.
        /// </summary>
        /// <param name="reader">The database record for this group routing item.</param>
        /// <returns>The newly created GroupRoutingItem.</returns>
        internal static GroupRoutingItem FromDataReader(DbDataReader reader)
        {
            // If the routing_id column is missing, the ID is empty rather than null. Group,
            // trustee and time are null or default.
            string subscriptionId = string.Empty;
            string groupId = null;
            string trustee = null;
            DateTime lastUpdated = default(DateTime);

            for (int i = 0; i < reader.FieldCount; i++)
            {
                switch (reader.GetName(i))
                {
                    // Each column is matched in lower or upper case, so column names in any other
                    // mix of cases are ignored.
                    case "routing_id":
                    case "ROUTING_ID":
                        subscriptionId = CommandReader.GetReaderString(reader, i);
                        break;
                    case "group_id":
                    case "GROUP_ID":
                        groupId = CommandReader.GetReaderString(reader, i);
                        break;
                    case "trustee":
                    case "TRUSTEE":
                        trustee = CommandReader.GetReaderString(reader, i);
                        break;
                    case "last_updated":
                    case "LAST_UPDATED":
                        lastUpdated = CommandReader.GetReaderDateTime(reader, i);
                        break;
                }
            }
            return new GroupRoutingItem(lastUpdated, subscriptionId, groupId, trustee);
        }

        /// <summary>
        /// Gets a value indicating if this GroupRoutingItem has changed since the last save.
        /// </summary>
        public bool IsChanged
        {
            get { return this.isChanged; }
        }

        /// <summary>
        /// Sets or gets the LastTrustee, the trustee holding this subscription.
        /// </summary>
        public string LastTrustee
        {
            get { return this.lastTrustee; }
            set
            {
                if (this.lastTrustee != value)
                {
                    this.lastTrustee = value;
                    this.SetIsChanged();
                }
            }
        }

        /// <summary>
        /// Updates the changed time to now, if a new change comes in before changed time has been updated.
        /// </summary>
        private void SetIsChanged()
        {
            if (!this.isChanged)
            {
                this.isChanged = true;
                // Changes after the first one keep the earlier time stamp.
                this.changedTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Sets or gets the subscribed group for this item.  This value cannot be null or empty.
        /// </summary>
        public string GroupId
        {
            get { return this.groupId; }
            set
            {
                // Ignores the new value when the current group is null, and marks the item changed
                // even when the value does not change.
                if (this.groupId != null)
                {
                    this.groupId = value;
                    this.SetIsChanged();
                }
            }
        }

        /// <summary>
        /// Sets or gets the subscription id for this group routing item.  This value cannot be null or empty.
        /// </summary>
        public string SubscriptionId
        {
            get { return this.subscriptionId; }
            set
            {
                if (this.subscriptionId != value)
                {
                    this.subscriptionId = value;
                    this.SetIsChanged();
                }
            }
        }

        /// <summary>
        /// Gets the last time this item was updated in the database.
        /// </summary>
        public DateTime LastUpdateTime
        {
            get { return this.lastUpdateTime; }
        }

        /// <summary>
        /// Compares one group routing item to another, based on last trustee.
        /// </summary>
        /// <param name="other">The other group routing item.</param>
        /// <returns>The comparison.</returns>
        public int CompareTo(GroupRoutingItem other)
        {
            // Ordering uses the culture-sensitive string compare on the trustee. A null
            // lastTrustee on this item throws NullReferenceException.
            return this.lastTrustee.CompareTo(other.lastTrustee);
        }

        /// <summary>
        /// Compares one group routing item to another, based on last trustee.
        /// </summary>
        /// <param name="obj">The other group routing item.</param>
        /// <returns>The comparison.</returns>
        public int CompareTo(object obj)
        {
            GroupRoutingItem other = obj as GroupRoutingItem;
            if (other != null)
                return this.CompareTo(other);
            // For any object that is not a GroupRoutingItem, it is compared to the trustee string.
            // A non-string argument throws ArgumentException.
            return this.lastTrustee.CompareTo(obj);
        }
    }
}
