using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies what type of data a template field will contain.
    /// </summary>
    public enum LFFieldType
    {
        /// <summary>
        /// Indicates the field type is unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Indicates that the template field can hold a text string value.
        /// </summary>
        String = 1,
        /// <summary>
        /// Indicates that the template field is a drop down list.
        /// </summary>
        List = 2,
        /// <summary>
        /// Indicates that the template field is a floating point value such as (2.8, 8.9, 5/2, 7.8e+12).
        /// </summary>
        Number = 3,
        /// <summary>
        /// Indicates that the the template field is an integer with a range of approximately +/- 2 billion.
        /// </summary>
        Long = 4,
        /// <summary>
        /// Indicates that the template field is an integer with a range of -32,768 to 32,767.
        /// </summary>
        Short = 5,
        /// <summary>
        /// Indicates that the template field stores a date.
        /// </summary>
        Date = 6,
        /// <summary>
        /// Indicates that the template field stores a date and time.
        /// </summary>
        DateTime,
        /// <summary>
        /// Indicates that the template field stores a time.
        /// </summary>
        Time,
        /// <summary>
        /// Indicates that the template field stores BLOB data.
        /// </summary>
        Blob,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Boolean = 10,
        Dollars = 11,
        Double = 12,
        FPNumber = 13,
        None = 14,
        Sound = 15,
        StringSingleLine = 16,
        UserType = 17
    }

}
