/*
 * Holds the settings for one repository search task, stores them as XML, and names
 * SearchTaskModule as the module that runs them. There are two XML layouts: with advanced query
 * parameters the AdvancedQuery element follows the profile, otherwise plain Query, WorkflowPath
 * and ResolveShortcuts elements do. ReadXml has to consume elements in the order WriteXml emits
 * them, since it reads by position and matches names only for the optional parts. Create builds
 * the options at run time from the activity's SearchOptions, resolving tokens in the query and row
 * count.
 */
using System;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    [Serializable]
    public class SearchTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// Root element name; ReadXml reads nothing from an element with any other name.
        /// </summary>
        public const string XmlElementName = "SearchTaskOptions";
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();

        private AdditionalColumnOptions columnOptions = new AdditionalColumnOptions();
        private FieldsOptions fieldOptions = new FieldsOptions();
        private SortingOptions sortOptions = new SortingOptions();

        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        private String query;

        /// <summary>
        /// Gets or sets the LF Query string.
        /// </summary>
        public String Query
        {
            get { return query; }
            set { query = value; }
        }

        private bool resolveShortcuts;

        /// <summary>
        /// Gets or sets whether to retrieve the referenced entry while searching for entries
        /// </summary>
        public bool ResolveShortcuts
        {
            get { return resolveShortcuts; }
            set { resolveShortcuts = value; }
        }

        private string workflowPath;

        /// <summary>
        /// Gets or sets the result output file.
        /// </summary>
        public string WorkflowPath
        {
            get { return workflowPath; }
            set { workflowPath = value; }
        }

        /// <summary>
        /// -1 is the default when nothing sets a count; the module passes it on as the result
        /// count, and in its row loop only a positive value stops the search early.
        /// </summary>
        private int rowsToReturn = -1;

        /// <summary>
        /// Gets or sets the desired result rows count to return.
        /// </summary>
        public int RowsToReturn
        {
            get { return rowsToReturn; }
            set { rowsToReturn = value; }
        }

        /// <summary>
        /// Null selects the plain query layout, both in XML and in the module, which then uses
        /// Query instead.
        /// </summary>
        private AdvancedQuery queryParams;

        /// <summary>
        /// Gets or sets the advanced query parameters.
        /// </summary>
        public AdvancedQuery QueryParams
        {
            get { return queryParams; }
            set { queryParams = value; }
        }

        public AdditionalColumnOptions ColumnOptions
        {
            get { return this.columnOptions; }
            set { this.columnOptions = value; }
        }

        /// <summary>
        /// Gets the name of the serialized element.
        /// </summary>
        public string ElementName
        {
            get { return XmlElementName; }
        }

        public FieldsOptions FieldOptions
        {
            get { return this.fieldOptions; }
            set { this.fieldOptions = value; }
        }

        public SortingOptions SortOptions
        {
            get { return this.sortOptions; }
            set { this.sortOptions = value; }
        }

        /// <summary>
        /// Expects the reader on the SearchTaskOptions start element and leaves it past the
        /// matching end element.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // A missing RowsToReturn attribute reads as -1, matching the field default.
                this.RowsToReturn = XmlUtility.GetAttributeAsInt32(reader, "RowsToReturn", -1);

                // Steps from the start element to the first child, the profile, which WriteXml
                // always writes first.
                reader.Read();
                this.Profile.ReadXml(reader, null, provider);
                // An AdvancedQuery element marks the newer layout. In that layout,
                // ResolveShortcuts is taken from the advanced query, as Create sets it.
                if (reader.Name == "AdvancedQuery")
                {
                    this.QueryParams = new AdvancedQuery();
                    this.QueryParams.ReadXml(reader, null, provider);
                    this.resolveShortcuts = this.QueryParams.ResolveShortcuts;
                    this.workflowPath = reader.ReadElementContentAsString();    // read WorkflowPath
                }
                else
                {
                    // Read the remaining search options in legacy order.
                    this.query = reader.ReadElementContentAsString();
                    this.workflowPath = reader.ReadElementContentAsString();
                    this.resolveShortcuts = reader.ReadElementContentAsBoolean();
                    //Simplified query
                    this.QueryParams = null;
                }
                // The three optional sections are matched by name in the order WriteXml writes
                // them; a section that is absent keeps the default object created with the
                // options.
                if (reader.Name == "ExtraColumns")
                {
                    this.ColumnOptions = new AdditionalColumnOptions();
                    this.ColumnOptions.ReadXml(reader, version, provider);
                }
                if (reader.Name == "FieldOptions")
                {
                    this.FieldOptions = new FieldsOptions();
                    this.FieldOptions.ReadXml(reader, version, provider);
                }
                if (reader.Name == "SortingOptions")
                {
                    this.SortOptions = new SortingOptions();
                    this.SortOptions.ReadXml(reader, version, provider);
                }
                // Consumes the SearchTaskOptions end tag.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the row count attribute, the profile, the query section in one of the two layouts
        /// and then each non-null optional section; this order must stay in step with ReadXml.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "RowsToReturn", this.RowsToReturn);
            this.Profile.WriteXml(writer, provider);
            if (this.QueryParams != null)
            {
                this.QueryParams.WriteXml(writer, provider);
                // In the advanced layout only WorkflowPath is written beside the AdvancedQuery
                // element; ReadXml takes the shortcut choice back from QueryParams.
                writer.WriteElementString("WorkflowPath", this.workflowPath);
            }
            else
            {
                // Store the search options in legacy order.
                writer.WriteElementString("Query", this.query);
                writer.WriteElementString("WorkflowPath", this.workflowPath);
                XmlUtility.WriteElementString(writer, "ResolveShortcuts", this.resolveShortcuts);
            }
            if (this.ColumnOptions != null)
            {
                this.ColumnOptions.WriteXml(writer, provider);
            }
            if (this.FieldOptions != null)
            {
                this.FieldOptions.WriteXml(writer, provider);
            }
            if (this.SortOptions != null)
            {
                this.SortOptions.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        public Type GetModule()
        {
            return typeof(SearchTaskModule);
        }

        //Used for New Find entries activity
        internal static SearchTaskOptions Create(ActivityExecutionContext executionContext
            , ITokenService tokenService
            , SearchOptions options
            , ObnevioTaskProfile profile)
        {
            // Copies the profile, advanced query and column, field and sort options from the
            // activity settings; the query text has its tokens resolved against the running
            // activity.
            var taskOptions = new SearchTaskOptions();

            taskOptions.Profile = profile;

            // ResolveShortcuts is copied from the advanced query, so it matches what ReadXml
            // restores for this layout.
            taskOptions.resolveShortcuts = options.AdvancedQuery.ResolveShortcuts;
            taskOptions.QueryParams = options.AdvancedQuery;
            taskOptions.QueryParams.Query = tokenService.ResolveTokens(executionContext.Activity, options.AdvancedQuery.Query);

            taskOptions.columnOptions = options.ColumnOptions;
            taskOptions.FieldOptions = options.FieldOptions;
            taskOptions.SortOptions = options.SortOptions;

            // Maps the result-size choice to a row count: Any gives 1, All gives 0 and Upto gives
            // the resolved number; a value outside these cases leaves the default -1.
            switch (options.ResultSetSize.Rows)
            {
                case ResultSetSizeType.Any:
                    {
                        taskOptions.RowsToReturn = 1;
                        break;
                    }
                case ResultSetSizeType.All:
                    {
                        taskOptions.RowsToReturn = 0;
                        break;
                    }
                case ResultSetSizeType.Upto:
                    {
                        // Tokens are resolved first, so the count can come from workflow data:
                        // "25" gives 25 rows, while "abc" or "-3" gives 0, which the module's loop
                        // treats like All.
                        String count = tokenService.ResolveTokens(executionContext.Activity, options.ResultSetSize.CountWithTokens);

                        int result;
                        if (!int.TryParse(count, out result) || result <= 0)
                        {
                            // if it's not a positive number, the result should be treated as 0, but we should record it as an warning
                            executionContext.TrackData("{21}",
                                    WER.FormatErrorMessage(WFErr.InvalidNumber,
                                            count, CommonWorkflowStrings.Rows));

                            taskOptions.RowsToReturn = 0;
                        }
                        else
                        {
                            taskOptions.RowsToReturn = result;
                        }
                        break;
                    }
            }

            return taskOptions;
        }
    }
}
