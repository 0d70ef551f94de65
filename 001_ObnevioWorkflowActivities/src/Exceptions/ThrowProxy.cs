/*
 * Models a throw step whose exception type is kept as a type-name string in FaultType. It is shown
 * through FaultTypeUI as a FaultTypeProperty that is rebuilt on each read from the name and a
 * resolved display name. A change to FaultType raises a property change and refreshes the parent's
 * summary. The name is saved and loaded as a FaultType XML element, and at publish time
 * AdvancedPublishing replaces the published string with the resolved type.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Contains the proxy representation of a Throw activity.
    /// </summary>
    [ProxyFor(typeof(System.Workflow.ComponentModel.ThrowActivity))]
    [SRDisplayName("ThrowActivity_DisplayName")]
    [SRDescription("ThrowActivity_Description")]
    [CommonWorkflowCategory("CategoryAdvanced")]
    [SRBitmap("ThrowActivity")]
    [Obnevio.ComponentModel.HelpTopic("Rethrow")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [SRFormatSummary("ThrowProxy_Summary", "FaultTypeUI")]
    public sealed class ThrowProxy : ActivityProxyEx, ICanEndWorkflowExecution, IFaultTypeActivityProxy
    {
        public const string FaultTypePropertyName = "FaultType";
        public const string FaultTypeUIPropertyName = "FaultTypeUI";

        private string faultType;
        private string typeDisplayName;
        private Type cachedFaultType;

        public ThrowProxy()
        {
            this.SubscribeToAnyActivityDisplayNameChanged = true;
        }

        /// <summary>
        /// This event will not be used by this proxy.
        /// </summary>
        event EventHandler ICanEndWorkflowExecution.WillEndWorkflowExecutionChanged
        {
            // Handlers are discarded, because WillEndWorkflowExecution is fixed at true and never
            // changes.
            add { }
            remove { }
        }

        /// <summary>
        /// This proxy can always end the workflow instance.
        /// </summary>
        bool ICanEndWorkflowExecution.WillEndWorkflowExecution
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the type of the fault.
        /// </summary>
        /// <value>The fault type.</value>
        [Obnevio.ComponentModel.Sortable(2)]
        [Browsable(false)]
        public string FaultType
        {
            get { return faultType; }
            set
            {
                // An equal string raises nothing. A real change passes the old and new names to
                // OnPropertyChanged, which also refreshes the parent's summary.
                if (faultType != value)
                {
                    string oldFaultType = faultType;
                    faultType = value;
                    OnPropertyChanged(FaultTypePropertyName, oldFaultType, value);
                }
            }
        }

        /// <summary>
        /// Gets the type of the fault.
        /// </summary>
        /// <value>The type of the fault.</value>
        [SRDisplayName("ExceptionCatchProxy_Type_Name")]
        [Browsable(true)]
        [FaultTypeSummary]
        public FaultTypeProperty FaultTypeUI
        {
            get
            {
                // Each read resolves the name first so typeDisplayName is current, then returns a
                // new object, so two reads give distinct instances.
                this.ResolveFaultType(this.FaultType);
                return new FaultTypeProperty(this.FaultType, typeDisplayName);
            }
            set
            {
                // A null assignment is ignored. Only value.FaultType is used; its display text is
                // not kept.
                if (value != null)
                {
                    this.FaultType = value.FaultType;
                }
            }
        }

        /// <summary>
        /// FaultType is returned as the raw string, and FaultTypeUI is built by its getter.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == FaultTypePropertyName)
            {
                return FaultType;
            }
            if (propertyName == FaultTypeUIPropertyName)
            {
                return FaultTypeUI;
            }

            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == FaultTypePropertyName)
            {
                // The cast throws InvalidCastException for a value that is not a string. Null
                // passes the cast and goes through the setter's change check.
                this.FaultType = (string)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> properties = new List<string>(base.GetPropertyNames());
            properties.Add(FaultTypePropertyName);
            return properties.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Base publishing runs first. The FaultType string it produced is then replaced with
            // the type resolved through TypeGetter.
            base.Publish(publisher);

            // Replace the FaultType string with the actual type
            AdvancedPublishing.AssignTypeNameToTypeProperty(this, publisher, AdvancedPublishing.GetTypeMethod.TypeGetter, FaultTypePropertyName, this.FaultType);
        }

        /// <summary>
        /// Reuses the cached Type only on an exact assembly-qualified-name match and looks it up
        /// again otherwise. The display name falls back to the raw typeName when lookup yields
        /// null.
        /// </summary>
        public Type ResolveFaultType(string typeName)
        {
            if (cachedFaultType == null || typeName != cachedFaultType.AssemblyQualifiedName)
            {
                cachedFaultType = Obnevio.TypeGetter.GetType(typeName);
            }

            typeDisplayName = cachedFaultType != null ? cachedFaultType.FullName : typeName;

            return cachedFaultType;
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // Refresh the summary of the parent if the fault type changes
            if (property == FaultTypePropertyName && Parent != null)
            {
                ((IActivityProxyEx)Parent).Description.RefreshSummary();
            }

            base.OnPropertyChanged(property, oldValue, newValue);
        }

        /// <summary>
        /// Reads FaultType only when the reader sits on an element of that name after the base
        /// properties, matching the write order. It assigns the field directly, so loading raises
        /// no property change and no summary refresh.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            if (reader.Name == FaultTypePropertyName) { faultType = reader.ReadElementContentAsString(); }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            writer.WriteElementString(FaultTypePropertyName, faultType);
        }
    }
}
