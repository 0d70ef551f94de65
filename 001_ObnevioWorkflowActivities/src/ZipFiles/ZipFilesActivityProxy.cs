/*
 * Design-time proxy for the zip activity. It exposes one ZipOptions object as the Options
 * property, with change notification, named access, XML persistence among the proxy's properties,
 * and publishing under the same name. It adds no validation beyond the base class.
 */
using System.Collections.Generic;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.ZipFiles
{
    [ProxyFor(typeof(ZipFilesActivity))]
	[Obnevio.ComponentModel.DesignerVisible(false)]
    public class ZipFilesActivityProxy : ActivityProxyEx
    {
        public const string OptionsPropertyName = "Options";

        private ZipOptions options = new ZipOptions();
        [Sortable(4)]
        public ZipOptions Options
        {
            get { return options; }
            // This compares references, so only assigning a different instance raises
            // OnPropertyChanged; editing fields of the current instance does not.
            set { if (options != value) { ZipOptions old = options; options = value; OnPropertyChanged(OptionsPropertyName, old, value); } }
        }


        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // ReadProperties and WriteProperties both call into Options, so it must not be
                // null when the proxy is read or written.
                this.Options = ((ZipOptions)(value));
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> retVal = new List<string>(base.GetPropertyNames());
            retVal.Add(OptionsPropertyName);
            return retVal.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Publishes the current instance itself, so the publisher receives whatever the setter
            // last assigned.
            publisher.AssignToProperty(this, OptionsPropertyName, this.Options);
        }

        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Fills the existing instance in place rather than assigning a new one, so loading
            // raises no property-change notification.
            Options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Serialize. Service providers are not available in WriteProperties so we will pass
            // in null.
            Options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
        }
    }
}
