/*
 * Converts condition values between current-culture text and prefixed invariant strings, and
 * evaluates a metadata field's values against a condition's values according to the field type.
 * CultureConversionHelper turns culture-formatted dates, times and numbers into strings tagged
 * "I:" or "IU:", and back into current-culture strings or DateTime and decimal values; the four
 * culture classes do the per-value work. FieldEvaluator.CreateEvaluator picks a string, temporal,
 * numeric or unsupported evaluator, whose Evaluate settles IsEmpty and IsNotEmpty itself and
 * otherwise calls the overridden EvaluateFieldValues. The numeric and temporal evaluators first
 * turn tagged right-hand values back into current-culture text, then pass each field value to
 * ConditionEvaluator until one matches, leaving what they compared in the trace properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BP = Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.BusinessProcess.Filters.FieldEvaluators
{
    /// <summary>
    /// Static helpers; the typed wrappers only fix the MetadataFieldType passed to
    /// ConvertToInvariantCulture or ConvertToCurrentCulture.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CultureConversionHelper
    {
        public static List<object> ConvertToInvariantNumbers(List<object> values)
        {
            return CultureConversionHelper.ConvertToInvariantCulture(MetadataFieldType.Numeric, values);
        }

        /// <summary>
        /// leaveAsString true yields formatted current-culture strings; false yields decimal
        /// values.
        /// </summary>
        public static List<object> ConvertToLocalNumbers(List<object> values, bool leaveAsString)
        {
            return CultureConversionHelper.ConvertToCurrentCulture(MetadataFieldType.Numeric, values, leaveAsString);
        }

        public static List<object> ConvertToInvariantDate(List<object> values)
        {
            return CultureConversionHelper.ConvertToInvariantCulture(MetadataFieldType.Date, values);
        }

        /// <summary>
        /// The date, time and date-time wrappers rely on the default useString of true, so they
        /// return strings rather than DateTime values.
        /// </summary>
        public static List<object> ConvertToLocalDate(List<object> values)
        {
            return CultureConversionHelper.ConvertToCurrentCulture(MetadataFieldType.Date, values);
        }

        public static List<object> ConvertToInvariantTime(List<object> values)
        {
            return CultureConversionHelper.ConvertToInvariantCulture(MetadataFieldType.Time, values);
        }

        public static List<object> ConvertToLocalTime(List<object> values)
        {
            return CultureConversionHelper.ConvertToCurrentCulture(MetadataFieldType.Time, values);
        }

        public static List<object> ConvertToInvariantDateTime(List<object> values)
        {
            return CultureConversionHelper.ConvertToInvariantCulture(MetadataFieldType.DateTime, values);
        }

        public static List<object> ConvertToLocalDateTime(List<object> values)
        {
            return CultureConversionHelper.ConvertToCurrentCulture(MetadataFieldType.DateTime, values);
        }

        /// <summary>
        /// Returns a new list in which each entry that parses as the field type in the current
        /// culture is replaced by its tagged invariant string. Empty or unparsable entries, and all
        /// entries for other field types such as String, keep their original object. Under en-US,
        /// Date "3/4/2021" becomes "I:03/04/2021" and Numeric "1,234.5" becomes "I:1234.5".
        /// </summary>
        public static List<object> ConvertToInvariantCulture(MetadataFieldType fieldType, List<object> values)
        {
            List<object> result = new List<object>(values);

            if (values != null)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    // Non-string entries are formatted with Convert.ToString first, so a DateTime
                    // or decimal is reparsed from its current-culture text.
                    string currentCultureData = null;
                    if (result[i] is string)
                    {
                        currentCultureData = result[i] as string;
                    }
                    else
                    {
                        currentCultureData = Convert.ToString((result[i]));
                    }
                    if (!string.IsNullOrEmpty(currentCultureData))
                    {
                        switch (fieldType)
                        {
                            case MetadataFieldType.Date:
                                InvariantCultureDateTime invariantCultureDate = new InvariantCultureDateTime(currentCultureData, true, false);
                                if (invariantCultureDate.ConversionSuccessful)
                                {
                                    result[i] = invariantCultureDate.InvariantValue;
                                }
                                break;

                            // Time values keep a date part and, through the three-argument
                            // constructor, are shifted to UTC and tagged "IU:".
                            case MetadataFieldType.Time:
                                InvariantCultureDateTime invariantCultureTime = new InvariantCultureDateTime(currentCultureData, false, true);
                                if (invariantCultureTime.ConversionSuccessful)
                                {
                                    result[i] = invariantCultureTime.InvariantValue;
                                }
                                break;

                            case MetadataFieldType.DateTime:
                                InvariantCultureDateTime invariantCultureDateTime = new InvariantCultureDateTime(currentCultureData, true, true);
                                if (invariantCultureDateTime.ConversionSuccessful)
                                {
                                    result[i] = invariantCultureDateTime.InvariantValue;
                                }
                                break;

                            // Short and Long are parsed as decimals, so an input with a fractional
                            // part keeps it in the stored form.
                            case MetadataFieldType.Numeric:
                            case MetadataFieldType.Short:
                            case MetadataFieldType.Long:
                                InvariantCultureDecimal invariantCultureData = new InvariantCultureDecimal(currentCultureData);
                                if (invariantCultureData.ConversionSuccessful)
                                {
                                    result[i] = invariantCultureData.InvariantValue;
                                }
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reverses ConvertToInvariantCulture. Entries carrying the "I:" or "IU:" prefix are parsed
        /// with invariant rules and replaced by a current-culture string when useString is true, or
        /// by a DateTime or decimal when it is false. Entries without a prefix fail conversion and
        /// keep their original object, so untagged text typed in the current culture passes through
        /// unchanged.
        /// </summary>
        public static List<object> ConvertToCurrentCulture(MetadataFieldType fieldType, List<object> values, bool useString = true)
        {
            List<object> result = new List<object>(values);

            if (values != null)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    string invariantCultureData = null;
                    if (result[i] is string)
                    {
                        invariantCultureData = result[i] as string;
                    }
                    else
                    {
                        // A null entry becomes an empty string here; that has no prefix, so the
                        // entry stays null in the result.
                        invariantCultureData = Convert.ToString(result[i]);
                    }

                    switch (fieldType)
                    {
                        case MetadataFieldType.Date:
                            // A Date renders with ShortDatePattern only; any time of day is
                            // dropped from the string but kept in LocalTime.
                            CurrentCultureDateTime currentDate = new CurrentCultureDateTime(invariantCultureData, true, false);
                            if (currentDate.ConversionSuccessful)
                            {
                                if (useString)
                                {
                                    result[i] = currentDate.LocalValue;
                                }
                                else
                                {
                                    result[i] = currentDate.LocalTime;
                                }
                            }
                            break;

                        case MetadataFieldType.Time:
                            CurrentCultureDateTime currentTime = new CurrentCultureDateTime(invariantCultureData, false, true);
                            if (currentTime.ConversionSuccessful)
                            {
                                if (useString)
                                {
                                    result[i] = currentTime.LocalValue;
                                }
                                else
                                {
                                    result[i] = currentTime.LocalTime;
                                }
                            }
                            break;

                        case MetadataFieldType.DateTime:
                            CurrentCultureDateTime currentDateTime = new CurrentCultureDateTime(invariantCultureData, true, true);
                            if (currentDateTime.ConversionSuccessful)
                            {
                                if (useString)
                                {
                                    result[i] = currentDateTime.LocalValue;
                                }
                                else
                                {
                                    result[i] = currentDateTime.LocalTime;
                                }
                            }
                            break;

                        case MetadataFieldType.Numeric:
                        case MetadataFieldType.Short:
                        case MetadataFieldType.Long:
                            CurrentCultureDecimal currentData = new CurrentCultureDecimal(invariantCultureData);
                            if (currentData.ConversionSuccessful)
                            {
                                if (useString)
                                {
                                    result[i] = currentData.LocalValue;
                                }
                                else
                                {
                                    result[i] = currentData.LocalNumber;
                                }
                            }
                            break;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Base evaluator used for String and List fields: it compares the text of each field value
    /// with the right-hand values through ConditionEvaluator.EvaluateString.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FieldEvaluator
    {
        /// <summary>
        /// Returned by CreateEvaluator for types without an evaluator and never matches. IsEmpty,
        /// IsNotEmpty and the DoesNotEqual emptiness rule in Evaluate still apply, because they run
        /// outside EvaluateFieldValues.
        /// </summary>
        private class NonSupportedFieldEvaluator: FieldEvaluator
        {
            protected override bool EvaluateFieldValues(EntryConditionOperator effectiveOperator, List<object> fieldValues, List<object> rightHandSide)
            {
                TraceInfo = ResultType.NotSupported;
                return false;
            }
        }

        /// <summary>
        /// Reason stored in TraceInfo for the outcome that Evaluate or an override chose to
        /// explain.
        /// </summary>
        public enum ResultType
        {
            None,
            FieldsAreEmpty,
            FieldsAreNotEmpty,
            HasChangedValueCount,
            IsNotOperatorAndEmpty,
            NotSupported
        }
        
        /// <summary>
        /// Evaluate sets TraceInfo only on the emptiness and DoesNotEqual paths, and
        /// NonSupportedFieldEvaluator sets it too. After a plain match or mismatch, TraceInfo keeps
        /// whatever value it had before.
        /// </summary>
        public FieldEvaluator()
        {
            TraceInfo = ResultType.None;
        }
        public string FieldName { get; set; }
        public MetadataFieldType FieldType { get; set; }
        public EntryConditionOperator Operator { get; set; }
        public List<object> RightHandSideValues { get; set; }
        public List<object> FieldData { get; set; }
        /// <summary>
        /// Defaults to false because neither CreateEvaluator nor Evaluate sets it; it is passed to
        /// every ConditionEvaluator call.
        /// </summary>
        public bool IgnoreCase { get; set; }
        /// <summary>
        /// Maps a field type to an evaluator and never returns null: Short gets a
        /// NumericFieldEvaluator, List a plain FieldEvaluator, and any unmatched type a
        /// NonSupportedFieldEvaluator.
        /// </summary>
        public static FieldEvaluator CreateEvaluator(string fieldName, MetadataFieldType fieldType)
        {
            FieldEvaluator evaluator=null;
            switch (fieldType)
            {
                case MetadataFieldType.String:
                case MetadataFieldType.List:
                    evaluator = new FieldEvaluator();
                    break;
                case MetadataFieldType.Date:
                case MetadataFieldType.Time:
                case MetadataFieldType.DateTime:
                    evaluator = new TemporalFieldEvaluator();
                    break;
                case MetadataFieldType.Numeric:
                case MetadataFieldType.Short:
                case MetadataFieldType.Long:
                    evaluator = new NumericFieldEvaluator();
                    break;
                default:
                    evaluator = new NonSupportedFieldEvaluator();
                    break;
            }
            evaluator.FieldName = fieldName;
            evaluator.FieldType = fieldType;
            return evaluator;
        }

        public ResultType TraceInfo { get; set; }
        /// <summary>
        /// These start as the raw lists passed to Evaluate; the numeric and temporal overrides
        /// replace them with the converted right-hand values and the field values they actually
        /// compared.
        /// </summary>
        public List<object> RightHandValuesTrace { get; set; }
        public List<object> TraceValues { get; set; }

        /// <summary>
        /// Both lists must be non-null, since their Count is read first. Returns true when any
        /// field value satisfies the operator against the right-hand values, with the emptiness
        /// operators and DoesNotEqual handled as described below.
        /// </summary>
        public bool Evaluate(EntryConditionOperator conditionOperator, List<object> fieldData, List<object> rightHandSideValues)
        {
            Operator = conditionOperator;
            RightHandSideValues = rightHandSideValues;
            RightHandValuesTrace = rightHandSideValues;
            FieldData = fieldData;
            TraceValues = FieldData;
            EntryConditionOperator effectiveOperator = conditionOperator;

            // A list counts as empty when it has no items, or when every item is null or renders
            // as empty text.
            bool fieldDataEmpty = FieldData.Count == 0 || IsValueEmpty(FieldData);
            bool rhsValueEmpty = rightHandSideValues.Count == 0 || IsValueEmpty(rightHandSideValues);

            // IsEmpty and IsNotEmpty look only at the field data, never at the right-hand values.
            if (conditionOperator == EntryConditionOperator.IsEmpty)
            {
                TraceInfo = fieldDataEmpty ? ResultType.FieldsAreEmpty : ResultType.FieldsAreNotEmpty;
                return fieldDataEmpty;
            }

            if (conditionOperator == EntryConditionOperator.IsNotEmpty)
            {
                TraceInfo = fieldDataEmpty ? ResultType.FieldsAreEmpty : ResultType.FieldsAreNotEmpty;
                return !fieldDataEmpty;
            }

            bool evaluationResult = EvaluateFieldValues(effectiveOperator, FieldData, rightHandSideValues);

            // A match from the type-specific comparison is final; the emptiness rule below can
            // only turn a false result into true.
            if (evaluationResult)
            {
                return true;
            }

            // Worked case: the field has no values, the condition value is "abc" and the operator
            // is DoesNotEqual. EvaluateFieldValues finds nothing to compare and returns false, but
            // exactly one side is empty, so the result is true. When both sides are empty, or both
            // are filled without a match, the result stays false.
            bool isNot = effectiveOperator == EntryConditionOperator.DoesNotEqual;

            //If the fields and rhs differed when it came to being empty or not then check IsNot
            if (fieldDataEmpty ^ rhsValueEmpty)
            {
                if (isNot)
                {
                    TraceInfo = ResultType.IsNotOperatorAndEmpty;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any-match rule: returns true at the first field value whose text satisfies the operator.
        /// A null value is compared as an empty string, and an empty list gives false.
        /// </summary>
        protected virtual bool EvaluateFieldValues(EntryConditionOperator effectiveOperator, List<object> fieldValues, List<object> rightHandSide)
        {
            bool result = false;

            foreach (object fld in fieldValues)
            {
                string fldString = Convert.ToString((fld));

                if ((ConditionEvaluator.EvaluateString(fldString, effectiveOperator, IgnoreCase, rightHandSide)))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true for an empty list too; a single non-empty item is enough to return false.
        /// </summary>
        protected virtual bool IsValueEmpty(List<object> values)
        {
            foreach (object o in values)
            {
                if (o != null && !string.IsNullOrEmpty(Convert.ToString(o)))
                {
                    return false;
                }
            }

            return true;
        }    
    }

}

// The culture conversions are used by the activities of every part, under Obnevio.Workflow.
namespace Obnevio.Workflow
{
    /// <summary>
    /// Parses a current-culture date or time string and produces a prefixed invariant string: "I:"
    /// for a value kept as parsed, "IU:" for one converted to UTC. An empty InvariantValue marks
    /// failure.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class InvariantCultureDateTime
    {
        /// <summary>
        /// Holds the parsed value before any UTC conversion and is exposed as InvariantDateTime.
        /// </summary>
        private DateTime value;

        /// <summary>
        /// Defaults adjustToUniversal to true, so any value with a time part is stored in UTC.
        /// </summary>
        public InvariantCultureDateTime(string currentCultureDateString, bool includeDate, bool includeTime)
            : this(currentCultureDateString, includeDate, includeTime, true)
        {
        }

        private string invariantValue = string.Empty;

        public InvariantCultureDateTime(string currentCultureDateString, bool includeDate, bool includeTime, bool adjustToUniversal)
        {
            DateTimeFormatInfo invariantInfo = DateTimeFormatInfo.InvariantInfo;
            System.DateTime invariantValue;
            DateTimeStyles dateTimeStyles = DateTimeStyles.None;
            // DateTimeStyles.None leaves the result's Kind unspecified unless the text holds an
            // offset, and ToUniversalTime then treats the value as local time. Null or unparsable
            // text leaves InvariantValue empty.
            if (DateTime.TryParse(currentCultureDateString, CultureInfo.CurrentCulture, dateTimeStyles, out invariantValue))
            {
                value = invariantValue;
                // includeTime wins over includeDate, and the output always carries the date as
                // well, so a Time parsed from "2:30 PM" gets today's date. Under en-US in a UTC+2
                // zone, "3/4/2021 2:30:00 PM" becomes "IU:03/04/2021 12:30:00".
                if (includeTime)
                {
                    if (adjustToUniversal)
                    {
                        invariantValue = invariantValue.ToUniversalTime();
                        this.invariantValue = "IU:" + invariantValue.ToString(invariantInfo.ShortDatePattern + " " + invariantInfo.LongTimePattern, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        this.invariantValue = "I:" + invariantValue.ToString(invariantInfo.ShortDatePattern + " " + invariantInfo.LongTimePattern, CultureInfo.InvariantCulture);
                    }
                }
                else if (includeDate)
                {
                    // A date-only value is not shifted to UTC and is tagged "I:". With neither
                    // flag set, nothing is written and the conversion fails.
                    this.invariantValue = "I:" + invariantValue.ToString(invariantInfo.ShortDatePattern, CultureInfo.InvariantCulture);
                }
            }
        }

        public bool ConversionSuccessful
        {
            get 
            {
                return !string.IsNullOrEmpty(invariantValue); 
            }
        }

        public DateTime InvariantDateTime
        {
            get { return value; }
        }

        /// <summary>
        /// The setter lets a caller replace the string; ConversionSuccessful then reflects the new
        /// value.
        /// </summary>
        public string InvariantValue
        {
            get { return invariantValue; }
            set { invariantValue = value; }
        }

        /// <summary>
        /// Builds the time on today's date and formats only its time part. inUTCTime only picks the
        /// prefix and does not shift the clock values, so (9, 5, 0, true) gives "IU:09:05:00".
        /// Out-of-range parts throw from the DateTime constructor.
        /// </summary>
        public static string FormatInvariantTime(int hours, int minutes, int seconds, bool inUTCTime)
        {
            string ptn = inUTCTime ? "IU:" : "I:";
            DateTime today = DateTime.Now;
            return ptn + new DateTime(today.Year, today.Month, today.Day, hours, minutes, seconds).ToString(DateTimeFormatInfo.InvariantInfo.LongTimePattern, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the invariant short date without a prefix, so (2021, 3, 4) gives "03/04/2021";
        /// CurrentCultureDateTime accepts this only after "I:" is added in front.
        /// </summary>
        public static string FormatInvariantDate(int year, int month, int day)
        {
            return new DateTime(year, month, day).ToString(DateTimeFormatInfo.InvariantInfo.ShortDatePattern, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Turns a prefixed invariant string back into a current-culture string and a DateTime; an
    /// empty LocalValue marks failure. The input must not be null, since StartsWith is called on it
    /// directly.
    /// </summary>
    public class CurrentCultureDateTime
    {
        private DateTime value;

        public CurrentCultureDateTime(string invariantDateTimeString, bool includeDate, bool includeTime)
        {
            DateTimeFormatInfo currentFormat = DateTimeFormatInfo.CurrentInfo;
            System.DateTime dateTimeValue;

            bool adjustToLocalTime = false;
            bool convertToLocalTime = false;

            // Text without either prefix is never parsed, so plain current-culture text fails
            // conversion. "IU:" does not start with "I:", so the order of the two checks does not
            // matter.
            if (invariantDateTimeString.StartsWith("I:"))
            {
                adjustToLocalTime = true;
                invariantDateTimeString = invariantDateTimeString.Substring(2);
            }
            else if (invariantDateTimeString.StartsWith("IU:"))
            {
                adjustToLocalTime = true;
                convertToLocalTime = true;
                invariantDateTimeString = invariantDateTimeString.Substring(3);
            }

            if (adjustToLocalTime && DateTime.TryParse(invariantDateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue))
            {
                if (convertToLocalTime)
                {
                    // ToLocalTime treats the unspecified Kind from parsing as UTC, so
                    // "IU:03/04/2021 12:30:00" becomes 14:30 in a UTC+2 zone.
                    dateTimeValue = dateTimeValue.ToLocalTime();
                }
                value = dateTimeValue;
                // The flags choose date and time, date only or time only. With neither flag set,
                // LocalValue stays empty even though the parse succeeded.
                if (includeDate)
                {
                    if (includeTime)
                    {
                        localValue = dateTimeValue.ToString(currentFormat.ShortDatePattern + " " + currentFormat.LongTimePattern, CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        localValue = dateTimeValue.ToString(currentFormat.ShortDatePattern, CultureInfo.CurrentCulture);
                    }
                }
                else if (includeTime)
                {
                    localValue = dateTimeValue.ToString(currentFormat.LongTimePattern, CultureInfo.CurrentCulture);
                }
            }
        }

        private string localValue = string.Empty;

        public bool ConversionSuccessful
        {
            get
            {
                return !string.IsNullOrEmpty(localValue);
            }
        }

        /// <summary>
        /// Stays default(DateTime) when the conversion failed.
        /// </summary>
        public DateTime LocalTime
        {
            get { return value; }
        }

        public string LocalValue
        {
            get { return localValue; }
        }
    }

    /// <summary>
    /// Parses a current-culture number with NumberStyles.Any, which accepts currency symbols, group
    /// separators, parentheses and exponents, then stores "I:" plus the invariant text. Under
    /// en-US, "$1,234.50" becomes "I:1234.50", keeping the decimal's scale.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class InvariantCultureDecimal
    {
        private string invariantValue = string.Empty;

        public InvariantCultureDecimal(string numberInCurrentCulture)
        {
            decimal number;
            if (decimal.TryParse(numberInCurrentCulture, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
            {
                invariantValue = "I:" + number.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string InvariantValue
        {
            get
            {
                return invariantValue;
            }
        }

        public bool ConversionSuccessful
        {
            get
            {
                return !string.IsNullOrEmpty(invariantValue);
            }
        }
    }

    /// <summary>
    /// Accepts only "I:"-prefixed invariant numbers; a null or unprefixed string fails, leaving
    /// LocalValue empty and LocalNumber zero. Under de-DE, "I:1234.5" gives "1234,5".
    /// </summary>
    public class CurrentCultureDecimal
    {
        private decimal localNumber;

        public CurrentCultureDecimal(string invariantNumberString)
        {
            bool decimalPrefixPresent = false;
            if (invariantNumberString != null)
            {
                if (invariantNumberString.StartsWith("I:"))
                {
                    decimalPrefixPresent = true;
                    invariantNumberString = invariantNumberString.Substring(2);
                }
                if (decimalPrefixPresent && decimal.TryParse(invariantNumberString, NumberStyles.Any, CultureInfo.InvariantCulture, out localNumber))
                {
                    localValue = localNumber.ToString(CultureInfo.CurrentCulture);
                }

            }
        }

        public bool ConversionSuccessful
        {
            get
            {
                return !string.IsNullOrEmpty(localValue);
            }
        }

        private string localValue = string.Empty;

        public string LocalValue
        {
            get { return localValue; }
        }

        public decimal LocalNumber
        {
            get { return localNumber; }
        }
    }

}

namespace Obnevio.Workflow.BusinessProcess.Filters.FieldEvaluators
{
    /// <summary>
    /// Compares numeric fields as decimals against right-hand values that are first converted back
    /// to current-culture strings.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NumericFieldEvaluator : FieldEvaluator
    {
        protected override bool EvaluateFieldValues(EntryConditionOperator effectiveOperator, List<object> fieldValues, List<object> rightHandSide)
        {
            bool result = false;

            List<object> traceValues = new List<object>();

            // Tagged right-hand values become local text, such as "1234,5" under de-DE; untagged
            // values pass through unchanged.
            List<object> numericRhs = ConvertRightHandSide(rightHandSide);

            RightHandValuesTrace = numericRhs;

            foreach (object fld in fieldValues)
            {
                // An empty string cannot be a number, so it is compared as text instead and is not
                // added to the trace values.
                if (fld is string && string.IsNullOrEmpty((string)fld))
                {
                    if (ConditionEvaluator.EvaluateString(string.Empty, effectiveOperator, IgnoreCase, numericRhs))
                    {
                        result = true;
                        break;
                    }
                    continue;
                }

                // Throws when the value cannot be read as a number, and the exception leaves
                // Evaluate uncaught.
                decimal number = ConvertToNumber(fld);

                traceValues.Add(number.ToString());

                // Stops at the first matching field value, so later values are neither converted
                // nor traced.
                if (ConditionEvaluator.EvaluateDecimal(number, effectiveOperator, IgnoreCase, numericRhs))
                {
                    result = true;
                    break;
                }
            }

            TraceValues = traceValues;
            return result;
        }

        private List<object> ConvertRightHandSide(List<object> values)
        {
            return CultureConversionHelper.ConvertToCurrentCulture(FieldType, values, true);
        }

        /// <summary>
        /// Convert.ToDecimal reads strings in the current culture and turns null into zero. A
        /// FormatException on a non-string, or any other exception type, propagates as is. For a
        /// string that fails, a lenient pass keeps the digits and turns one punctuation character
        /// into the current decimal separator. It rethrows the original exception on a second
        /// punctuation mark, or when fewer than half the characters were kept: under en-US "12.5kg"
        /// keeps 4 of 6 and yields 12.5, while "abc1" keeps 1 of 4 and throws.
        /// </summary>
        private decimal ConvertToNumber(object fieldValue)
        {
            Exception invalidCastConversion = null;

            try
            {
                return Convert.ToDecimal(fieldValue);
            }
            catch (FormatException exc)
            {
                if (!(fieldValue is string))
                {
                    throw;
                }
                invalidCastConversion = exc;
            }

            //Attempt to extract number from string.
            string fieldValueStr = fieldValue as string;
            if (string.IsNullOrEmpty(fieldValueStr))
            {
                throw invalidCastConversion;
            }

            int charCount = 0;
            bool decimalencountered = false;
            NumberFormatInfo info = NumberFormatInfo.CurrentInfo;

            StringBuilder sb = new StringBuilder();

            // Letters, spaces and symbols are skipped, but they still count in the string length
            // used by the ratio below.
            foreach (char currentChar in fieldValueStr)
            {
                if (char.IsDigit(currentChar))
                {
                    charCount++;
                    sb.Append(currentChar);
                }
                else if (char.IsPunctuation(currentChar) || object.Equals(info.NumberDecimalSeparator, currentChar))
                {
                    if (decimalencountered)
                    {
                        //another decimal point found will throw exception
                        throw invalidCastConversion;
                    }
                    decimalencountered = true;
                    charCount++;
                    sb.Append(info.NumberDecimalSeparator);
                }
            }

            //if number of digits found is less than 50% of the string, consider it an invalid number and throw original exception.
            if (charCount / (float)fieldValueStr.Length < 0.5f)
            {
                throw invalidCastConversion;
            }

            return Convert.ToDecimal(sb.ToString());
        }
    }

    /// <summary>
    /// Compares Date, Time and DateTime fields against right-hand values converted back to
    /// current-culture text.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TemporalFieldEvaluator : FieldEvaluator
    {
        protected override bool EvaluateFieldValues(EntryConditionOperator effectiveOperator, List<object> fieldValues, List<object> rightHandSide)
        {
            List<object> traceValues = new List<object>();
            bool result = false;

            List<object> convertedValues = ConvertRightHandSide(rightHandSide);

            RightHandValuesTrace = convertedValues;

            foreach (object fld in fieldValues)
            {
                // Empty string fields are compared as text and left out of the trace values.
                if (fld is string && object.Equals(fld, string.Empty))
                {
                    if (ConditionEvaluator.EvaluateString(string.Empty, effectiveOperator, IgnoreCase, convertedValues))
                    {
                        result = true;
                        break;
                    }
                    continue;
                }

                // Convert.ToDateTime parses strings in the current culture and maps null to
                // DateTime.MinValue; unparsable text throws out of Evaluate.
                DateTime dateTime = ConvertFieldToDateTime(fld);
                if (EvaluateFieldValue(dateTime, effectiveOperator, convertedValues, traceValues))
                {
                    result = true;
                    break;
                }
            }

            TraceValues = traceValues;
            return result;
        }

        private DateTime ConvertFieldToDateTime(object fieldValue)
        {
            return Convert.ToDateTime(fieldValue);
        }

        /// <summary>
        /// Adds the field value to the trace in the form matching the field type, then compares it
        /// with that type's ConditionEvaluator method. Other types give false without a trace
        /// entry.
        /// </summary>
        protected bool EvaluateFieldValue(DateTime dateTime, EntryConditionOperator effectiveOperator, List<object> convertedValues, List<object> actualFieldData)
        {
            switch (this.FieldType)
            {
                case MetadataFieldType.Date:
                    actualFieldData.Add(dateTime.ToShortDateString());
                    return ConditionEvaluator.EvaluateDate(dateTime, effectiveOperator, IgnoreCase, convertedValues);
                case MetadataFieldType.Time:
                    actualFieldData.Add(dateTime.ToLongTimeString());
                    return ConditionEvaluator.EvaluateTime(dateTime, effectiveOperator, IgnoreCase, convertedValues);
                case MetadataFieldType.DateTime:
                    actualFieldData.Add(dateTime.ToString());
                    return ConditionEvaluator.EvaluateDateTime(dateTime, effectiveOperator, IgnoreCase, convertedValues);
            }
            return false;
        }

        /// <summary>
        /// Virtual, so a subclass can change how right-hand values are prepared before comparison.
        /// </summary>
        protected virtual List<object> ConvertRightHandSide(List<object> values)
        {
            return CultureConversionHelper.ConvertToCurrentCulture(FieldType, values, true);
        }
    }
}
