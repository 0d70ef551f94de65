/*
 * Design-time counterpart of EndWorkflowActivity. It holds one EndWorkflowOptions object, edited
 * through the Reason, IsCompleted and EndWorkflowInfo properties, and also reaches those
 * properties by name through GetProperty and SetProperty. EndWorkflowInfo is a two-flag view
 * (RunOnInvoker, RunOnSelf) over the RunOnParent and RunOnSelf bits of the options. The options
 * are written to and read from XML after the base properties and handed to the runtime activity's
 * Options property on publish. Property changes to RunOnSelf or Enabled raise
 * WillEndWorkflowExecutionChanged so listeners can recheck whether this step ends execution, and
 * token renames rewrite the reason in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.EndWorkflow.UI;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.EndWorkflow
{
    [ProxyForAttribute(typeof(EndWorkflowActivity))]
    [SRDisplayNameAttribute("EndWorkflowActivity_Name")]
    [SRDescriptionAttribute("EndWorkflowActivity_Desc")]
    [CommonWorkflowCategoryAttribute("CategoryFlowControl")]
    [SRBitmapAttribute("endWorkflow")]
    [HelpTopicAttribute("End Workflow")]
    [DefaultProperty("EndWorkflowInfo")]
    [CombinedPropertiesSummaryAttribute("Options")]
    [Designer(typeof(EndWorkflowValidator), typeof(LFValidatorBase))]
    public class EndWorkflowActivityProxy : ActivityProxyEx, ICanEndWorkflowExecution, ITokenRenamedTarget
    {

        #region Public

        /// <inheritdoc />
        public EndWorkflowActivityProxy()
            : base()
        {
        }
        #endregion

        #region SerializableProperties
        /// <summary>
        /// Names used by GetProperty, SetProperty, GetPropertyNames and change notifications;
        /// "Options" has a getter but no setter here.
        /// </summary>
        protected const string EndWorkflowInfoPropertyName = "EndWorkflowInfo";
        protected const string IsCompletedPropertyName = "IsCompleted";
        protected const string ReasonPropertyName = "Reason";
        private const string OptionsPropertyName = "Options";

        /// <summary>
        /// The single options object owned by this proxy; each editable property reads and writes
        /// it, and Publish hands this same object on.
        /// </summary>
        EndWorkflowOptions options = new EndWorkflowOptions();

        #region Category Options
        [SRDisplayNameAttribute("EndWorkflowActivity_Reason_Name")]
        [SortableAttribute(4)]
        [EditControlAttribute(typeof(TokenTextboxEditControlEx), new object[] { 4 }, false, ShowInstructions = true)]
        public string Reason
        {
            get
            {
                return options.Reason;
            }

            set
            {
                // Notification is raised only on an actual change, with the previous reason as the
                // old value.
                if (options.Reason != value)
                {
                    var oldValue = options.Reason;
                    options.Reason = value;
                    OnPropertyChanged(ReasonPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayNameAttribute("EndWorkflowActivity_IsCompleted_Name")]
        [SRDescriptionAttribute("EndWorkflowActivity_IsCompleted_Desc")]
        [SortableAttribute(3)]
        [EditControlAttribute(typeof(LfTerminateStatusControl), false, ShowInstructions = true)]
        public bool IsCompleted
        {
            get
            {
                return options.IsCompleted;
            }

            set
            {
                if (options.IsCompleted != value)
                {
                    var oldValue = options.IsCompleted;
                    options.IsCompleted = value;
                    OnPropertyChanged(IsCompletedPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayNameAttribute("EndWorkflowActivity_RunOnInvoker_Name")]
        [SortableAttribute(2)]
        [EditControlAttribute(typeof(LfTerminateControl), new object[] { true }, false, ShowInstructions = true)]
        public EndWorkflowInformation EndWorkflowInfo
        {
            // The getter builds a new object on every call, so changing the returned object does
            // not change the options; callers must assign it back.
            get { return new EndWorkflowInformation(options.RunOnParent, options.RunOnSelf); }
            set
            {
                // A null value is ignored without a notification.
                if (value != null)
                {
                    // RunOnInvoker in the view maps to the RunOnParent flag in the options.
                    if (options.RunOnSelf != value.RunOnSelf || options.RunOnParent != value.RunOnInvoker)
                    {
                        var oldValue = new EndWorkflowInformation(options.RunOnParent, options.RunOnSelf);
                        options.RunOnSelf = value.RunOnSelf;
                        options.RunOnParent = value.RunOnInvoker;
                        OnPropertyChanged(EndWorkflowInfoPropertyName, oldValue, value);
                    }
                }
            }
        }
        #endregion

        #region Summary Options
        [Browsable(false)]
        [EndWorkflowSummaryAttribute]
        public EndWorkflowOptions Options
        {
            // Returns the live object, so changes made through it raise no property notifications.
            get { return options; }
        }        
        #endregion

        #endregion

        #region Override

        /// <inheritdoc />
        public override object GetProperty(string propertyName)
        {
            // Names not handled here fall through to the base class.
            if (propertyName == ReasonPropertyName)
            {
                return Reason;
            }
            else if (propertyName == IsCompletedPropertyName)
            {
                return IsCompleted;
            }
            else if (propertyName == EndWorkflowInfoPropertyName)
            {
                return EndWorkflowInfo;
            }
            else if (propertyName == OptionsPropertyName)
            {
                return Options;
            }
            return base.GetProperty(propertyName);
        }

        /// <inheritdoc />
        public override bool SetProperty(string propertyName, object value)
        {
            // The casts throw for values of the wrong type; "Options" is not settable here and
            // falls through to the base class.
            if (propertyName == ReasonPropertyName)
            {
                Reason = (string)value;
                return true;
            }
            else if (propertyName == IsCompletedPropertyName)
            {
                IsCompleted = (bool)value;
                return true;
            }
            else if (propertyName == EndWorkflowInfoPropertyName)
            {
                EndWorkflowInfo = (EndWorkflowInformation)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <inheritdoc />
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // Options is not listed; only the three editable names are added after the base names.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(ReasonPropertyName);
            names.Add(IsCompletedPropertyName);
            names.Add(EndWorkflowInfoPropertyName);

            return names.AsReadOnly();

        }

        /// <inheritdoc />
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The property name must match the runtime activity's registered "Options" property.
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string newReason;
            // UpdateNameOfTokens reports whether the reason changed. The field is written
            // directly, bypassing the Reason setter's OnPropertyChanged, and the property display
            // and summary are refreshed instead.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.Reason, oldName, newName, part, data, out newReason)){
                options.Reason=newReason;
                NotifyPropertyRefresh(ReasonPropertyName, false, true, true);
                Description.RefreshSummary();
            }

        }

        #endregion

        #region XmlSerialize Implementation
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Base properties are read first and then the Options element, matching the order in
            // WriteProperties.
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
            }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            //Property that depends on more than 1 user input...
            if (propertyName == EndWorkflowInfoPropertyName)
            {
                // At least one target is required: for example, RunOnInvoker false and RunOnSelf
                // false adds the error, while either one set passes.
                if (!EndWorkflowInfo.RunOnInvoker && !EndWorkflowInfo.RunOnSelf)
                {
                    collection.AddError(ActivityWarnings.Validation_EndWorkflowRequired);
                }
            }
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            // For EndWorkflowInfo, only a change in RunOnSelf raises the event, because only
            // RunOnSelf feeds WillEndWorkflowExecution; a change to RunOnInvoker alone does not.
            if (property == EndWorkflowInfoPropertyName)
            {
                var oldRunOnSelf = ((EndWorkflowInformation)oldValue).RunOnSelf;
                var newRunOnSelf = ((EndWorkflowInformation)newValue).RunOnSelf;
                if (oldRunOnSelf != newRunOnSelf)
                {
                    if (willEndWorkflowExecutionChanged != null)
                    {
                        willEndWorkflowExecutionChanged(this, EventArgs.Empty);
                    }
                }
                return;
            }

            // Enabled also feeds WillEndWorkflowExecution, so its changes raise the event too.
            if (property == "Enabled")
            {
                if (willEndWorkflowExecutionChanged != null)
                {
                    willEndWorkflowExecutionChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region ICanEndWorkflowExecution Members

        /// <inheritdoc />
        event EventHandler ICanEndWorkflowExecution.WillEndWorkflowExecutionChanged
        {
            add { willEndWorkflowExecutionChanged += value; }
            remove { willEndWorkflowExecutionChanged -= value; }
        }
        /// <summary>
        /// Backing delegate for the explicitly implemented event; it is null until a handler is
        /// added.
        /// </summary>
        private EventHandler willEndWorkflowExecutionChanged;

        bool ICanEndWorkflowExecution.WillEndWorkflowExecution
        {
            get
            {
                // True only when the step is enabled, no ancestor is disabled, and RunOnSelf is
                // set.
                return Enabled && !IsAncestorDisabled && EndWorkflowInfo.RunOnSelf;
            }
        }
        #endregion
    }

    /// <summary>
    /// RunOnInvoker and RunOnSelf
    /// </summary>
    [Serializable]
    [PrimitiveSerializableAttribute]
    [MemberwiseSerializableAttribute]        
    public class EndWorkflowInformation : ICloneable
    {
        bool runOnInvoker;
        bool runOnSelf;

        /// <inheritdoc />
        public EndWorkflowInformation()
            : this(false, true)
        {

        }

        /// <inheritdoc />
        public EndWorkflowInformation(bool runOnInvoker, bool runOnSelf)
        {
            // The parameterless constructor passes (false, true), so a new instance ends only the
            // current workflow.
            this.runOnInvoker = runOnInvoker;
            this.runOnSelf = runOnSelf;
        }

        /// <inheritdoc />
        public bool RunOnInvoker
        {
            set { runOnInvoker = value; }
            get { return runOnInvoker; }
        }

        /// <inheritdoc />
        public bool RunOnSelf
        {
            set { runOnSelf = value; }
            get { return runOnSelf; }
        }

        #region Equals and Clone

        /// <inheritdoc />
        public EndWorkflowInformation Clone()
        {
            // Both fields are bools, so the clone is fully independent of the original.
            return (EndWorkflowInformation)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }

    [Serializable]
    [MemberwiseSerializableAttribute]
    [PrimitiveSerializableAttribute]
    [EndWorkflowSummaryAttribute]
    public class EndWorkflowOptions : Obnevio.Serialization.ILfSerializable
    {
        /// <summary>
        /// Element and attribute names shared by ReadXml and WriteXml.
        /// </summary>
        public const string XmlElementName = "Options";
        public const string XmlElementReason = "Reason";
        public const string XmlAttributeFlags = "Flags";

        private string reason;
        /// <summary>
        /// New options start with only RunOnSelf set: the current workflow is ended, the invoker is
        /// not, and the workflow is not marked completed.
        /// </summary>
        private EndWorkflowFlags flags = EndWorkflowFlags.RunOnSelf;

        public string Reason
        {
            get
            {
                return reason;
            }
            set
            {
                reason = value;
            }
        }

        public EndWorkflowFlags Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return HasFlag(EndWorkflowFlags.CompleteWorkflow);
            }
            set
            {
                SetFlag(EndWorkflowFlags.CompleteWorkflow, value);
            }
        }

        public bool RunOnSelf
        {
            get
            {
                return HasFlag(EndWorkflowFlags.RunOnSelf);
            }
            set
            {
                SetFlag(EndWorkflowFlags.RunOnSelf, value);
            }
        }

        public bool RunOnParent
        {
            get
            {
                return HasFlag(EndWorkflowFlags.RunOnParent);
            }
            set
            {
                SetFlag(EndWorkflowFlags.RunOnParent, value);
            }
        }

        public bool HasFlag(EndWorkflowFlags flag)
        {
            // True only when every bit of the given flag is set.
            return (flags & flag) == flag;
        }

        public void SetFlag(EndWorkflowFlags flag, bool set)
        {
            if (set)
            {
                flags |= flag;
            }
            else
            {
                // Clears the given bits by masking with their complement, computed in byte
                // arithmetic.
                flags =(EndWorkflowFlags) (((byte)flags) & (~(byte)flag));
            }
        }

        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // The reader must be on the Options element. The Flags attribute defaults to RunOnSelf
            // when missing, Read moves to the Reason child, its text is consumed, and
            // ReadEndElement closes Options, so Reason must be the first child, as WriteXml writes
            // it.
            if (reader.Name == EndWorkflowOptions.XmlElementName)
            {
                this.flags = Obnevio.Serialization.XmlUtility.GetAttributeAsEnum<EndWorkflowFlags>(reader, XmlAttributeFlags, EndWorkflowFlags.RunOnSelf);
                reader.Read();              
                this.reason = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
            else
            {
                // For any other element name, nothing is read and the unexpected-element helper is
                // called.
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, EndWorkflowOptions.XmlElementName);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The flags are written as enum text, which GetAttributeAsEnum parses back in ReadXml.
            writer.WriteAttributeString(XmlAttributeFlags,flags.ToString());
            // A null reason is written as an empty Reason element and read back as an empty
            // string.
            writer.WriteElementString(XmlElementReason, reason);
            writer.WriteEndElement();
        }
    }
}
