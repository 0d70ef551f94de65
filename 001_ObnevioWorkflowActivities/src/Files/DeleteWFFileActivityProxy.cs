/*
 * Design-time proxy for the file and directory deletion activity. It stores DeletePath and
 * FullDelete inside a DeleteWFFileOptions object and exposes both through the generic property
 * accessors. That object is written into the proxy's XML and handed to the publisher under the
 * Options name. Validation requires a non-empty path.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Files
{
    /// <summary>
    /// This is the design time representation of the Delete Obnevio Workflow File Activity.
    /// </summary>
    [ProxyFor(typeof(DeleteWFFileActivity))]
    [SRDisplayName("DeleteWFFileActivity_Name")]
    [SRDescription("DeleteWFFileActivity_Desc")]
    [HelpTopic("Delete Workflow File Activity")]
    [Obnevio.Workflow.CommonWorkflowCategory("CategoryAdvanced")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Obnevio.ComponentModel.DesignerVisible(false)]
    [DefaultProperty("DeletePath")]
    public class DeleteWFFileActivityProxy : ActivityProxyEx
    {
        protected const string OptionsPropertyName = "Options";
        protected const string DeletePathPropertyName = "DeletePath";
        protected const string FullDeletePropertyName = "FullDelete";

        /// <summary>
        /// Single instance shared by both properties, serialization and Publish. The properties
        /// read and write its fields instead of keeping their own.
        /// </summary>
        private DeleteWFFileOptions options = new DeleteWFFileOptions();
        [Sortable(11)]
        [SRDisplayName("DeleteWFFileActivity_DeletePath_Name")]
        public string DeletePath
        {
            get { return options.Path; }
            // The notification fires only when the path differs by ordinal string comparison, and
            // it carries the old and new values.
            set { if (options.Path != value) { string old = options.Path; options.Path = value; OnPropertyChanged(DeletePathPropertyName, old, value); } }
        }

        /// <summary>
        /// Hidden from the property grid but still reachable by name through GetProperty and
        /// SetProperty. It starts as true, the default in DeleteWFFileOptions.
        /// </summary>
        [Browsable(false)]
        public bool FullDelete
        {
            get { return options.FullDelete; }
            set { if (options.FullDelete != value) { bool old = options.FullDelete; options.FullDelete = value; OnPropertyChanged(FullDeletePropertyName, old, value); } }
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == DeletePathPropertyName)
                return DeletePath;
            else if (propertyName == FullDeletePropertyName)
                return FullDelete;
            else
                return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == DeletePathPropertyName)
            {
                DeletePath = (string)value;
                return true;
            }
            else if (propertyName == FullDeletePropertyName)
            {
                // Unboxing requires value to be a boxed bool; null or any other type throws here.
                FullDelete = (bool)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            System.Collections.Generic.List<string> retVal = new System.Collections.Generic.List<string>(base.GetPropertyNames());
            retVal.Add(DeletePathPropertyName);
            // Both names follow the base names. Options is not listed and is only assigned at
            // publish time.
            retVal.Add(FullDeletePropertyName);

            return retVal.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Unlike the delay proxy, this passes itself as the provider, although
            // DeleteWFFileOptions.ReadXml uses neither provider nor version.
            options.ReadXml(reader, null, this);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            // Call the base to write the XML with all common properties
            base.WriteProperties(writer);

            options.WriteXml(writer, this);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            // This check runs before the base class adds its own entries. A null or empty path is
            // an error, while whitespace-only text passes.
            if (propertyName == DeletePathPropertyName)
            {
                if (string.IsNullOrEmpty(DeletePath))
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.DeleteWFFileActivity_DeletePath_Name);
                }
            }

            base.ValidateProperty(propertyName, collection);
        }
    }
}
