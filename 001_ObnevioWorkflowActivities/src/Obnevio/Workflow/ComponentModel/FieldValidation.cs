/*
 * Checks one string value against a field definition and returns pass or fail along with a
 * localized error message. ValidateField is the entry point. It lets empty values and values
 * containing tokens through, then branches on the field type. Alpha masks go to
 * ValidateMaskedField and date or time types go to ValidateDateTime, while list membership,
 * integer ranges and decimal shape are checked inline. ValidateDateTime is public and static, so
 * it can also be called on its own. Error texts come from WER, and a value passes exactly when no
 * error text was set.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Serialization;
using System.Xml.Serialization;
using Obnevio.DocumentServices;
using Obnevio.Workflow;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Collections;
using System.Globalization;
using System.Xml.Schema;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Connection.Lfso;
using System.Drawing.Design;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Validates fields against their data definitions.
    /// </summary>
    public class FieldValidation : IFieldValidator
    {
        /// <summary>
        /// Upper limit on digits after the decimal point in a Decimal value; six or more fractional
        /// digits are reported as out of range.
        /// </summary>
        private const int MaxDecimalDigits = 5;

        /// <summary>
        /// Determines if the field is valid.
        /// </summary>
        /// <param name="field">The field definition.</param>
        /// <param name="value">The field value.</param>
        /// <param name="error">Receives the validation error, or null if the value is valid.</param>
        /// <returns>True if the field is valid; otherwise, false.</returns>
        public bool ValidateField(FieldDefinition field, string value, out string error)
        {
            // error starts as null so that any branch that finds nothing wrong leaves the final
            // String.IsNullOrEmpty check true. A field whose type is None skips every check and
            // always passes.
            error = null;
            if (field.FieldType != FieldType.None)
            {
                // A null or empty value counts as valid for every typed field, so this method does
                // not enforce that a value is required.
                if (String.IsNullOrEmpty(value))
                {
                    return true;
                }
                if (TokenParser.HasTokens(value))
                {
                    //we don't know the final value of a token argument.
                    return true;
                }
                // Membership is tested with ListValues.Contains on the raw value as given.
                if (field.FieldType == FieldType.StringListing)
                {
                    if (!field.ListValues.Contains(value))
                    {
                        error = WER.GetValidationError(WER.StringListingItemInvalid, value);
                    }
                }
                else if (field.FieldType == FieldType.Alpha)
                {
                    // When a pattern is set, only the mask is checked and the length rule below is
                    // not applied.
                    if (!string.IsNullOrEmpty(field.RegEx))
                    {
                        if (!ValidateMaskedField(field, value))
                        {
                            // Without a custom message the error quotes the pattern itself;
                            // otherwise the field's own RegexError text is used.
                            if (string.IsNullOrEmpty(field.RegexError))
                            {
                                error = WER.GetValidationError(WER.InvalidMaskFieldValue, field.RegEx);
                            }
                            else
                            {
                                error = WER.GetValidationError(WER.InvalidMaskWithCustomErrorMessageFieldValue, field.RegexError);
                            }
                        }
                    }
                    else if (field.FieldSize > 0 && field.FieldSize < value.Length)
                    {
                        // The error reports the excess length: a FieldSize of 10 and a
                        // 13-character value gives 3. A FieldSize of 0 or less means no limit is
                        // checked.
                        error = WER.GetValidationError(WER.StringTooLongValue, value.Length - field.FieldSize);
                    }
                }
                else if (field.FieldType == FieldType.Date | field.FieldType == FieldType.ShortDateTime || field.FieldType == FieldType.Time)
                {
                    // The error is filled through the out parameter and the returned bool is
                    // ignored, because the final return reads error directly.
                    ValidateDateTime(value, field.FieldType, field.Name, out error);
                }
                else if (field.FieldType == FieldType.Long)
                {
                    try
                    {
                        // NumberStyles.Number accepts the current culture's group separators and a
                        // sign. A negative value such as "-5" cannot fit a uint and lands in the
                        // OverflowException handler.
                        uint number = uint.Parse(value, NumberStyles.Number, CultureInfo.CurrentCulture);
                        // uint.MaxValue - 294967295 is 4,000,000,000, so any parsed value from
                        // 4,000,000,000 up to uint.MaxValue is rejected.
                        if (number >= uint.MaxValue - 294967295)
                        {
                            error = WER.GetValidationError(WER.LongIntegerOutOfRange);
                        }
                    }
                    catch (System.OverflowException)
                    {
                        // Values too large for a uint get the same range message as parsed values
                        // over the limit.
                        error = WER.GetValidationError(WER.LongIntegerOutOfRange);
                    }
                    catch (Exception ex)
                    {
                        // Any other parse failure, such as non-numeric text, passes the
                        // exception's own message through as the error.
                        error = ex.Message;
                    }
                }
                else if (field.FieldType == FieldType.Short)
                {
                    try
                    {
                        ushort number = ushort.Parse(value, NumberStyles.Number, CultureInfo.CurrentCulture);
                        // ushort.MaxValue - 535 is 65,000, so "64,999" passes while 65,000 through
                        // 65,535 are rejected; larger values overflow and get the same message.
                        if (number >= ushort.MaxValue - 535)
                        {
                            error = WER.GetValidationError(WER.ShortIntegerOutOfRange);
                        }
                    }
                    catch (System.OverflowException)
                    {
                        error = WER.GetValidationError(WER.ShortIntegerOutOfRange);
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                }
                else if (field.FieldType == FieldType.Decimal)
                {
                    decimal doubleValue = new decimal();
                    // The character scan below runs only when the text parses as a decimal in the
                    // current culture.
                    if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out doubleValue))
                    {
                        int digits = 0;
                        // nDecimalPoint stays -1 until a '.' is seen and then counts the digits
                        // after it; for "12.3456" it ends at 4.
                        int nDecimalPoint = -1;
                        bool nMinus = false;
                        foreach (char c in value)
                        {
                            // Only digits, '.' and '-' are examined; other characters, such as
                            // group separators, are passed over.
                            if (Char.IsDigit(c))
                            {
                                digits++;
                                if (nDecimalPoint > -1)
                                {
                                    nDecimalPoint++;
                                }
                            }
                            else if (c == '.')
                            {
                                // A second '.' stops the scan with a format error, as in "1.2.3".
                                if (nDecimalPoint != -1)
                                {
                                    error = WER.GetValidationError(WER.DecimalFormatTooComplex);
                                    break;
                                }
                                else
                                {
                                    nDecimalPoint = 0;
                                }
                            }
                            else if (c == '-')
                            {
                                // A second minus sign also gives a format error, but the scan
                                // carries on.
                                if (nMinus)
                                {
                                    error = WER.GetValidationError(WER.DecimalFormatTooComplex);
                                }
                                else
                                {
                                    nMinus = true;
                                }
                            }
                        }
                        //check precision
                        if (nDecimalPoint > MaxDecimalDigits || Math.Abs(doubleValue) > 9999999999999)
                        {
                            // Reached with more than MaxDecimalDigits fractional digits or a
                            // magnitude above 9,999,999,999,999. For example, "1.123456" with six
                            // places fails, while "1.12345" passes.
                            error = WER.GetValidationError(WER.DecimalFormatOutOfRange);
                        }
                    }
                }
            }
            // Any error text set by a branch above makes the value invalid.
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Verifies whether the specified string value validates against the field's validation pattern.
        /// </summary>
        /// <param name="field">The field definition.</param>
        /// <param name="value">The value to check.</param>
        /// <returns>true if the specified value validates; otherwise false.</returns>
        public bool ValidateMaskedField(FieldDefinition field, string value)
        {
            bool result = true;
            // Only Alpha and StringListing fields are checked against a mask; every other field
            // type is reported as matching.
            if (field.FieldType == FieldType.Alpha || field.FieldType == FieldType.StringListing)
            {
                LFFieldType ft = LFFieldType.String;
                // StringListing maps to the List template type and Alpha maps to String; the field
                // size and pattern are passed on unchanged to the template check.
                if (field.FieldType == FieldType.StringListing) ft = LFFieldType.List;
                result = LFTemplateField.ValidateMaskedField(
                    ft,
                    field.FieldSize,
                    field.RegEx,
                    value);
            }
            return result;
        }

        /// <summary>
        /// Returns whether a <see cref="string"/> is valid <see cref="DateTime"/> for the provided <see cref="FieldType"/> and uses the field name in the validationError message.
        /// </summary>
        /// <param name="value">The <see cref="string"/> to likely cast into a <see cref="DateTime"/>.</param>
        /// <param name="type">The <see cref="FieldType"/> to act with.</param>
        /// <param name="fieldName">the fields name to use in the validationError message.</param>
        /// <param name="validationError">A <see cref="String"/> containing any possible validationError.</param>
        public static bool ValidateDateTime(string value, FieldType type, string fieldName, out string validationError)
        {
            validationError = null;
            // Callers must pass Date, ShortDateTime or Time; any other type throws before parsing.
            if (type != FieldType.Date && type != FieldType.ShortDateTime && type != FieldType.Time)
            {
                throw new ArgumentException("type");
            }

            DateTime d;
            // Parsing uses the current culture, so the accepted day, month and year order follows
            // the user's locale.
            if (DateTime.TryParse(value, out d))
            {
                // Time values only need to parse; the lower year limit applies only to Date and
                // ShortDateTime.
                if (type == FieldType.Date || type == FieldType.ShortDateTime)
                {
                    // Valid calendar dates in C# are from 1/1/0001 to 12/31/9999.
                    // Obnevio templates only support 1/1/1753 to 12/31/9999.
                    if (d.Year < 1753)
                    {
                        // The message chosen depends on the calendar of the current culture.
                        int errorCode = GetCalendarErrorCode();
                        validationError = WER.GetValidationError(errorCode);
                    }
                }
            }
            else
            {
                validationError = WER.GetValidationError(WER.InvalidDateAssignment);
            }
            return String.IsNullOrEmpty(validationError);
        }

        private static int GetCalendarErrorCode()
        {
            CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            // Exact runtime types are compared, so subclasses and every other calendar fall back
            // to the Gregorian message.
            Type calendarType = cultureInfo.Calendar.GetType();
            if (calendarType == typeof(GregorianCalendar))
            {
                return WER.DateOutOfRangeGregorian;
            }
            else if (calendarType == typeof(HijriCalendar))
            {
                return WER.DateOutOfRangeHijri;
            }
            else if (calendarType == typeof(UmAlQuraCalendar))
            {
                return WER.DateOutOfRangeUmmAlQura;
            }
            else
            {
                return WER.DateOutOfRangeGregorian;
            }
        }

        private static bool AreAllEmpty(string[] values)
        {
            bool result = true;
            for (int i = 0; i < values.Length && result; result &= string.IsNullOrEmpty(values[i]), i++) ;
            return result;
        }
    }
}
