/*
 * Turns each raw item of an 8.1 collection into the matching 8.1 wrapper bound to the enumerator's
 * connection. It does this by testing the item against the library's interfaces in a fixed order.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal partial class LFCollectionEnumerator81<T>
    {
        /// <summary>
        /// Wraps an item of a version 8.1 collection in the common-layer class of its kind; an item of any other
        /// kind throws.
        /// </summary>
        private object ConvertObject(object obj)
        {
            // The first matching test wins; an object that is both ILFTemplateField and
            // ILFTemplate becomes LFTemplateField81, because that test comes earlier. Entries and
            // trustees are built through static Create methods, while the rest use constructors.
            if (obj is LFSO81Lib.ILFEntry)
                return LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)obj, connection);
            if (obj is LFSO81Lib.ILFSecurableTrustee)
                return LFSecurableTrustee81.CreateTrustee((LFSO81Lib.ILFSecurableTrustee)obj, connection);
            if (obj is LFSO81Lib.ILFTag)
                return new LFTag81((LFSO81Lib.ILFTag)obj, connection);
            if (obj is LFSO81Lib.ILFTemplateField)
                return new LFTemplateField81((LFSO81Lib.ILFTemplateField)obj, connection);
            if (obj is LFSO81Lib.ILFTemplate)
                return new LFTemplate81((LFSO81Lib.ILFTemplate)obj, connection);
            if (obj is LFSO81Lib.ILFVolume)
                return new LFVolume81((LFSO81Lib.ILFVolume)obj, connection);
            if (obj is LFSO81Lib.ILFLinkType)
                return new LFLinkType81((LFSO81Lib.ILFLinkType)obj, connection);
            if (obj is LFSO81Lib.ILFEntryLink)
                return new LFEntryLink81((LFSO81Lib.ILFEntryLink)obj, connection);
            if (obj is LFSO81Lib.ILFCommonStamp)
                return new LFCommonStamp81((LFSO81Lib.ILFCommonStamp)obj, connection);
            if (obj is LFSO81Lib.ILFDatabase)
                return new LFDatabase81((LFSO81Lib.ILFDatabase)obj, connection);
            if (obj is LFSO81Lib.ILFErrorObject)
                return new LFErrorObject81((LFSO81Lib.ILFErrorObject)obj, connection);
            // Null fails every "is" test and also ends here, so the caller gets an
            // ArgumentException with the BadLFSOType message instead of a null result.
            throw new System.ArgumentException(Obnevio.Connection.Properties.Resources.BadLFSOType);
        }
    }
}
