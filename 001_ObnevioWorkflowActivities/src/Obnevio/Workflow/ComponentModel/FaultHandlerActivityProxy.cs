using System;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A design-time fault handler: its children handle the fault whose type FaultType names
    /// (an assembly-qualified type name).
    /// </summary>
    [ProxyFor(typeof(FaultHandlerActivity))]
    public class FaultHandlerActivityProxy : CompositeActivityProxyEx
    {
        private string faultType;

        public virtual string FaultType
        {
            get { return this.faultType; }
            set
            {
                string oldValue = this.faultType;
                this.faultType = value;
                this.OnPropertyChanged("FaultType", oldValue, value);
            }
        }

        /// <summary>The type a fault type name stands for; null when no loaded type has that name.</summary>
        public virtual Type ResolveFaultType(string typeName)
        {
            return TypeGetter.GetType(typeName);
        }

        protected virtual void ValidateFaultType(IValidationErrorCollection collection)
        {
        }

        /// <summary>The fault type is saved with the workflow (set directly on reading: no change events).</summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            if (reader.Name == "FaultType") { this.faultType = reader.ReadElementContentAsString(); }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            writer.WriteElementString("FaultType", this.faultType);
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, "FaultType", this.ResolveFaultType(this.FaultType));
        }
    }
}
