/*
 * Turns the FieldNames list into a one-line summary for display. It converts only to string and
 * never from another type. For fields A and B, the result is the RetrieveFieldValues_Fields
 * prefix, then A, the SummarySeparator and B.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    public class RetrieveFieldValueTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A value that is not this list type throws InvalidCastException. Null or an empty
            // list gives the RetrieveFieldValues_Summary_None text.
            var fields = (List<FieldNameInformation>)value;
            if (fields != null
                && fields.Count > 0)
            {
                StringBuilder fieldsString = new StringBuilder();
                fieldsString.Append(Resources.RetrieveFieldValues_Fields);

                foreach (var fieldInfo in fields)
                {
                    // append field name
                    fieldsString.Append(fieldInfo.Field);

                    //append separator
                    fieldsString.Append(Resources.SummarySeparator);
                }
                // remove the last Separator
                int length = Resources.SummarySeparator.Length;
                // Drops the separator appended after the last field; an empty separator removes
                // nothing.
                fieldsString.Remove(fieldsString.Length - length, length);

                string result = fieldsString.ToString();
                // Falls back to the None text if the built string is empty.
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }


            return Resources.RetrieveFieldValues_Summary_None;
        }
    }
}
