/*
 * Evaluates one filter condition against a typed field value. EvaluateString, EvaluateDecimal,
 * EvaluateDate, EvaluateTime and EvaluateDateTime each take the field value, an operator, a case
 * flag and a list of condition values, and only the first element of that list is ever read. Each
 * of these public methods handles a null list, the Unknown operator and the IsEmpty/IsNotEmpty
 * pair itself. It hands equality and ordering to a private EvaluateSingle* helper and hands
 * substring operators to EvaluateSingleString on a text form of the value. The date-based helpers
 * compare through DateTimeEqual and DateTimeGreatThan, which share the TicksDeviation tolerance,
 * and the class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.BusinessProcess.Filters;
using System.Globalization;

namespace Obnevio.Workflow.BusinessProcess.Filters.FieldEvaluators
{
    /// <summary>
    /// Provides methods to evaluate de-serialied condition data against actual field value
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ConditionEvaluator
    {
        /// <summary>
        /// Tolerance for DateTimeEqual in 100 ns ticks. For example, 08:00:00.0 and
        /// 08:00:00.9999999 count as equal, but 08:00:00.0 and 08:00:01.0, which are 10,000,000
        /// ticks apart, do not.
        /// </summary>
        private const long TicksDeviation = 9999999L; /*1 sec - 1 tick | 10000000L - 1 == 9999999L */

        /// <summary>
        /// Checks if the condition is a negative condition 
        /// </summary>
        /// <param name="valueCount">value count</param>
        /// <param name="conditionOperator">operator</param>
        /// <returns>true if condition is a negative condition</returns>
        public static bool IsNotOperator(int valueCount, EntryConditionOperator conditionOperator)
        {
            // With no condition values, DoesNotEqual, DoesNotContains and IsEmpty count as
            // negative, but IsNotEmpty does not, so (0, IsNotEmpty) gives false.
            if (valueCount == 0)
            {
                return conditionOperator == EntryConditionOperator.DoesNotEqual || conditionOperator == EntryConditionOperator.DoesNotContains || conditionOperator == EntryConditionOperator.IsEmpty;
            }
            else if (conditionOperator == EntryConditionOperator.IsNotEmpty)
            {
                // Once any value is present, IsNotEmpty is the only negative operator: (2,
                // IsNotEmpty) is true, but (2, DoesNotEqual) is false.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Evaluates the specified condition to the specified string value
        /// </summary>
        /// <param name="value">String that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        public static bool EvaluateString(string value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            // The null check comes before the operator switch, so a null list yields false even
            // for Unknown, IsEmpty and IsNotEmpty, which never read the list.
            if (conditionValue == null)
            {
                return false;
            }

            switch (op)
            {
                // Unknown places no restriction and matches every field value, null included.
                case EntryConditionOperator.Unknown:
                    return true;
                case EntryConditionOperator.Equals:
                case EntryConditionOperator.DoesNotEqual:
                case EntryConditionOperator.GreaterThan:
                case EntryConditionOperator.LessThan:
                case EntryConditionOperator.GreaterThanOrEqualTo:
                case EntryConditionOperator.LessThanOrEqualTo:
                    // Equality and ordering go to the helper that accepts a null field value, so a
                    // null field can still equal a null condition or sort below a non-null one.
                    return EvaluateSingleNullableString(value, op, ignoreCase, conditionValue);
                case EntryConditionOperator.StartsWith:
                case EntryConditionOperator.EndsWith:
                case EntryConditionOperator.Contains:
                case EntryConditionOperator.DoesNotContains:
                    // Substring operators go to EvaluateSingleString, which returns false whenever
                    // the field or the first condition value is null, and that includes
                    // DoesNotContains.
                    return EvaluateSingleString(value, op, ignoreCase, conditionValue);
                case EntryConditionOperator.IsEmpty:
                case EntryConditionOperator.IsNotEmpty:
                    // Null and "" both count as empty, while a single space counts as not empty.
                    // The condition list only has to be non-null and is not read.
                    if (string.IsNullOrEmpty(value))
                    {
                        return op == EntryConditionOperator.IsEmpty ? true : false;
                    }

                    return op == EntryConditionOperator.IsNotEmpty ? true : false;
                default:
                    // Any operator value not listed above throws instead of returning false.
                    throw new Exception("Unknown operator: " + op.ToString());
            }
        }

        /// <summary>
        /// Evaluates the specified condition to the specified string value
        /// </summary>
        /// <param name="value">String that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        private static bool EvaluateSingleString(string value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            // An empty list yields false before index 0 is read, and elements after the first are
            // ignored.
            if (conditionValue.Count < 1)
            {
                return false;
            }

            string strToCompare = null;
            if (conditionValue[0] != null)
            {
                // A non-string condition is turned into its text form, so the number 5 becomes
                // "5".
                strToCompare = Convert.ToString(conditionValue[0]);
            }

            // A missing comparand or a null field makes every substring operator false. This
            // includes DoesNotContains, so a null field never counts as not containing something.
            if (strToCompare == null || value == null)
            {
                return false;
            }

            // The flag is true when case matters. It then selects CurrentCulture for StartsWith
            // and EndsWith, and CurrentCultureIgnoreCase is used when case is ignored.
            bool useOrdinal = !ignoreCase;
            StringComparison comparisonMode = useOrdinal ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            switch (op)
            {
                case EntryConditionOperator.Contains:
                    if (!useOrdinal)
                    {
                        // Case-insensitive Contains does not use comparisonMode. It lowers both
                        // strings with the invariant culture and runs an ordinal string.Contains,
                        // so "Invoice-17" against "VOICE" gives true.
                        return value.ToLowerInvariant().Contains(strToCompare.ToLowerInvariant()) ? true : false;
                    }
                    // Case-sensitive Contains is an ordinal search, so "Invoice-17" does not
                    // contain "VOICE".
                    return value.Contains(strToCompare);

                case EntryConditionOperator.DoesNotContains:
                    if (!useOrdinal)
                    {
                        // Uses the same lowering as Contains with the result inverted. Because ""
                        // is contained in every string, DoesNotContains with an empty comparand is
                        // false.
                        return value.ToLowerInvariant().Contains(strToCompare.ToLowerInvariant()) ? false : true;
                    }
                    return !value.Contains(strToCompare);

                case EntryConditionOperator.StartsWith:
                    // StartsWith and EndsWith honour comparisonMode, so with case ignored
                    // "Invoice-17" starts with "INV".
                    return value.StartsWith(strToCompare, comparisonMode);
                case EntryConditionOperator.EndsWith:
                    return value.EndsWith(strToCompare, comparisonMode);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Evaluates the specified condition to the specified string value
        /// </summary>
        /// <param name="value">String that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        private static bool EvaluateSingleNullableString(string value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            // Guards the list the same way as EvaluateSingleString, but here a null first element
            // stays a null comparand instead of failing.
            if (conditionValue.Count < 1)
            {
                return false;
            }

            string strToCompare = null;
            if (conditionValue[0] != null)
            {
                strToCompare = Convert.ToString(conditionValue[0]);
            }

            // Unlike EvaluateSingleString, this helper does not check value for null.
            // string.Equals treats two nulls as equal, and string.Compare sorts null before any
            // string.
            StringComparison comparisonMode = !ignoreCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

            switch (op)
            {
                case EntryConditionOperator.Equals:
                    // For example, a null field and a null condition give Equals true, and "b"
                    // against "B" with case ignored also gives Equals true.
                    return string.Equals(value, strToCompare, comparisonMode) ? true : false;
                case EntryConditionOperator.DoesNotEqual:
                    return string.Equals(value, strToCompare, comparisonMode) ? false : true;
                case EntryConditionOperator.GreaterThan:
                    // Ordering is culture-aware. A null field against "a" gives GreaterThan false
                    // and LessThan true, and "apple" against "banana" gives LessThan true.
                    return string.Compare(value, strToCompare, comparisonMode) > 0 ? true : false;
                case EntryConditionOperator.GreaterThanOrEqualTo:
                    return string.Compare(value, strToCompare, comparisonMode) >= 0 ? true : false;
                case EntryConditionOperator.LessThan:
                    return string.Compare(value, strToCompare, comparisonMode) < 0 ? true : false;
                case EntryConditionOperator.LessThanOrEqualTo:
                    return string.Compare(value, strToCompare, comparisonMode) <= 0 ? true : false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Evaluates the specified condition to the specified decimal value
        /// </summary>
        /// <param name="value">Number that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        public static bool EvaluateDecimal(decimal value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            // As with strings, a null list fails before the operator is looked at.
            if (conditionValue == null)
            {
                return false;
            }

            switch (op)
            {
                // Unknown matches any number.
                case EntryConditionOperator.Unknown:
                    return true;
                case EntryConditionOperator.Equals:
                case EntryConditionOperator.DoesNotEqual:
                case EntryConditionOperator.StartsWith:
                case EntryConditionOperator.EndsWith:
                case EntryConditionOperator.Contains:
                case EntryConditionOperator.DoesNotContains:
                case EntryConditionOperator.GreaterThan:
                case EntryConditionOperator.LessThan:
                case EntryConditionOperator.GreaterThanOrEqualTo:
                case EntryConditionOperator.LessThanOrEqualTo:
                    // Comparison and substring operators all go to one helper that converts the
                    // condition to decimal first, so a non-numeric condition fails even for
                    // Contains.
                    return EvaluateSingleDecimal(value, op, ignoreCase, conditionValue);
                case EntryConditionOperator.IsEmpty:
                case EntryConditionOperator.IsNotEmpty:
                    // Zero is the empty value, so 0 and 0.00m are empty, while every other number,
                    // negatives included, is not empty.
                    if (value == 0)
                    {
                        return op == EntryConditionOperator.IsEmpty ? true : false;
                    }

                    return op == EntryConditionOperator.IsNotEmpty ? true : false;
                default:
                    throw new Exception("Unknown operator: " + op.ToString());
            }
        }

        /// <summary>
        /// Evaluates the specified condition to the specified decimal value
        /// </summary>
        /// <param name="value">Number that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        private static bool EvaluateSingleDecimal(decimal value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            // An empty list or a null first element yields false without any conversion.
            if (conditionValue.Count < 1 || conditionValue[0] == null)
            {
                return false;
            }

            try
            {
                // Convert.ToDecimal parses text with the current culture. Unparsable text throws
                // FormatException and a non-convertible object throws InvalidCastException, and
                // the handlers below turn both into false. An OverflowException, such as one from
                // a double beyond decimal's range, is not caught here and reaches the caller.
                var decimalValue = Convert.ToDecimal(conditionValue[0]);
                switch (op)
                {
                    case EntryConditionOperator.Equals:
                        // Decimal equality ignores scale, so a field of 12.50m equals the
                        // condition "12.5".
                        return value == decimalValue;
                    case EntryConditionOperator.DoesNotEqual:
                        return value != decimalValue;
                    case EntryConditionOperator.GreaterThan:
                        return value > decimalValue;
                    case EntryConditionOperator.GreaterThanOrEqualTo:
                        return value >= decimalValue;
                    case EntryConditionOperator.LessThan:
                        return value < decimalValue;
                    case EntryConditionOperator.LessThanOrEqualTo:
                        return value <= decimalValue;
                    case EntryConditionOperator.StartsWith:
                    case EntryConditionOperator.EndsWith:
                    case EntryConditionOperator.Contains:
                    case EntryConditionOperator.DoesNotContains:
                        // Substring operators compare the current-culture text of both numbers,
                        // and there scale does matter. The field 12.50m formats as "12.50" and the
                        // condition as "12.5", so Contains and StartsWith are true but EndsWith is
                        // false.
                        List<Object> strCondition = new List<object>();
                        strCondition.Add(decimalValue.ToString(CultureInfo.CurrentCulture));
                        return EvaluateSingleString(value.ToString(CultureInfo.CurrentCulture), op, ignoreCase, strCondition);
                    default:
                        break;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Evaluates the specified condition to the specified datetime value
        /// </summary>
        /// <param name="value">Datetime that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        public static bool EvaluateDate(DateTime value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            if (conditionValue == null)
            {
                return false;
            }

            switch (op)
            {
                case EntryConditionOperator.Unknown:
                    return true;
                case EntryConditionOperator.Equals:
                case EntryConditionOperator.DoesNotEqual:
                case EntryConditionOperator.GreaterThan:
                case EntryConditionOperator.LessThan:
                case EntryConditionOperator.GreaterThanOrEqualTo:
                case EntryConditionOperator.LessThanOrEqualTo:
                    return EvaluateSingleDate(value, op, ignoreCase, conditionValue);
                case EntryConditionOperator.StartsWith:
                case EntryConditionOperator.EndsWith:
                case EntryConditionOperator.Contains:
                case EntryConditionOperator.DoesNotContains:
                    // Substring operators match the current culture's short date text of the field
                    // against the raw condition text. The condition is not converted to a date,
                    // and the field's time of day plays no part.
                    return EvaluateSingleString(value.ToShortDateString(), op, ignoreCase, conditionValue);
                case EntryConditionOperator.IsEmpty:
                case EntryConditionOperator.IsNotEmpty:
                    // DateTime.MinValue, which is also what default(DateTime) holds, is the empty
                    // value.
                    if (value == DateTime.MinValue)
                    {
                        return op == EntryConditionOperator.IsEmpty ? true : false;
                    }

                    return op == EntryConditionOperator.IsNotEmpty ? true : false;
                default:
                    throw new Exception("Unknown operator: " + op.ToString());
            }
        }

        /// <summary>
        /// Evaluates the specified condition to the specified datetime value
        /// </summary>
        /// <param name="value">Datetime that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        private static bool EvaluateSingleDate(DateTime value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            // An empty list or a null first element yields false without any conversion.
            if (conditionValue.Count < 1 || conditionValue[0] == null)
            {
                return false;
            }

            try
            {
                // Convert.ToDateTime parses text with the current culture. Unparsable text lands
                // in the FormatException handler and an object such as a bool lands in the
                // InvalidCastException handler, and both give false.
                var dateTimeValue = Convert.ToDateTime(conditionValue[0]);
                // Both sides are cut to midnight, so only the calendar day counts. Their
                // difference is then zero or whole days, and the one-second tolerance never
                // changes the result. For example, a field at 10:30 and a condition at 23:59 on
                // the same day give Equals true and GreaterThan false.
                dateTimeValue = dateTimeValue.Date;
                value = value.Date;
                switch (op)
                {
                    case EntryConditionOperator.Equals:

                        return DateTimeEqual(value, dateTimeValue);

                    case EntryConditionOperator.DoesNotEqual:

                        return !DateTimeEqual(value, dateTimeValue);

                    case EntryConditionOperator.GreaterThan:

                        return DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.GreaterThanOrEqualTo:

                        // Built as equal-or-greater, so it uses the same tolerance as Equals.
                        return DateTimeEqual(value, dateTimeValue) || DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.LessThan:

                        // LessThan is derived as neither equal nor greater, which makes it the
                        // exact opposite of GreaterThanOrEqualTo.
                        return !DateTimeEqual(value, dateTimeValue) && !DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.LessThanOrEqualTo:

                        // LessThanOrEqualTo is simply not-greater, the complement of GreaterThan.
                        return !DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.StartsWith:
                    case EntryConditionOperator.EndsWith:
                    case EntryConditionOperator.Contains:
                    case EntryConditionOperator.DoesNotContains:
                        List<Object> strCondition = new List<object>();
                        strCondition.Add(dateTimeValue.ToString(CultureInfo.CurrentCulture));
                        return EvaluateSingleString(value.ToString(CultureInfo.CurrentCulture), op, ignoreCase, strCondition);
                    default:
                        break;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Evaluates the specified condition to the specified time value
        /// </summary>
        /// <param name="value">Datetime that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        public static bool EvaluateTime(DateTime value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            if (conditionValue == null)
            {
                return false;
            }

            switch (op)
            {
                case EntryConditionOperator.Unknown:
                    return true;
                case EntryConditionOperator.Equals:
                case EntryConditionOperator.DoesNotEqual:
                case EntryConditionOperator.GreaterThan:
                case EntryConditionOperator.LessThan:
                case EntryConditionOperator.GreaterThanOrEqualTo:
                case EntryConditionOperator.LessThanOrEqualTo:
                    return EvaluateSingleTime(value, op, ignoreCase, conditionValue);
                case EntryConditionOperator.StartsWith:
                case EntryConditionOperator.EndsWith:
                case EntryConditionOperator.Contains:
                case EntryConditionOperator.DoesNotContains:
                    // Substring operators match the current culture's short time text of the field
                    // against the raw condition text, without converting the condition.
                    return EvaluateSingleString(value.ToShortTimeString(), op, ignoreCase, conditionValue);
                case EntryConditionOperator.IsEmpty:
                case EntryConditionOperator.IsNotEmpty:
                    // Only DateTime.MinValue itself counts as empty, so midnight on any other day
                    // is a time that is not empty.
                    if (value == DateTime.MinValue)
                    {
                        return op == EntryConditionOperator.IsEmpty ? true : false;
                    }

                    return op == EntryConditionOperator.IsNotEmpty ? true : false;
                default:
                    throw new Exception("Unknown operator: " + op.ToString());
            }
        }

        /// <summary>
        /// Evaluates the specified condition to the specified time value
        /// </summary>
        /// <param name="value">Datetime that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        private static bool EvaluateSingleTime(DateTime value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            if (conditionValue.Count < 1 || conditionValue[0] == null)
            {
                return false;
            }

            try
            {
                // Whatever date the conversion yields is discarded on the next line, including the
                // current date that time-only text such as "08:15" receives.
                var dateTimeValue = Convert.ToDateTime(conditionValue[0]);
                // Both values are moved onto DateTime.MinValue plus their time of day, so only
                // clock time is compared and the tolerance applies. For example, 08:15:00.2 equals
                // 08:15:00.9, 08:15:00 does not equal 08:15:01, and 23:59 is greater than 00:01
                // whatever the dates were.
                dateTimeValue = DateTime.MinValue.Add(dateTimeValue.TimeOfDay);
                value = DateTime.MinValue.Add(value.TimeOfDay);
                switch (op)
                {
                    case EntryConditionOperator.Equals:

                        return DateTimeEqual(value, dateTimeValue);

                    case EntryConditionOperator.DoesNotEqual:

                        return !DateTimeEqual(value, dateTimeValue);

                    case EntryConditionOperator.GreaterThan:

                        return DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.GreaterThanOrEqualTo:

                        return DateTimeEqual(value, dateTimeValue) || DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.LessThan:

                        return !DateTimeEqual(value, dateTimeValue) && !DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.LessThanOrEqualTo:

                        return !DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.StartsWith:
                    case EntryConditionOperator.EndsWith:
                    case EntryConditionOperator.Contains:
                    case EntryConditionOperator.DoesNotContains:
                        List<Object> strCondition = new List<object>();
                        strCondition.Add(dateTimeValue.ToString(CultureInfo.CurrentCulture));
                        return EvaluateSingleString(value.ToString(CultureInfo.CurrentCulture), op, ignoreCase, strCondition);
                    default:
                        break;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Evaluates the specified condition to the specified DateTime value
        /// </summary>
        /// <param name="value">DateTime that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        public static bool EvaluateDateTime(DateTime value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            if (conditionValue == null)
            {
                return false;
            }

            switch (op)
            {
                // Unlike the string, decimal, date and time evaluators, Unknown here matches
                // nothing and returns false.
                case EntryConditionOperator.Unknown:
                    return false;
                case EntryConditionOperator.Equals:
                case EntryConditionOperator.DoesNotEqual:
                case EntryConditionOperator.GreaterThan:
                case EntryConditionOperator.LessThan:
                case EntryConditionOperator.GreaterThanOrEqualTo:
                case EntryConditionOperator.LessThanOrEqualTo:
                    return EvaluateSingleDateTime(value, op, ignoreCase, conditionValue);
                case EntryConditionOperator.StartsWith:
                case EntryConditionOperator.EndsWith:
                case EntryConditionOperator.Contains:
                case EntryConditionOperator.DoesNotContains:
                    // Substring operators use the field's default ToString, which is the current
                    // culture's short date plus long time, against the raw condition text.
                    return EvaluateSingleString(value.ToString(), op, ignoreCase, conditionValue);
                case EntryConditionOperator.IsEmpty:
                case EntryConditionOperator.IsNotEmpty:
                    // Uses the same MinValue emptiness rule as the date and time evaluators.
                    if (value == DateTime.MinValue)
                    {
                        return op == EntryConditionOperator.IsEmpty ? true : false;
                    }

                    return op == EntryConditionOperator.IsNotEmpty ? true : false;
                default:
                    throw new Exception("Unknown operator: " + op.ToString());
            }
        }

        /// <summary>
        /// Evaluates the specified condition to the specified datetime value
        /// </summary>
        /// <param name="value">DateTime that this condition is against</param>
        /// <param name="op">operator</param>
        /// <param name="ignoreCase">Ignore case or not</param>
        /// <param name="conditionValue">condition value</param>
        /// <returns>True if succeds; otherwise, false.</returns>
        private static bool EvaluateSingleDateTime(DateTime value, EntryConditionOperator op, bool ignoreCase, List<object> conditionValue)
        {
            if (conditionValue.Count < 1 || conditionValue[0] == null)
            {
                return false;
            }

            try
            {
                // The full timestamp is kept, so the comparison is exact to the tick except for
                // the tolerance.
                var dateTimeValue = Convert.ToDateTime(conditionValue[0]);
                switch (op)
                {
                    // For example, a field at 10:00:00.5 and a condition at 10:00:01.2 are
                    // 7,000,000 ticks apart, which is within TicksDeviation. Equals,
                    // GreaterThanOrEqualTo and LessThanOrEqualTo are therefore true, while
                    // GreaterThan and LessThan are false.
                    case EntryConditionOperator.Equals:

                        return DateTimeEqual(value, dateTimeValue);

                    case EntryConditionOperator.DoesNotEqual:

                        return !DateTimeEqual(value, dateTimeValue);

                    case EntryConditionOperator.GreaterThan:

                        return DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.GreaterThanOrEqualTo:

                        return DateTimeEqual(value, dateTimeValue) || DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.LessThan:

                        return !DateTimeEqual(value, dateTimeValue) && !DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.LessThanOrEqualTo:

                        return !DateTimeGreatThan(value, dateTimeValue);

                    case EntryConditionOperator.StartsWith:
                    case EntryConditionOperator.EndsWith:
                    case EntryConditionOperator.Contains:
                    case EntryConditionOperator.DoesNotContains:
                        List<Object> strCondition = new List<object>();
                        strCondition.Add(dateTimeValue.ToString(CultureInfo.CurrentCulture));
                        return EvaluateSingleString(value.ToString(CultureInfo.CurrentCulture), op, ignoreCase, strCondition);
                    default:
                        break;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// The Ticks comparison ignores DateTimeKind, so a UTC value and a local value with the
        /// same clock reading compare as equal.
        /// </summary>
        private static bool DateTimeEqual(DateTime lhs, DateTime rhs)
        {
            // Tick counts are non-negative and below about 3.2e18, so the subtraction cannot
            // overflow a long and Math.Abs never receives long.MinValue.
            Int64 diff = Math.Abs(lhs.Ticks - rhs.Ticks);
            return diff <= TicksDeviation ? true : false;
        }

        private static bool DateTimeGreatThan(DateTime lhs, DateTime rhs)
        {
            // Strictly greater means later by more than the tolerance, that is by at least
            // 10,000,000 ticks. A gap of 9,999,999 ticks counts as equal, not greater.
            return !DateTimeEqual(lhs, rhs) && lhs.Ticks - rhs.Ticks > 0;
        }
    }
}
