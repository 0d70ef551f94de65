/*
 * Wraps each raw object that a version 9.0 collection yields in the common-layer class of its
 * kind, built with the enumerator's connection. The object's type is tested against one interface
 * at a time in a fixed order, and the first match decides the wrapper. Entries and trustees go
 * through their CreateLFEntry and CreateTrustee factory methods, and every other kind goes through
 * its wrapper's constructor. An object that matches none of the tests raises an ArgumentException
 * whose message comes from the BadLFSOType resource.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    internal partial class LFCollectionEnumerator90<T>
    {
        /// <summary>
        /// Wraps an item of a version 9.0 collection in the common-layer class of its kind; an item of any other
        /// kind throws.
        /// </summary>
        private object ConvertObject(object obj)
        {
            // The tests run top to bottom and the first one that matches returns. An object that
            // implements several of these interfaces therefore gets the wrapper of the earliest
            // test, so reordering the checks can change which wrapper a caller receives.
            if (obj is LFSO90Lib.ILFEntry)
                return LFEntry90.CreateLFEntry((LFSO90Lib.ILFEntry)obj, connection);
            if (obj is LFSO90Lib.ILFSecurableTrustee)
                return LFSecurableTrustee90.CreateTrustee((LFSO90Lib.ILFSecurableTrustee)obj, connection);
            if (obj is LFSO90Lib.ILFTag)
                return new LFTag90((LFSO90Lib.ILFTag)obj, connection);
            // ILFTemplateField is tested before ILFTemplate. If an object matched both, swapping
            // these two tests would change its wrapper from LFTemplateField90 to LFTemplate90.
            if (obj is LFSO90Lib.ILFTemplateField)
                return new LFTemplateField90((LFSO90Lib.ILFTemplateField)obj, connection);
            if (obj is LFSO90Lib.ILFTemplate)
                return new LFTemplate90((LFSO90Lib.ILFTemplate)obj, connection);
            if (obj is LFSO90Lib.ILFVolume)
                return new LFVolume90((LFSO90Lib.ILFVolume)obj, connection);
            if (obj is LFSO90Lib.ILFLinkType)
                return new LFLinkType90((LFSO90Lib.ILFLinkType)obj, connection);
            if (obj is LFSO90Lib.ILFEntryLink)
                return new LFEntryLink90((LFSO90Lib.ILFEntryLink)obj, connection);
            if (obj is LFSO90Lib.ILFCommonStamp)
                return new LFCommonStamp90((LFSO90Lib.ILFCommonStamp)obj, connection);
            if (obj is LFSO90Lib.ILFDatabase)
                return new LFDatabase90((LFSO90Lib.ILFDatabase)obj, connection);
            if (obj is LFSO90Lib.ILFDocumentSignature)
                return new LFDocumentSignature90((LFSO90Lib.ILFDocumentSignature)obj, connection);
            if (obj is LFSO90Lib.ILFX509Certificate)
                return new LFX509Certificate90((LFSO90Lib.ILFX509Certificate)obj, connection);
            if (obj is LFSO90Lib.ILFBusinessProcess)
                return new LFBusinessProcess90((LFSO90Lib.ILFBusinessProcess)obj, connection);
            if (obj is LFSO90Lib.ILFBusinessProcessEntity)
                return new LFBusinessProcessEntity90((LFSO90Lib.ILFBusinessProcessEntity)obj, connection);
            if (obj is LFSO90Lib.LFDocumentVersion)
                return new LFDocumentVersion90((LFSO90Lib.LFDocumentVersion)obj, connection);
            if (obj is LFSO90Lib.ILFErrorObject)
                return new LFErrorObject90((LFSO90Lib.ILFErrorObject)obj, connection);
            if (obj is LFSO90Lib.ILFJournalEntry)
                return new LFJournalEntry90((LFSO90Lib.ILFJournalEntry)obj, connection);
            // The is test is false for null, so a null item also ends up here and throws.
            throw new System.ArgumentException(Obnevio.Connection.Properties.Resources.BadLFSOType);
        }
    }
}
