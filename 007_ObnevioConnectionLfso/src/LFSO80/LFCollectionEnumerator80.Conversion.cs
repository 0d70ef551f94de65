/*
 * Turns each raw item of an 8.0 collection into the matching 8.0 wrapper bound to the enumerator's
 * connection. It does this by testing the item against the library's interfaces one at a time.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal partial class LFCollectionEnumerator80<T>
    {
        /// <summary>
        /// Wraps an item of a version 8.0 collection in the common-layer class of its kind; an item of any other
        /// kind throws.
        /// </summary>
        private object ConvertObject(object obj)
        {
            // The first matching test wins, so an object implementing two of these interfaces gets
            // the earlier wrapper; for example, one that is both ILFTemplateField and ILFTemplate
            // becomes LFTemplateField80. Entries and trustees go through static Create methods
            // instead of constructors.
            if (obj is LFSO80Lib.ILFEntry)
                return LFEntry80.CreateLFEntry((LFSO80Lib.ILFEntry)obj, connection);
            if (obj is LFSO80Lib.ILFSecurableTrustee)
                return LFSecurableTrustee80.CreateTrustee((LFSO80Lib.ILFSecurableTrustee)obj, connection);
            if (obj is LFSO80Lib.ILFTag)
                return new LFTag80((LFSO80Lib.ILFTag)obj, connection);
            if (obj is LFSO80Lib.ILFTemplateField)
                return new LFTemplateField80((LFSO80Lib.ILFTemplateField)obj, connection);
            if (obj is LFSO80Lib.ILFTemplate)
                return new LFTemplate80((LFSO80Lib.ILFTemplate)obj, connection);
            if (obj is LFSO80Lib.ILFVolume)
                return new LFVolume80((LFSO80Lib.ILFVolume)obj, connection);
            if (obj is LFSO80Lib.ILFLinkType)
                return new LFLinkType80((LFSO80Lib.ILFLinkType)obj, connection);
            if (obj is LFSO80Lib.ILFEntryLink)
                return new LFEntryLink80((LFSO80Lib.ILFEntryLink)obj, connection);
            if (obj is LFSO80Lib.ILFCommonStamp)
                return new LFCommonStamp80((LFSO80Lib.ILFCommonStamp)obj, connection);
            if (obj is LFSO80Lib.ILFDatabase)
                return new LFDatabase80((LFSO80Lib.ILFDatabase)obj, connection);
            if (obj is LFSO80Lib.ILFErrorObject)
                return new LFErrorObject80((LFSO80Lib.ILFErrorObject)obj, connection);
            // A null item also lands here because "is" is false for null, so the caller gets an
            // ArgumentException rather than a null wrapper.
            throw new System.ArgumentException(Obnevio.Connection.Properties.Resources.BadLFSOType);
        }
    }
}
