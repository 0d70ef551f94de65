using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.BusinessProcess.UI;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Represents an activity proxy which updates a step's due date in a business process.
    /// </summary>
    ///<seealso cref="Obnevio.Workflow.Activities.BusinessProcess.UpdateStepActivityProxyBase"/>
    [ProxyFor(typeof(UpdateStepDueDateActivity))]
    [SRDisplayName("UpdateStepDueDateActivity_Name")]
    [SRDescription("UpdateStepDueDateActivity_Desc")]
    [CommonWorkflowCategory("CategoryBusinessProcess")]
    [SRBitmap("UpdateStepDueDateActivity")]
    [DesignerVisible(true)]
    [DefaultProperty(DueDateOptionsPropertyName)]
    [HelpTopic("Update Step Due Date")]
    [CombinedPropertiesSummary(new string[] { OptionsPropertyName })]
    [System.ComponentModel.Designer(typeof(UpdateStepDueDateActivityValidator), typeof(LFValidatorBase))]
    public class UpdateStepDueDateActivityProxy
        : UpdateStepActivityProxyBase, ITokenRenamedTarget, IManageTokens, ISupportBindingValidation
    {

        // Starts with a default options object, so the properties below always have one to read
        // from.
        private UpdateStepDueDateOptions options = new UpdateStepDueDateOptions();
        private const string OptionsPropertyName = "Options";

        /// <summary>
        /// The property name for the <see cref="DueDate"/> property.
        /// </summary>
        public const string DueDateOptionsPropertyName = "DueDate";

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        [Browsable(false)]
        [UpdateDueDateSummary]
        public UpdateStepDueDateOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // Compares by reference through the Options type's equality, so assigning the same
                // object again raises no change event.
                if (options != value)
                {
                    UpdateStepDueDateOptions oldValue = options;
                    options = value;

                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        // hide this property from the change parameter dialog
        [Browsable(false)]
        public string StepTarget
        {
            get
            {
                return TargetStep;
            }
        }

        #region Properties in Change Parameters

        /// <summary>
        /// Gets the step for this task.
        /// </summary>
        [SRDisplayName("UpdateStepInstructionsActivity_Step")]
        [BindingTarget(true)]
        [EditControl(typeof(BindingEditControl), new object[] { typeof(BusinessProcessStepReference) }, false)]
        [Sortable(12)]
        public override object StepReference
        {
            get
            {
                // This proxy never holds a value itself; the step comes only from the binding
                // registered under the same name.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the due date for the step.
        /// </summary>
        [SRDisplayName("UpdateStepDueDateActivity_DueDate")]
        [EditControl(typeof(Activities.BusinessProcess.UI.UpdateDueDateEditControl), ShowInstructions = false)]
        [Sortable(10)]
        public DueDateOptions DueDate
        {
            get
            {
                return options.DueDate;
            }
            set
            {
                // DueDate changes the shared options object in place, and an event is raised only
                // when the value is different.
                if (options.DueDate != value)
                {
                    var oldValue = options.DueDate;
                    options.DueDate = value;

                    OnPropertyChanged(DueDateOptionsPropertyName, oldValue, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the steps options properties.
        /// </summary>
        protected override IEnumerable<string> OptionsPropertyNames
        {
            get
            {
                // These are the properties revalidated and refreshed whenever the step reference
                // or its binding changes.
                return new List<string> { DueDateOptionsPropertyName };
            }
        }

        #region Property Methods
        /// <summary>
        /// Gets the value of a member of the object represented by this PropertyProxy container.
        /// </summary>
        /// <param name="propertyName">The name of the member to retrieve.</param>
        /// <returns>The value of the specified propertyName.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }
            else if (propertyName == StepTargetPropertyName)
            {
                return StepTarget;
            }
            else if (propertyName == DueDateOptionsPropertyName)
            {
                return DueDate;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        /// <summary>
        /// Sets the value of a member of the object represented by this PropertyProxy container.
        /// </summary>
        /// <param name="propertyName">The name of the member to update.</param>
        /// <param name="value">The value of the specified propertyName.</param>
        /// <returns>Returns true if the property was able to be set, false otherwise.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                Options = (UpdateStepDueDateOptions)value;
                return true;
            }
            else if (propertyName == DueDateOptionsPropertyName)
            {
                DueDate = (DueDateOptions)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }
        #endregion

        /// <summary>
        /// Gets a list of the tokens managed by this ActivityProxy
        /// </summary>
        /// <param name="cultureInfo">The culture Informaton.</param>
        /// <returns>Returns a collection of tokens.</returns>
        public IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            List<Token> tokenCollection = new List<Token>();

            // The due date and overdue tokens are offered only while the due date is enabled, so
            // disabling it removes them from token pickers.
            if (options.DueDate.Enabled)
            {
                tokenCollection.Add(new Token(SafeName, Resources.ResourceManager.GetString("DueDateToken", cultureInfo), typeof(DateTime), null, false, TokenMetaTypes.DateTime, TokenMetaFlags.ReadOnlyProperty));
                tokenCollection.Add(new Token(SafeName, Resources.ResourceManager.GetString("IsOverDueToken", cultureInfo), typeof(bool), null, false, TokenMetaTypes.Boolean, TokenMetaFlags.ReadOnlyProperty));
            }

            return tokenCollection;
        }

        /// <summary>
        /// Gets all properties.
        /// </summary>
        /// <returns>Returns the property names.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> props = new List<string>(base.GetPropertyNames());
            props.Add(DueDateOptionsPropertyName);
            props.Add(StepTargetPropertyName);
            return props.AsReadOnly();
        }

        /// <summary>
        /// Called when a token is renamed by the activity tool.
        /// </summary>
        /// <param name="oldName">String specifying the token that is being replaced.</param>
        /// <param name="newName">String specifying the new name of the token.</param>
        /// <param name="source">Activity proxy where the rename should be considered.</param>
        /// <param name="part">value indicating parts of the activity proxy to search.</param>
        /// <param name="data">Supporting data for renaming.</param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool nameUpdated = false;
            bool optionsChanged = false;

            // update token references in the due date
            string newDays;
            // Each part is rewritten separately, and any one change is enough to rebuild the
            // duration.
            optionsChanged |= ActivityTokenUtil.UpdateNameOfTokens(options.DueDate.DueDate.Days, oldName, newName, part, data, out newDays);

            string newHours;
            optionsChanged |= ActivityTokenUtil.UpdateNameOfTokens(options.DueDate.DueDate.Hours, oldName, newName, part, data, out newHours);

            string newMinutes;
            optionsChanged |= ActivityTokenUtil.UpdateNameOfTokens(options.DueDate.DueDate.Minutes, oldName, newName, part, data, out newMinutes);

            string newSpecificDateTime;
            optionsChanged |= ActivityTokenUtil.UpdateNameOfTokens(options.DueDate.DueDate.SpecifiedDateTime, oldName, newName, part, data, out newSpecificDateTime);

            if (optionsChanged)
            {
                // DurationInformation is replaced as a whole; the specific-date and
                // exclude-weekends flags are kept from the old value.
                options.DueDate.DueDate = new DurationInformation(
                    options.DueDate.DueDate.UseSpecificDateTime,
                    newDays,
                    newHours,
                    newMinutes,
                    options.DueDate.DueDate.ExcludeWeekendsAndHolidays,
                    newSpecificDateTime);

                // The refresh flags differ from the ones used after a step change; the last one is
                // set only here.
                base.NotifyPropertyRefresh(DueDateOptionsPropertyName, false, true, true);

                nameUpdated = true;
            }

            if (nameUpdated)
            {
                this.Description.RefreshSummary();
            }
        }

        #region Serialization

        ///<summary>
        ///Read parameters from the XML reader.
        ///</summary>
        ///<remarks>When overriding this method, you should make sure that you always call your base class' implementation.</remarks>
        ///<param name="reader">The reader.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Reads the options after the base properties, in the same order WriteProperties
            // writes them.
            this.options.ReadXml(reader, null, null);
        }

        ///<summary>
        ///Writes parameters to the XML writer.
        ///</summary>
        ///<remarks>When overriding this method, you should make sure that you always call your base class' implementation.</remarks>
        ///<param name="writer">The writer.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            this.options.WriteXml(writer, null);            
        }
        #endregion

        /// <summary>
        /// Publishes the business process step information to the server.
        /// </summary>
        /// <param name="publisher">the publisher</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Sends the whole options object to the server under the Options name, which the
            // runtime activity's Options property reads.
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        #region ISupportBindingValidation implementation
        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[] { StepReferencePropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == StepReferencePropertyName)
            {
                ActivityBindingProxy stepReferenceBinding = GetBinding(property);
                return new ActivityBindingProxy[]
                {
                    stepReferenceBinding
                };
            }

            // Only the step reference has bindings to validate; null is returned for every other
            // property.
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == StepReferencePropertyName)
            {
                return new Type[]
                {
                    typeof(BusinessProcessStepReference)
                };
            }

            return null;
        }

        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == StepReferencePropertyName)
            {
                return typeof(BusinessProcessStepReference);
            }
            else
            {
                return base.GetBindingPropertyType(publisher, property, binding);
            }
        }
        #endregion

        /// <summary>
        /// Validate the property values.
        /// </summary>
        /// <param name="collection">Collection to add any applicable validation errors/warnings to.</param>
        protected override void Validate(IValidationErrorCollection collection)
        {
            base.Validate(collection);

            ISupportBusinessProcessOptions root = this.RootActivity as ISupportBusinessProcessOptions;
            // A root without business-process options is not checked; only one whose options are
            // disabled is reported.
            if (root != null && !root.Options.Enabled)
            {
                collection.AddError(Obnevio.Workflow.ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
            }
        }

        /// <summary>
        /// Called to validate the value of a property.
        /// </summary>
        /// <param name="propertyName">the name of the property.</param>
        /// <param name="collection">the validation errors collection to add any validation errors to.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == DueDateOptionsPropertyName)
            {
                ValidateDueDate(collection);
            }
        }

        private void ValidateDueDate(IValidationErrorCollection collection)
        {
            int errorCount = 0;

            // A missing due date adds no error; it is skipped here.
            if (DueDate == null || DueDate.DueDate == null)
            {
                return;
            }

            if (DueDate.Enabled)
            {
                string message;
                DurationInformation durationInfo = DueDate.DueDate;
                // Checks either the specific date or the days/hours/minutes, never both, depending
                // on the mode.
                if (durationInfo.UseSpecificDateTime)
                {
                    bool isWarning;
                    if (!ValidationUtility.ValidateDateTime(durationInfo.SpecifiedDateTime, true, true, false, out message, out isWarning))
                    {
                        if (isWarning)
                        {
                            // The running index keeps warnings and errors from one validation pass
                            // apart.
                            collection.AddWarning(message, errorCount++);
                        }
                        else
                        {
                            collection.AddError(message, errorCount++);
                        }
                    }
                }
                else
                {
                    if (!ValidationUtility.ValidateDurationComponentString(
                        durationInfo.Days,
                        Obnevio.Workflow.Resources.EntityStepActivity_DueDate,
                        CommonWorkflowStrings.Duration_Days,
                        out message))
                    {
                        collection.AddError(message, errorCount++);
                    }

                    if (!ValidationUtility.ValidateDurationComponentString(
                        durationInfo.Hours,
                        Obnevio.Workflow.Resources.EntityStepActivity_DueDate,
                        CommonWorkflowStrings.Duration_Hours,
                        out message))
                    {
                        collection.AddError(message, errorCount++);
                    }

                    if (!ValidationUtility.ValidateDurationComponentString(
                        durationInfo.Minutes,
                        Obnevio.Workflow.Resources.EntityStepActivity_DueDate,
                        CommonWorkflowStrings.Duration_Minutes,
                        out message))
                    {
                        collection.AddError(message, errorCount++);
                    }

                    // verify that the duration is not zero
                    int days, hours, minutes;
                    // The zero check is made only when all three parts parse as integers; a part
                    // made of tokens skips it, because its value is known only at run time.
                    if (int.TryParse(durationInfo.Days, out days)
                            && int.TryParse(durationInfo.Hours, out hours)
                            && int.TryParse(durationInfo.Minutes, out minutes)
                            && days == 0 && hours == 0 && minutes == 0)
                    {
                        collection.AddError(ActivityWarnings.Validation_DueDateIsZero, errorCount++);
                    }
                }
            }
        }
    }
}
