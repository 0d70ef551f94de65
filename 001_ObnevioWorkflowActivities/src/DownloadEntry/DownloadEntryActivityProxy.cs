using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.DownloadEntry;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// A proxy for <see cref="DownloadEntryActivity"/>.
    /// </summary>
    [ProxyFor(typeof(DownloadEntryActivity))]
    [Obnevio.ComponentModel.HelpTopic("Download Entry")]
    // summary for combined properties
    [CombinedPropertiesSummary("ProfileId", "EntryInformation")]
    [Obnevio.ComponentModel.DesignerVisible(false)]
    public class DownloadEntryActivityProxy : SingleEntryActivityProxy
    {
        public const string OptionsProperty = "Options";
        public const string OutputPathProperty = "OutputPath";
        /// <summary>
        /// Starts non-null so that OutputPath, validation and WriteProperties can dereference it
        /// before any load.
        /// </summary>
        private ExportedEntryOptions options = new ExportedEntryOptions();

        public DownloadEntryActivityProxy()
        {
        }

        [Browsable(false)]
        public ExportedEntryOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // Change detection is by reference, so assigning the same instance, or mutating
                // the current one, raises no change event.
                if (!ReferenceEquals(options, value))
                {
                    ExportedEntryOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsProperty, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the destination path.  This property is for backwards compatibility only.
        /// Use <see cref="Options"/>.OutputPath instead.
        /// </summary>
        [Browsable(false)]
        public string OutputPath
        {
            get
            {
                return options.OutputPath;
            }
            set
            {
                // Writes into the current Options object itself, so the new path is also visible
                // through Options, but the event is raised under the OutputPath name only.
                if (options.OutputPath != value)
                {
                    string oldValue = options.OutputPath;
                    options.OutputPath = value;
                    OnPropertyChanged(OutputPathProperty, oldValue, options.OutputPath);
                }
            }
        }
        

        public override object GetProperty(string name)
        {
            if (name == OptionsProperty)
            {
                return Options;
            }
            if (name == OutputPathProperty)
            {
                return OutputPath;
            }
            return base.GetProperty(name);
        }

        /// <summary>
        /// Returns true when one of the two names is handled here; any other name goes to the base,
        /// whose result is returned. The casts throw for values of the wrong type.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsProperty)
            {
                Options = (ExportedEntryOptions)value;
                return true;
            }
            if (propertyName == OutputPathProperty)
            {
                OutputPath = (string)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The two names are appended after all names the base reports.
            var properties = new System.Collections.Generic.List<string>(base.GetPropertyNames());
            properties.Add(OptionsProperty);
            properties.Add(OutputPathProperty);
            return properties.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Only Options is assigned, since OutputPath is stored inside it.
            publisher.AssignToProperty(this, OptionsProperty, Options);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // initialize options since it is optional
            this.options = new ExportedEntryOptions();
            // The field was replaced directly rather than through the Options setter, so loading
            // raises no change event and nothing from an earlier load remains before ReadXml fills
            // it. Base properties are read first because WriteProperties writes them before the
            // options.
            this.Options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Written after the base properties, matching the order ReadProperties reads them in.
            this.Options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // An empty options Name, or an empty OutputPath, each adds an error; other property
            // names get only the base checks.
            if (propertyName == OptionsProperty)
            {
                if (string.IsNullOrEmpty(this.Options.Name))
                {
                    collection.AddError(ActivityWarnings.Validation_ExportedOptionsInvalid);
                }
            }
            else if (propertyName == OutputPathProperty)
            {
                if (string.IsNullOrEmpty(this.OutputPath))
                {
                    collection.AddError(ActivityWarnings.Validation_ExportEntryOutputDirNameInvalid);
                }
            }
        }
    }
}
