using System;
using System.ComponentModel;
using System.Linq;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Expands an object in a property grid with its properties in <see cref="SortableAttribute"/>
    /// order; properties without the attribute follow in their own order.
    /// </summary>
    public class SortableTypeConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
            string[] order = properties.Cast<PropertyDescriptor>()
                .OrderBy(p => p.Attributes[typeof(SortableAttribute)] is SortableAttribute s ? s.Order : int.MaxValue)
                .Select(p => p.Name).ToArray();
            return properties.Sort(order);
        }
    }
}
