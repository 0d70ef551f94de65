/*
 * Turns each raw item of an 8.3 collection into the matching 8.3 wrapper bound to the enumerator's
 * connection. It tests the item against the library's interfaces one at a time, and this version
 * adds document signatures and X.509 certificates to the kinds it accepts.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    internal partial class LFCollectionEnumerator83<T>
    {
        /// <summary>
        /// Wraps an item of a version 8.3 collection in the common-layer class of its kind; an item of any other
        /// kind throws.
        /// </summary>
        private object ConvertObject(object obj)
        {
            // The first matching test wins, so an object that is both ILFTemplateField and
            // ILFTemplate becomes LFTemplateField83. Entries and trustees are built through static
            // Create methods instead of constructors.
            if (obj is LFSO83Lib.ILFEntry)
                return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)obj, connection);
            if (obj is LFSO83Lib.ILFSecurableTrustee)
                return LFSecurableTrustee83.CreateTrustee((LFSO83Lib.ILFSecurableTrustee)obj, connection);
            if (obj is LFSO83Lib.ILFTag)
                return new LFTag83((LFSO83Lib.ILFTag)obj, connection);
            if (obj is LFSO83Lib.ILFTemplateField)
                return new LFTemplateField83((LFSO83Lib.ILFTemplateField)obj, connection);
            if (obj is LFSO83Lib.ILFTemplate)
                return new LFTemplate83((LFSO83Lib.ILFTemplate)obj, connection);
            if (obj is LFSO83Lib.ILFVolume)
                return new LFVolume83((LFSO83Lib.ILFVolume)obj, connection);
            if (obj is LFSO83Lib.ILFLinkType)
                return new LFLinkType83((LFSO83Lib.ILFLinkType)obj, connection);
            if (obj is LFSO83Lib.ILFEntryLink)
                return new LFEntryLink83((LFSO83Lib.ILFEntryLink)obj, connection);
            if (obj is LFSO83Lib.ILFCommonStamp)
                return new LFCommonStamp83((LFSO83Lib.ILFCommonStamp)obj, connection);
            if (obj is LFSO83Lib.ILFDatabase)
                return new LFDatabase83((LFSO83Lib.ILFDatabase)obj, connection);
            // The signature and certificate tests sit before ILFErrorObject, so an item
            // implementing one of them and also the error interface is wrapped as the signature or
            // certificate.
            if (obj is LFSO83Lib.ILFDocumentSignature)
                return new LFDocumentSignature83((LFSO83Lib.ILFDocumentSignature)obj, connection);
            if (obj is LFSO83Lib.ILFX509Certificate)
                return new LFX509Certificate83((LFSO83Lib.ILFX509Certificate)obj, connection);
            if (obj is LFSO83Lib.ILFErrorObject)
                return new LFErrorObject83((LFSO83Lib.ILFErrorObject)obj, connection);
            // A null item also ends here, since "is" is false for null, so callers see an
            // ArgumentException rather than a null wrapper.
            throw new System.ArgumentException(Obnevio.Connection.Properties.Resources.BadLFSOType);
        }
    }
}
