namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Sets the Fuzzy Search method for a full text index.
    /// </summary>
    public enum LFFuzzyType
    {
        /// <summary>
        /// Sets Fuzzy Searching off.
        /// </summary>
        None = 1,
        /// <summary>
        /// Sets Fuzzy Searching to compare the percentage of similar text.
        /// </summary>
        Percentage = 2,
        /// <summary>
        /// Sets Fuzzy Searching to compare the number of similar letters and numbers.
        /// </summary>
        LetterNumber = 3,
        /// <summary>
        /// Sets Fuzzy Searching to the widest similarity the server allows.
        /// </summary>
        Maximum = 4,
        /// <summary>
        /// Sets Fuzzy Searching to compare how words sound (Soundex).
        /// </summary>
        Soundex = 5,
        /// <summary>
        /// Sets Fuzzy Searching to compare how words sound (Metaphone).
        /// </summary>
        Metaphone = 6
    }
}
