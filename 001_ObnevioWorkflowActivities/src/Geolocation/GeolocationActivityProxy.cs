/*
 * Design-time counterpart of GeolocationActivity. It holds a GeolocationOptions instance, shows
 * its GeoOptions and the IgnoreEmptyInput flag as editable properties, and validates them before
 * the workflow runs. GetProperty, SetProperty and GetPropertyNames route property names to these
 * members. ReadProperties and WriteProperties serialize Options after the base properties, and
 * Publish hands Options to the run-time activity. GeoOptions and IgnoreEmptyInput keep no state of
 * their own: both read and write through Options, so replacing Options changes what they return.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using System.Resources;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Obnevio.Workflow.Activities.Geolocation;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Geolocation
{
    [DesignerVisible(true)]
    [ProxyFor(typeof(GeolocationActivity))]
    [SRDisplayName("GeolocationActivity_Name")]
    [SRDescription("GeolocationActivity_Desc")]
    [DefaultProperty("GeoOptions"), CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("GeolocationActivityIcon")]
    [HelpTopic(@"Assign-Geographical-Location")]
    [CombinedPropertiesSummaryAttribute("ProfileId", "GeoOptions", "EntryInformation")]
    public class GeolocationActivityProxy : SingleEntryActivityProxy
    {
        /// <summary>
        /// Property names used by GetProperty, SetProperty and GetPropertyNames. Publish passes
        /// OptionsPropertyName to AssignToProperty.
        /// </summary>
        protected const string SetGeographyPropertyName = "SetGeography";
        protected const string OptionsPropertyName = "Options";
        protected const string GeoOptionsPropertyName = "GeoOptions";
        protected const string IgnoreEmptyInputPropertyName = "IgnoreEmptyInput";

        [SRDisplayName("GeolocationActivity_SetGeography_Name"), Sortable(3)]
        [EditControl(typeof(Obnevio.Workflow.Activities.Geolocation.UI.GeolocationEditControl), false)]
        public GeographyOptions GeoOptions
        {
            get
            {
                return this.Options.GeoOptions;
            }
            // The incoming object is given the current IgnoreEmptyInput before it is stored, so an
            // edit that replaces GeoOptions keeps the flag. This means value must not be null when
            // it differs from the current options. A change event fires only when the reference
            // changes.
            set
            {
                if (this.GeoOptions != value)
                {
                    value.IgnoreEmptyInput = this.IgnoreEmptyInput;
                    GeographyOptions oldGeoOptions = this.Options.GeoOptions;
                    this.Options.GeoOptions = value;
                    OnPropertyChanged(GeoOptionsPropertyName, oldGeoOptions, value);
                }
                this.Options.GeoOptions = value;
            }
        }

        [SRDisplayName("GeolocationActivity_EntryInformation_Name"), Sortable(4)]
        [BindingTarget(true)]
        [EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return base.EntryInformation;
            }
            set
            {
                base.EntryInformation = value;
            }
        }

        [SRDisplayName("GeolocationAdvancedProperties_Name")]
        [SRInstructions("GeolocationAdvancedProperties_Inst")]
        [EditControl(typeof(Obnevio.Workflow.Activities.Geolocation.UI.IgnoreEmptyInputEditControl), ShowInstructions = false)]
        [Sortable(3)]
        public bool IgnoreEmptyInput
        {
            // The flag is stored on GeoOptions itself, which is why the GeoOptions setter carries
            // it across replacements.
            get
            {
                return this.Options.GeoOptions.IgnoreEmptyInput;
            }
            set
            {
                // Raises the change event only on a real change, passing the old and the new flag.
                if (this.Options.GeoOptions.IgnoreEmptyInput != value)
                {
                    bool oldIgnoreMode = this.Options.GeoOptions.IgnoreEmptyInput;
                    this.Options.GeoOptions.IgnoreEmptyInput = value;
                    OnPropertyChanged(IgnoreEmptyInputPropertyName, oldIgnoreMode, value);
                }
            }
        }

        [Browsable(false)]
        public GeolocationOptions Options { get; set; } = new GeolocationOptions();

        public override object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                case OptionsPropertyName:
                    return this.Options;

                case GeoOptionsPropertyName:
                    return this.GeoOptions;

                case IgnoreEmptyInputPropertyName:
                    return this.IgnoreEmptyInput;

                default:
                    return base.GetProperty(propertyName);
            }
        }

        /// <summary>
        /// Each case casts value to the property's type, so a value of the wrong type throws, and a
        /// null IgnoreEmptyInput fails to unbox. Names not listed here go to the base class, and
        /// its return value is passed on.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            switch (propertyName)
            {
                case OptionsPropertyName:
                    this.Options = (GeolocationOptions)value;
                    return true;

                case GeoOptionsPropertyName:
                    this.GeoOptions = (GeographyOptions)value;
                    return true;

                case IgnoreEmptyInputPropertyName:
                    this.IgnoreEmptyInput = (bool)value;
                    return true;

                default:
                    return base.SetProperty(propertyName, value);
            }
        }

        /// <summary>
        /// Base properties come first in the stream and Options after them, so reading must keep
        /// the same order as WriteProperties.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            this.Options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.Options.WriteXml(writer, null);
        }

        /// <summary>
        /// Appends the four names declared above to the base list.
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(GeolocationActivityProxy.SetGeographyPropertyName);
            list.Add(GeolocationActivityProxy.OptionsPropertyName);
            list.Add(GeolocationActivityProxy.GeoOptionsPropertyName);
            list.Add(GeolocationActivityProxy.IgnoreEmptyInputPropertyName);
            return list.AsReadOnly();
        }

        /// <summary>
        /// Hands the options to the run-time activity, whose GetTaskOptions clones them.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, OptionsPropertyName, this.Options);
        }

        /// <summary>
        /// Base validation runs first. After that only GeoOptions is checked, and only for an
        /// Assign action. The branches exclude each other, so a blank value reports one blank-data
        /// error and skips the numeric checks.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == GeolocationActivityProxy.GeoOptionsPropertyName)
            {
                if (this.GeoOptions.Action == ActivityAction.Assign)
                {
                    if (this.GeoOptions.InputMode == InputMode.Custom && this.GeoOptions.Custom == string.Empty)
                    {
                        collection.AddError(ActivityWarnings.Geolocation_GeoDataCannotBeBlank);
                    }
                    else if (this.GeoOptions.InputMode == InputMode.Point && (this.GeoOptions.PointLongitude == string.Empty || this.GeoOptions.PointLatitude == string.Empty))
                    {
                        collection.AddError(ActivityWarnings.Geolocation_GeoDataCannotBeBlank);
                    }
                    else if (this.GeoOptions.InputMode == InputMode.Point)
                    {
                        // Both coordinates are checked, so a bad longitude and a bad latitude each
                        // add their own error.
                        this.ValidateLongitudeInput(this.GeoOptions.PointLongitude, collection);
                        this.ValidateLatitudeInput(this.GeoOptions.PointLatitude, collection);
                    }
                }
            }
        }

        /// <summary>
        /// Text that contains tokens is accepted as it is, since its value is known only at run
        /// time. Other text must parse with double.TryParse under the current culture. For example
        /// "200" parses but adds the out-of-range error, and "12 W" adds the number-only error.
        /// </summary>
        private void ValidateLongitudeInput(string longitudeInput, IValidationErrorCollection collection)
        {
            if (TokenResolver.ContainsTokens(longitudeInput) == true)
            {
                return;
            }
            double parsedLongitude;
            if (double.TryParse(longitudeInput, out parsedLongitude) == false)
            {
                collection.AddError(ActivityWarnings.Geolocation_GeoDataOnlyNumberLongitude);
            }
            else
            {
                if (!(-180.0 <= parsedLongitude && parsedLongitude <= 180.0))
                {
                    collection.AddError(ActivityWarnings.Geolocation_LongitudeOutOfRange);
                }
            }
        }

        /// <summary>
        /// Same checks as for longitude, but with the range -90 to 90: "-90" passes and "-91" adds
        /// the out-of-range error.
        /// </summary>
        private void ValidateLatitudeInput(string latitudeInput, IValidationErrorCollection collection)
        {
            if (TokenResolver.ContainsTokens(latitudeInput) == true)
            {
                return;
            }
            double parsedLatitude;
            if(double.TryParse(latitudeInput, out parsedLatitude) == false)
            {
                collection.AddError(ActivityWarnings.Geolocation_GeoDataOnlyNumberLatitude);
            }
            else
            {
                if (!(-90.0 <= parsedLatitude && parsedLatitude <= 90.0))
                {
                    collection.AddError(ActivityWarnings.Geolocation_LatitudeOutOfRange);
                }
            }
        }
    }
}
