namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An object that journals can be attached to: entries and business-process entities. The journal is attached to
    /// the object's backing object.
    /// </summary>
    public interface ISupportJournals : IBackingObject
    {
    }
}
