/*
 * Holds a form's Uri and SendToWorkflow flag and moves them between XML attributes and properties:
 * ReadXml copies them from a given element and SaveXml writes them on a new Form element.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// This provides a convenience class for accessing
    /// the Starting Starting Instruction's XML information
    /// </summary>
    [ComVisible(false)]
    public class ObnevioFormsInformation
    {
        public const string XmlElementName = "Form";

        public const string XmlAttributeFormUri = "Uri";

        public const string XmlAttributeSendToWorkflow = "SendToWorkflow";

        public string Uri { get; set; }

        public bool SendToWorkflow { get; set; }

        internal void ReadXml(XmlElement myElement, IServiceProvider provider)
        {
            // A null element leaves both properties at their current values.
            if (myElement != null)
            {
                this.Uri = myElement.GetAttribute(XmlAttributeFormUri);
                // True is passed as the fallback value for SendToWorkflow.
                this.SendToWorkflow = myElement.GetAttributeAsBoolean(XmlAttributeSendToWorkflow, true);
            }
        }

        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            // Both values are written as attributes on the element that AppendElement returns for
            // the Form name.
            var element = parentElement.AppendElement(XmlElementName);
            element.SetAttribute(XmlAttributeFormUri, this.Uri);
            element.SetAttribute(XmlAttributeSendToWorkflow, this.SendToWorkflow);
        }
    }
}
