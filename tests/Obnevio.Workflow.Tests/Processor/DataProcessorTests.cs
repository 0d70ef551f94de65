/*
 * Checks a data run end to end. Options for a two-row custom query, limited to its first row, are
 * serialized to an XML option file. The executor gets only that file's path, and the listing it
 * writes at ResultPath is read back to prove that one row came through and no second one.
 */
using System;
using System.IO;
using System.Xml;
using Obnevio.Project.Data;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.Activities.Data.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.Data;
using Obnevio.Workflow.Database;
using Xunit;

namespace Obnevio.Workflow.Tests.Processor
{
    // The external processor's data run (003 DataExecutor over 002's InProcessDataExecutor) from an option
    // file written by 002's own DataTaskOptions, against the local PostgreSQL cluster that .ci/run starts.
    public class DataProcessorTests
    {
        [Fact]
        public void DataRunWritesTheFirstRowOfTheQueryToTheResultListing()
        {
            // A fresh GUID-named folder keeps the option and result files of repeated or parallel
            // runs apart; it is removed only when every assertion before the delete passes.
            string dir = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var options = new DataTaskOptions
            {
                CommandType = DataQueryType.Custom,
                ResultPath = Path.Combine(dir, "result.xml"),
                SourceInfo = new SourceInformation { Provider = "Npgsql", ConnectionString = DbHelper.DefaultConnectionString },
                Criteria = new Criteria { HasCustomQuery = true, CustomCriteriaQuery = "SELECT 'Acme' AS customer UNION ALL SELECT 'Initech'" },
                ResultSetSize = new ResultSetSize { Rows = ResultSetSizeType.FirstRowOnly }
            };
            string optionFile = Path.Combine(dir, "run.Data");
            using (XmlWriter writer = XmlWriter.Create(optionFile))
                options.WriteXml(writer, null);

            // Execute takes only the path, so the options must be fully written and the XmlWriter
            // disposed before this line.
            new DataExecutor().Execute(optionFile);

            using (DataListing listing = DataListing.CreateReader(options.ResultPath))
            {
                Assert.Equal("Acme", listing.GetNextRow()["customer"]);
                WorkflowDataRow next = listing.GetNextRow();
                // The UNION's second row must not appear: the reader may mark the end with null or
                // with an end-of-file row, so either counts.
                Assert.True(next == null || next.RowType == WorkflowDataRowType.Eof);
            }
            Directory.Delete(dir, true);
        }
    }
}
