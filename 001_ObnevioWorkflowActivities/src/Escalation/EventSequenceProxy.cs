/*
 * Design-time proxy for EventSequenceActivity, displayed with EscalationActivityUI. A new instance
 * starts with one escalation branch followed by one timer event, accepts timer events as children,
 * never goes below two children, and adds timers by default. Its Options value is exposed through
 * the name-based property methods, published to the activity's Options property, and stored as XML
 * right after the base properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

using Obnevio.Serialization;

using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Escalation
{
    [ProxyFor(typeof(EventSequenceActivity))]
    [SRDisplayName("EscalationActivity_Name")]
    [SRDescription("EscalationActivity_Desc")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    [SRBitmap("escalation")]
    [HelpTopic("Escalation")]
    [ActivityUI(typeof(EscalationActivityUI))]
    [BlankSummary]
    public class EventSequenceProxy : CompositeActivityProxyEx
    {
        static private string OptionsProperty = "Options";

        private EventSequenceOptions options = new EventSequenceOptions();

        public EventSequenceProxy()
        {
            // Only timers are added as allowed children; the escalation branch declares this proxy
            // as its own allowed parent.
            AddAllowedChildType(typeof(TimerEventActivityProxy));
            // The branch must come first: EscalationActivityUI draws child 0 as the solid path,
            // and EventSequenceActivity starts only a first SequenceActivity child.
            AddInitialChildActivity(typeof(EscalationBranchProxy), 1);
            AddInitialChildActivity(typeof(TimerEventActivityProxy), 1);
            // Two is the least that EscalationActivityUI can draw, because it reads children 0 and
            // 1.
            MinimumChildCount = 2;
            DefaultChildType = typeof(TimerEventActivityProxy);
            PublishChildContainer = false;
        }

        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get
            {
                return ChildrenExecutionStyle.Conditional;
            }
        }

        [Browsable(false)]
        [Sortable(2)]
        public EventSequenceOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // Compares references, so only a different instance raises the change event with
                // the old and new values.
                if (options != value)
                {
                    EventSequenceOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsProperty, oldValue, value);
                }
            }
        }

        public override object GetProperty(string name)
        {
            if (name == OptionsProperty)
            {
                return Options;
            }
            return base.GetProperty(name);
        }

        public override bool SetProperty(string name, object value)
        {
            if (name == OptionsProperty)
            {
                // Any non-null value that is not an EventSequenceOptions throws an
                // InvalidCastException here.
                Options = (EventSequenceOptions)value;
                return true;
            }
            return base.SetProperty(name, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> propertyNames = new List<string>(
                base.GetPropertyNames());
            propertyNames.Add(OptionsProperty);
            return propertyNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The name "Options" matches EventSequenceActivity.OptionsPropertyName.
            publisher.AssignToProperty(this, "Options", Options);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads after the base properties, mirroring WriteProperties, and passes a null
            // version.
            Options.ReadXml(reader, null, this);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            Options.WriteXml(writer, this);
        }
    }
}
