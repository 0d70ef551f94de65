/*
 * Marks a field, at most once, with an ActivityTypeKind that is fixed at construction and readable
 * only through Kind.
 */
using System;

namespace Obnevio.Connection.Lfso
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ActivityTypeAttribute : Attribute
    {
        private ActivityTypeKind kind;
        public ActivityTypeAttribute(ActivityTypeKind kind)
        {
            this.kind = kind;
        }
        public ActivityTypeKind Kind
        {
            get { return kind; }
        }
    }
}
