using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of a securable trustee.
    /// </summary>
    public interface ILFSecurableTrustee : System.IDisposable
    {
        /// <summary>
        /// Gets the number of attributes.
        /// </summary>
        int AttributeCount { get; }

        /// <summary>
        /// Gets the name of the user or group.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the SID of the user or group.
        /// </summary>
        string SID { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is of type user.
        /// </summary>
        bool IsUser { get; }

        /// <summary>
        /// Gets the type of this trustee.
        /// </summary>
        Obnevio.Connection.Lfso.LFTrusteeType TrusteeType { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has read only access.
        /// </summary>
        bool ReadOnlyAccess { get; }

        /// <summary>
        /// <para>If the user is from an external authentication source, then this method gets all the groups to which this user belongs.</para>
        /// <para>Otherwise if it's a normal internal user, this method returns the group to which they belong.</para>
        /// </summary>
        /// <remarks>
        /// This method iterates all external groups to get the group to which this user belongs and therefore this method can be slow.
        /// If the user doesn't belong to the group Everyone, this method also have a performance overhead of querying the
        /// group Everyone.
        /// </remarks>
        /// <returns>The group names.</returns>
        System.Collections.Generic.IEnumerable<string> GroupNames { get; }

        /// <summary>
        /// Determines whether the Trustee object has the specified attribute.
        /// </summary>
        /// <param name="name">The name of the attribute.</param>
        /// <returns>True if Trustee has the specified attribute, false otherwise.</returns>
        bool HasAttribute(string name);

        /// <summary>
        /// Gets the value of an attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <returns>Value of the attribute.</returns>
        string GetAttribute(string name);

        /// <summary>
        /// Removes the specified attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        void RemoveAttribute(string name);

        /// <summary>
        /// Sets the value of an attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">value of the attribute.</param>
        void SetAttribute(string name, string value);

        /// <summary>
        /// Retrieves the value of the specified attribute.
        /// </summary>
        /// <param name="attributeName">The attribute name.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>True if was able to retrieve the value, false if attribute doesn't exist.</returns>
        bool TryGetAttributeValue(string attributeName, out string value);

        /// <summary>
        /// Adds a tag to the trustee.
        /// </summary>
        /// <param name="tag">A tag to add to the tag collection.</param>
        void AddTag(LFTag tag);

        /// <summary>
        /// Removes a tag from this trustee.
        /// </summary>
        /// <param name="tag">The tag that you want to remove from the Trustee.</param>
        void RemoveTag(LFTag tag);

        /// <summary>
        /// Gets the tag at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The tag.</returns>
        LFTag GetTag(int index);

        /// <summary>
        /// Updates the values with what is in the attribute and tag properties.
        /// </summary>
        void Update();

        /// <summary>
        /// Populates the specified dictionary with all the attributes of this trustee.
        /// </summary>
        /// <param name="attributes">A dictionary to populate.</param>
        void PopulateAttributeDictionary(IDictionary<string, string> attributes);
    }
}
