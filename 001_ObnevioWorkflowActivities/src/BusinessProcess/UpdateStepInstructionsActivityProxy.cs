using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Project;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// <para>Description: UpdateStepInstructionsActivity proxy is used for
    /// validation in the workflow designer. It is responsible for the creation, serialization, and
    /// deserialization of the actual Activity, as well as publishing the Activity to the validated workflow.</para>
    /// </summary>
    [DesignerVisible(true)]
    [DefaultProperty("Instructions")]
    [ProxyFor(typeof(UpdateStepInstructionsActivity))]
    [SRDisplayName("UpdateStepInstructionsActivity_Name")]
    [SRDescription("UpdateStepInstructionsActivity_Desc")]
    [CommonWorkflowCategory("CategoryBusinessProcess")]
    [SRBitmap("UpdateStepInstructionsActivity")]
    [HelpTopic("Update Step Instructions")]
    [Designer(typeof(Obnevio.Workflow.Activities.BusinessProcess.UpdateStepInstructionsActivityValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary(new string[] { "StepTarget","Instructions" })]
    public class UpdateStepInstructionsActivityProxy : Obnevio.Workflow.Activities.BusinessProcess.UpdateStepActivityProxyBase, Obnevio.Workflow.ComponentModel.ITokenRenamedTarget, Obnevio.Workflow.ComponentModel.IManageTokens, Obnevio.Workflow.ComponentModel.ISupportBindingValidation
    {
        // Property names shared by GetProperty, SetProperty, OptionsPropertyNames and the change
        // notifications; renaming one changes the key the designer looks up.
        private const string OptionsPropertyName = "Options";
        private const string InstructionsPropertyName = "Instructions";
        
        // Never null at construction, so Instructions can be read before any options are assigned
        // or deserialized.
        private UpdateStepInstructionsOptions options = new UpdateStepInstructionsOptions();

        /// <summary>
        /// Initializes a new instance of the UpdateStepInstructionsActivityProxy class.
        /// </summary>
        public UpdateStepInstructionsActivityProxy()
            : base()
        {
        }

        /// <summary>
        /// Gets the step target property.
        /// </summary>
        /// <value>The string used to describe the step being updated.</value>
        [SRFormatSummary("UpdateInstructions_StepTarget_Summary")]
        [Browsable(false)]
        public string StepTarget
        {
            get
            {
                // Read-only pass-through of TargetStep, exposed under its own name so the summary
                // format and GetProperty can refer to it.
                return TargetStep;
            }
        }

        /// <summary>
        /// Gets or sets options which control the new instructions of the step.
        /// </summary>
        /// <value>A UpdateStepInstructionsOptions object containing the new step instructions.</value>
        [Browsable(false)]
        public UpdateStepInstructionsOptions Options
        {
            get { return options; }
            set
            {
                // Reference comparison: assigning the same instance raises no change, while a
                // different instance with equal instructions still does.
                if (options != value)
                {
                    UpdateStepInstructionsOptions oldOptions = options;
                    options = value;
                    // The old value is captured before the swap so listeners receive both the
                    // previous and the new options.
                    OnPropertyChanged(OptionsPropertyName, oldOptions, value);
                }
            }
        }

        /// <summary>
        /// Gets the step reference property.
        /// </summary>
        /// <value>The step reference that specifies the to be updated instructions.</value>
        [SRDisplayName("UpdateStepInstructionsActivity_Step")]
        [BindingTarget(true)]
        [Obnevio.ComponentModel.EditControl(typeof(Obnevio.Workflow.UI.BindingEditControl), typeof(Obnevio.Workflow.ComponentModel.BusinessProcess.BusinessProcessStepReference))]
        [Obnevio.ComponentModel.Sortable(12)]
        public override object StepReference
        {
            get
            {
                // Always null here; the value lives in the binding for StepReferencePropertyName,
                // which the binding validation members below supply.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the instructions property.
        /// </summary>
        /// <value>The instructions for the target step.</value>
        [SRDisplayName("UpdateStepInstructionsActivity_Instructions")]
        [Obnevio.ComponentModel.EditControl(typeof(Obnevio.Workflow.UI.TokenTextboxEditControlEx), ShowInstructions = false, ConstructorArguments = new object[] { 4, true })]
        [Obnevio.ComponentModel.Sortable(10)]
        public string Instructions
        {
            // Instructions is a view over options, so replacing Options also changes what this
            // property returns.
            get { return options.Instructions; }
            set
            {
                // String equality, so setting identical text raises no change notification.
                if (options.Instructions != value)
                {
                    string oldInstructions = options.Instructions;
                    // Mutates the current options object in place rather than replacing it, so no
                    // Options change is raised.
                    options.Instructions = value;
                    OnPropertyChanged(InstructionsPropertyName, oldInstructions, value);
                }
            }
        }

        #region IOptionsSerializable Members

        /// <summary>
        /// Gets a sequence of property names associated with the options collections.
        /// </summary>
        protected override IEnumerable<string> OptionsPropertyNames
        {
            // Only Instructions is listed as an options-backed property; StepTarget is computed
            // and Options is the container itself.
            get { return new List<string>() { InstructionsPropertyName }; }
        }

        #endregion

        /// <inheritdoc />
        public override object GetProperty(string propertyName)
        {
            // StepTarget can be read by name but has no setter branch, so SetProperty with that
            // name falls through to the base class.
            if (propertyName == OptionsPropertyName) { return Options; }
            else if (propertyName == StepTargetPropertyName) { return StepTarget; }
            else if (propertyName == InstructionsPropertyName) { return Instructions; }
            else { return base.GetProperty(propertyName); }
        }

        /// <inheritdoc />
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // Direct cast: a value of any other type throws InvalidCastException, and null is
                // accepted and stored.
                Options = (UpdateStepInstructionsOptions)value;
                return true;
            }
            else if (propertyName == InstructionsPropertyName)
            {
                Instructions = (string)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        #region IManageTokens Members

        /// <inheritdoc />
        public IEnumerable<ComponentModel.Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            List<ComponentModel.Token> managedTokens = new List<ComponentModel.Token>();

            // One token per activity, named after SafeName, with a localized description resolved
            // for the requested culture.
            managedTokens.Add(new Obnevio.Workflow.ComponentModel.Token(SafeName, Resources.ResourceManager.GetString("InstructionsToken", cultureInfo), typeof(string), null, false, Obnevio.Workflow.TokenMetaTypes.Workflow));

            return managedTokens;
        }

        #endregion

        /// <inheritdoc />
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> list = new List<string>(base.GetPropertyNames());

            // Appended after the base names, so the base entries keep their order and these two
            // come last.
            list.Add(InstructionsPropertyName);
            list.Add(StepTargetPropertyName);

            return list.AsReadOnly();
        }

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Called when a token on an activity is renamed.
        /// </summary>
        /// <param name="oldName">The old name of the token.</param>
        /// <param name="newName">The new name of the token.</param>
        /// <param name="source">The source.  This is typically the activity proxy that initated the call.</param>
        /// <param name="part">The token part or parts that were renamed.</param>
        /// <param name="data">Data associated with the change.</param>
        void Obnevio.Workflow.ComponentModel.ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, Obnevio.Workflow.ComponentModel.IActivityProxyEx source, Obnevio.Workflow.ComponentModel.TokenRenamedPart part, object data)
        {
            string instructions;
            // Only when the helper reports a change are the instructions rewritten and the
            // designer refreshed; otherwise nothing is touched.
            if (Obnevio.Workflow.ComponentModel.ActivityTokenUtil.UpdateNameOfTokens(options.Instructions, oldName, newName, part, data, out instructions))
            {
                // Written to the field directly rather than through Instructions, so no
                // OnPropertyChanged fires; the refresh calls below update the grid and summary
                // instead.
                options.Instructions = instructions;
                NotifyPropertyRefresh(InstructionsPropertyName, false);
                Description.RefreshSummary();
            }
        }

        #endregion

        #region ISupportBindingValidation Members

        /// <inheritdoc />
        string[] Obnevio.Workflow.ComponentModel.ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // The step reference is the only binding checked; Instructions is validated as a token
            // string by the validator.
            return new string[] { StepReferencePropertyName };
        }

        /// <inheritdoc />
        Obnevio.Workflow.ComponentModel.ActivityBindingProxy[] Obnevio.Workflow.ComponentModel.ISupportBindingValidation.GetBindings(string property)
        {
            if (property == StepReferencePropertyName)
            {
                Obnevio.Workflow.ComponentModel.ActivityBindingProxy binding = GetBinding(property);
                return new Obnevio.Workflow.ComponentModel.ActivityBindingProxy[] { binding };
            }

            // Any other property has no bindings to validate and yields null, not an empty array.
            return null;
        }

        /// <inheritdoc />
        Type[] Obnevio.Workflow.ComponentModel.ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == StepReferencePropertyName)
            {
                return new Type[] { typeof(Obnevio.Workflow.ComponentModel.BusinessProcess.BusinessProcessStepReference) };
            }

            return null;
        }

        /// <inheritdoc />
        protected override Type GetBindingPropertyType(Obnevio.Workflow.ComponentModel.IWorkflowProxyPublisher publisher, string property, Obnevio.Workflow.ComponentModel.ActivityBindingProxy binding)
        {
            if (property == StepReferencePropertyName)
            {
                // Must match the type in GetBindingTypes and the EditControl attribute so a bound
                // value is checked against a business process step reference.
                return typeof(Obnevio.Workflow.ComponentModel.BusinessProcess.BusinessProcessStepReference);
            }

            return base.GetBindingPropertyType(publisher, property, binding);
        }

        #endregion

        /// <inheritdoc />
        protected override void ReadProperties(XmlReader reader)
        {
            // The base properties are read first; the options element must follow them, matching
            // the order WriteProperties uses.
            base.ReadProperties(reader);
            // Reads into the existing options object, so deserialization keeps the same instance.
            options.ReadXml(reader, null, null);
        }

        /// <inheritdoc />
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }

        /// <inheritdoc />
        public override void Publish(Obnevio.Workflow.ComponentModel.IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Publishes the whole options object, not the Instructions string, to the runtime
            // activity's Options property.
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        /// <inheritdoc />
        protected override void Validate(Obnevio.Workflow.ComponentModel.IValidationErrorCollection collection)
        {
            base.Validate(collection);

            // warn when this activity, which must be executable in a business process, is used by a non business process project
            Obnevio.Workflow.ComponentModel.BusinessProcess.ISupportBusinessProcessOptions rootActivity = RootActivity as Obnevio.Workflow.ComponentModel.BusinessProcess.ISupportBusinessProcessOptions;
            // Only roots that expose business process options are checked; other roots produce no
            // warning.
            if ((rootActivity != null) && (!rootActivity.Options.Enabled))
            {
                // Added through AddError although the message is a warning text.
                collection.AddError(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
            }
        }

        /// <inheritdoc />
        protected override void ValidateProperty(string propertyName, Obnevio.Workflow.ComponentModel.IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
        }
    }

    /// <summary>
    /// UpdateStepInstructionsActivityValidator used to validate UpdateStepInstructionsActivityProxy in a designer.
    /// </summary>
    class UpdateStepInstructionsActivityValidator : Obnevio.Workflow.ComponentModel.TokenValidatorBase
    {
        /// <inheritdoc />
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            UpdateStepInstructionsActivityProxy proxy = context.Proxy as UpdateStepInstructionsActivityProxy;
           
            // Nothing to validate without a proxy of this type or with null options; the base
            // validation has already run.
            if(proxy==null || proxy.Options == null)
            {
                return;
            }

            UpdateStepInstructionsOptions newOptions = proxy.Options;
            // Checks the token syntax in the instructions, reporting problems under the localized
            // instructions token name.
            base.ValidateTokenString(context, newOptions.Instructions, Resources.InstructionsToken);
        }
    }

    /// <summary>
    /// <para>Description: UpdateStepInstructionsOptions stores options in a form that
    /// can be serialized and deserialized.</para>
    /// </summary>
    [PrimitiveSerializable]
    [Serializable]
    public class UpdateStepInstructionsOptions : ICloneable, ILfSerializable, IEquatable<UpdateStepInstructionsOptions>
    {
        /// <summary>
        /// The Xml element name for Update Step Instructions options.
        /// </summary>
        public const string XmlElementName = "UpdateStepInstructionOptions";

        /// <summary>
        /// The Xml element name for NewValue.
        /// </summary>
        public const string XmlElementNewValue = "NewValue";

        /// <summary>
        /// Defaults to empty, so a new options object serializes as an empty NewValue element.
        /// </summary>
        private string newInstructions = String.Empty;

        /// <summary>
        /// Gets or sets the instructions property.
        /// </summary>
        /// <value>Contains the instructions to update the target step with.</value>
        public string Instructions
        {
            get { return newInstructions; }
            set { newInstructions = value; }
        }

        /// <inheritdoc />
        public bool Equals(UpdateStepInstructionsOptions other)
        {
            // Throws NullReferenceException when other is null.
            return String.Equals(Instructions, other.Instructions);
        }

        /// <inheritdoc />
        public UpdateStepInstructionsOptions Clone()
        {
            // A shallow copy is enough because the only field is an immutable string.
            return (UpdateStepInstructionsOptions)this.MemberwiseClone();
        }
        
        /// <inheritdoc />
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be positioned on this element; otherwise an
            // unexpected-element error is raised.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                // Reads the single child element's text without checking that its name is
                // NewValue.
                this.Instructions = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // A null Instructions writes an empty element, which reads back as an empty string.
            writer.WriteElementString(XmlElementNewValue, this.Instructions);
            writer.WriteEndElement();
        }

    }

}
