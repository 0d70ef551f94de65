/*
 * Designer proxy for the timed branch of alternative routing, holding one timeout that is either a
 * specific date and time or a duration of days, hours and minutes kept as strings. The value lives
 * in a single DurationInformation field. The property setter, the string-keyed
 * GetProperty/SetProperty pair, XML read and write, validation and token renaming all go through
 * that field. Publish hands the value to the runtime activity's NewTimeoutDuration dependency
 * property. The proxy also supplies the label text the duration edit control shows beside its date
 * and time inputs.
 */
using System.Collections.Generic;
using Obnevio.Workflow;
using System.Xml;
using Obnevio.Workflow.Activities.UI;
using System.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Deadline
{
    // Represents the AlternativeRoutingTimerProxy
    // The AlternativeRoutingBranch itself must be a composite activity that can have child activities
    // It is the Proxy for the AlternativeRoutingTimerActivity
    [Obnevio.Workflow.ComponentModel.ProxyFor(typeof(AlternativeRoutingTimerActivity))]
    [SRDisplayName("AlternativeRoutingTimerActivity_Name")]
    [SRDescription("AlternativeRoutingTimerActivity_Desc")]
    [CommonWorkflowCategory("CategoryAdvanced")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ComponentModel.DefaultProperty("TimeoutDuration")]
    [SRBitmap("branchAlternativeTimer")]
    [HelpTopic("Deadline Branches")]
    [CombinedPropertiesSummary("TimeoutDuration")]
    [Designer(typeof(DurationValidator), typeof(LFValidatorBase))]
    public class AlternativeRoutingTimerProxy
        : Obnevio.Workflow.ComponentModel.CompositeActivityProxyEx,
            UI.DurationEditControl.IDesigner, ITokenRenamedTarget
    {
        #region Constants
        /// <summary>
        /// This is the key used by GetProperty, SetProperty, GetPropertyNames, change notifications
        /// and validation. It differs from the runtime activity's registered name, which Publish
        /// takes from the dependency property instead.
        /// </summary>
        protected const string TimeoutDurationPropertyName = "TimeoutDuration";
        #endregion

        #region Fields
        /// <summary>
        /// Nothing here assigns null to this field: the setter substitutes a fresh instance for
        /// null. That is why ReadXml, WriteXml and token renaming can dereference it directly.
        /// </summary>
        private ComponentModel.DurationInformation timeoutDuration = new ComponentModel.DurationInformation();
        #endregion

        public AlternativeRoutingTimerProxy()
            : base()
        {
            // Unlike the primary branch proxy, this constructor does not set IsRequiredByParent.
            AddAllowedParentType(typeof(AlternativeRoutingActivityProxy));
        }

        [System.ComponentModel.Browsable(false)]
        public override bool IsGuaranteedToRun { get { return false; } }

        #region Properties
        // Time out delay on the timeout path
        [SRDisplayName("AlternativeRouting_TimeoutDuration_Name")]
        [EditControl(typeof(DurationEditControl), false)]
        [SRDurationSummary("TimeoutOn", "TimeoutAfter")]
        [Sortable(3)]
        public ComponentModel.DurationInformation TimeoutDuration
        {
            get { return timeoutDuration; }
            set
            {
                // Assigning null resets the timeout to a new empty DurationInformation rather than
                // leaving the field null.
                ComponentModel.DurationInformation newTimeoutDuration = value == null ? new ComponentModel.DurationInformation() : value;
                // Assigning the instance already held raises no notification; only a differing
                // value swaps the field and notifies.
                if (timeoutDuration != newTimeoutDuration)
                {
                    // Save the old value
                    ComponentModel.DurationInformation tempValue = timeoutDuration;

                    // Make the change and raise event
                    timeoutDuration = newTimeoutDuration;
                    OnPropertyChanged(TimeoutDurationPropertyName, tempValue, newTimeoutDuration);
                }
            }
        }
        #endregion

        #region Methods

        // Overriden methods from ActivityProxyBase
        public override object GetProperty(string propertyName)
        {
            // Only the timeout key is handled here; every other name falls through to the base
            // proxy.
            if (propertyName == TimeoutDurationPropertyName)
            {
                return TimeoutDuration;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TimeoutDurationPropertyName)
            {
                // The cast throws InvalidCastException for any other type. A null value passes the
                // cast, and the setter turns it into an empty duration.
                TimeoutDuration = (ComponentModel.DurationInformation)value;
                // Returns true for this key whether or not the value actually changed.
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        // Overridden methods from CompositeActivityProxyEx
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // Return a list of all the property names from base class, including the TimeoutDuration
            List<string> properties = new List<string>(base.GetPropertyNames());
            // Appended after the base names, so the timeout is the last entry in the returned
            // list.
            properties.Add(TimeoutDurationPropertyName);
            return properties.AsReadOnly();
        }

        public override void Publish(ComponentModel.IWorkflowProxyPublisher publisher)
        {
           //  The Publish method must orchestrate the assignment of all of our proxy properties to activity properties.  
            base.Publish(publisher);
            // Runs after base.Publish. It assigns the DurationInformation object itself to the
            // property registered as NewTimeoutDuration, not to the activity's TimeSpan
            // TimeoutDuration.
            publisher.AssignToProperty(this, AlternativeRoutingTimerActivity.NewTimeoutDurationProperty.Name, TimeoutDuration);
        }

        /// <summary>
        /// Rewrites token references in each of the four text parts of the timeout when a token is
        /// renamed. The value is rebuilt only if at least one part changed.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, Obnevio.Workflow.ComponentModel.IActivityProxyEx source, Obnevio.Workflow.ComponentModel.TokenRenamedPart part, object data)
        {
            bool update = false;
            string newValueDays;
            string newValueHours;
            string newValueMinutes;
            string newExactTime;

            // The |= operator does not short-circuit, so all four calls run and each out value is
            // assigned even after an earlier part reports a change. The rebuild below needs all
            // four values.
            update |= ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(TimeoutDuration.Days, oldName, newName, part, data, out newValueDays);
            update |= ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(TimeoutDuration.Hours, oldName, newName, part, data, out newValueHours);
            update |= ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(TimeoutDuration.Minutes, oldName, newName, part, data, out newValueMinutes);
            update |= ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(TimeoutDuration.SpecifiedDateTime, oldName, newName, part, data, out newExactTime);

            // When anything changed, the mode flag and the weekend/holiday exclusion are copied
            // from the current value, while days, hours, minutes and the exact time take their
            // rewritten text.
            if (update)
            {
                // Update values
                timeoutDuration = new ComponentModel.DurationInformation(TimeoutDuration.UseSpecificDateTime,
                   newValueDays, newValueHours, newValueMinutes, TimeoutDuration.ExcludeWeekendsAndHolidays, newExactTime);
                // The field was replaced directly rather than through the setter, so no
                // property-changed event fires. This refresh and the summary refresh update the
                // display instead.
                NotifyPropertyRefresh(TimeoutDurationPropertyName, false, true, true);
                Description.RefreshSummary();
            }
        }
        #endregion

        #region Overridden methods
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // The duration is read from an Options element. If the reader is not on that element
            // after the base properties, the field keeps its current value.
            if (reader.Name == "Options")
            {
                // Steps into the element so ReadXml starts at its content; ReadEndElement then
                // consumes the closing tag.
                reader.Read();
                // The field is not reassigned here: ReadXml is called on the instance already
                // held, and no change event is raised.
                timeoutDuration.ReadXml(reader, null, null);
                reader.ReadEndElement();
            }
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            // The Options element is always written, matching what ReadProperties expects right
            // after the base properties.
            writer.WriteStartElement("Options");
            timeoutDuration.WriteXml(writer, null);
            writer.WriteEndElement();
        }

        protected override void ValidateProperty(string propertyName, ComponentModel.IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // Only the timeout key adds checks here; any other name gets just the base validation.
            if (propertyName == TimeoutDurationPropertyName)
            {
                // Keep track of the number of warnings/errors so that we can have unique warning/error strings
                int warningNum = 0;

                // Validate the timeoutdurations
                if (TimeoutDuration == null)
                {
                    return;
                }

                string errorMessage = "";
                // Exactly one mode is validated: either the specific date and time, or the three
                // duration parts, never both.
                if (TimeoutDuration.UseSpecificDateTime == true)
                {
                    // Validate the specific date and time
                    bool isWarning;
                    // A failed date check is reported once, as a warning or an error, depending on
                    // the isWarning flag the helper returns.
                    if (!(ComponentModel.ValidationUtility.ValidateDateTime(TimeoutDuration.SpecifiedDateTime, true, true, false, out errorMessage, out isWarning)))
                    {
                        if (isWarning)
                        {
                            // warningNum is post-incremented on every entry, warnings and errors
                            // alike, so entries are numbered 0, 1, 2 and so on.
                            collection.AddWarning(errorMessage, warningNum++);
                        }
                        else
                        {
                            collection.AddError(errorMessage, warningNum++);
                        }
                    }
                }
                else
                {
                    // Validate the duration components
                    if (!(ComponentModel.ValidationUtility.ValidateDurationComponentString(TimeoutDuration.Days, 
                        Obnevio.Workflow.Resources.AlternativeRouting_TimeoutDuration_Name,
                        Obnevio.Workflow.CommonWorkflowStrings.Duration_Days, out errorMessage)))
                    {
                        // Days, hours and minutes are checked independently, so several errors can
                        // appear together. For example, bad days and bad minutes produce entries
                        // numbered 0 and 1.
                        collection.AddError(errorMessage, warningNum++);
                    }
                    if (!(ComponentModel.ValidationUtility.ValidateDurationComponentString(TimeoutDuration.Hours,
                        Obnevio.Workflow.Resources.AlternativeRouting_TimeoutDuration_Name,
                        Obnevio.Workflow.CommonWorkflowStrings.Duration_Hours, out errorMessage)))
                    {
                        collection.AddError(errorMessage, warningNum++);
                    }
                    if (!(ComponentModel.ValidationUtility.ValidateDurationComponentString(TimeoutDuration.Minutes,
                        Obnevio.Workflow.Resources.AlternativeRouting_TimeoutDuration_Name,
                        Obnevio.Workflow.CommonWorkflowStrings.Duration_Minutes, out errorMessage)))
                    {
                        collection.AddError(errorMessage, warningNum++);
                    }

                    // warn if all duration fields are 0
                    int days, hours, minutes;

                    // First check that the strings are integers
                    if ((int.TryParse(TimeoutDuration.Days, out days))
                        && (int.TryParse(TimeoutDuration.Hours, out hours))
                        && (int.TryParse(TimeoutDuration.Minutes, out minutes)))
                    {
                        // This check is reached only when all three parts parse as integers, so
                        // any unparsable text, such as a token, skips it. For example, "0", "0",
                        // "0" is reported, while "0", "2", "0" is not.
                        if ((days == 0) && (hours == 0) && (minutes == 0))
                        {
                            // Added as an error and numbered after any earlier entries.
                            collection.AddError(ActivityWarnings.Validation_DurationIsZero, warningNum++);
                        }
                    }
                }
            }
        }
        #endregion

        #region DurationEditControl.IDesigner Members

        /// <summary>
        /// Label for the editor's date input: the timeout-on resource text followed by a colon.
        /// </summary>
        string UI.DurationEditControl.IDesigner.DateInstructions
        {
            get { return string.Format("{0}:", Obnevio.Workflow.Resources.AlternativeRouting_TimeoutOn); }
        }

        /// <summary>
        /// Label for the editor's duration input, built the same way from the timeout-after
        /// resource.
        /// </summary>
        string UI.DurationEditControl.IDesigner.TimeInstructions
        {
            get { return string.Format("{0}:", Obnevio.Workflow.Resources.AlternativeRouting_TimeoutAfter); }
        }

        #endregion


        
 
    }
}
