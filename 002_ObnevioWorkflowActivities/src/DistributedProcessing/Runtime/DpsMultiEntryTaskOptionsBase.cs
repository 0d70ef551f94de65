/*
 * Holds runtime task options for multi-entry DPS tasks: the target entries, the target entry files
 * and a flag for including subfolder entries. The options are stored as a nested
 * DpsMultiEntryTaskOptions element, read and written right after the base DpsTaskOptions element.
 * The reader expects the same order the writer produces: the flag as an attribute, then Targets,
 * then TargetEntryFiles. Both child lists are optional when read but always written.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.DistributedProcessing.Runtime
{
    public abstract class DpsMultiEntryTaskOptionsBase : DpsTaskOptionsBase, IDpsMultiEntryTaskOptions
    {

            /// <summary>
            /// This name must match on read and write, because a missing attribute silently falls
            /// back to true.
            /// </summary>
            public const string XmlAttributeIncludeEntriesInSubFolders = "IncludeEntriesInSubFolders";

            private const string XmlElementName = "DpsMultiEntryTaskOptions";

            private const string XmlElementTargetEntryFiles = "TargetEntryFiles";

            private const string XmlElementTargets = "Targets";
            
            /// <summary>
            /// Both this default and the reader's fallback are true, so a missing attribute leaves
            /// subfolders included.
            /// </summary>
            private bool includeEntriesInSubFolders = true;
            private List<WorkflowFileData> targetEntryFiles = new List<WorkflowFileData>();
            private EntryInformationCollection targets = new EntryInformationCollection();

            #region Methods
            /// <summary>
            /// Base implementation on reading the xml attributes.
            /// </summary>
            /// <param name="reader">The xml reader.</param>
            /// <param name="version">The content version.</param>
            /// <param name="provider">The service provider.</param>
            protected override void BaseReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
            {
                // The subfolder flag is an attribute of the nested element, not of the outer
                // element, so no attributes are added here.
                base.BaseReadXmlAttributes(reader, version, provider);
            }
            /// <summary>
            /// Base implementation on reading the xml elements.
            /// </summary>
            /// <param name="reader">The xml reader.</param>
            /// <param name="version">The content version.</param>
            /// <param name="provider">The service provider.</param>
            protected override void BaseReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
            {
                base.BaseReadXmlElements(reader, version, provider);
                // This must run after the base call, which consumes the DpsTaskOptions element
                // when present and leaves the reader on the next sibling.
                ReadProperty(reader, version, provider);
            }
            protected override void BaseWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
            {
                base.BaseWriteXmlAttributes(writer, provider);
            }
            protected override void BaseWriteXmlElements(XmlWriter writer, IServiceProvider provider)
            {
                base.BaseWriteXmlElements(writer, provider);
                // The write order matches the read order: the base DpsTaskOptions element first,
                // then the multi-entry element.
                WriteProperty(writer, provider);
            }


            private void ReadProperty(XmlReader reader, Version version, IServiceProvider provider)
            {

                // Any other element at this position throws through ThrowUnexpectedElementError
                // instead of being skipped.
                if (reader.Name == XmlElementName)
                {
                    // The attribute is read before ReadStartElement because attributes are only
                    // available while the reader sits on the start tag.
                    this.includeEntriesInSubFolders = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIncludeEntriesInSubFolders, true);

                    reader.ReadStartElement(XmlElementName);


                    // If the Targets element is absent, the current Targets collection is kept
                    // unchanged.
                    if (reader.Name == XmlElementTargets)
                    {
                        // An empty <Targets/> element is only stepped over, so Targets keeps its
                        // earlier contents rather than being cleared. This is the shape the writer
                        // produces for an empty list.
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                        }
                        else
                        {
                            // Moves inside the element onto its first child.
                            reader.Read();

                            EntryInformationCollection coll = new EntryInformationCollection();
                            // The loop relies on each EntryInformation82.ReadXml advancing past
                            // its own element. It ends at the first node with another name, which
                            // is expected to be the Targets end tag consumed by ReadEndElement
                            // below.
                            while (reader.Name == "EntryInformation")
                            {
                                EntryInformation82 entryInformation = new EntryInformation82();
                                entryInformation.ReadXml(reader);

                                (coll).Add(entryInformation);
                            }
                            // A new collection replaces the old one rather than being merged into
                            // it.
                            this.Targets = coll;

                            reader.ReadEndElement();
                        }
                    }

                    // Same pattern as Targets: optional, an empty element is stepped over, and the
                    // list is replaced only when there are children.
                    if (reader.Name == XmlElementTargetEntryFiles)
                    {
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                        }
                        else
                        {
                            reader.Read();

                            List<WorkflowFileData> coll = new List<WorkflowFileData>();
                            while (reader.Name == "WorkflowFileData")
                            {
                                WorkflowFileData workflowFileData = new WorkflowFileData();
                                workflowFileData.ReadXml(reader, provider);

                                (coll).Add(workflowFileData);
                            }
                            this.TargetEntryFiles = coll;

                            reader.ReadEndElement();
                        }
                    }

                    // Closes DpsMultiEntryTaskOptions; this throws if any unread content remains
                    // before the end tag.
                    reader.ReadEndElement();
                    
                }
                else
                {
                    XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
                }
                        
            }
                
            private void WriteProperty(XmlWriter writer, IServiceProvider provider)
            {
                writer.WriteStartElement(XmlElementName);
                {

                    // The attribute has to be written before any child element, while the start
                    // tag is still open.
                    XmlUtility.WriteAttributeString(writer, XmlAttributeIncludeEntriesInSubFolders, this.includeEntriesInSubFolders);

                    // Targets is written even when empty. The writer then emits <Targets />, which
                    // the reader handles through its IsEmptyElement branch.
                    writer.WriteStartElement(XmlElementTargets);
                    // Each item is cast to EntryInformation82, so an item of another type in the
                    // collection throws InvalidCastException during writing.
                    foreach (EntryInformation82 item in this.Targets)
                    {
                        item.WriteXml(writer);
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement(XmlElementTargetEntryFiles);
                    // As with Targets, an empty list produces <TargetEntryFiles />.
                    foreach (WorkflowFileData item in this.TargetEntryFiles)
                    {
                        item.WriteXml(writer, provider);
                    }
                    writer.WriteEndElement();
                    
                }
                writer.WriteEndElement();
            }
            #endregion

            #region Properties

            /// <summary>
            /// Determine whether the child entry will contain the subfolder. 
            /// </summary>
            /// <value>The include entries in sub folders.</value>
            public bool IncludeEntriesInSubFolders
            {
                get { return includeEntriesInSubFolders; }
                set { includeEntriesInSubFolders = value; }
            }

            /// <summary>
            /// Gets or sets the target entry files.
            /// </summary>
            /// <value>The target entry files.</value>
            public List<WorkflowFileData> TargetEntryFiles
            {
                get { return targetEntryFiles; }
                set { targetEntryFiles = value; }
            }

            /// <summary>
            /// Gets or sets the targets.
            /// </summary>
            /// <value>The targets.</value>
            public EntryInformationCollection Targets
            {
                get { return targets; }
                set { targets = value; }
            }

            #endregion
    }
}
