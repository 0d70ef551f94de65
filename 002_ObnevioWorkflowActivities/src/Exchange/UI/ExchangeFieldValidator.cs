/*
 * Validates one Exchange item field value entered in the UI. It returns false at the first failing
 * rule, with a formatted error message that names the field, and returns true with a null error
 * otherwise. Rules run in a fixed order: the required check first, then an early pass for blank or
 * token-bearing values, then type-specific checks chosen by the field's FieldType. EditMode, set
 * by the caller before validating, turns off only the required check.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Exchange;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public class ExchangeFieldValidator : IExchangeFieldValidator
    {
        /// <summary>
        /// When true, ValidateField lets an empty value pass for a required field; every later rule
        /// still applies.
        /// </summary>
        private bool editMode;
        public bool EditMode
        {
            get { return editMode; }
            set { editMode = value; }
        }

        public bool ValidateField(ExchangeItemFieldData field, string value, out string error)
        {
            // error stays null on every true return. The required check uses IsNullOrEmpty, so a
            // whitespace-only value such as "  " is not reported as missing and then passes at the
            // blank check below.
            error = null;

            // Check if field is required
            if (field.IsRequired && string.IsNullOrEmpty(value) && !editMode)
            {
                error = string.Format(Resources.Validation_ExchangeRequiredValueEmpty, field.GetDisplayName());
                return false;
            }

            // If empty or has tokens, don't check.
            if (string.IsNullOrWhiteSpace(value) || TokenParser.HasTokens(value))
                return true;

            // Date and number parsing use TryParse with the current culture, so whether "1,5" is
            // accepted as a Number depends on the thread's culture settings.
            DateTime date;
            if (field.FieldType == ExchangeItemFieldType.DateTime &&
                    !string.IsNullOrWhiteSpace(value) &&
                    !DateTime.TryParse(value, out date))
            {
                error = string.Format(Resources.Validation_ExchangeDateNotPropertlyFormatted, field.GetDisplayName());
                return false;
            }

            // number is declared here so the Percent check further down can reuse it.
            decimal number;
            if (field.FieldType == ExchangeItemFieldType.Number && !decimal.TryParse(value, out number))
            {
                error = string.Format(Resources.Validation_FieldInvalidValue, field.GetDisplayName());
                return false;
            }

            // MultipleSmtp is checked the same way as a single address: the whole string goes to
            // IsValidEmail in one call.
            if (field.FieldType == ExchangeItemFieldType.SmtpAddress || field.FieldType == ExchangeItemFieldType.MultipleSmtp)
            {
                if (!Obnevio.Workflow.CommonWorkflowSR.Specialized.IsValidEmail(value))
                {
                    error = string.Format(Resources.Validation_SmtpAddress, field.GetDisplayName());
                    return false;
                }
            }

            if (field.FieldType == ExchangeItemFieldType.Url)
            {
                if (!Obnevio.Workflow.CommonWorkflowSR.Specialized.IsValidUrl(value, false))
                {
                    error = string.Format(Resources.Validation_Url, field.GetDisplayName());
                    return false;
                }
            }

            // Rejects the value if it contains any character from Path.GetInvalidFileNameChars,
            // for example a slash.
            if (field.FieldType == ExchangeItemFieldType.FileName)
            {
                if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    error = string.Format(Resources.Validation_InvalidFileName, field.GetDisplayName());
                    return false;
                }
            }

            if (field.FieldType == ExchangeItemFieldType.Choice || field.FieldType == ExchangeItemFieldType.TimeZone)
            {
                // The value may match either the display text or the underlying value of a
                // choice.
                if (!TokenParser.HasTokens(value))
                {
                    // Matching uses string ==, an ordinal, case-sensitive comparison, so "red"
                    // does not match a choice shown as "Red"; the loop stops at the first match.
                    List<Obnevio.Collections.Display<string>> choices = field.GetChoices();
                    bool validChoice = false;
                    foreach (var choice in choices)
                    {
                        if (value == choice.DisplayValue || value == choice.Value)
                        {
                            validChoice = true;
                            break;
                        }
                    }
                    if (!validChoice)
                    {
                        error = string.Format(Resources.Validation_FieldInvalidValue, field.GetDisplayName());
                        return false;
                    }
                }
            }

			// Percent must parse as a decimal in the inclusive range 0 to 100. For example, "12.5"
			// and "100" pass, while "-1" and "100.01" fail; every failure gets the generic
			// invalid-value message.
			if (field.FieldType == ExchangeItemFieldType.Percent)
            {
                if (!decimal.TryParse(value, out number))
                {
                    error = string.Format(Resources.Validation_FieldInvalidValue, field.GetDisplayName());
                    return false;
                }
                else if (number < 0 || number > 100)
                {
                    error = string.Format(Resources.Validation_FieldInvalidValue, field.GetDisplayName());
                    return false;
                }
            }

            // Any other FieldType accepts any non-blank value that reaches this point.
            return true;
        }
    }
}
