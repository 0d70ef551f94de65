/*
 * Holds the settings for the create-link task and converts them to and from XML. GetModule ties
 * these options to CreateLinkTaskModule, which reads them and appends file-derived entries to
 * Sources and Targets. WriteXml emits a fixed sequence: the WarnIfExists attribute, three value
 * elements, four list wrappers, then the profile. ReadXml consumes the same sequence without
 * matching most element names, so the two methods must be changed together. When reading, a list
 * is replaced only when its wrapper element has children; otherwise the current list is kept.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateLink
{
    public sealed class CreateLinkTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region Options

        /// <summary>
        /// Defaults to true, so an existing link produces a warning unless this is turned off; the
        /// same default applies when the attribute is missing on read.
        /// </summary>
        public bool WarnIfExists { get; set; } = true;

        /// <summary>
        /// SourceName and TargetName are passed together to look up the link type; a null name is
        /// written as an empty element and read back as an empty string.
        /// </summary>
        public string SourceName { get; set; } = null;

        public string TargetName { get; set; } = null;

        /// <summary>
        /// When set, the module swaps the source and target lists before linking.
        /// </summary>
        public bool LinkIsReversed { get; set; } = false;

        #region Source

        /// <summary>
        /// Entries given directly by id; at run time the module also appends the entries expanded
        /// from SourceEntryFiles here.
        /// </summary>
        EntryInformationCollection sources = new EntryInformationCollection();
        public EntryInformationCollection Sources { get { return sources; } set { sources = value; } }

        /// <summary>
        /// Files whose entries are added to Sources only when they carry the ConvertWinToLf flag.
        /// </summary>
        List<WorkflowFileData> sourceEntryFiles = new List<WorkflowFileData>();
        public List<WorkflowFileData> SourceEntryFiles { get { return sourceEntryFiles; } set { sourceEntryFiles = value; } }

        #endregion

        #region Target
        EntryInformationCollection targets = new EntryInformationCollection();

        public EntryInformationCollection Targets { get { return targets; } set { targets = value; } }

        List<WorkflowFileData> targetEntryFiles = new List<WorkflowFileData>();
        public List<WorkflowFileData> TargetEntryFiles { get { return targetEntryFiles; } set { targetEntryFiles = value; } }
        #endregion


        #region Profile
        /// <summary>
        /// The profile is serialized last, inside the options element.
        /// </summary>
        ObnevioTaskProfile profile = new ObnevioTaskProfile();
        public ObnevioTaskProfile Profile { get { return profile; } set { profile = value; } }
        #endregion
        #endregion

        #region IObnevioTaskOptions
        public Type GetModule()
        {
            return typeof( CreateLinkTaskModule );
        }
        #endregion

        #region ITaskOptionsSerialize
        /// <summary>
        /// ReadXml acts only when the reader is positioned on an element with this name.
        /// </summary>
        public const string XmlElementName = "CreateLinkTaskOptions";

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public void WriteXml( XmlWriter writer, IServiceProvider provider )
        {
            writer.WriteStartElement( XmlElementName );
            // Boolean values go through XmlUtility, while the names use the plain XmlWriter call.
            XmlUtility.WriteAttributeString( writer, "WarnIfExists", WarnIfExists );

            writer.WriteElementString( "SourceName", SourceName );
            writer.WriteElementString( "TargetName", TargetName );
            XmlUtility.WriteElementString( writer, "LinkIsReversed", LinkIsReversed );
            // Each list is always wrapped in its own element, even when empty, which ReadXml
            // handles with its IsEmptyElement checks.
            writer.WriteStartElement( "Sources" );
            foreach ( EntryInformation82 item in Sources )
                item.WriteXml( writer );
            writer.WriteEndElement();

            writer.WriteStartElement( "SourceEntryFiles" );
            foreach ( WorkflowFileData item in SourceEntryFiles )
                item.WriteXml( writer, provider );
            writer.WriteEndElement();

            writer.WriteStartElement( "Targets" );
            foreach ( EntryInformation82 item in Targets )
                item.WriteXml( writer );
            writer.WriteEndElement();

            writer.WriteStartElement( "TargetEntryFiles" );
            foreach ( WorkflowFileData item in TargetEntryFiles )
                item.WriteXml( writer, provider );
            writer.WriteEndElement();

            Profile.WriteXml( writer, provider );
            writer.WriteEndElement();
        }

        /// <summary>
        /// If the reader is not on the options element, nothing is read and the reader is not
        /// moved.
        /// </summary>
        public void ReadXml( XmlReader reader, Version version, IServiceProvider provider )
        {
            if ( reader.Name == XmlElementName )
            {
                // The attribute must be read before Read moves the reader off the start element.
                WarnIfExists = XmlUtility.GetAttributeAsBoolean( reader, "WarnIfExists", true );

                reader.Read();

                // ReadElementContentAsString takes whatever element comes next without checking
                // its name, so this relies on the WriteXml order.
                SourceName = reader.ReadElementContentAsString();
                TargetName = reader.ReadElementContentAsString();
                LinkIsReversed = reader.ReadElementContentAsBoolean();

                #region Sources
                if ( reader.Name == "Sources" )
                {
                    // An empty wrapper such as <Sources/> is passed over with a single Read,
                    // leaving the current Sources as they are.
                    if ( reader.IsEmptyElement == true )
                        reader.Read();
                    else
                    {
                        reader.Read();
                        EntryInformationCollection destinationDatabaseInfos = new EntryInformationCollection();
                        // The loop depends on each item's ReadXml moving past its own element, and
                        // it stops at the first node with another name, which should be the
                        // wrapper's end tag.
                        while ( reader.Name == "EntryInformation" )
                        {
                            EntryInformation82 entryInformation = new EntryInformation82();
                            entryInformation.ReadXml( reader );
                            destinationDatabaseInfos.Add( entryInformation );
                        }
                        // The list read from XML replaces the collection entirely instead of
                        // merging with it.
                        Sources = destinationDatabaseInfos;
                        reader.ReadEndElement();
                    }
                }
                // SourceEntryFiles follows the same empty-or-filled pattern as Sources, with
                // WorkflowFileData items read through the service provider.
                if ( reader.Name == "SourceEntryFiles" )
                {
                    if ( reader.IsEmptyElement == true )
                        reader.Read();
                    else
                    {
                        reader.Read();
                        List<WorkflowFileData> destinationDatabaseInfos = new List<WorkflowFileData>();
                        while ( reader.Name == "WorkflowFileData" )
                        {
                            WorkflowFileData entryInformation = new WorkflowFileData();
                            entryInformation.ReadXml( reader, provider );
                            destinationDatabaseInfos.Add( entryInformation );
                        }
                        SourceEntryFiles = destinationDatabaseInfos;
                        reader.ReadEndElement();
                    }
                }
                #endregion
                #region Targets
                // The target sections mirror the source sections, and they must come after them
                // because WriteXml writes them in that order.
                if ( reader.Name == "Targets" )
                {
                    if ( reader.IsEmptyElement == true )
                        reader.Read();
                    else
                    {
                        reader.Read();
                        EntryInformationCollection destinationDatabaseInfos = new EntryInformationCollection();
                        while ( reader.Name == "EntryInformation" )
                        {
                            EntryInformation82 entryInformation = new EntryInformation82();
                            entryInformation.ReadXml( reader );
                            destinationDatabaseInfos.Add( entryInformation );
                        }
                        Targets = destinationDatabaseInfos;
                        reader.ReadEndElement();
                    }
                }
                if ( reader.Name == "TargetEntryFiles" )
                {
                    if ( reader.IsEmptyElement == true )
                        reader.Read();
                    else
                    {
                        reader.Read();
                        List<WorkflowFileData> destinationDatabaseInfos = new List<WorkflowFileData>();
                        while ( reader.Name == "WorkflowFileData" )
                        {
                            WorkflowFileData entryInformation = new WorkflowFileData();
                            entryInformation.ReadXml( reader, provider );
                            destinationDatabaseInfos.Add( entryInformation );
                        }
                        TargetEntryFiles = destinationDatabaseInfos;
                        reader.ReadEndElement();
                    }
                }
                #endregion

                // The profile reads its own element and is given null for the version.
                Profile.ReadXml( reader, null, provider );

                // Consumes the end tag of the options element, leaving the reader just after it.
                reader.ReadEndElement();
            }
        }
        #endregion
    }
}
