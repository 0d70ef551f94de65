namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents the border style of an <see cref="ILFTextboxAnnotation"/>.
    /// </summary>
    public enum BorderStyle
    {
        /// <summary>
        /// Indicates a solid line.
        /// </summary>
        Line = 0,

        /// <summary>
        /// Indicates a line of blocks and spaces.
        /// </summary>
        LineSpace = 1,

        /// <summary>
        /// Indicates a line of dots.
        /// </summary>
        Dot = 2,

        /// <summary>
        /// Indicates a line of blocks and dots.
        /// </summary>
        LineDot = 3,

        /// <summary>
        /// Indicates a line of blocks and two dots.
        /// </summary>
        LineDotDot = 4,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Checkered = 5,
        DiagonalStripes = 6,
        HorizontalStripes = 7,
        Solid = 8,
        SolidThick = 9
    }
}
