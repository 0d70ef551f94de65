using System;
using System.Globalization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Design-time checks of the date and duration texts that activities resolve at run time.</summary>
    public static class ValidationUtility
    {
        /// <summary>
        /// Checks a date text: empty fails when required; a text with tokens passes when tokens are
        /// allowed and is only a warning otherwise (the resolved text is parsed at run time);
        /// anything else must parse as a date (dateOnly) or date and time in the current culture.
        /// </summary>
        public static bool ValidateDateTime(string value, bool required, bool allowTokens, bool dateOnly, out string error, out bool isWarning)
        {
            error = null;
            isWarning = false;
            DateTime parsed;
            if (string.IsNullOrWhiteSpace(value) ? !required : DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
                return true;
            if (TokenParser.HasTokens(value))
            {
                if (allowTokens)
                    return true;
                isWarning = true;
            }
            error = string.Format(dateOnly ? ActivityWarnings.DateCouldNotBeParsed : ActivityWarnings.DateTimeCouldNotBeParsed, value);
            return false;
        }

        /// <summary>A days/hours/minutes text is empty, a whole number of zero or more, or holds tokens.</summary>
        public static bool ValidateDurationComponentString(string value, string propertyName, string componentName, out string error)
        {
            int number;
            error = null;
            if (string.IsNullOrWhiteSpace(value) || TokenParser.HasTokens(value)
                || (int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out number) && number >= 0))
                return true;
            error = string.Format("{0}: {1} must be a whole number of zero or more.", propertyName, componentName);
            return false;
        }
    }
}
