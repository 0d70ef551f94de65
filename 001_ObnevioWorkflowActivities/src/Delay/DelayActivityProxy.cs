/*
 * Design-time proxy for the delay activity. It keeps one DelayOptions object, exposes its Duration
 * as an editable, validated property, and writes it to XML along with the proxy's common
 * properties. Named access goes through GetProperty, SetProperty and GetPropertyNames, which add
 * Duration to the names the base class handles. Publish hands the whole options object to the
 * publisher under the Options name. OnTokenRenamed rewrites token references inside the duration
 * fields and refreshes the summary. The proxy also acts as the designer for DurationEditControl,
 * supplying its two labels.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;

using Obnevio.Workflow.Activities.UI;

namespace Obnevio.Workflow.Activities.Delay
{
    [ProxyFor(typeof(LfDelayActivity))]
    [SRDisplayName("DelayActivity_Name")]
    [SRDescription("DelayActivity_Desc")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    [SRBitmap("delay")]
    [DefaultProperty("Duration")]
    [HelpTopic("Delay")]
    [CombinedPropertiesSummary("Duration")]
    [Designer(typeof(DurationValidator), typeof(LFValidatorBase))]
    public sealed class DelayActivityProxy : ActivityProxyEx, DurationEditControl.IDesigner, Obnevio.Workflow.ComponentModel.ITokenRenamedTarget
    {
        /// <summary>
        /// Key used for lookup, change notifications, refreshes and validation; it must match the
        /// Duration property and the DefaultProperty and summary attributes.
        /// </summary>
        private const string DurationPropertyName = "Duration";
        private const string OptionsPropertyName = "Options";

        /// <summary>
        /// Backing store for every setting. Nothing here reassigns the field, so Duration,
        /// serialization and Publish all share this one instance.
        /// </summary>
        private DelayOptions options = new DelayOptions();

        public DelayActivityProxy()
        {
            this.Duration = new DurationInformation();
        }

        [Sortable(3)]
        [SRDisplayName("DelayActivity_Duration_Name")]
        [EditControl(typeof(DurationEditControl), true)]
        [SRDurationSummary("DelayUntil", "DelayFor")]
        public DurationInformation Duration
        {
            get { return this.options.Duration; }
            // OnPropertyChanged is raised with the old and new values only when they differ by
            // DurationInformation's != comparison, so assigning an equal value is silent.
            set { if (options.Duration != value) { var old = options.Duration; options.Duration = value; OnPropertyChanged(DurationPropertyName, old, value); } }
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == DurationPropertyName)
            {
                return Duration;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == DurationPropertyName)
            {
                // The cast throws if value is not a DurationInformation. A null passes the cast
                // and is stored, and ValidateProperty then reports it as missing.
                Duration = (DurationInformation)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> retVal = new List<string>(base.GetPropertyNames());
            // Duration is appended after the base names. Options is not offered as a named
            // property.
            retVal.Add(DurationPropertyName);
            return retVal.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Duration has no published property of its own; it reaches the publisher inside this
            // options object.
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        void Obnevio.Workflow.ComponentModel.ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, Obnevio.Workflow.ComponentModel.TokenRenamedPart part, object data)
        {
            bool changed = false;

            string days;
            string hours;
            string minutes;
            string datetime;

            // The |= operator does not short-circuit, so all four calls run and each out variable
            // holds its field's text after renaming, even when an earlier field already changed.
            changed |= Obnevio.Workflow.ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(this.options.Duration.Days, oldName, newName, part, data, out days);
            changed |= Obnevio.Workflow.ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(this.options.Duration.Hours, oldName, newName, part, data, out hours);
            changed |= Obnevio.Workflow.ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(this.options.Duration.Minutes, oldName, newName, part, data, out minutes);
            changed |= Obnevio.Workflow.ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(this.options.Duration.SpecifiedDateTime, oldName, newName, part, data, out datetime);

            if (changed)
            {
                // Rebuilds the duration from the renamed strings while keeping UseSpecificDateTime
                // and ExcludeWeekendsAndHolidays. Writing the field directly skips the Duration
                // setter and its OnPropertyChanged, so the refresh and summary update below are
                // what report the change.
                this.options.Duration = new DurationInformation(this.options.Duration.UseSpecificDateTime, days, hours,
                    minutes, this.options.Duration.ExcludeWeekendsAndHolidays, datetime);
                NotifyPropertyRefresh(DurationPropertyName, false, true, true);
                this.Description.RefreshSummary();
            }
        }

        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);

            // Serialize. Service providers are not available in ReadProperties so we will pass
            // in null.
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            // Call the base to write the XML with all common properties
            base.WriteProperties(writer);

            // Serialize. Service providers are not available in WriteProperties so we will pass
            // in null.
            options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == DurationPropertyName)
            {
                int index = 0;

                if (Duration == null)
                {
                    // A missing duration is reported once, using the lowercased display name, and
                    // no further checks run.
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.DelayActivity_Duration_Name.ToLowerInvariant());
                }
                else
                {
                    string error;
                    // In fixed date mode only SpecifiedDateTime is checked; the days, hours and
                    // minutes fields are ignored.
                    if (Duration.UseSpecificDateTime)
                    {
                        bool isWarning;
                        bool ret = ValidationUtility.ValidateDateTime(Duration.SpecifiedDateTime, true, true, false, out error, out isWarning);
                        if (ret == false)
                        {
                            // isWarning decides whether a failed date check is added as a warning
                            // or as an error.
                            if (isWarning)
                                collection.AddWarning(error, index++);
                            else
                                collection.AddError(error, index++);
                        }
                    }
                    else
                    {
                        // Each component is checked on its own, so up to three errors can be
                        // added, one per bad field.
                        if (!ValidationUtility.ValidateDurationComponentString(Duration.Days, Resources.DelayActivity_Duration_Name, CommonWorkflowStrings.Duration_Days2, out error))
                        {
                            collection.AddError(error, index++);
                        }
                        if (!ValidationUtility.ValidateDurationComponentString(Duration.Hours, Resources.DelayActivity_Duration_Name, CommonWorkflowStrings.Duration_Hours2, out error))
                        {
                            collection.AddError(error, index++);
                        }
                        if (!ValidationUtility.ValidateDurationComponentString(Duration.Minutes, Resources.DelayActivity_Duration_Name, CommonWorkflowStrings.Duration_Minutes, out error))
                        {
                            collection.AddError(error, index++);
                        }

                        int day, hour, minute;
                        // The zero check runs only when all three fields parse as integers. For
                        // example, Days "0", Hours "0", Minutes "0" adds the zero-duration error,
                        // and Minutes "30" does not. Any field holding non-integer text skips the
                        // check entirely.
                        if (int.TryParse(Duration.Days, out day) && int.TryParse(Duration.Hours, out hour) && int.TryParse(Duration.Minutes, out minute))
                        {
                            if (day == 0 && hour == 0 && minute == 0)
                            {
                                collection.AddError(ActivityWarnings.Validation_DurationIsZero, index++);
                            }
                        }
                    }
                }
            }
        }

        #region DurationEditControl.IDesigner Members

        string DurationEditControl.IDesigner.DateInstructions
        {
            // Label for the fixed date mode: the DelayUntil summary text followed by a colon.
            get { return string.Format("{0}:", Summaries.DelayUntil); }
        }

        string DurationEditControl.IDesigner.TimeInstructions
        {
            // Label for the relative duration mode: the DelayFor summary text followed by a colon.
            get { return string.Format("{0}:", Summaries.DelayFor); }
        }
        #endregion
    }
}
