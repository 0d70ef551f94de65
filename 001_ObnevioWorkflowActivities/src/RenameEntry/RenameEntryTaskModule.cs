namespace Obnevio.Workflow.Activities.RenameEntry
{
    using Obnevio.Connection;
    using Obnevio.Connection.Lfso;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Module for the rename task.
    /// </summary>
    public class RenameEntryTaskModule : ObnevioTaskModuleImpl<RenameEntryTaskOptions>
    {
        /// <summary>
        /// A call back allowing a module to perform rename specific operations.
        /// </summary>
        /// <param name="results">A list to place results into.</param>
        protected override void OnExecute(List<object> results)
        {
            // The entry is disposed when the block ends, even if the rename throws.
            using (ILFEntry entry = GetEntryById(Options.Entry.Id, false))
            {
                // Setup and test a loop on Name Exists
                string originalName = Options.Options.NewName;
                bool validName = false;
                int attempts = 0;
                // Loop bound comes from a server option; if it is 0 or less, no rename is
                // attempted but the result still reports the entry.
                int maxRetry = (int)Obnevio.Workflow.ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RenameEntryActivityMaxRetries);

                // A blank name skips the loop entirely, so the entry keeps its current name and is
                // returned unchanged.
                while (!string.IsNullOrWhiteSpace(originalName) && !validName && attempts < maxRetry)
                {
                    string newName = null;
                    try
                    {
                        ILFFolder parentFolder = entry.ParentFolder;

                        // When an entry with the requested name already exists, ask the
                        // parent folder for another available name and try again.
                        newName = originalName;
                        // The first try uses the requested name as given; each later try asks the
                        // parent folder for a suggestion based on the original name, not on the
                        // last suggestion.
                        if (attempts > 0)
                        {
                            newName = parentFolder.GetNameSuggestion(originalName);
                        }
                        entry.Name = newName;
                        validName = true;
                    }
                    catch (Exception ex)
                    {
                        // Add structured information to the exception and rethrow
                        ex.Data["Value"] = newName;
                        if (LFSOException.IsLFSOException(ex))
                        {
                            LFSOException lfsoException = new LFSOException(ex);
                            switch (lfsoException.ErrorCode)
                            {
                                // Only a name collision is retried; every other repository error
                                // propagates.
                                case (int)CrErrorEnum.LFCR_E_ALREADY_EXISTS: // another entry with that name exists
                                    attempts++;
                                    // When the retries run out, a warning is added and no
                                    // exception is raised, so execution falls through and returns
                                    // the entry under its old name. With maxRetry 3, for example,
                                    // the original name and two suggestions are tried before the
                                    // warning "...[3]".
                                    if (attempts >= maxRetry)
                                    {
                                        string maxRetryMessage = ex.Message + string.Format("[{0}]", attempts);
                                        AddWarning(maxRetryMessage);
                                    }
                                    break;

                                default:
                                    throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                // Built after the loop, so FullPath reflects the name the entry actually ended up
                // with.
                var fileInfo = new ObnevioTaskEntry();
                fileInfo.FullPath = entry.FullPath;
                fileInfo.Server = Options.Profile.Profile.Server;
                fileInfo.Repository = Options.Profile.Profile.Repository;
                fileInfo.EntryGuid = entry.EntryGUID;
                fileInfo.Id = entry.ID;

                RenameEntryTaskResult result = new RenameEntryTaskResult();
                result.OutputEntry = fileInfo;

                results.Add(result);
            }
        }
    }

    /// <summary>
    /// Options for renaming an entry.
    /// </summary>
    public sealed class RenameEntryTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// Xml Element Name
        /// </summary>
        public const string XmlElementName = "RenameEntryTaskOptions";

        /// <summary>
        /// Connection information to the repository.
        /// </summary>
        public ObnevioTaskProfile Profile { get { return profile; } set { profile = value; } }

        /// <summary>
        /// The entry to rename.
        /// </summary>
        public ObnevioTaskEntry Entry { get { return entry; } set { entry = value; } }

        /// <summary>
        /// The rename options being used.
        /// </summary>
        public RenameEntryOptions Options { get { return options; } set { options = value; } }

        /// <summary>
        /// Gets the runtime module of the options, a task module. 
        /// </summary>
        /// <returns>The runtime module of the options, a task module. </returns>
        public Type GetModule()
        {
            return typeof(RenameEntryTaskModule);
        }

        #region ITaskOptionsSerialize Members

        /// <summary>
        /// Gets the element name of the task.
        /// </summary>
        public string ElementName { get { return XmlElementName; } }

        /// <summary>
        /// Write data to an XML writer instance.
        /// </summary>
        /// <param name="writer">XML writer instance.</param>
        /// <param name="provider">Service provider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            // Writes Profile, Entry and Options in this order; ReadXml reads them in the same
            // order.
            writer.WriteStartElement(XmlElementName);
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            this.Options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Read data from the XML.
        /// </summary>
        /// <param name="reader">XML reader instance.</param>
        /// <param name="version">Passed in version.</param>
        /// <param name="provider">Service provider.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader isn't on this element, nothing is consumed and the defaults stay in
            // place.
            if (reader.Name != XmlElementName)
            {
                return;
            }
            reader.Read(); // read root tag

            this.Profile.ReadXml(reader, null, provider);
            this.Entry.ReadXml(reader, null, provider);
            this.Options.ReadXml(reader, null, provider);

            // Assumes the child reads leave the reader on the closing tag; otherwise this throws.
            reader.ReadEndElement(); // read end of root tag
        }

        #endregion

        private ObnevioTaskProfile profile = new ObnevioTaskProfile();

        private ObnevioTaskEntry entry = new ObnevioTaskEntry();

        private RenameEntryOptions options = new RenameEntryOptions();
    }

    /// <summary>
    /// The results of the rename task.
    /// </summary>
    [Serializable]
    public sealed class RenameEntryTaskResult : ILfSerializable
    {
        /// <summary>
        /// Xml Element Name
        /// </summary>
        public const string XmlElementName = "RenameEntryTaskResult";

        /// <summary>
        /// The renamed entry.
        /// </summary>
        public ObnevioTaskEntry OutputEntry { get { return this.outputEntry; } set { this.outputEntry = value; } }

        #region ITaskResult Members

        /// <summary>
        /// Read data from XML.
        /// </summary>
        /// <param name="reader">Xml reader instance.</param>
        /// <param name="version">Version of the result.</param>
        /// <param name="provider">Service provider.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // A mismatched element leaves the reader in place and keeps the default OutputEntry.
            if (reader.Name != XmlElementName)
            {
                return;
            }
            reader.Read(); // read root tag

            this.OutputEntry.ReadXml(reader, version, provider);

            reader.ReadEndElement(); // read end of root tag
        }

        /// <summary>
        /// Write data to XML.
        /// </summary>
        /// <param name="writer">Xml writer instance.</param>
        /// <param name="provider">Service provider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            this.OutputEntry.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion

        private ObnevioTaskEntry outputEntry = new ObnevioTaskEntry();
    }
}
