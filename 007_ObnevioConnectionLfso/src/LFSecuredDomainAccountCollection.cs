namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Items are read through get_Item, the accessor form of an indexed property. Valid indexes run
    /// from 0 to Count - 1, so an empty collection has none.
    /// </summary>
    public abstract class LFSecuredDomainAccountCollection : LFObject
    {
        protected LFSecuredDomainAccountCollection(object backingObject, LFConnection conn)
            : base(backingObject, conn) { }

        /// <summary>
        /// This overload passes no connection to the base.
        /// </summary>
        protected LFSecuredDomainAccountCollection(object backingObject)
            : base(backingObject) { }

        /// <summary>
        /// Returns the number of records found in this collection.
        /// <para>Returns zero if none were found.</para>
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Returns a LFSecurableTrustee for the specified index.
        /// <para>Throws a LFError for:<c>LFError.E_OUTOFRANGE</c> if the specified index is out of range.</para>
        /// </summary>
        /// <param name="index">Zero based index representing a user entry listing.</param>
        public abstract ILFSecurableTrustee this[int index] { get; }
    }
}
