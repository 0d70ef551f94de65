using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Workflow.ComponentModel.Compiler;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Binds a property of one activity to a property (BoundProperty) of another activity
    /// (BoundActivity, by safe name) so that at runtime it takes that activity's value.
    /// </summary>
    public class ActivityBindingProxy : ICloneable, IEquatable<ActivityBindingProxy>, ILfSerializable
    {
        private const string XmlElement = "BindingPath";
        private IActivityProxyEx boundActivityProxy;
        private string boundActivity;

        public ActivityBindingProxy()
        {
        }

        public ActivityBindingProxy(IActivityProxyEx boundActivity, string boundProperty)
        {
            this.BoundActivityProxy = boundActivity;
            this.BoundProperty = boundProperty;
        }

        /// <summary>The property of the activity that holds the binding.</summary>
        public string PropertyName { get; set; }

        /// <summary>The safe name of the activity bound to.</summary>
        public string BoundActivity
        {
            get { return this.boundActivityProxy != null ? this.boundActivityProxy.SafeName : this.boundActivity; }
            set
            {
                this.boundActivity = value;
                if (this.boundActivityProxy != null && this.boundActivityProxy.SafeName != value)
                    this.boundActivityProxy = null;
            }
        }

        /// <summary>Same as BoundActivity.</summary>
        public string ActivityName
        {
            get { return this.BoundActivity; }
            set { this.BoundActivity = value; }
        }

        /// <summary>The activity bound to, when it is known.</summary>
        public IActivityProxyEx BoundActivityProxy
        {
            get { return this.boundActivityProxy; }
            set
            {
                this.boundActivityProxy = value;
                if (value != null)
                    this.boundActivity = value.SafeName;
            }
        }

        public string BoundProperty { get; set; }

        /// <summary>The activity bound to, looked up by its name in the workflow of the given activity when it is not known yet.</summary>
        public IActivityProxyEx GetBoundActivity(IActivityProxyEx contextProxy)
        {
            if (this.boundActivityProxy == null && contextProxy != null && contextProxy.RootActivity != null && !string.IsNullOrEmpty(this.boundActivity))
                this.BoundActivityProxy = contextProxy.RootActivity.GetActivityByName(this.boundActivity);
            return this.boundActivityProxy;
        }

        /// <summary>The path of the bound value at runtime: Activity.Property.</summary>
        public string BindingPath
        {
            get { return string.IsNullOrEmpty(this.BoundProperty) ? this.BoundActivity : this.BoundActivity + "." + this.BoundProperty; }
        }

        /// <summary>The type of the bound property of the bound activity, or object when it is not known.</summary>
        public Type GetBoundPropertyType()
        {
            if (this.boundActivityProxy == null || string.IsNullOrEmpty(this.BoundProperty))
                return typeof(object);
            PropertyInfo property = this.boundActivityProxy.GetType().GetProperty(this.BoundProperty, BindingFlags.Instance | BindingFlags.Public);
            return property == null ? typeof(object) : property.PropertyType;
        }

        /// <summary>The binding as shown to the user: (Activity::Property).</summary>
        public string GetSummary()
        {
            return this.GetSummary(true);
        }

        /// <summary>The binding as shown to the user, in parentheses or (within a sentence) without them.</summary>
        public string GetSummary(bool inParentheses)
        {
            string activity = this.boundActivityProxy != null ? this.boundActivityProxy.DisplayName : this.BoundActivity;
            return string.Format(inParentheses ? "({0}::{1})" : "{0}::{1}", activity, this.BoundProperty);
        }

        public ActivityBindingProxy Clone()
        {
            return (ActivityBindingProxy)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(ActivityBindingProxy other)
        {
            return other != null && string.Equals(this.BoundActivity, other.BoundActivity, StringComparison.Ordinal)
                && string.Equals(this.BoundProperty, other.BoundProperty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ActivityBindingProxy);
        }

        public static bool Equals(ActivityBindingProxy a, ActivityBindingProxy b)
        {
            return a == null ? b == null : a.Equals(b);
        }

        public override int GetHashCode()
        {
            return (this.BoundActivity ?? string.Empty).GetHashCode() ^ (this.BoundProperty ?? string.Empty).GetHashCode();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            this.PropertyName = reader.GetAttribute("Property");
            this.boundActivity = reader.GetAttribute("Activity");
            this.BoundProperty = reader.GetAttribute("BoundProperty");
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElement);
            if (this.PropertyName != null)
                writer.WriteAttributeString("Property", this.PropertyName);
            if (this.BoundActivity != null)
                writer.WriteAttributeString("Activity", this.BoundActivity);
            if (this.BoundProperty != null)
                writer.WriteAttributeString("BoundProperty", this.BoundProperty);
            writer.WriteEndElement();
        }

        public override string ToString()
        {
            return this.GetSummary();
        }
    }

    /// <summary>A list of bindings, for properties that take several values from other activities.</summary>
    public class ActivityBindingProxyCollection : Collection<ActivityBindingProxy>, ICloneable, ILfSerializable
    {
        private const string XmlElement = "Bindings";

        public ActivityBindingProxyCollection()
        {
        }

        public ActivityBindingProxyCollection(IEnumerable<ActivityBindingProxy> bindings)
        {
            this.AddRange(bindings);
        }

        public void AddRange(IEnumerable<ActivityBindingProxy> bindings)
        {
            foreach (ActivityBindingProxy binding in bindings)
                this.Add(binding);
        }

        public ActivityBindingProxy[] ToArray()
        {
            return new List<ActivityBindingProxy>(this).ToArray();
        }

        /// <summary>Whether the other collection holds equal bindings in the same order.</summary>
        public bool HasSameContents(ActivityBindingProxyCollection other)
        {
            if (other == null || other.Count != this.Count)
                return false;
            for (int i = 0; i < this.Count; i++)
                if (!ActivityBindingProxy.Equals(this[i], other[i]))
                    return false;
            return true;
        }

        public object Clone()
        {
            ActivityBindingProxyCollection copy = new ActivityBindingProxyCollection();
            foreach (ActivityBindingProxy binding in this)
                copy.Add(binding == null ? null : binding.Clone());
            return copy;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            this.Clear();
            if (reader.Name != XmlElement)
                return;
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                ActivityBindingProxy binding = new ActivityBindingProxy();
                binding.ReadXml(reader, version, provider);
                this.Add(binding);
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElement);
            foreach (ActivityBindingProxy binding in this)
                binding.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }

    /// <summary>How grave a validation message is.</summary>
    public enum ValidationErrorLevel
    {
        Error,
        Warning,
        Blocking,
        Required,
        Recommendation,
    }

    /// <summary>The kind of a message added with its text alone.</summary>
    public enum ErrorType
    {
        Warning,
    }

    /// <summary>How much a warning matters.</summary>
    public enum WarningLevel
    {
        Low,
    }

    /// <summary>Collects the validation messages of an activity's properties.</summary>
    public interface IValidationErrorCollection
    {
        void AddError(string text, ErrorType type);

        void AddWarning(string format, WarningLevel level, params object[] args);

        /// <summary>Adds an error, its text formatted with the arguments.</summary>
        void AddError(string format, params object[] args);

        /// <summary>Adds an error with its error number, its text formatted with the arguments.</summary>
        void AddError(string format, int errorNumber, params object[] args);

        void AddWarning(string format, params object[] args);

        /// <summary>Adds a warning with its warning number, its text formatted with the arguments.</summary>
        void AddWarning(string format, int warningNumber, params object[] args);

        void AddErrors(IEnumerable<string> errors);

        void AddErrors(IEnumerable<string> errors, ValidationErrorLevel level);
    }

    /// <summary>The validation messages found for one activity (and, while set, one of its properties).</summary>
    public class ActivityValidationErrorCollection : IValidationErrorCollection
    {
        private readonly ActivityProxyEx activity;
        private readonly List<ValidationError> errors = new List<ValidationError>();

        public ActivityValidationErrorCollection(ActivityProxyEx activity, string propertyName)
        {
            this.activity = activity;
            this.PropertyName = propertyName;
        }

        /// <summary>The property that the messages added now belong to.</summary>
        public string PropertyName { get; set; }

        public IList<ValidationError> Errors
        {
            get { return this.errors; }
        }

        /// <summary>Drops the messages added for the property being validated now (all of them while none is).</summary>
        public void ClearErrors()
        {
            string property = this.PropertyName;
            if (this.activity != null && property != null)
                property = this.activity.RemapPropertyName(property);
            this.errors.RemoveAll(error => property == null || error.PropertyName == property);
        }

        private void Add(string text, bool warning, int errorNumber = 0)
        {
            string property = this.PropertyName;
            if (this.activity != null && property != null)
                property = this.activity.RemapPropertyName(property);
            this.errors.Add(new ValidationError(text, errorNumber, warning, property));
        }

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0 || format == null)
                return format;
            try
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }

        public void AddError(string format, params object[] args)
        {
            this.Add(Format(format, args), args != null && args.Length == 1 && args[0] is ValidationErrorLevel && (ValidationErrorLevel)args[0] == ValidationErrorLevel.Warning);
        }

        public void AddError(string format, int errorNumber, params object[] args)
        {
            this.Add(Format(format, args), false, errorNumber);
        }

        public void AddWarning(string format, params object[] args)
        {
            this.Add(Format(format, args), true);
        }

        public void AddWarning(string format, int warningNumber, params object[] args)
        {
            this.Add(Format(format, args), true, warningNumber);
        }

        public void AddError(string text, ErrorType type)
        {
            this.Add(text, type == ErrorType.Warning);
        }

        public void AddWarning(string format, WarningLevel level, params object[] args)
        {
            this.Add(Format(format, args), true);
        }

        public void AddErrors(IEnumerable<string> errors)
        {
            this.AddErrors(errors, ValidationErrorLevel.Error);
        }

        public void AddErrors(IEnumerable<string> errors, ValidationErrorLevel level)
        {
            if (errors == null)
                return;
            foreach (string error in errors)
                this.Add(error, level == ValidationErrorLevel.Warning || level == ValidationErrorLevel.Recommendation);
        }
    }
}

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>An activity that says which of its properties' bindings must be checked, and to what types.</summary>
    public interface ISupportBindingValidation
    {
        string[] GetPropertiesWithBindingsToValidate();

        ActivityBindingProxy[] GetBindings(string property);

        Type[] GetBindingTypes(string property);
    }

    /// <summary>An object in an activity's options that stands for a token the activity offers.</summary>
    public interface IProxyToken
    {
        string Name { get; }

        /// <summary>Whether the token is named on its own rather than after the activity.</summary>
        bool GlobalToken { get; }

        TokenMetaTypes MetaTypes { get; }
    }
}

namespace Obnevio.Workflow
{
    /// <summary>Marks a property that can be bound to a value of another activity.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class BindingTargetAttribute : Attribute
    {
        public BindingTargetAttribute(bool isMember = false, bool normalTokens = false)
        {
            this.IsMember = isMember;
            this.NormalTokens = normalTokens;
        }

        /// <summary>Whether the property can be bound.</summary>
        public bool IsMember { get; private set; }

        /// <summary>Whether plain tokens may stand in the property besides bindings.</summary>
        public bool NormalTokens { get; private set; }
    }

    /// <summary>Marks a property whose value other activities can bind to.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class BindingSourceAttribute : Attribute
    {
        public BindingSourceAttribute(bool isMember = false, bool normalTokens = false)
        {
            this.IsMember = isMember;
            this.NormalTokens = normalTokens;
        }

        public bool IsMember { get; private set; }

        public bool NormalTokens { get; private set; }

        /// <summary>Only the activities inside this one may bind to the property.</summary>
        public bool VisibleToChildrenOnly { get; set; }
    }
}
