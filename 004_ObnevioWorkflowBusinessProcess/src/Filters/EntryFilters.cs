/*
 * The top-level composite of entry conditions. It saves itself inside an EntryFilters element by
 * delegating to the composite base, and on load it reads the Composite child found there.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryFilters : CompositeEntryCondition
    {
        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement root = parentElement.AppendElement("EntryFilters");
            base.SaveXml(root, provider, null);
        }

        internal void ReadXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement root = parentElement["EntryFilters"];
            if (root != null)
            {
                // If either element is missing, nothing is loaded and the current conditions stay
                // as they are.
                XmlElement currentElement = root["Composite"];
                if (currentElement != null)
                {
                    base.LoadXml(currentElement, provider);
                }
            }
        }
    }
}
