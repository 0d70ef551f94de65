/*
 * Adds OCR settings and further OCR options to the multi-entry base proxy, both kept in one
 * ScheduleOcrProxyOptions. Each setter raises OnPropertyChanged with the old and new value when
 * the value changes. GetProperty, SetProperty and GetPropertyNames expose the two by name and pass
 * every other name to the base class. Saving writes the options after the base properties and
 * loading reads them in the same order. Publish turns the target entries into
 * DpsMultiEntryActivityOptions and assigns a clone of the options.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.DistributedProcessing;
using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;
using Obnevio.Workflow.Activities.ScheduleOcr.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.ScheduleOcr
{
    /// <summary>
    /// Designer proxy of the Schedule OCR activity: the OCR settings and image cleanup options, the
    /// target entries and the server, published to a ScheduleOcrTaskActivity.
    /// </summary>
    [ProxyFor(typeof(ScheduleOcrTaskActivity))]
    [SRDisplayName("ScheduleOcrActivityProxy_Name")]
    [SRDescription("ScheduleOcrActivityProxy_Desc")]
    [SRManagedToken("ScheduleOcrJobNumberToken", typeof(int), true)]
    [SRManagedToken("ScheduleOcrSucceededToken", typeof(bool), true)]
    [ScheduleOcrSummary]
    [DesignerVisible(true)]
    public class ScheduleOcrActivityProxy : DpsMultiEntryProxyBase
    {
        /// <summary>
        /// These names are the keys for GetProperty, SetProperty, GetPropertyNames and the change
        /// notification, so they must stay in step.
        /// </summary>
        public const string OcrSettingOptionsPropertyName = "OcrSettingOptions";
        public const string AdditionalOcrOptionsPropertyName = "AdditionalOcrOptions";

        /// <summary>
        /// This one object backs both properties and is what gets serialized and published.
        /// </summary>
        private ScheduleOcrProxyOptions options = new ScheduleOcrProxyOptions();

        [EditControl(typeof(OcrSettingsEditControl)), Sortable(13), SRDisplayName("ScheduleOcrActivityProxy_OcrSettingOptions")]
        public OcrSettingOptions OcrSettingOptions
        {
            get { return this.options.OcrSettingOptions; }
            set
            {
                // With no == overload on the type this is a reference check, so assigning the same
                // instance raises no change.
                if (this.options.OcrSettingOptions != value)
                {
                    OcrSettingOptions oldValue = this.options.OcrSettingOptions;
                    this.options.OcrSettingOptions = value;
                    this.OnPropertyChanged(OcrSettingOptionsPropertyName, oldValue, value);
                }
            }
        }

        [EditControl(typeof(AdditionalOptionsEditControl)), Sortable(14), SRDisplayName("ScheduleOcrActivityProxy_AdditionalOcrOptions")]
        public AdditionalOcrOptions AdditionalOcrOptions
        {
            get { return this.options.AdditionalOptions; }
            set
            {
                if (this.options.AdditionalOptions != value)
                {
                    AdditionalOcrOptions oldValue = this.options.AdditionalOptions;
                    this.options.AdditionalOptions = value;
                    this.OnPropertyChanged(AdditionalOcrOptionsPropertyName, oldValue, value);
                }
            }
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == OcrSettingOptionsPropertyName)
            {
                return this.OcrSettingOptions;
            }
            if (propertyName == AdditionalOcrOptionsPropertyName)
            {
                return this.AdditionalOcrOptions;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OcrSettingOptionsPropertyName)
            {
                // A value of the wrong type throws on the cast; null is passed through to the
                // property.
                this.OcrSettingOptions = (OcrSettingOptions)value;
                return true;
            }
            if (propertyName == AdditionalOcrOptionsPropertyName)
            {
                this.AdditionalOcrOptions = (AdditionalOcrOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base names are copied into a new list because the base returns a read-only
            // collection.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(OcrSettingOptionsPropertyName);
            names.Add(AdditionalOcrOptionsPropertyName);
            return names.AsReadOnly();
        }

        /// <summary>The options, and the targets as entry slots whose bindings are published under the slots' names.</summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Only IncludeEntriesInSubFolders is copied directly; ProcessOptionsForPublishing
            // fills the targets and publishes their bindings through OnPublishBinding.
            DpsMultiEntryActivityOptions targets = new DpsMultiEntryActivityOptions { IncludeEntriesInSubFolders = this.TargetDocumentOptions.IncludeEntriesInSubFolders };
            MultipleEntryTargetUtils.ProcessOptionsForPublishing(publisher, this, targets.Targets, this.TargetDocumentOptions.Targets, this.OnPublishBinding);
            publisher.AssignToProperty(this, DpsMultiEntryActivityBase.DpsMultiEntryOptionsPropertyName, targets);
            // A Clone() of the options is assigned, not the proxy's own instance.
            publisher.AssignToProperty(this, "Options", this.options.Clone());
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Read after the base properties, matching WriteProperties; no version or service
            // provider is passed.
            this.options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Written after the base properties, which is the order ReadProperties expects.
            this.options.WriteXml(writer, null);
        }
    }
}
