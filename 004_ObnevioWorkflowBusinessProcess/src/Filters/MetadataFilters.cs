/*
 * A composite condition that carries a failure message and saves and loads itself under a
 * "MetadataFilters" element, with the message stored as its Message attribute.
 */
using System;
using BP = Obnevio.Workflow.BusinessProcess;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MetadataFilters : CompositeEntryCondition
    {
        public string FailReason { get; set; }
        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement myElement = parentElement.AppendElement("MetadataFilters");
            myElement.SetAttribute("Message", FailReason);
            base.SaveXml(myElement, provider, null);
        }

        /// <summary>
        /// Reads only a direct child named "MetadataFilters" and, inside it, a "Composite" child.
        /// If either is missing, the conditions already held stay as they are, though FailReason is
        /// replaced whenever the outer element exists.
        /// </summary>
        internal void ReadXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement myElement = parentElement["MetadataFilters"];
            if (myElement != null)
            {
                FailReason = myElement.GetAttribute("Message");
                XmlElement cc = myElement["Composite"];
                if (cc != null)
                {
                    base.LoadXml(cc, provider);
                }
            }
        }
    }
}
