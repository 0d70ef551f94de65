using System;
using Obnevio.ComponentModel;

namespace Obnevio.UI
{
    /// <summary>Names the group of the options dialog a page of options stands in, and the resource id of the group's image.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionGroupAttribute : BitmapAttribute
    {
        public OptionGroupAttribute(string group)
            : this(group, null)
        {
        }

        public OptionGroupAttribute(string group, string bitmapId)
            : base(bitmapId)
        {
            this.Group = group;
        }

        public virtual string Group { get; set; }
    }
}
