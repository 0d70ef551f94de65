/*
 * Turns each raw item of an 8.2 collection into the matching 8.2 wrapper bound to the enumerator's
 * connection. It checks the same interfaces, in the same order, as the 8.0 and 8.1 conversions.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    internal partial class LFCollectionEnumerator82<T>
    {
        /// <summary>
        /// Wraps an item of a version 8.2 collection in the common-layer class of its kind; an item of any other
        /// kind throws.
        /// </summary>
        private object ConvertObject(object obj)
        {
            // Order decides ties: an item implementing several of these interfaces is wrapped by
            // the first test it passes, so ILFTemplateField is tried before ILFTemplate. Entries
            // and trustees go through static Create methods rather than constructors.
            if (obj is LFSO82Lib.ILFEntry)
                return LFEntry82.CreateLFEntry((LFSO82Lib.ILFEntry)obj, connection);
            if (obj is LFSO82Lib.ILFSecurableTrustee)
                return LFSecurableTrustee82.CreateTrustee((LFSO82Lib.ILFSecurableTrustee)obj, connection);
            if (obj is LFSO82Lib.ILFTag)
                return new LFTag82((LFSO82Lib.ILFTag)obj, connection);
            if (obj is LFSO82Lib.ILFTemplateField)
                return new LFTemplateField82((LFSO82Lib.ILFTemplateField)obj, connection);
            if (obj is LFSO82Lib.ILFTemplate)
                return new LFTemplate82((LFSO82Lib.ILFTemplate)obj, connection);
            if (obj is LFSO82Lib.ILFVolume)
                return new LFVolume82((LFSO82Lib.ILFVolume)obj, connection);
            if (obj is LFSO82Lib.ILFLinkType)
                return new LFLinkType82((LFSO82Lib.ILFLinkType)obj, connection);
            if (obj is LFSO82Lib.ILFEntryLink)
                return new LFEntryLink82((LFSO82Lib.ILFEntryLink)obj, connection);
            if (obj is LFSO82Lib.ILFCommonStamp)
                return new LFCommonStamp82((LFSO82Lib.ILFCommonStamp)obj, connection);
            if (obj is LFSO82Lib.ILFDatabase)
                return new LFDatabase82((LFSO82Lib.ILFDatabase)obj, connection);
            if (obj is LFSO82Lib.ILFErrorObject)
                return new LFErrorObject82((LFSO82Lib.ILFErrorObject)obj, connection);
            // Reached by any unlisted kind and by null, since "is" never matches null; nothing is
            // returned for such items.
            throw new System.ArgumentException(Obnevio.Connection.Properties.Resources.BadLFSOType);
        }
    }
}
