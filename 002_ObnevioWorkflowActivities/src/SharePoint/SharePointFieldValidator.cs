using System;
using System.Linq;
using Obnevio.Workflow.Common;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// A helper class for validing fields with their data.
    /// </summary>
    public class SharePointFieldValidator: ISharePointFieldValidator
    {
        /// <summary>
        /// Validates the given SharePointField with the given value.
        /// </summary>
        /// <param name="field">The SharePointField class that holds field data and information on the field.</param>
        /// <param name="value">The data we are trying to insert into the Field. First object is the intended raw value. Data have to already be resolved.</param>
        /// <param name="error">If the data and Field match, will be set to null. Otherwise, set to an error message describing the error.</param>
        /// <returns>True upon success (failure to resolve a property is a success); false upon error.</returns>
        public bool ValidateField(SharePointFieldProxyData field, string value, out string error)
        {
            // Cleared first so every return path leaves error null unless a check failed.
            error = null;

            // Stop if the field has no data
            if (field.IsSupportedType && field.HasFlag(SharePointFieldValueFlags.Required) && !field.HasFlag(SharePointFieldValueFlags.HasDefaultValue) &&
                SharePointFieldProxyData.IsEmpty(field.Data))
            {
                error = string.Format(Resources.Validation_SharepointRequiredValueEmpty, field.DisplayName);
                return false;
            }

            //If the string is empty or Null or comes from a Token, skip
            if (string.IsNullOrWhiteSpace(value) || TokenParser.HasTokens(value))
                return true;

            //If It is too long - cannot insert into DB
            if (value.Length > field.FieldSize)
            {
                error = string.Format(Resources.Validation_SharepointFieldExceededSize, field.DisplayName, field.FieldSize);
                return false;
            }
            //If DateTime and not parseable by dateTime.Parse or a token - Cannot insert into DB
            if (field.FieldType == SharePointColumnType.DateTime && !value.Contains('[') && !DateTime.TryParse(value, out DateTime convertedDate))
            {
                error = string.Format(Resources.Validation_SharepointDateNotPropertlyFormatted, field.DisplayName);
                return false;
            }
            // If File, May not contain slash - Cannot insert into DB
            if (field.FieldType == SharePointColumnType.File && value.Contains('/'))
            {
                error = string.Format(Resources.Validation_FieldInvalidValue, field.DisplayName);
                return false;
            }
            // If Hyperlink, TryParse Uri - May not be realtive path
            if (field.FieldType == SharePointColumnType.Url)
            {
                try
                {
                    // When TryCreate fails, urlValue is null and reading IsAbsoluteUri throws; the
                    // catch turns that into an invalid-value error.
                    Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out Uri urlValue);
                    if (!urlValue.IsAbsoluteUri)
                    {
                        error = string.Format(Resources.Validation_SharepointUrlMustBeAbsolute, field.DisplayName);
                        return false;
                    }
                }
                catch
                {
                    error = string.Format(Resources.Validation_FieldInvalidValue, field.DisplayName);
                    return false;
                }
            }
            // If Number and (Percentage - number be between 0 and 100)
            if (field.FieldType == SharePointColumnType.Number)
            {
                if (!Decimal.TryParse(value, out Decimal valueAsDecimal))
                {
                    error = string.Format(Resources.Validation_FieldInvalidValue, field.DisplayName);
                    return false;
                }
                // check that it falls between the range
                if (field.IsPercentage)
                {
                    // For example, 100 passes and 100.5 fails; the range is inclusive at both
                    // ends.
                    if (valueAsDecimal < 0 || valueAsDecimal > 100)
                    {
                        error = string.Format(Resources.Validation_FieldInvalidValue, field.DisplayName);
                        return false;
                    }
                }
            }
            return true;
        }

    }
}
