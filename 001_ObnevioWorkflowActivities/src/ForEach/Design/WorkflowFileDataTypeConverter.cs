using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Globalization;

using SR = Obnevio.Workflow.Resources;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach.Design
{
    /// <summary>
    /// A type converter that displays the binding of a WorkflowFileDataType property.
    /// </summary>
    public class WorkflowFileDataTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context,
            Type sourceType)
        {
            return false;
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Type converter only works for strings (bound properties).
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only bound properties show text: "(Activity::Property)" for a binding, otherwise the
            // NoResultsBound warning whatever the value is.
            IActivityProxyEx activity = context.Instance as IActivityProxyEx;
            if (activity != null && activity.IsBound(context.PropertyDescriptor.Name))
            {
                ActivityBindingProxy binding = activity.GetBinding(context.PropertyDescriptor.Name);
                if (binding != null)
                {
                    return string.Format("({0}::{1})", binding.BoundActivity, binding.BoundProperty);
                }
            }
            return ActivityWarnings.NoResultsBound;
        }
    }

    /// <summary>
    /// A type converter that displays the binding of an EntryInformationCollection property.
    /// </summary>
    public class EntryInformationCollectionTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context,
            Type sourceType)
        {
            return false;
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        /// <returns>true if the conversion can be made; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Type converter only works for strings (bound properties).
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.
        /// </param>
        /// <param name="culture">The CultureInfo to use as the current culture.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Same display rule as above, but the fallback is the NoEntriesBinding warning.
            IActivityProxyEx activity = context.Instance as IActivityProxyEx;
            if (activity != null && activity.IsBound(context.PropertyDescriptor.Name))
            {
                ActivityBindingProxy binding = activity.GetBinding(context.PropertyDescriptor.Name);
                if (binding != null)
                {
                    return string.Format("({0}::{1})", binding.BoundActivity, binding.BoundProperty);
                }
            }
            return ActivityWarnings.NoEntriesBinding;
        }
    }
}
