/*
 * Returns a read-only HTML rendering of a workflow version for the designer, served from a disk
 * cache when possible. Initialize resolves the workflow id, directly or from its name, checks the
 * format options and language, reads the business process rule refresh time and checks view
 * permission. Execute turns version 0 into the latest version and serves the cached file unless a
 * refresh is asked for or the file is older than the rules. Otherwise it builds the workflow
 * canvas, compiles HTML under the requested UI culture, caches it and sends it. Either way the
 * result is a pending download whose transfer id is the operation result.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Operations.Workflow
{
    /// <summary>
    /// This class is responsible for serving a request from the designer to present a
    /// read-only form of a workflow as html.  It uses the canvas utility class to obtain
    /// the workflow contents.
    /// </summary>
    sealed class FormatWorkflowOperation : WorkflowCanvasOperation
    {
        private FormatWorkflowData formatOptions;
        /// <summary>
        /// Resolved in Initialize; always above zero once Initialize succeeds.
        /// </summary>
        private int workflowId;
        /// <summary>
        /// 0 means the latest version, which Execute looks up.
        /// </summary>
        private int workflowVersion;
        /// <summary>
        /// Stays MinValue unless a business process refresh date is found, so the staleness test
        /// never fires for other formats.
        /// </summary>
        private DateTime ruleRefreshDate = DateTime.MinValue;

        /// <summary>
        /// Gets the operation.
        /// </summary>
        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.FormatWorkflow;
            }
        }

        /// <summary>
        /// Initializes the operation with data from a client proxy.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        public override void Initialize(WcfOperationContext context)
        {
            // This value is required.
            workflowId = context.Parameters.GetIdParameter<int>() ?? -1;

            // This may be provided in lieu of the Id parameter
            string name = context.Parameters.GetNameParameter();
            // An absent Id becomes -1, so a request with only a Name, for example, is looked up by
            // name.
            if (workflowId <= 0 && !string.IsNullOrEmpty(name))
            {
                workflowId = ServerApplication.Instance.GetWorkflowId(name);
            }

            // Still not positive after any name lookup means the workflow could not be identified.
            if (workflowId <= 0)
            {
                throw WER.NewArgumentNullException("Id");
            }

            formatOptions = context.Parameters.GetParameter<FormatWorkflowData>("Value");
            if (null == formatOptions)
            {
                throw WER.NewArgumentNullException("Value");
            }

            // The language forms part of a cache folder name, so it must be a single plain segment.
            string language = formatOptions.Language;
            // For example "en-US" passes, while a value containing a backslash or ".." is refused;
            // an empty language is allowed.
            if (!string.IsNullOrEmpty(language) && (language.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || language.Contains("..")))
            {
                throw new ArgumentException("Invalid language.", "Value");
            }


            // If the workflow presented is for the business process designer (format = 1), then we need to check when the rules were last refreshed if at all
            if (formatOptions.FormatType == FormatWorkflowTypeData.HtmlBusinessProcessDesigner)
            {
                string refreshDate = (string)ServerApplication.GetOptions().GetWorkflowOption(workflowId, WorkflowServerOptionType.BusinessProcessRuleModified, true);
                if (!string.IsNullOrEmpty(refreshDate))
                {
                    // A date that fails to parse leaves MinValue. AssumeUniversal without
                    // AdjustToUniversal yields local time, hence the conversion back to UTC to
                    // compare with file times.
                    DateTime.TryParse(refreshDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out ruleRefreshDate);
                    ruleRefreshDate = ruleRefreshDate.ToUniversalTime();
                }
            }

            // Checked once the id is known and before any work on the workflow.
            PermissionChecker.CheckPermissionToViewWorkflow(workflowId, context);
            workflowVersion = context.Parameters.GetNullableParameter<int>("Version") ?? 0;
            base.Initialize(context);
        }

        /// <summary>
        /// Carries out the operation.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        /// <returns>A result of performing the operation.</returns>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            if (workflowVersion == 0)
            {
                // A missing Version parameter means the latest version.
                workflowVersion = WorkflowDbHelper.Instance.GetLatestWorkflowVersionNumber(workflowId, false);
            }

            const string XmlExtension = ".xml";
            // For workflow 12, version 3, language en-US and format Html, the relative path ends
            // in 12\3.xml and sits under $Cache\Workflows\en-US\Html, so each language, format,
            // workflow and version has its own file.
            string relativeFilePath = string.Format("{0}\\{1}\\{2}{3}", "10.4.2.246", workflowId, workflowVersion, XmlExtension);
            string completeFilePath = string.Format(@"$Cache\Workflows\{0}\{1}\{2}", formatOptions.Language, formatOptions.FormatType, relativeFilePath);

            // See if we can answer with a cached file first
            try
            {
                bool exists = WFFile.Exists(completeFilePath);

                // If its the business process and its stale then rewrite it
                if (exists && formatOptions.FormatType == FormatWorkflowTypeData.HtmlBusinessProcessDesigner && new WFFileInfo(completeFilePath).LastModifiedTimeUtc < ruleRefreshDate)
                {
                    // A cached business process file written before the rules changed is stale, so
                    // Refresh is forced and the file is regenerated.
                    formatOptions.OptionFlags = formatOptions.OptionFlags | FormatWorkflowOptionsData.Refresh;
                }

                if (!formatOptions.OptionFlags.HasFlag(FormatWorkflowOptionsData.Refresh) && exists)
                {
                    using (Stream stream = WFFile.OpenRead(completeFilePath))
                    {
                        BinaryFileDownload output = new BinaryFileDownload(stream, true);
                        context.PendingDownload = output;
                        return WcfOperationResult.Create(output.TransferId);
                    }
                }
            }
            catch (Exception exc)
            {
                // Cache read failures are logged with the path and fall through to regeneration
                // instead of failing the request.
                exc.Data["Path"] = completeFilePath;
                WfLog.Trace(exc);
            }

            // Fetch workflow definition
            IWorkflow workflow = null;
            // The base class builds the workflow canvas for the resolved id and version.
            workflow = CreateWorkflowCanvas(workflowId, workflowVersion, true);
            if (null == workflow)
            {
                throw new ArgumentNullException("canvas");
            }

            // The UI culture is saved here so the finally block below can restore it on this
            // thread.
            CultureInfo currentCulture = CultureInfo.CurrentUICulture;
            try
            {
                if (
                    !string.Equals(Thread.CurrentThread.CurrentUICulture.Name, formatOptions.Language,
                                   StringComparison.Ordinal))
                {
                    // An unknown culture name throws here; it is logged and compilation continues
                    // in the current culture.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(formatOptions.Language);
                }
            }
            catch (Exception exc)
            {
                exc.Data["Language"] = formatOptions.Language;
                WfLog.Trace(exc);
            }

            // Generate the designer using client side culture and write it to disk for potential reuse
            String fileContents = "";
            try
            {
                // Format types other than these two leave fileContents empty, and that empty text
                // is still cached and sent.
                if (formatOptions.FormatType == FormatWorkflowTypeData.Html)
                {
                    fileContents = new ReadOnlyHtmlCompiler(workflow.RootActivity).SaveXml();
                }
                else if (formatOptions.FormatType == FormatWorkflowTypeData.HtmlBusinessProcessDesigner)
                {
                    string instructions = GetBusinessProcessInstructions();
                    fileContents = new ReadOnlyBpHtmlCompiler(workflow.RootActivity, instructions).SaveXml();
                }
            }
            finally
            {
                // Restores the thread culture even when compilation throws.
                Thread.CurrentThread.CurrentUICulture = currentCulture;
            }

            // The output is sent without the XML declaration.
            fileContents = XmlUtility.StripXmlDeclaration(fileContents);

            try
            {
                // A failed cache write is only logged; the newly built content is still returned.
                WFFile.WriteAllText(completeFilePath, fileContents);
            }
            catch (Exception exc)
            {
                exc.Data["Path"] = completeFilePath;
                WfLog.Trace(exc);
            }

            BinaryFileDownload download = new BinaryFileDownload(fileContents);
            context.PendingDownload = download;
            return WcfOperationResult.Create(download.TransferId);
        }

        /// <summary>
        /// Reads the instructions for the business process view from the first EventedActivity
        /// starting rule of the workflow: its ConditionXml holds a document whose
        /// StartingInstructionsDocument text is parsed again for Instructions. Returns null when
        /// there is no such rule, and that null goes on to the compiler.
        /// </summary>
        private string GetBusinessProcessInstructions()
        {
            using (StartingRuleHelper ruleHelper = new StartingRuleHelper())
            {
                var result = ruleHelper.GetAllStartingRulesForWorkflow(workflowId, WorkflowStartType.EventedActivity, true);

                // Business process should now just have one
                WorkflowStartingRuleInfo rule = result.FirstOrDefault();

                if (null != rule)
                {
                    ClientStartingRuleDocument doc = new ClientStartingRuleDocument();
                    doc.LoadXml(rule.ConditionXml);

                    Obnevio.Workflow.BusinessProcess.StartingInstructionsDocument instructionsDoc =
                        new Obnevio.Workflow.BusinessProcess.StartingInstructionsDocument();
                    instructionsDoc.LoadXml(doc.StartingInstructionsDocument);
                    return instructionsDoc.Instructions;
                }
            }

            return null;
        }
    }
}
