/*
 * Answers whether a 1-based page lies in a comma-separated list of single pages and inclusive
 * ranges. The text is parsed on the first IsInRange call, and the intervals are cached in parts
 * until Range is set again. ValidateRange runs the same parser and turns its FormatException into
 * Invalid. Overlapping or repeated items are accepted and are simply checked in turn.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.Collections
{
    /// <summary>
    /// A set of 1-based page numbers written as a list like "1,8,3-5,7". A null, empty or blank range
    /// holds every page.
    /// </summary>
    public class PageRange
    {
        public enum ValidationResult
        {
            Valid,
            Invalid,
        }

        private string range;
        /// <summary>
        /// Parsed (first, last) intervals, inclusive at both ends; null means the current text has
        /// not been parsed yet.
        /// </summary>
        private List<KeyValuePair<int, int>> parts;

        public string Range
        {
            get { return this.range; }
            set
            {
                this.range = value;
                // Dropping the cache makes the next IsInRange parse the new text.
                this.parts = null;
            }
        }

        /// <summary>Throws FormatException when the range is not a valid list.</summary>
        public bool IsInRange(int page)
        {
            if (string.IsNullOrWhiteSpace(this.range))
                return true;
            // When Parse throws, parts stays null, so every later call throws again until Range
            // changes.
            if (this.parts == null)
                this.parts = Parse(this.range);
            foreach (KeyValuePair<int, int> part in this.parts)
            {
                if (page >= part.Key && page <= part.Value)
                    return true;
            }
            return false;
        }

        /// <summary>Valid for a list of page numbers and "first-last" ranges of positive numbers.</summary>
        public static ValidationResult ValidateRange(string range)
        {
            if (string.IsNullOrWhiteSpace(range))
                return ValidationResult.Valid;
            try
            {
                Parse(range);
                return ValidationResult.Valid;
            }
            catch (FormatException)
            {
                return ValidationResult.Invalid;
            }
        }

        private static List<KeyValuePair<int, int>> Parse(string range)
        {
            List<KeyValuePair<int, int>> result = new List<KeyValuePair<int, int>>();
            foreach (string item in range.Split(','))
            {
                // For example, "3-5" gives (3,5) and "8" gives (8,8). "1-2-3" has three ends and
                // is rejected, and "-5" fails on its empty first end.
                string[] ends = item.Split('-');
                if (ends.Length > 2)
                    throw new FormatException("Invalid page range: " + item);
                int first = ParsePage(ends[0]);
                int last = ends.Length == 2 ? ParsePage(ends[1]) : first;
                if (last < first)
                    throw new FormatException("Invalid page range: " + item);
                result.Add(new KeyValuePair<int, int>(first, last));
            }
            return result;
        }

        private static int ParsePage(string text)
        {
            int page;
            // NumberStyles.None allows digits only, so signs, separators and an empty item (as in
            // "1,,2") fail. Trim lets " 3 " through, and 0 fails the page < 1 test.
            if (!int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out page) || page < 1)
                throw new FormatException("Invalid page number: " + text);
            return page;
        }
    }
}
