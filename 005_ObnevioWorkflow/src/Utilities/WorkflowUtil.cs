/*
 * Turns a workflow name into an upper-case, identifier-style string. Letters, digits, marks and
 * connector punctuation are kept, every other character becomes its hexadecimal code, and a
 * leading digit gets an Item prefix. The output stops growing near MaxIdentifierLength characters.
 */
using System;
using System.Globalization;
using System.Text;

namespace Obnevio.Workflow.Utilities
{
    /// <summary>
    /// Provides various utility methods for Workflow operations.
    /// </summary>
    public static class WorkflowUtil
    {
        internal const int MaxIdentifierLength = 511;

        /// <summary>
        /// Standardizes the workflow name in order to ensure it can be stored within a Repository attributes.
        /// </summary>
        /// <param name="workflowName">The workflow name.</param>
        public static string StandardizeWorkflowName(string workflowName)
        {
            // Null and empty names are returned unchanged, so the result can be null; every other
            // input yields a non-empty string.
            if (string.IsNullOrEmpty(workflowName))
                return workflowName;
            else
                return MakeValid(workflowName).ToUpperInvariant();
        }

        private static string MakeValid(string identifier)
        {
            StringBuilder builder = new StringBuilder();

            // The length test runs before each character, and one step can append up to four
            // characters, so the result can exceed 511 by a few characters, up to 514 at most.
            for (int i = 0; i < identifier.Length && builder.Length < MaxIdentifierLength; i++)
            {
                char c = identifier[i];

                if (IsValid(c))
                {
                    // Example: "1st run" becomes Item1st20run, then ITEM1ST20RUN after the
                    // upper-casing in StandardizeWorkflowName.
                    if (builder.Length == 0 && !IsValidStart(c))
                    {
                        builder.Append("Item");
                    }

                    builder.Append(c);
                }
                else
                {
                    int intOfC = c;
                    // The hex code has no padding or separator, so "." gives 2E and a tab gives 9.
                    builder.Append(intOfC.ToString("X"));
                }
            }

            if (builder.Length == 0)
            {
                return "Item";
            }

            return builder.ToString();
        }

        private static bool IsValid(char c)
        {
            UnicodeCategory cat = char.GetUnicodeCategory(c);
            switch (cat)
            {
                case UnicodeCategory.UppercaseLetter:
                case UnicodeCategory.LowercaseLetter:
                case UnicodeCategory.TitlecaseLetter:
                case UnicodeCategory.ModifierLetter:
                case UnicodeCategory.OtherLetter:
                case UnicodeCategory.NonSpacingMark:
                case UnicodeCategory.SpacingCombiningMark:
                case UnicodeCategory.DecimalDigitNumber:
                case UnicodeCategory.ConnectorPunctuation:
                    return true;

                default:
                    return false;
            }
        }

        private static bool IsValidStart(char c)
        {
            UnicodeCategory cat = char.GetUnicodeCategory(c);
            if (cat == UnicodeCategory.DecimalDigitNumber)
                return false;
            return true;
        }
    }
}
