/*
 * Groups five fixed conditions on an entry's name, path, parent, type and template, and persists
 * them as XML. SaveXml writes an EntryFilter element with a Filters child and lets each condition
 * add its own named child. ReadXml walks the same shape and hands each named child, which may be
 * null, to its condition. Both methods must use the same element names, or settings saved by one
 * will not be found by the other.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryFilter
    {
        /// <summary>
        /// Each condition is created once and never replaced, and the properties return these same
        /// instances, so callers change the settings in place.
        /// </summary>
        private StringCondition entryNameCondition = new StringCondition();
        private StringCondition entryPathCondition = new StringCondition();
        private StringCondition entryParentCondition = new StringCondition();
        private EntryTypeCondition typeCondition = new EntryTypeCondition();
        private StringCondition entryTemplateCondition = new StringCondition();

        public StringCondition EntryName
        {
            get { return entryNameCondition; }
        }

        public StringCondition EntryPath
        {
            get { return entryPathCondition; }
        }

        public StringCondition EntryParent
        {
            get { return entryParentCondition; }
        }

        public EntryTypeCondition EntryType
        {
            get { return typeCondition; }
        }

        public StringCondition EntryTemplate
        {
            get { return entryTemplateCondition; }
        }

        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement parent = parentElement.AppendElement("EntryFilter");
            XmlElement myElement = parent.AppendElement("Filters");
            // A StringCondition writes its child only when Enabled, so a disabled condition leaves
            // no element behind.
            this.entryNameCondition.SaveXml(myElement, provider, "EntryName");
            this.entryPathCondition.SaveXml(myElement, provider, "EntryPath");
            this.entryParentCondition.SaveXml(myElement, provider, "EntryParent");
            this.typeCondition.SaveXml(myElement, provider, "EntryType");
            this.entryTemplateCondition.SaveXml(myElement, provider, "EntryTemplate");
        }

        internal void ReadXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement root = parentElement["EntryFilter"];
            if (root != null)
            {
                XmlElement myElement = root["Filters"];
                if (myElement != null)
                {
                    // A missing child gives null here, and StringCondition.ReadXml then sets
                    // Enabled to false, so a condition absent on load comes back disabled.
                    this.entryNameCondition.ReadXml(myElement["EntryName"], provider);
                    this.entryPathCondition.ReadXml(myElement["EntryPath"], provider);
                    this.entryParentCondition.ReadXml(myElement["EntryParent"], provider);
                    this.typeCondition.ReadXml(myElement["EntryType"], provider);
                    this.entryTemplateCondition.ReadXml(myElement["EntryTemplate"], provider);
                }
            }
        }
    }
}
