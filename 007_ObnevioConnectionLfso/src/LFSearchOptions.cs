using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Holds search settings; the constructor gives defaults meaning no limits and no fuzzy
    /// matching.
    /// </summary>
    public class LFSearchOptions
    {
        /// <summary>
        /// Search for matching records in Obnevio:
        /// None means all words must be present and spelled exactly; and also
        /// Percentage means some words must be present, with an accuracy percentage specified in the FuzzyValue property; and also
        /// LetterNumber means some words must be present, with fewer than the specified number of mismatched or misspelled letters in the FuzzyValue property.
        /// </summary>
        public LFFuzzyType FuzzyLevel { get; set; }

        /// <summary>
        /// Whether the search should include shortcuts or not.
        /// </summary>
        public bool IncludeShortcuts { get; set; }

        /// <summary>
        /// The value of FuzzyLevel used to search for matching records in Obnevio:
        /// If None, it has no significance for the search.
        /// If Percentage, it is a number that is the required accurary where 100 is identically matched; and normally
        /// it is 85 or less for any matches to occur.s
        /// If LetterNumber, it is a number that is the number of letters that any matched string must be close to matching the required string.
        /// </summary>
        public int FuzzyValue { get; set; }

        /// <summary>
        /// Specifies the Repository Access command query string. More detailed information about this command can be found in the Obnevio Repository Access Programmer’s Guide.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// The format to be used to convert dates to items used in query.  Expected format of ‘M’ for month, ‘D' for days, and ‘Y’ for Year.  All other characters will be ignored.  Format may be given in any order.
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// The sleep cycle between executing mutliple search commands.
        /// </summary>
        public TimeSpan SleepCycle { get; set; }

        /// <summary>
        /// The collation string used for full text search.
        /// </summary>
        public string ComparisonCollation { get; set; }

        /// <summary>
        /// The maximum number of full text tokens to expand during a full text search.
        /// A full text token is a word, word root, or any string enclosed in single quotes as in a = 'apple'.
        /// Any value equal to or less than 0 will remove the limit.
        /// </summary>
        public int FullTextSearchLimit { get; set; }

        /// <summary>
        /// The amount of time in milliseconds until a search will timeout.
        /// If equal to -1, it is infinite.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// The maximum number of results to return. A value of -1 will return all results found.
        /// </summary>
        public int ResultCount { get; set; }

        /// <summary>
        /// This causes the morphological variations of find words to be automatically searched.
        /// </summary>
        public bool EnableStemming { get; set; }

        /// <summary>
        /// Initialize a new instance of the LFSearchOptions class.
        /// </summary>
        public LFSearchOptions()
        {
            FuzzyLevel = LFFuzzyType.None;
            IncludeShortcuts = false;
            SleepCycle = TimeSpan.FromMilliseconds(250.0);
            // -1 means no timeout and, for the two limits below, no limit.
            Timeout = -1;
            FullTextSearchLimit = -1;
            // An empty collation string is used where no collation is chosen; Command and
            // DateFormat stay null until set.
            ComparisonCollation = String.Empty;
            ResultCount = -1;
            EnableStemming = false;
        }

        /// <summary>
        /// Sets the DateFormat to the current culture's DateFormat 
        /// </summary>
        public void SetDateFormatToLocalFormat()
        {
            // The set is case-insensitive and keeps insertion order here, so each of D, M and Y
            // appears at most once, in the order first seen.
            HashSet<String> strSet = new HashSet<String>(StringComparer.CurrentCultureIgnoreCase);
            foreach (char c in System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)
            {
                switch (c)
                {
                    case ('D'):
                    case ('d'):
                    case ('M'):
                    case ('m'):
                    case ('Y'):
                    case ('y'):
                        // Upper-casing makes 'd' and 'D' the same entry.
                        strSet.Add(c.ToString().ToUpper());
                        break;
                    default:
                        break;
                }
            }

            // Example: the pattern "M/d/yyyy" gives "MDY", and "dd.MM.yyyy" gives "DMY".
            DateFormat = String.Join(String.Empty, strSet);
        }
    }
}
