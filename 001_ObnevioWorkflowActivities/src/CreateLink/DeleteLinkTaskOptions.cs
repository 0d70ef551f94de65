/*
 * Serializable task options for the delete-link module: the link names, four flags, source and
 * target entries with their workflow file data, and the connection profile. WriteXml and ReadXml
 * use one fixed layout of four attributes, two text elements, four list elements and the profile.
 * ReadXml reads them in the same order, so the two methods must change together. GetModule returns
 * DeleteLinkTaskModule as the module type for these options.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.DocumentServices;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateLink
{
    public sealed class DeleteLinkTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const String XmlElementName = "DeleteLinkTaskOptions";
        /// <summary>
        /// Defaults to true, the same default ReadXml uses when the attribute is absent.
        /// </summary>
        private bool warnIfDoesntExist = true;

        private string sourceName = null;
        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }
        
        private string targetName = null;
        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }

        /// <summary>
        /// Stored in XML under the "AllLinks" attribute.
        /// </summary>
        private bool removeAll = true;
        public bool RemoveAll
        {
            get { return removeAll; }
            set { removeAll = value; }
        }

        private bool deleteReverseAlso = false;
        public bool DeleteReverseAlso
        {
            get { return deleteReverseAlso; }
            set { deleteReverseAlso = value; }
        }
        
        private bool allEntries = true;
        public bool AllEntries
        {
            get { return allEntries; }
            set { allEntries = value; }
        }

        public bool WarnIfDoesntExist
        {
            get { return warnIfDoesntExist; }
            set { warnIfDoesntExist = value; }
        }

        private EntryInformationCollection sources = new EntryInformationCollection();
        public EntryInformationCollection Sources
        {
            get { return sources; }
            set { sources = value; }
        }

        private List<WorkflowFileData> sourceEntryFiles = new List<WorkflowFileData>();
        public List<WorkflowFileData> SourceEntryFiles
        {
            get { return sourceEntryFiles; }
            set { sourceEntryFiles = value; }
        }

        private EntryInformationCollection targets = new EntryInformationCollection();
        public EntryInformationCollection Targets
        {
            get { return targets; }
            set { targets = value; }
        }

        private List<WorkflowFileData> targetEntryFiles = new List<WorkflowFileData>();
        public List<WorkflowFileData> TargetEntryFiles
        {
            get { return targetEntryFiles; }
            set { targetEntryFiles = value; }
        }

        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        #region IObnevioTaskOptions Members

        public Type GetModule()
        {
            return typeof(DeleteLinkTaskModule);
        }

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // The XML attribute names differ from two property names: WarnIfDoesntExist is saved
            // as "WarnIfExists" and RemoveAll as "AllLinks".
            XmlUtility.WriteAttributeString(writer, "WarnIfExists", WarnIfDoesntExist);
            XmlUtility.WriteAttributeString(writer, "AllEntries", AllEntries);
            XmlUtility.WriteAttributeString(writer, "AllLinks", RemoveAll);
            XmlUtility.WriteAttributeString(writer, "DeleteReverseAlso", DeleteReverseAlso);

            // SourceName and TargetName are written as elements, not attributes, and ReadXml
            // expects them first and in this order.
            writer.WriteElementString("SourceName", SourceName);
            writer.WriteElementString("TargetName", TargetName);

            // Each list is written even when empty. An element with no children then closes as an
            // empty element, which ReadXml handles in its IsEmptyElement branches.
            writer.WriteStartElement("Sources");
            foreach (EntryInformation82 ei in Sources)
            {
                ei.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("SourceEntryFiles");
            foreach (WorkflowFileData wfd in SourceEntryFiles)
            {
                wfd.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Targets");
            foreach (EntryInformation82 ei in Targets)
            {
                ei.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("TargetEntryFiles");
            foreach (WorkflowFileData wfd in TargetEntryFiles)
            {
                wfd.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            // The profile comes last, inside the options element.
            Profile.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Checks only the current node's name, so the reader must already be on the options
            // start element. Any other node leaves this object unchanged.
            if (reader.Name == XmlElementName)
            {
                // Attributes are read before Read moves off the start tag. When absent, the
                // defaults are true for WarnIfExists, AllEntries and AllLinks, and false for
                // DeleteReverseAlso.
                WarnIfDoesntExist = XmlUtility.GetAttributeAsBoolean(reader, "WarnIfExists", true);
                AllEntries = XmlUtility.GetAttributeAsBoolean(reader, "AllEntries", true);
                RemoveAll = XmlUtility.GetAttributeAsBoolean(reader, "AllLinks", true);
                DeleteReverseAlso = XmlUtility.GetAttributeAsBoolean(reader, "DeleteReverseAlso", false);

                reader.Read();
                // Reads by position: the first child element's text becomes SourceName and the
                // second becomes TargetName, whatever their names.
                SourceName = reader.ReadElementContentAsString();
                TargetName = reader.ReadElementContentAsString();

                // Each list is optional. When present, it replaces the current collection instead
                // of adding to it. An empty element is passed over with one Read and leaves the
                // current collection unchanged.
                if (reader.Name == "Sources")
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        EntryInformationCollection eic = new EntryInformationCollection();
                        // Stops at the first sibling not named EntryInformation. Each ReadXml call
                        // must move the reader past its own element, or the loop would not
                        // advance.
                        while (reader.Name == "EntryInformation")
                        {
                            EntryInformation82 ei = new EntryInformation82();
                            ei.ReadXml(reader);
                            eic.Add(ei);
                        }
                        Sources = eic;
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Read();
                    }
                }

                if (reader.Name == "SourceEntryFiles")
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        List<WorkflowFileData> l = new List<WorkflowFileData>();
                        while (reader.Name == "WorkflowFileData")
                        {
                            WorkflowFileData wfd = new WorkflowFileData();
                            wfd.ReadXml(reader, provider);
                            l.Add(wfd);
                        }
                        SourceEntryFiles = l;
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Read();
                    }
                }

                if (reader.Name == "Targets")
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        EntryInformationCollection eic = new EntryInformationCollection();
                        while (reader.Name == "EntryInformation")
                        {
                            EntryInformation82 ei = new EntryInformation82();
                            ei.ReadXml(reader);
                            eic.Add(ei);
                        }
                        Targets = eic;
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Read();
                    }
                }

                if (reader.Name == "TargetEntryFiles")
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        List<WorkflowFileData> l = new List<WorkflowFileData>();
                        while (reader.Name == "WorkflowFileData")
                        {
                            WorkflowFileData wfd = new WorkflowFileData();
                            wfd.ReadXml(reader, provider);
                            l.Add(wfd);
                        }
                        TargetEntryFiles = l;
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Read();
                    }
                }

                // Reads the profile with a null version, whatever version was passed in, and then
                // closes the options element.
                Profile.ReadXml(reader, null, provider);

                reader.ReadEndElement();
            }
        }

        #endregion
    }
}
