/*
 * Builds and maintains the body of a multipart/form-data HTTP request for a workflow activity in
 * the designer. A list of form fields sits inside an options object that also holds a boundary
 * string. The proxy activity turns those options into the request's Content-Type header and body
 * text whenever the form data or request options are assigned. The fields are persisted as nested
 * XML: FormFieldCollection inside FormDataOptions, which is written after the base proxy
 * properties and read back in the same order. Token renames rewrite field strings in place, and a
 * validator checks each field's token strings.
 */
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Obnevio.Workflow;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Web.Runtime;
using Obnevio.Workflow.Activities.Web.WebForm.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Web.WebForm
{
    /// <summary>
    /// Ordered list of form fields that can round-trip through XML elements or through an array of
    /// XML strings, one string per field.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class FormFieldCollection : List<FormField>, ILfSerializable, ICloneable, IEquatable<FormFieldCollection>
    {
        public const string XmlElementName = "FormFieldCollection";

        public FormFieldCollection()
        {
        }

        /// <summary>
        /// Each string must hold a complete FormField XML element, which is the form ToArray
        /// produces.
        /// </summary>
        public FormFieldCollection(string[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                FormField f = new FormField();
                f.LoadXml(array[i], FormField.XmlElementName);
                Add(f);
            }
        }

        /// <summary>
        /// Deep copy: every field is cloned, so editing the copy's fields leaves this list
        /// unchanged.
        /// </summary>
        public FormFieldCollection Clone()
        {
            FormFieldCollection retVal = new FormFieldCollection();
            foreach (FormField formField in this)
            {
                retVal.Add(formField.Clone());
            }
            return retVal;
        }

        /// <summary>
        /// Comparison is positional, so [a, b] and [b, a] are unequal. A count mismatch returns
        /// false before any field is compared.
        /// </summary>
        public bool Equals(FormFieldCollection other)
        {
            if (other.Count != Count) return false;
            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Equals(other[i])) return false;
            }
            return true;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Does nothing unless the reader is on a FormFieldCollection element. Parsed fields are
        /// appended, so any existing items are kept.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                if (reader.IsEmptyElement)
                {
                    XmlUtility.ReadEmptyElement(reader);
                }
                else
                {
                    reader.ReadStartElement(XmlElementName);
                    // A non-empty element is read as having at least one field. After each field,
                    // the loop goes on only while the reader sits on another FormField element.
                    do
                    {
                        FormField field = new FormField();
                        field.ReadXml(reader, version, provider);
                        Add(field);
                    } while (reader.Name == FormField.XmlElementName);
                    reader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// Counterpart of the string[] constructor, producing one XML string per field in list
        /// order.
        /// </summary>
        public string[] ToArray()
        {
            string[] retVal = new string[Count];
            int i = 0;
            foreach (FormField field in this)
            {
                retVal[i] = field.SaveXml();
                i++;
            }
            return retVal;
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            foreach (FormField field in this)
            {
                field.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Holds the multipart boundary and the fields that go between boundary lines.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class FormDataOptions : ICloneable, ILfSerializable, IEquatable<FormDataOptions>
    {
        public const string XmlElementName = "FormDataOptions";
        /// <summary>
        /// Set once per constructed instance from WebRequestService.GenerateRandomBoundary. It is
        /// not written to XML, so a fresh instance that reads saved fields gets a new boundary, not
        /// the earlier one.
        /// </summary>
        private string boundary = WebRequestService.GenerateRandomBoundary();

        private FormFieldCollection formFields = new FormFieldCollection();

        public string Boundary
        {
            get
            {
                return boundary;
            }
        }

        public FormFieldCollection FormFields
        {
            get { return formFields; }
            set
            {
                formFields = value;
            }
        }

        public FormDataOptions Clone()
        {
            // MemberwiseClone copies the boundary and the field-list reference. The list is then
            // replaced with a deep copy so the clone does not share fields with this instance.
            FormDataOptions cloned = (FormDataOptions)this.MemberwiseClone();
            cloned.FormFields = FormFields.Clone();
            return cloned;
        }

        /// <summary>
        /// Only the fields are compared, so two instances with different boundaries but equal
        /// fields count as equal.
        /// </summary>
        public bool Equals(FormDataOptions other)
        {
            return FormFields.Equals(other.FormFields);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                formFields.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Declared with new rather than override, so this body runs only when called through a
        /// FormDataOptions-typed reference, as the proxy does. It emits each field's headers, value
        /// and a newline, then closes with "--boundary--". With boundary XYZ the text ends in
        /// --XYZ-- plus Environment.NewLine.
        /// </summary>
        public new string ToString()
        {
            StringBuilder sb = new StringBuilder();
            string contentType = Obnevio.Workflow.Resources.WebFormActivity_AutoConfigured;
            foreach (FormField field in this.FormFields)
            {
                // The resource string serves as both the default filename and the default content
                // type, and "binary" as the default transfer encoding. These apply where the field
                // does not supply its own values.
                sb.Append(field.CreateHeaders(
                    defaultFilename: contentType, defaultContentType: contentType, defaultEncoding: "binary", boundary: boundary));
                sb.Append(field.Value);
                sb.Append(Environment.NewLine);
            }
            sb.Append(string.Format("--{0}", boundary));
            sb.Append("--");
            return sb.ToString() + Environment.NewLine;
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            formFields.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }

    [DesignerVisible(true)]
    [ProxyFor(typeof(WebFormTaskActivity))]
    [SRDisplayName("HttpWebFormActivityProxy_Name")]
    [SRDescription("HttpWebFormActivityProxy_Desc")]
    [CommonWorkflowCategory("CategoryDatabase")]
    [SRBitmap("HttpWebRequestActivity")]
    [DefaultProperty("WebServiceId")]
    [HelpTopic("HTTP Web Form")]
    [System.ComponentModel.Designer(typeof(WebFormValidator), typeof(LFValidatorBase))]
    [HttpWebRequestSummary]
    public class WebFormActivityProxy : HttpWebRequestActivityProxy
    {
        public const string FormDataPropertyName = "FormData";
        private FormDataOptions formData = new FormDataOptions();

        /// <summary>
        /// New activities start as POST requests whose Content-Type carries this instance's
        /// boundary.
        /// </summary>
        public WebFormActivityProxy()
        {
            WebRequestOptions.RequestBodyType = GetRequestBodyType();
            WebRequestOptions.HttpMethod = WebRequestHttpMethod.Post;
        }

        [SRDisplayName("HttpWebFormActivityProxy_FormData")]
        [EditControl(typeof(FormDataEditControl))]
        [Sortable(17)]
        public FormDataOptions FormData
        {
            get
            {
                return formData;
            }
            set
            {
                // This is a reference comparison. Assigning the same instance again skips the body
                // rebuild and the change notification.
                if (formData != value)
                {
                    FormDataOptions oldValue = formData;
                    formData = value;
                    // The header and the body are refreshed together so that the boundary in
                    // Content-Type matches the delimiters in the body text.
                    WebRequestOptions.RequestBodyType = GetRequestBodyType();
                    WebRequestOptions.RequestBody = value.ToString();
                    OnPropertyChanged(FormDataPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// For boundary XYZ this gives "multipart/form-data; boundary=XYZ".
        /// </summary>
        private string GetRequestBodyType()
        {
            return string.Format("multipart/form-data; boundary={0}", this.FormData.Boundary);
        }

        [SRDisplayName("HttpWebRequestActivityProxy_RequestOptions")]
        [EditControl(typeof(WebFormEditControl))]
        [Sortable(15)]
        public override HttpWebRequestOptions WebRequestOptions
        {
            get
            {
                return base.WebRequestOptions;
            }
            // The incoming options are changed before being stored. Any body type or body they
            // carried is replaced by values built from the current FormData.
            set
            {
                value.RequestBodyType = GetRequestBodyType();
                value.RequestBody = this.FormData.ToString();
                base.WebRequestOptions = value;
            }
        }

        /// <summary>
        /// Exposes FormData by name next to the base class's named properties. SetProperty and
        /// GetPropertyNames must use the same name.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == FormDataPropertyName)
            {
                return FormData;
            }
            return base.GetProperty(propertyName);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            var propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(FormDataPropertyName);
            return propertyNames.AsReadOnly();
        }

        /// <summary>
        /// Each of a field's five token strings is checked separately, so one field can raise
        /// several refresh notifications. The summary is refreshed once, at the end, and only if at
        /// least one string changed.
        /// </summary>
        public override void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            base.OnTokenRenamed(oldName, newName, source, part, data);
            bool changed = false;
            foreach (FormField field in this.FormData.FormFields)
            {
                string newValue;
                if (ActivityTokenUtil.UpdateNameOfTokens(field.Name, oldName, newName, part, data, out newValue))
                {
                    field.Name = newValue;
                    NotifyPropertyRefresh(FormDataPropertyName, true, true, true);
                    changed = true;
                }

                if (ActivityTokenUtil.UpdateNameOfTokens(field.Value, oldName, newName, part, data, out newValue))
                {
                    field.Value = newValue;
                    NotifyPropertyRefresh(FormDataPropertyName, true, true, true);
                    changed = true;
                }

                if (ActivityTokenUtil.UpdateNameOfTokens(field.Options.ContentType, oldName, newName, part, data, out newValue))
                {
                    field.Options.ContentType = newValue;
                    NotifyPropertyRefresh(FormDataPropertyName, true, true, true);
                    changed = true;
                }

                if (ActivityTokenUtil.UpdateNameOfTokens(field.Options.Filename, oldName, newName, part, data, out newValue))
                {
                    field.Options.Filename = newValue;
                    NotifyPropertyRefresh(FormDataPropertyName, true, true, true);
                    changed = true;
                }

                if (ActivityTokenUtil.UpdateNameOfTokens(field.Options.ContentTransferEncoding, oldName, newName, part, data, out newValue))
                {
                    field.Options.ContentTransferEncoding = newValue;
                    NotifyPropertyRefresh(FormDataPropertyName, true, true, true);
                    changed = true;
                }
            }

            if (changed)
            {
                Description.RefreshSummary();
            }
        }

        /// <summary>
        /// FormData is published after the base properties, using the same instance the proxy
        /// holds.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, FormDataPropertyName, formData);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == FormDataPropertyName)
            {
                // Goes through the FormData setter, so the request body and header are rebuilt. A
                // value that is not a FormDataOptions makes the cast throw.
                FormData = (FormDataOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Must read in the same order WriteProperties writes: base properties first, then the
        /// FormDataOptions element. Fields are read into the existing instance, so its boundary is
        /// kept. Version and provider are passed as null.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            FormData.ReadXml(reader, null, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == FormDataPropertyName)
            {
                // A form with no fields is reported as an error, not a warning entry.
                if (FormData.FormFields.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_HttpForm_Empty);
                }
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            FormData.WriteXml(writer, null);
        }
    }

    /// <summary>
    /// Adds per-field token checks on top of the general HTTP request validation.
    /// </summary>
    public class WebFormValidator : HttpWebRequestValidator
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            WebFormActivityProxy proxy = context.Proxy as WebFormActivityProxy;
            // Contexts for other proxy types get only the base validation.
            if (proxy == null)
            {
                return;
            }
            if (proxy.FormData != null)
            {
                // All five strings of every field are checked, and each problem is labelled with
                // the FormData display name.
                foreach (FormField field in proxy.FormData.FormFields)
                {
                    ValidateTokenString(context, field.Name, Obnevio.Workflow.Resources.HttpWebFormActivityProxy_FormData);
                    ValidateTokenString(context, field.Value, Obnevio.Workflow.Resources.HttpWebFormActivityProxy_FormData);
                    ValidateTokenString(context, field.Options.ContentType, Obnevio.Workflow.Resources.HttpWebFormActivityProxy_FormData);
                    ValidateTokenString(context, field.Options.Filename, Obnevio.Workflow.Resources.HttpWebFormActivityProxy_FormData);
                    ValidateTokenString(context, field.Options.ContentTransferEncoding, Obnevio.Workflow.Resources.HttpWebFormActivityProxy_FormData);
                }
            }
        }
    }
}
