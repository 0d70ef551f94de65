namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents an object that may have a template or field data.
    /// </summary>
    public interface ILFHasTemplate
    {
        /// <summary>
        /// Gets the field data for this object.
        /// </summary>
        LFFieldData FieldData { get; }

        /// <summary>
        /// Gets the template for this object.
        /// </summary>
        LFTemplate Template { get; }

        /// <summary>
        /// Pre loads the template, field values, and field data.
        /// </summary>
        LFFieldData PreloadFields();
    }
}
