namespace Obnevio.Configuration
{
    /// <summary>
    /// A configuration element that is found in its <see cref="ElementCollection{T}"/> by a key.
    /// </summary>
    public interface IObjectWithKey
    {
        string Key { get; }
    }
}
