using System.Collections.Generic;

namespace Obnevio.Collections
{
    /// <summary>
    /// A value with the text shown for it in lists and combo boxes. Two items are equal when their
    /// values are, so an item built for a value selects the listed item of that value.
    /// </summary>
    public class Display<T> : IValued
    {
        public Display(T value)
            : this(value, value == null ? string.Empty : value.ToString())
        {
        }

        public Display(T value, string displayValue)
        {
            this.Value = value;
            this.DisplayValue = displayValue;
        }

        public T Value { get; private set; }

        object IValued.Value
        {
            get { return this.Value; }
        }

        public string DisplayValue { get; private set; }

        public override string ToString()
        {
            return this.DisplayValue;
        }

        public override bool Equals(object obj)
        {
            Display<T> other = obj as Display<T>;
            return other != null && EqualityComparer<T>.Default.Equals(this.Value, other.Value);
        }

        public override int GetHashCode()
        {
            return this.Value == null ? 0 : EqualityComparer<T>.Default.GetHashCode(this.Value);
        }
    }

    /// <summary>A list item that carries a value beside its text (a <see cref="Display{T}"/> of any type).</summary>
    public interface IValued
    {
        object Value { get; }
    }
}
