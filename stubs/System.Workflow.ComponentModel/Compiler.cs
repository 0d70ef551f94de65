// Stands in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel.Compiler): validation errors,
// the validation option attribute and the exception that carries failed validation.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace System.Workflow.ComponentModel.Compiler
{
    public enum ValidationOption { None = 0, Optional = 1, Required = 2 }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
    public sealed class ValidationOptionAttribute : Attribute
    {
        public ValidationOptionAttribute(ValidationOption validationOption) { this.ValidationOption = validationOption; }
        public ValidationOption ValidationOption { get; }
    }

    [Serializable]
    public sealed class ValidationError
    {
        private Hashtable userData;

        public ValidationError(string errorText, int errorNumber) : this(errorText, errorNumber, false, null) { }
        public ValidationError(string errorText, int errorNumber, bool isWarning) : this(errorText, errorNumber, isWarning, null) { }
        public ValidationError(string errorText, int errorNumber, bool isWarning, string propertyName)
        {
            this.ErrorText = errorText;
            this.ErrorNumber = errorNumber;
            this.IsWarning = isWarning;
            this.PropertyName = propertyName;
        }

        public string PropertyName { get; set; }
        public string ErrorText { get; }
        public bool IsWarning { get; }
        public int ErrorNumber { get; }
        public IDictionary UserData => this.userData ?? (this.userData = new Hashtable());

        public override string ToString() =>
            string.Format("{0} {1}: {2}", this.IsWarning ? "warning" : "error", this.ErrorNumber.ToString("X4", Globalization.CultureInfo.InvariantCulture), this.ErrorText);
    }

    [Serializable]
    public sealed class ValidationErrorCollection : Collection<ValidationError>
    {
        public ValidationErrorCollection() { }
        public ValidationErrorCollection(IEnumerable<ValidationError> value) { this.AddRange(value); }

        public void AddRange(IEnumerable<ValidationError> value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            foreach (ValidationError error in value) this.Add(error);
        }

        public bool HasErrors => new List<ValidationError>(this).Exists(e => !e.IsWarning);
        public bool HasWarnings => new List<ValidationError>(this).Exists(e => e.IsWarning);

        public ValidationError[] ToArray() => new List<ValidationError>(this).ToArray();
    }

    [Serializable]
    public sealed class WorkflowValidationFailedException : Exception
    {
        public WorkflowValidationFailedException() : base("The workflow failed validation.") { }
        public WorkflowValidationFailedException(string message) : base(message) { }
        public WorkflowValidationFailedException(string message, ValidationErrorCollection errors) : base(message) { this.Errors = errors; }
        private WorkflowValidationFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.Errors = (ValidationErrorCollection)info.GetValue("errors", typeof(ValidationErrorCollection));
        }

        public ValidationErrorCollection Errors { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("errors", this.Errors, typeof(ValidationErrorCollection));
        }
    }
}
