/*
 * Runs a data task inside the current process. Options come from the constructor or are loaded
 * from an XML file. Execute then opens an adapter on the source, applies any activity timeout,
 * prepares a select, update or insert command, and streams the reader into a result listing file
 * limited by the result-set size. Additional results go to a second file. When the provider
 * reports no affected-row count, the written row count is patched into the result file afterwards.
 */
using Obnevio.Project.Data;
using System.Data;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.ComponentModel.Data;
using System;
using System.Globalization;
using System.Xml;

namespace Obnevio.Workflow.Activities.Data.Runtime
{
    public class InProcessDataExecutor
    {
        private DataTaskOptions options;
        private bool shouldRetry = false;

        /// <summary>
        /// Creates an InProcessDataExecutor with the provided DataTaskOptions instance as a property
        /// </summary>
        public InProcessDataExecutor(DataTaskOptions options)
        {
            this.options = options;
            if (options == null)
            {
                // A null argument gives empty options rather than a null field.
                this.options = new DataTaskOptions();
            }

        }

        /// <summary>
        /// Whether or not this task should be retried.
        /// </summary>
        public virtual bool ShouldRetry
        {
            get
            {
                return shouldRetry;
            }
            set
            {
                shouldRetry = value;
            }
        }

        /// <summary>
        /// The options that the results of the data task
        /// should be serialized to
        /// </summary>
        protected virtual DataTaskOptions Options
        {
            get { return options; }
        }

        public virtual void Execute(string optionsBinaryFile)
        {
            //load the XML with a settings object that ignores whitespace causing the whitespace exceptions
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            // Character checking is off, so characters that are invalid in XML do not stop the
            // load.
            settings.CheckCharacters = false;
            using (XmlReader reader = XmlReader.Create(optionsBinaryFile, settings))
            {
                // Reads from the first DataTaskOptions element found; if there is none, the
                // options from the constructor are used unchanged.
                if (reader.ReadToFollowing(DataTaskOptions.XmlElementTag))
                    this.options.ReadXml(reader, CommonConstants.WorkflowFileVersion, null);
            }
            Execute();
        }

        public virtual void Execute()
        {
            using (Adapter adapter = new Adapter(Options.SourceInfo))
            {
                //Add the value for the timeout
                if (options.QueryOptions != null && options.QueryOptions.TimeoutOption == QueryTimeoutOption.ActivitySpecified)
                {
                    int seconds;
                    // Applied only for a positive whole number. "45" sets a 45-second timeout on
                    // the criteria, while "0", "-5" or "abc" leave the criteria timeout as it was.
                    if (Int32.TryParse(options.QueryOptions.ActivityTimeoutInSeconds, NumberStyles.Any, CultureInfo.InvariantCulture, out seconds) && seconds > 0)
                    {
                        options.Criteria.Timeout = seconds;
                    }
                }

                // Custom commands are prepared the same way as selects. Any other command type
                // reaches ExecuteResults with no initialize call here.
                switch (options.CommandType)
                {
                    case DataQueryType.Select:
                    case DataQueryType.Custom:
                        adapter.InitializeCommand(options.Criteria);
                        break;
                    case DataQueryType.Update:
                        adapter.InitializeUpdateCommand(options.Criteria, options.UpdateColumns);
                        break;
                    case DataQueryType.Insert:
                        adapter.InitializeInsertCommand(options.Criteria);
                        break;
                }

                int rowsAffected = -1;
                bool needToSetRecordCount = false;
                using (IDataReader reader = adapter.ExecuteResults())
                {
                    // An IDataReader reports -1 here for SELECT statements, which is the case
                    // handled after the listing is written.
                    rowsAffected = reader.RecordsAffected;
                    using (DataTable schema = reader.GetSchemaTable())
                    {
                        // No result file is written when there is no result-set size, or when the
                        // reader has no schema, as with a command that returns no result set.
                        if (options.ResultSetSize != null && schema != null)
                        {
                            // The listing is created with the reader's count, possibly -1, which
                            // is why the count may need patching after the file is closed.
                            DataListing listing = DataListing.CreateWriter(options.ResultPath, adapter.QueryString, reader.RecordsAffected, schema);
                            try
                            {
                                switch (options.ResultSetSize.Rows)
                                {
                                    case ResultSetSizeType.FirstRowOnly:
                                        listing.AddData(reader, 1);
                                        break;
                                    case ResultSetSizeType.AllRows:
                                        listing.AddData(reader);
                                        break;
                                    case ResultSetSizeType.ReturnThisManyRows:
                                        int rowCount;
                                        // Parsed with the current culture. "10" writes at most 10
                                        // rows, while text that is not a whole number, such as
                                        // "ten", writes every row.
                                        if (Int32.TryParse(options.ResultSetSize.CountWithTokens, out rowCount))
                                            listing.AddData(reader, rowCount);
                                        else
                                            listing.AddData(reader);
                                        break;
                                }

                                // Written while the listing is still open, since it reads the
                                // listing's additional results.
                                WriteAdditionalResults(listing);

                                // For example, a select that wrote 25 rows replaces -1 with 25 and
                                // marks the file for patching.
                                if (rowsAffected == -1)
                                {
                                    rowsAffected = listing.WrittenRowCount;
                                    needToSetRecordCount = rowsAffected > -1;
                                }
                            }
                            finally
                            {
                                if (listing != null)
                                {
                                    listing.Dispose();
                                }
                            }
                        }
                    }
                }
                // Runs after the listing and reader are disposed, so the result file is complete
                // and closed before it is reloaded.
                if (needToSetRecordCount)
                {
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        // No external resources are resolved while loading the result file.
                        document.XmlResolver = null;
                        document.Load(options.ResultPath);
                        // Only a root element named WorkflowDataTable is updated; a file with
                        // another root is left unchanged.
                        XmlElement dataNode = document["WorkflowDataTable"];
                        if (dataNode != null)
                        {
                            dataNode.SetAttribute("RecordsAffected", Convert.ToString(rowsAffected, CultureInfo.InvariantCulture));
                            document.Save(options.ResultPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed patch is logged and does not fail the task.
                        Obnevio.ExceptionHandler.DiagnosticException(ex);
                    }
                }
            }
        }

        private void WriteAdditionalResults(DataListing listing)
        {
            try
            {
                AdditionalDataResults addResults = listing.AdditionalResults;
                if (addResults != null)
                {
                    // Nothing is written when there are no additional results or no path; the
                    // target directory is created if it is missing.
                    if (!string.IsNullOrEmpty(options.AdditionalResultPath))
                    {
                        string directory = System.IO.Path.GetDirectoryName(options.AdditionalResultPath);
                        if (!System.IO.Directory.Exists(directory))
                        {
                            System.IO.Directory.CreateDirectory(directory);
                        }
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Indent = true;
                        settings.OmitXmlDeclaration = true;
                        settings.CheckCharacters = false;

                        using (XmlWriter writer = XmlWriter.Create(options.AdditionalResultPath, settings))
                        {
                            addResults.WriteXml(writer, null);
                        }
                    }
                }
            }
            catch
            {
                //The cost of writing additional results should not prevent this task activity from finishing.
            }

        }
    }
}
