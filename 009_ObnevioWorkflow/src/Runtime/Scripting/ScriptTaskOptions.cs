using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>
    /// Represents a Scripter activity
    /// </summary>
    public class ScriptTaskOptions : ITaskOptionsSerialize
    {
        /// <summary>
        /// XML element name of a code activity
        /// </summary>
        public const string XmlElementName = "ScriptTaskOptions";

        private string searchPath;
        private string activityName;
        private Type controller;
        private ScriptLanguage language;

        private ObnevioTaskEntry boundEntry;
        private ObnevioTaskEntry startingEntry;
        ObnevioTaskProfile profile;

        /// <summary>
        /// Invoking workflow instance's initiator name
        /// </summary>
        public string Initiator
        {
            get { return initiator; }
            set { initiator = value; }
        }

        /// <summary>
        /// Invoking workflow instance's version
        /// </summary>
        public int WorkflowVersion
        {
            get { return workflowVersion; }
            set { workflowVersion = value; }
        }

        /// <summary>
        /// Workflow activity's name
        /// </summary>
        public string ActivityName
        {
            get { return activityName; }
            set { activityName = value; }
        }

        /// <summary>
        /// Get or set path to search for the controller assembly
        /// </summary>
        public string SearchPath
        {
            get { return searchPath; }
            set { searchPath = value; }
        }

        /// <summary>
        /// Gets or sets the controller's type
        /// </summary>
        public Type ControllerType
        {
            get { return controller; }
            set { controller = value; }
        }

        /// <summary>
        /// Gets or sets the script language, used when the activity is executed within a workflow process
        /// </summary>
        public ScriptLanguage Language
        {
            get { return language; }
            set { language = value; }
        }

        /// <summary>
        /// Gets the name value arguments passed into the workflow 
        /// </summary>
        public ObnevioTaskEntry BoundEntry
        {
            get { return boundEntry; }
            set { boundEntry = value; }
        }

        /// <summary>
        /// Gets the name values arguments that are separate from the workflow arguments.
        /// </summary>
        public ObnevioTaskEntry StartingEntry
        {
            get { return startingEntry; }
            set { startingEntry = value; }
        }

        /// <summary>
        /// The task profile for this script
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }


        private Dictionary<string, string> variables = new Dictionary<string, string>();
        private QueueName callbackQueue;
        private int workflowVersion;
        private string initiator;
        private AdvancedScriptingOptions advancedOptions = new AdvancedScriptingOptions();

        /// <summary>
        /// Gets or sets the queue to which the controller should report results
        /// </summary>
        public QueueName CallbackQueue
        {
            get { return callbackQueue; }
            set { callbackQueue = value; }
        }

        /// <summary>
        /// Scripting configuration options for this script
        /// </summary>
        public AdvancedScriptingOptions AdvancedOptions
        {
            get { return advancedOptions; }
            set { advancedOptions = value; }
        }

        /// <summary>
        /// Gets the XML element name of these options
        /// </summary>
        public string ElementName
        {
            get { return XmlElementName; }
        }

        #region ITaskOptionsSerialize Members
        /// <summary>
        /// Serializes this object
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Child element order here is the contract that ReadXml depends on, because ReadXml
            // reads most elements by position.
            writer.WriteStartElement(XmlElementName);
            {
                XmlUtility.WriteElementString(writer, "WorkflowVersion", workflowVersion);
                writer.WriteElementString("Initiator", initiator);
                writer.WriteElementString("ActivityName", activityName);
                writer.WriteElementString("SearchPath", searchPath);
                // controller must be set before serializing, or this line throws a
                // NullReferenceException.
                writer.WriteElementString("Type", controller.AssemblyQualifiedName);
                XmlUtility.WriteElementString(writer, "Language", language);

                if (profile != null)
                {
                    profile.WriteXml(writer, provider);
                }

                // The wrapper is always written, even when startingEntry is null. That produces an
                // empty element, which ReadXml detects through IsEmptyElement.
                writer.WriteStartElement("StartingEntry");
                if (startingEntry != null)
                {
                    startingEntry.WriteXml(writer, provider);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("BoundEntry");
                if (boundEntry != null)
                {
                    boundEntry.WriteXml(writer, provider);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("Variables");
                foreach (KeyValuePair<string, string> pair in variables)
                {
                    writer.WriteStartElement("Add");
                    writer.WriteAttributeString("Name", pair.Key);
                    writer.WriteString(pair.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                // callbackQueue is a struct or object whose ToString form is what ReadXml passes
                // back to the QueueName constructor.
                writer.WriteElementString("Callback", callbackQueue.ToString());

                // The advanced options element is a new addition in 9.0
                // It is purposely serialized as the last options so 
                // that deserialization from previous versions will work
                // since the XmlReader.ReadEndElement call on a AdvancedProperties
                // element will seek past the end of the ScriptTaskOptions element.
                // If a future developer add elements after the advancedOptions then
                // ReadXml must be modified to stop at element boundaries.
                if (advancedOptions != null)
                {
                    advancedOptions.WriteXml(writer, provider);
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Serializes this object out of the reader
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Steps past the ScriptTaskOptions start tag. Everything after this reads the
                // child elements in the exact order WriteXml emits them, so reordering either
                // method breaks round-tripping.
                reader.Read();

                // WorkflowVersion is optional on read: if the element is absent, workflowVersion
                // keeps its current value and reading goes straight on to Initiator.
                if (reader.Name == "WorkflowVersion")
                {
                    workflowVersion = reader.ReadElementContentAsInt();
                }

                // These five elements are read by position, not by name. Initiator, ActivityName,
                // SearchPath, Type and Language must all be present and in this order.
                initiator = reader.ReadElementContentAsString();
                activityName = reader.ReadElementContentAsString();
                searchPath = reader.ReadElementContentAsString();
                // The controller type is resolved from its assembly-qualified name. The result
                // depends on TypeGetter when the assembly cannot be found.
                controller = TypeGetter.GetType(reader.ReadElementContentAsString());
                language = XmlUtility.ReadElementContentAsEnum<ScriptLanguage>(reader);

                // The profile is optional. WriteXml omits it when null, so a missing TaskProfile
                // leaves profile unchanged.
                if (reader.Name == "TaskProfile")
                {
                    profile = new ObnevioTaskProfile();
                    profile.ReadXml(reader, null, provider);
                }

                if (reader.Name == "StartingEntry")
                {
                    // The empty flag must be captured before Read(). Otherwise a self-closing
                    // <StartingEntry/> would cause the following sibling to be treated as its
                    // content.
                    bool empty = reader.IsEmptyElement;
                    
                    reader.Read();

                    // An empty wrapper is consumed by the Read() above. A non-empty one needs the
                    // extra ReadEndElement after the entry to close the wrapper.
                    if (!empty && reader.Name == "TaskEntry")
                    {
                        startingEntry = new ObnevioTaskEntry();
                        startingEntry.ReadXml(reader, null, provider);
                        reader.ReadEndElement();
                    }
                }

                if (reader.Name == "BoundEntry")
                {
                    // Same empty-element handling as StartingEntry: the flag is taken before
                    // Read() consumes the tag.
                    bool empty = reader.IsEmptyElement;
                    
                    reader.Read();

                    if (!empty && reader.Name == "TaskEntry")
                    {
                        boundEntry = new ObnevioTaskEntry();
                        boundEntry.ReadXml(reader, null, provider);
                        reader.ReadEndElement();
                    }
                }


                // The existing variables are cleared so that a reused instance holds only the
                // entries from this document, not a merge.
                variables.Clear();
                if (reader.IsStartElement("Variables"))
                {
                    bool empty = reader.IsEmptyElement;
                    reader.Read();
                    if (!empty)
                    {
                        // Each Add element's value is read as text. A repeated Name keeps the last
                        // value, and a missing Name attribute yields a null key, which the
                        // dictionary rejects.
                        do
                        {
                            string name = reader.GetAttribute("Name");
                            string value = reader.ReadElementContentAsString();
                            variables[name] = value;
                        }
                        while (reader.Name == "Add");
                        reader.ReadEndElement();
                    }
                }
                // Callback is required and is read by position right after Variables.
                callbackQueue = new QueueName(reader.ReadElementContentAsString());

                // The advanced options element is a new addition in 9.0
                if (reader.Name == "AdvancedScriptingOptions")
                {
                    // When the element is absent, as in older documents, advancedOptions keeps its
                    // default-constructed value.
                    this.advancedOptions.ReadXml(reader, version, provider);
                }

                // Closes ScriptTaskOptions. This relies on AdvancedScriptingOptions being the last
                // child, as the note in WriteXml explains.
                reader.ReadEndElement();
            }
        }
        #endregion
    }

}
