namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// This interface provides direct access to the object wrapped by the <see cref="LFObject"/> wrapper.
    /// </summary>
    public interface IBackingObject
    {
        /// <summary>
        /// Gets the backing object instance enclosed in the <see cref="LFObject"/> wrapper.
        /// </summary>
        /// <value>An object instance that is an appropriate LFI object instance derived from <see cref="LFObject"/>.</value>
        object BackingObject { get; }
    }
}
