/*
 * Reads and writes published workflows and workflow templates in the workflow database through one
 * shared instance of a DbHelper subclass. Publishing and updating run an external compiler process
 * on the designer source and read back the XML CompileResult it writes. On success they store the
 * designer XML, compiled assembly, script assemblies and linked properties inside the publisher
 * context's transaction, and commit it; on failure they roll it back. Template operations take the
 * name and description from the designer XML and write template rows and code in their own
 * transactions. Read paths open a fresh connection per query, read large code and assembly columns
 * in fixed-size chunks, and turn a stored workflow assembly into a Type, preferring one already
 * loaded into the AppDomain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Caching;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Utilities;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Has only a private constructor, so the single instance is reached through Instance. Methods
    /// keep no state between calls: each opens its own connection unless a transaction or publisher
    /// context is passed in.
    /// </summary>
    internal class WorkflowDbHelper : DbHelper
    {
        /// <summary>
        /// Version given to a WorkflowInformation built from a row before the latest version is
        /// read; it equals the 0 that GetLatestWorkflowVersionNumber returns when a workflow has no
        /// versions.
        /// </summary>
        public const int UnknownWorkflowVersionNumber = 0;
        /// <summary>
        /// Version reported for every template in GetWorkflowTemplatesEnumeration.
        /// </summary>
        public const int NewWorkflowVersionNumber = 1;
        /// <summary>
        /// Backing field for Instance, filled on the first access.
        /// </summary>
        private static WorkflowDbHelper instance;

        private WorkflowDbHelper()
            : base()
        { }

        /// <summary>
        /// Creates the instance on the first read and returns that same object on every later read.
        /// </summary>
        public static WorkflowDbHelper Instance
        {
            get
            {
                if (instance == null)
                { instance = new WorkflowDbHelper(); }
                return instance;
            }
        }
        #region Publicly Available Methods

        /// <summary>
        /// Returns every published workflow, one entry per row. Flags come from the server options,
        /// and Version and LastUpdated come from a second query per row. An empty table gives an
        /// empty list.
        /// </summary>
        public List<WorkflowInformation> GetWorkflows()
        {
            List<WorkflowInformation> workflows = new List<WorkflowInformation>();

            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    // CommandBuilder supplies the command text and parameters; this class only
                    // fills in parameter values and reads columns by position.
                    CommandBuilder.PublishedWorkflows.BuildGetAllWorkflowsCommand(cmd);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        while (reader.Read())
                        {
                            // LoadWorkflowInfoFromReader leaves Version at 0. The next call
                            // replaces it with the latest version, if there is one, using its own
                            // connection while this reader stays open.
                            WorkflowInformation wfInformation = 
                                LoadWorkflowInfoFromReader(reader, ServerApplication.GetOptions());
                            PopulateLatestWorkflowVersionInfo(wfInformation);
                            workflows.Add(wfInformation);
                        }
                    }
                }
            }

            return workflows;
        }

        /// <summary>
        /// Returns the information for one workflow id, with its latest version filled in, or null
        /// when the id has no row.
        /// </summary>
        public WorkflowInformation GetWorkflowInformation(int workflowId)
        {
            WfLog.TraceDatabase("Retrieving workflow information for workflow id: {0}", workflowId);
            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetWorkflowInfoCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        if (reader.Read())
                        {
                            GetLatestWorkflowVersionNumber(workflowId, false);
                            WorkflowInformation wfInformation =
                                LoadWorkflowInfoFromReader(reader, ServerApplication.GetOptions());
                            PopulateLatestWorkflowVersionInfo(wfInformation);
                            return wfInformation;
                        }
                    }
                }
            }
            return null;
        }

        /// <returns>workflow id or null if not found</returns>
        public int? GetWorkflowIdFromName(string workflowName)
        {
            // The lookup uses the standardized name, the same form that IsWorkflowNameUnique and
            // IsTemplateNameUnique query with.
            workflowName = WorkflowUtil.StandardizeWorkflowName(workflowName);

            WfLog.TraceDatabase("Retrieving workflow id for workflow:  {0}", workflowName);
            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetWorkflowIdFromNameCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_name", workflowName);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        if (reader.Read())
                        {
                            // Only the first column of the first row is used; any further matching
                            // rows are ignored.
                            return CommandReader.GetReaderInt32(reader, 0);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Publishes a new workflow from the designer file. It validates the file, starts the
        /// publisher's actions and compiles out of process. On success it stores code and
        /// assemblies, finishes the publisher actions, commits the context and records the new
        /// version in the version cache. A failed compile rolls the context back and is returned;
        /// any exception also rolls back and is rethrown. The result's temporary files are cleaned
        /// up whenever a result exists.
        /// </summary>
        public CompileResult PublishWorkflow81(
            string designerSourcePath,
            CultureInfo culture = null,
            WcfOperationContext wcfContext = null,
            WorkflowPublisherData data = null)
        {
            // A missing data object is replaced with an empty one, so the context always receives
            // publisher data.
            if (data == null)
            {
                data = new WorkflowPublisherData();
            }

            // The workflow id is never set here, unlike in UpdateWorkflow81, so the WorkflowId and
            // WorkflowVersion read later come from the context itself.
            using (WorkflowPublisherContext context = new WorkflowPublisherContext(
                designerSourcePath,
                displayWorkflow: true,
                culture: culture,
                generateNewWorkflow: true))
            {
                if (data != null)
                {
                    context.PublisherData = data;
                }
                context.OperationContext = wcfContext;
                using (var publisher = DefaultWorkflowPublisher.CreatePublisher(context))
                {
                    // Validation and BeginPublishingActions run before the try. An exception from
                    // them gets no explicit Rollback; the using blocks still dispose the publisher
                    // and the context.
                    publisher.ValidateWfx();
                    publisher.BeginPublishingActions();

                    CompileResult result = null;
                    long newWorkflowId = context.WorkflowId;
                    try
                    {
                        // Compile81 is the only step that fills result. If it throws, result stays
                        // null and the finally has nothing to clean up.
                        result = this.Compile81(context);
                        if (result.Success)
                        {
                            // StoreCode81 writes through context.Connection and
                            // context.Transaction, so nothing it stores is committed until Commit
                            // below. The version cache is updated only after that commit succeeds.
                            this.StoreCode81(context, result);
                            publisher.FinishPublishingActions();
                            context.Commit();
                            TypeKernel.Get<IWorkflowVersionCacheHandler>().SetLatestVersion(
                                context.WorkflowId, context.WorkflowVersion);
                        }
                        else
                        {
                            // A compile failure is returned, not thrown; the caller reads
                            // result.Success and the errors held in the result.
                            context.Rollback();
                        }
                    }
                    catch
                    {
                        context.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Cleanup runs after the result has been stored or rejected, and also when
                        // an exception is being rethrown.
                        if (result != null)
                            result.Cleanup();
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Publishes a new version of an existing workflow id. The flow follows PublishWorkflow81
        /// with two differences in order: FinishPublishingActions runs before StoreCode81, and the
        /// version cache is set before Commit. A failed compile is also reported through
        /// HandleCompilingFailed, both when the result says failure and when an exception follows a
        /// returned result.
        /// </summary>
        public CompileResult UpdateWorkflow81(
            int workflowId,
            string designerSourcePath,
            CultureInfo culture = null,
            WcfOperationContext wcfContext = null,
            WorkflowPublisherData data = null)
        {
            CompileResult result = null;
            using (WorkflowPublisherContext context = new WorkflowPublisherContext(
                designerSourcePath,
                displayWorkflow: true,
                culture: culture,
                generateNewWorkflow: false))
            {
                if (data != null)
                {
                    context.PublisherData = data;
                }
                // Here the id comes from the caller rather than from the context.
                context.WorkflowId = workflowId;
                context.OperationContext = wcfContext;
                using (var publisher = DefaultWorkflowPublisher.CreatePublisher(context))
                {
                    publisher.ValidateWfx();
                    publisher.BeginPublishingActions();
                    try
                    {
                        result = this.Compile81(context);
                        if (result.Success)
                        {
                            publisher.FinishPublishingActions();
                            this.StoreCode81(context, result);
                            // The cache call is inside the try, so if it throws, the context is
                            // rolled back and the exception is rethrown.
                            TypeKernel.Get<IWorkflowVersionCacheHandler>().SetLatestVersion(context.WorkflowId, context.WorkflowVersion);
                            context.Commit();
                        }
                        else
                        {
                            context.Rollback();
                            // The rollback comes first, so the publisher is told of the failure
                            // after the stored data has been discarded.
                            publisher.HandleCompilingFailed(result.Exceptions, result.Warnings);
                        }
                    }
                    catch
                    {
                        context.Rollback();
                        // result is non-null here only if Compile81 returned and a later step
                        // threw, such as storing, finishing the actions or committing.
                        if (result != null)
                            publisher.HandleCompilingFailed(result.Exceptions, result.Warnings);
                        throw;
                    }
                    finally
                    {
                        if (result != null)
                            result.Cleanup();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the external compiler on context.Source and returns the CompileResult it wrote as
        /// XML, tagged with the context's workflow id and version. Three temporary files carry the
        /// data: the compiler's output, the assembly reference list and the allowed script
        /// references. All three are deleted in the finally, whether compilation worked or not.
        /// </summary>
        private CompileResult Compile81(WorkflowPublisherContext context)
        {
            string outputFile = Path.GetTempFileName();
            string referenceFile = Path.GetTempFileName();
            string scriptReferenceFile = Path.GetTempFileName();

            try
            {
                // The compiler executable is looked up next to the entry assembly, not in the
                // current directory.
                string currentPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                AssemblyList assemblyReferences = new AssemblyList();
                // Built from server options and the enabled script reference options stored in the
                // database.
                AllowedScriptReferences scriptReferences = this.GetScriptAssemblyList();
                // The HashSet merges custom activity assemblies with the configured workflow
                // assemblies, so a location listed in both is passed to the compiler only once.
                HashSet<string> assemblyReferencesToUse = new HashSet<string>();

                assemblyReferencesToUse.UnionWith(this.GetCustomAssembliesList());

                assemblyReferencesToUse.UnionWith(WorkflowConfigurationFileManager.RetrieveWorkflowAssemblies());

                // create the reference list
                assemblyReferences.Assemblies = new StringCollection();
                foreach (string reference in assemblyReferencesToUse)
                {
                    assemblyReferences.Assemblies.Add(reference);
                }

                // With CheckCharacters false, characters that XML forbids are written into the
                // file instead of raising an error.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.CheckCharacters = false;

                using (XmlWriter writer = XmlWriter.Create(referenceFile, settings))
                {
                    assemblyReferences.Save(writer);
                }

                using (XmlWriter writer = XmlWriter.Create(scriptReferenceFile, settings))
                {
                    scriptReferences.Save(writer);
                }

                // Everything the compiler needs reaches it through its command line, which
                // CompilerCommandLine.ToString builds from these properties.
                CompilerCommandLine clCompilerData = new CompilerCommandLine();
                clCompilerData.WfxFile = context.Source;
                clCompilerData.OutputFile = outputFile;
                clCompilerData.ReferenceFile = referenceFile;
                clCompilerData.ScriptReferencesFile = scriptReferenceFile;
                clCompilerData.Version = context.AssemblyVersion;
                clCompilerData.WorkflowId = context.WorkflowId.ToString();
                clCompilerData.ServerId = ServerApplication.Instance.WebServicesUrl;
                clCompilerData.WorkflowWebServicesUrl = ServerApplication.Instance.WebServicesUrl;
                // Without a culture on the context, no culture is set for the compiler.
                if (context.CultureInfo != null)
                    clCompilerData.CultureInfo = context.CultureInfo.Name;
                var clCommandLine = clCompilerData.ToString();

                // With UseShellExecute true, the process cannot have its streams redirected, so
                // nothing is read from its console. Results come only from the output file.
                ProcessStartInfo procInfo = new ProcessStartInfo(Path.Combine(currentPath, "Obnevio.Workflow.Compiler.exe"), clCommandLine)
                {
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                Process compilerProcess = Process.Start(procInfo);
                // Polls in 100 ms steps until the compiler exits. The exit code is not read, so
                // the outcome is judged only by what the output file holds.
                do
                {
                } while (!compilerProcess.WaitForExit(100));

                CompileResult cr = new CompileResult();
                using (Stream stream = File.Open(outputFile, FileMode.Open))
                {
                    using (XmlTextReader textReader = new XmlTextReader(stream))
                    {
                        textReader.WhitespaceHandling = WhitespaceHandling.None;
                        // Skips any content before the first CompileResult element, so Load starts
                        // on that element.
                        textReader.ReadToFollowing("CompileResult");
                        cr.Load(textReader);
                    }
                }
                // Set after Load, so the result carries the context's id and version whatever Load
                // read.
                cr.WorkflowId = context.WorkflowId;
                cr.Version = context.WorkflowVersion;

                return cr;
            }
            finally
            {
                // Each delete has its own try, so a failure on one file is logged and the other
                // files are still removed. A failed delete never replaces the method's return
                // value or its exception.
                try
                {
                    File.Delete(outputFile);
                }
                catch (Exception e)
                {
                    ExceptionHandler.DiagnosticException(e);
                }
                try
                {
                    File.Delete(referenceFile);
                }
                catch (Exception e)
                {
                    ExceptionHandler.DiagnosticException(e);
                }
                try
                {
                    File.Delete(scriptReferenceFile);
                }
                catch (Exception e)
                {
                    ExceptionHandler.DiagnosticException(e);
                }
            }
        }

        /// <summary>
        /// Builds the script reference policy from four server options, then adds the assembly name
        /// of each enabled script reference option; disabled ones are skipped. The casts throw
        /// InvalidCastException if an option holds a value of another type.
        /// </summary>
        private AllowedScriptReferences GetScriptAssemblyList()
        {
            OptionsSystem options = ServerApplication.GetOptions();
            AllowedScriptReferences references = new AllowedScriptReferences();
            references.AllowLFSO = (bool)options.GetServerOption(WorkflowServerOptionType.ScriptingAllowLfsoReferences);
            references.AllowGeneralGAC = (bool)options.GetServerOption(WorkflowServerOptionType.ScriptingAllowAllGACReferences);
            references.AllowFramework = (bool)options.GetServerOption(WorkflowServerOptionType.ScriptingAllowAllDotNetReferences);
            references.FrameworkKeys = (string)options.GetServerOption(WorkflowServerOptionType.ScriptingFrameworkKeyTokens);

            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                List<ExternalObjectData> options1 = helper.GetAllUserOptionsInfo(WorkflowExternalObjectType.ScriptReference, true);
                foreach (ExternalObjectData opt in options1)
                {
                    ScriptReferenceInformation info = new ScriptReferenceInformation();
                    // SetOptionData fills Enabled and AssemblyName from the stored option.
                    info.SetOptionData(opt);

                    if (info.Enabled)
                        references.Assemblies.Add(info.AssemblyName);
                }
            }

            return references;
        }


        /// <summary>
        /// Returns the stored locations of all custom activity assemblies; the helper is disposed
        /// after the list is obtained.
        /// </summary>
        private List<string> GetCustomAssembliesList()
        {
            using (CustomActivityDbHelper helper = new CustomActivityDbHelper())
            {
                return helper.GetAllCustomActivityAssemblyLocations();
            }
        }

        /// <summary>
        /// Stores the compiled workflow inside the publisher transaction. First one command writes
        /// the designer XML, main assembly, UTC update time and version. Then the C# and VB script
        /// assemblies are stored when the compiler produced them, and then the linked properties.
        /// For each language, an existing file is stored, a non-blank path to a missing file
        /// becomes a warning plus a logged exception, and an empty path means no script. Nothing
        /// here commits; the caller does.
        /// </summary>
        private void StoreCode81(WorkflowPublisherContext context, CompileResult result)
        {
            // result.OutputFile is the compiled assembly path reported by the compiler, not the
            // temporary XML file that Compile81 has already deleted.
            byte[] affectedAssemblies = File.ReadAllBytes(result.OutputFile);
            string designerSource;

            // The designer source is read from disk again as text. The same file was the
            // compiler's input.
            using (Stream inFile = File.Open(context.Source, FileMode.Open))
            {
                using (StreamReader designerSourceStreamReader = new StreamReader(inFile))
                {
                    designerSource = designerSourceStreamReader.ReadToEnd();
                }
            }

            using (DbCommand cmd = context.Connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildCodeStorageCommand(cmd);

                cmd.Transaction = context.Transaction;
                CommandBuilder.AddParameterValue(cmd, "workflow_id", context.WorkflowId);
                CommandBuilder.AddParameterValue(cmd, "code", designerSource, CommandBuilder.OracleProxyType.XmlType);
                CommandBuilder.AddParameterValue(cmd, "assembly", affectedAssemblies);
                CommandBuilder.AddParameterValue(cmd, "last_update", DateTime.UtcNow);
                CommandBuilder.AddParameterValue(cmd, "version", context.WorkflowVersion);

                CommandExecutor.ExecuteNonQuery(cmd, false);
            }

            // This test uses IsNullOrEmpty while the else uses IsNullOrWhiteSpace. A path of only
            // spaces fails File.Exists and then counts as blank, so it is skipped without a
            // warning.
            if (!string.IsNullOrEmpty(result.CSharpScriptAssembly) && File.Exists(result.CSharpScriptAssembly))
            {
                //store assemblies for C# code
                byte[] codeAssembly = File.ReadAllBytes(result.CSharpScriptAssembly);

                using (DbCommand cmd = context.Connection.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildUpdateCSharpScriptAssembly(cmd);

                    cmd.Transaction = context.Transaction;
                    CommandBuilder.AddParameterValue(cmd, "assembly", codeAssembly);
                    CommandBuilder.AddParameterValue(cmd, "workflow_id", context.WorkflowId);
                    CommandBuilder.AddParameterValue(cmd, "version", context.WorkflowVersion);

                    CommandExecutor.ExecuteNonQuery(cmd, false);
                }
            }
            else if (!string.IsNullOrWhiteSpace(result.CSharpScriptAssembly))
            {
                Exception error = WER.NewInvalidOperationException(WER.Keys.CompilerDidNotFindResultAssembly,
                    result.CSharpScriptAssembly, result.Name);
                error.Data["Workflow Id"] = result.WorkflowId;
                error.Data["Workflow"] = result.Name;
                error.Data["File"] = result.CSharpScriptAssembly;
                error.Data["Language"] = "C#";
                // Added to Warnings, not thrown, so the publish still completes with the main
                // assembly and the caller finds the missing script assembly in the result.
                result.Warnings.Add(error);
                WfLog.HandleException(error);
            }

            // Same three cases as the C# block above, for the VB script assembly.
            if (!string.IsNullOrEmpty(result.VBScriptAssembly) && File.Exists(result.VBScriptAssembly))
            {
                //store assemblies for VB code
                byte[] codeAssembly = File.ReadAllBytes(result.VBScriptAssembly);

                using (DbCommand cmd = context.Connection.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildUpdateVBScriptAssembly(cmd);

                    cmd.Transaction = context.Transaction;
                    CommandBuilder.AddParameterValue(cmd, "assembly", codeAssembly);
                    CommandBuilder.AddParameterValue(cmd, "workflow_id", context.WorkflowId);
                    CommandBuilder.AddParameterValue(cmd, "version", context.WorkflowVersion);

                    CommandExecutor.ExecuteNonQuery(cmd, false);
                }
            }
            else if (!string.IsNullOrWhiteSpace(result.VBScriptAssembly))
            {
                Exception error = WER.NewInvalidOperationException(WER.Keys.CompilerDidNotFindResultAssembly,
                    result.VBScriptAssembly, result.Name);
                error.Data["Workflow Id"] = result.WorkflowId;
                error.Data["Workflow"] = result.Name;
                error.Data["File"] = result.VBScriptAssembly;
                error.Data["Language"] = "VB";
                result.Warnings.Add(error);
                WfLog.HandleException(error);
            }

            // Linked properties are stored last, in the same transaction.
            this.StoreLinkedProperties(context.Transaction, result, context.WorkflowId, context.WorkflowVersion);
        }

        /// <summary>
        /// Records each linked property from the compile as a link from this workflow version to an
        /// external object. Properties with Id 0 or less are skipped, and so are those of type
        /// Condition, Data, Metadata or Field. For example, a property with Id 12 of any other type
        /// is written with its id, type number and internal id. A failed insert does not stop the
        /// loop: the exception gets the property and workflow values in its Data and is added to
        /// the result's warnings.
        /// </summary>
        private void StoreLinkedProperties(DbTransaction transaction, CompileResult result, int workflowId, int version)
        {
            for (int i = 0; i < result.Properties.Count; i++)
            {
                LinkedProperty property = result.Properties[i];

                WorkflowExternalObjectType type = (WorkflowExternalObjectType)property.PropertyTypeId;
                bool isCompatible = type != WorkflowExternalObjectType.Condition
                    && type != WorkflowExternalObjectType.Data
                    && type != WorkflowExternalObjectType.Metadata
                    && type != WorkflowExternalObjectType.Field;

                if ((property.Id > 0) && isCompatible)
                {
                    // The command uses the transaction's connection, so it takes part in the
                    // publish transaction.
                    using (DbCommand cmd = transaction.Connection.CreateCommand())
                    {
                        cmd.Transaction = transaction;
                        CommandBuilder.WorkflowLinks.BuildAddPropertyCommand(cmd);
                        try
                        {
                            CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);
                            CommandBuilder.AddParameterValue(cmd, "workflow_version", version);
                            CommandBuilder.AddParameterValue(cmd, "object_id", property.Id);
                            CommandBuilder.AddParameterValue(cmd, "object_type", property.PropertyTypeId);
                            CommandBuilder.AddParameterValue(cmd, "object_uuid", property.InternalId);

                            CommandExecutor.ExecuteNonQuery(cmd, false);
                        }
                        catch (Exception e)
                        {
                            e.Data["object_id"] = property.Id;
                            e.Data["object_type"] = property.PropertyTypeId;
                            e.Data["object_uuid"] = property.InternalId;
                            e.Data["workflow_id"] = workflowId;
                            e.Data["workflow_version"] = version;
                            result.Warnings.Add(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the whole file as text. FileMode.Open means a missing file throws
        /// FileNotFoundException.
        /// </summary>
        private string GetDesignerSource(string designerSourcePath)
        {
            using (Stream inFile = File.Open(designerSourcePath, FileMode.Open))
            {
                using (StreamReader designerSourceStreamReader = new StreamReader(inFile))
                {
                    return designerSourceStreamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// True when no published workflow has the standardized name. It runs the same query as
        /// GetWorkflowIdFromName and tests only whether a row came back.
        /// </summary>
        private bool IsWorkflowNameUnique(string name)
        {
            name = WorkflowUtil.StandardizeWorkflowName(name);

            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetWorkflowIdFromNameCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_name", name);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        return (reader.Read() ? false : true);
                    }
                }
            }
        }

        /// <summary>
        /// Template counterpart of IsWorkflowNameUnique: true when no template has the standardized
        /// name.
        /// </summary>
        private bool IsTemplateNameUnique(string name)
        {
            name = WorkflowUtil.StandardizeWorkflowName(name);

            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.TemplateWorkflows.BuildGetTemplateIdFromNameCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "template_name", name);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        return (reader.Read() ? false : true);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the workflow name and description from designer XML, read from the path when
        /// isFile is true and from the string itself otherwise. It finds the first
        /// SequentialWorkflowActivityProxy element, that element's first Name descendant, and then
        /// the next Description element anywhere after the Name. The description is looked for only
        /// when a name was found, and stays empty when absent. A missing or empty name throws
        /// WorkflowSourceNotValid, so callers never get an empty name back.
        /// </summary>
        private void GetWorkflowNameAndDescription(string designerSource, bool isFile, out string name, out string description)
        {
            name = string.Empty;
            description = string.Empty;

            using (TextReader tr = isFile ? new StreamReader(designerSource) : (TextReader)new StringReader(designerSource))
            {

                XmlReaderSettings settings = new XmlReaderSettings();
                // Comments and whitespace nodes are skipped, so ReadString returns just the
                // element's text.
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.CheckCharacters = false;

                using (XmlReader reader = XmlReader.Create(tr, settings))
                {
                    if (reader.ReadToFollowing("SequentialWorkflowActivityProxy"))
                    {
                        if (reader.ReadToDescendant("Name"))
                        {
                            name = reader.ReadString();
                            // ReadToFollowing does not stay inside the proxy element: if the proxy
                            // has no Description, a later one in the document is taken.
                            if (reader.ReadToFollowing("Description"))
                            {
                                description = reader.ReadString();
                            }
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(name))
            {
                throw WER.NewMiteNixException(WER.Keys.WorkflowSourceNotValid);
            }
        }

        /// <summary>
        /// Stores designer XML as a new template, named and described from the XML. The uniqueness
        /// check runs on its own connection before the insert transaction begins. Inside the
        /// transaction the template row is inserted, its new id is read from an output parameter,
        /// and the code is stored. On success a CompileResult holding only Name and WorkflowId is
        /// returned. If the output parameter stays null, nothing is committed and null is returned.
        /// </summary>
        public CompileResult PublishWorkflowTemplate(string designerSource)
        {
            CompileResult compileResult = null;

            string name;
            string description;

            // false means designerSource holds the XML itself, not a path. This call throws when
            // the XML has no name.
            this.GetWorkflowNameAndDescription(designerSource, false, out name, out description);
            if (string.IsNullOrEmpty(name))
            {
                name = System.Guid.NewGuid().ToString();
            }
            if (string.IsNullOrEmpty(description))
            {
                description = string.Empty;
            }

            if (string.IsNullOrEmpty(name))
            {
                throw WER.NewMiteNixException(WER.Keys.WorkflowRequiresName);
            }
            // A duplicate name throws WorkflowTemplateUnique, naming the template.
            if (!this.IsTemplateNameUnique(name))
            {
                throw WER.NewMiteNixException(WER.Keys.WorkflowTemplateUnique, name);
            }

            using (DbConnection conn = this.CreateSqlConnection())
            {
                conn.Open();
                using (DbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        using (DbCommand cmd = conn.CreateCommand())
                        {
                            CommandBuilder.PublishedWorkflows.BuildPublishWorkflowTemplateCommand(cmd);

                            cmd.Transaction = transaction;

                            CommandBuilder.AddParameterValue(cmd, "name", name);
                            CommandBuilder.AddParameterValue(cmd, "description", description);

                            // The new template id comes back through this parameter. Its direction
                            // is chosen by CommandBuilder rather than fixed here.
                            DbParameter outputParam = cmd.CreateParameter();
                            outputParam.DbType = DbType.Int32;
                            outputParam.Direction = CommandBuilder.GetParameterDirectionSetting();
                            CommandBuilder.SetParameterName(outputParam, "templated");
                            outputParam.Value = null;
                            cmd.Parameters.Add(outputParam);

                            WfLog.TraceDatabase("Publish workflow template - name:  {0}, description:  {1}", name, description);
                            CommandExecutor.ExecuteNonQuery(cmd, false);

                            if (outputParam.Value != null)
                            {
                                // The cast expects an Int32 from the provider. Another numeric
                                // type throws InvalidCastException, which the catch turns into a
                                // rollback.
                                int templatedWorkflowId = (int)outputParam.Value;
                                // The code is stored in the same transaction, so the template row
                                // and its code are committed together.
                                this.StoreTemplateFile(templatedWorkflowId, designerSource, transaction, false);
                                transaction.Commit();
                                compileResult = new CompileResult();
                                compileResult.Name = name;
                                compileResult.WorkflowId = templatedWorkflowId;
                                return compileResult;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure, including one in StoreTemplateFile, also rolls back the
                        // template row.
                        transaction.Rollback();
                        throw;
                    }
                }
            }

            return compileResult;
        }

        /// <summary>
        /// Writes template code through the given transaction. It updates the existing code row
        /// when isUpdate is true and inserts one otherwise. Both paths store the XML and a UTC
        /// update time.
        /// </summary>
        private void StoreTemplateFile(int workflowTemplateId, string designerSource,
            DbTransaction transaction, bool isUpdate)
        {
            using (DbCommand cmd = transaction.Connection.CreateCommand())
            {
                cmd.Transaction = transaction;

                if (isUpdate)
                {
                    CommandBuilder.TemplateWorkflows.BuildUpdateWorkflowTemplateCodeCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "code", designerSource, CommandBuilder.OracleProxyType.XmlType);
                    CommandBuilder.AddParameterValue(cmd, "last_update", DateTime.UtcNow);
                    CommandBuilder.AddParameterValue(cmd, "template_id", workflowTemplateId);
                }
                else
                {
                    CommandBuilder.TemplateWorkflows.BuildInsertWorkflowTemplateCodeCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "template_id", workflowTemplateId);
                    CommandBuilder.AddParameterValue(cmd, "code", designerSource, CommandBuilder.OracleProxyType.XmlType);
                    CommandBuilder.AddParameterValue(cmd, "last_update", DateTime.UtcNow);
                }

                CommandExecutor.ExecuteNonQuery(cmd, false);
            }
        }

        /// <summary>
        /// Lists all templates. No options are passed, so no flags are looked up, and every
        /// template reports version 1.
        /// </summary>
        public List<WorkflowInformation> GetWorkflowTemplatesEnumeration()
        {
            List<WorkflowInformation> templates = new List<WorkflowInformation>();

            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.TemplateWorkflows.BuildGetWorkflowTemplatesCommand(cmd);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        while (reader.Read())
                        {
                            // With null options, no per-workflow option lookup is made and the
                            // business process URLs depend only on the default flags.
                            WorkflowInformation template = LoadWorkflowInfoFromReader(reader, null);
                            template.Version = WorkflowDbHelper.NewWorkflowVersionNumber;
                            templates.Add(template);
                        }
                    }
                }
            }

            return templates;
        }

        /// <summary>
        /// Returns the designer XML stored for one workflow version, or null when no row matches. A
        /// version of 0 or less means the latest: version 0 with stored versions 1 to 5 reads
        /// version 5. If the workflow has no versions, the latest is 0 and the query then finds
        /// nothing.
        /// </summary>
        public string GetWorkflowCode(int workflowId, int version)
        {
            if (version <= 0)
            {
                version = GetLatestWorkflowVersionNumber(workflowId, false);
            }

            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetWorkflowCodeCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);
                    CommandBuilder.AddParameterValue(cmd, "version", version);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        if (reader.Read())
                        {
                            // On Oracle and PostgreSQL the code is read as one string (Npgsql's GetChars
                            // skips to its offset in whole steps of 1024 chars: offset 2000 reads from
                            // 2048). Otherwise it is read in 1000-char chunks. For example, 2300 chars
                            // read 1000, 1000, then 300. Writing the whole buffer is exact only because
                            // the loop runs only while the buffer is full.
                            if (CommandBuilder.UsingOracleDb || reader is Npgsql.NpgsqlDataReader)
                            {
                                using (StringWriter sw = new StringWriter())
                                {
                                    var value = CommandReader.GetReaderString(reader, 0);
                                    sw.Write(value);
                                    sw.Flush();
                                    sw.Close();
                                    return sw.ToString();
                                }
                            }
                            else
                            {
                                var offset = 0;
                                var charsRead = (long)0;
                                var bufferSize = 1000;
                                var charBuffer = new char[bufferSize];

                                using (StringWriter sw = new StringWriter())
                                {
                                    charsRead = reader.GetChars(0, offset, charBuffer, 0, bufferSize);
                                    while (charsRead == bufferSize)
                                    {
                                        sw.Write(charBuffer);
                                        sw.Flush();

                                        offset += bufferSize;

                                        charsRead = reader.GetChars(0, offset, charBuffer, 0, bufferSize);
                                    }

                                    // Writes only the characters from the final short read. When
                                    // the length is an exact multiple of 1000, such as 2000, that
                                    // read returns 0 and adds nothing.
                                    sw.Write(charBuffer, 0, (int)charsRead);
                                    sw.Flush();

                                    sw.Close();
                                    return sw.ToString();
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Deletes a template's code and then its row in one transaction, so either both are
        /// removed or, on any exception, neither is. The exception is rethrown.
        /// </summary>
        public void DeleteWorkflowTemplate(int workflowTemplateId)
        {
            using (DbConnection conn = this.CreateSqlConnection())
            {
                conn.Open();
                using (DbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // DeleteTemplateCode creates its command from the transaction's
                        // connection, which is conn.
                        this.DeleteTemplateCode(workflowTemplateId, transaction);
                        using (DbCommand cmd = conn.CreateCommand())
                        {
                            WfLog.TraceDatabase("Deleting workflow template - id:  {0}", workflowTemplateId);
                            CommandBuilder.TemplateWorkflows.BuildDeleteWorkflowTemplateCommand(cmd);
                            cmd.Transaction = transaction;
                            CommandBuilder.AddParameterValue(cmd, "template_id", workflowTemplateId);
                            CommandExecutor.ExecuteNonQuery(cmd, false);
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        private void DeleteTemplateCode(int workflowTemplateId, DbTransaction transaction)
        {
            using (DbCommand cmd = transaction.Connection.CreateCommand())
            {
                CommandBuilder.TemplateWorkflows.BuildDeleteWorkflowTemplateCodeCommand(cmd);

                cmd.Transaction = transaction;
                CommandBuilder.AddParameterValue(cmd, "template_id", workflowTemplateId);
                CommandExecutor.ExecuteNonQuery(cmd, false);
            }
        }

        /// <summary>
        /// Replaces a template's name, description and stored code from new designer XML, all in
        /// one transaction. Name and description are written into result before any database work,
        /// so the caller's result holds them even if the update later fails. XML without a name
        /// throws before anything is written.
        /// </summary>
        public void UpdateWorkflowTemplate(int workflowTemplateId, string designerSource, CompileResult result)
        {
            string name;
            string description;
            this.GetWorkflowNameAndDescription(designerSource, false, out name, out description);
            result.Name = name;
            result.Description = description;

            using (DbConnection conn = this.CreateSqlConnection())
            {
                conn.Open();
                using (DbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        using (DbCommand cmd = conn.CreateCommand())
                        {
                            CommandBuilder.TemplateWorkflows.BuildUpdateWorkflowTemplateCommand(cmd);

                            cmd.Transaction = transaction;
                            CommandBuilder.AddParameterValue(cmd, "name", name);
                            CommandBuilder.AddParameterValue(cmd, "desc", description);
                            CommandBuilder.AddParameterValue(cmd, "template_id", workflowTemplateId);
                            CommandExecutor.ExecuteNonQuery(cmd, false);

                            // isUpdate true updates the code row that PublishWorkflowTemplate
                            // inserted for this template.
                            this.StoreTemplateFile(workflowTemplateId, designerSource, transaction, true);
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the system type of a previous workflow assembly.
        /// </summary>
        /// <param name="workflowId">the id of the workflow</param>
        /// <param name="workflowVersion">the version number</param>
        /// <returns>the system type of the previous workflow, null if not found</returns>
        public Type RetrievePreviousWorkflowAssemblyType(int workflowId, int workflowVersion)
        {
            // Looks for a matching assembly already loaded in the AppDomain before reading the
            // stored bytes from the database.
            Assembly workflowAssembly = null;
            string version1 = String.Format("1.0.{0}.0", workflowVersion);
            string workflowAssemblyName = string.Format("{0:D10}, Version={1}, Culture=neutral, PublicKeyToken=null",
                workflowId, version1);

            foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName == workflowAssemblyName)
                {
                    workflowAssembly = assembly;
                    break;
                }
            }
            if (workflowAssembly == null)
            {
                WfLog.TraceDatabase("Retrieving workflow assembly file for workflow id: {0}", workflowId);
                using (DbConnection conn = this.CreateSqlConnection())
                {
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        CommandBuilder.PublishedWorkflows.BuildGetWorkflowAssemblyCommand(cmd);

                        CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);
                        CommandBuilder.AddParameterValue(cmd, "version", workflowVersion);

                        using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, true))
                        {
                            if (reader.Read())
                            {
                                int offset = 0;
                                long bytesRead = 0;
                                int bufferSize = 1024;
                                byte[] byteBuffer = new byte[bufferSize];

                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // Reads the blob in 1024-byte chunks until a short read. For
                                    // example, 2500 bytes are read as 1024, 1024, then 452; 2048
                                    // bytes end with a read of 0 that adds nothing.
                                    bytesRead = reader.GetBytes(0, offset, byteBuffer, 0, bufferSize);
                                    while (bytesRead == bufferSize)
                                    {
                                        ms.Write(byteBuffer, 0, (int)bytesRead);
                                        ms.Flush();

                                        offset += bufferSize;

                                        bytesRead = reader.GetBytes(0, offset, byteBuffer, 0, bufferSize);
                                    }

                                    ms.Write(byteBuffer, 0, (int)bytesRead);
                                    ms.Flush();
                                    ms.Close();
                                    {
                                        // Loading from a byte array gives an assembly with an
                                        // empty Location.
                                        workflowAssembly = Assembly.Load(ms.ToArray());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (workflowAssembly == null)
            {
                return null;
            }

            // GetTypes throws ReflectionTypeLoadException when some types fail to load. The types
            // array carried by the exception is used instead.
            Type[] foundTypes = null;
            try
            {
                foundTypes = workflowAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                foundTypes = e.Types;
            }
            // The caller gets the first type in the assembly's order; an assembly with no types
            // gives null.
            if (foundTypes.Length > 0)
            {
                return foundTypes[0];
            }

            WfLog.Trace("Failed to retrive workflow assembly type for workflow id: {0}.  No types were found in the assembly",
                            workflowId);

            return null;
        }

        /// <summary>
        /// Retrieves the system type for the workflow from the database
        /// </summary>
        /// <param name="workflowId">the id of the workflow we are interested in</param>
        /// <param name="version">the retrieved version of the workflow is returned to the calling
        /// method.</param>
        /// <returns>the system type of the workflow, null if the assembly was not found in the
        /// database</returns>
        public Type RetrieveWorkflowAssemblyType(int workflowId, out int version)
        {
            // Same lookup as RetrievePreviousWorkflowAssemblyType, but for the latest version,
            // found as a system call. version is set before any search, so the caller gets it even
            // when null is returned. With no versions the latest is 0, and the name then asks for
            // version 1.0.0.0.
            Assembly workflowAssembly = null;
            int workflowVersion = this.GetLatestWorkflowVersionNumber(workflowId, true);
            String version1 = 
                string.Format("1.0.{0}.0",workflowVersion);
            string workflowAssemblyName = string.Format("{0:D10}, Version={1}, Culture=neutral, PublicKeyToken=null",
                workflowId, version1);

            version = workflowVersion;
            
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName == workflowAssemblyName)
                {
                    workflowAssembly = assembly;
                    break;
                }
            }
            if (workflowAssembly == null)
            {
                WfLog.TraceDatabase("Retrieving workflow assembly file for workflow id: {0}", workflowId);
                using (DbConnection conn = this.CreateSqlConnection())
                {
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        CommandBuilder.PublishedWorkflows.BuildGetWorkflowAssemblyCommand(cmd);

                        CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);
                        CommandBuilder.AddParameterValue(cmd, "version", workflowVersion);

                        using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, true))
                        {
                            if (reader.Read())
                            {
                                int offset = 0;
                                long bytesRead = 0;
                                int bufferSize = 1024;
                                byte[] byteBuffer = new byte[bufferSize];

                                using (MemoryStream ms = new MemoryStream())
                                {
                                    bytesRead = reader.GetBytes(0, offset, byteBuffer, 0, bufferSize);
                                    while (bytesRead == bufferSize)
                                    {
                                        ms.Write(byteBuffer, 0, (int)bytesRead);
                                        ms.Flush();

                                        offset += bufferSize;

                                        bytesRead = reader.GetBytes(0, offset, byteBuffer, 0, bufferSize);
                                    }

                                    ms.Write(byteBuffer, 0, (int)bytesRead);
                                    ms.Flush();
                                    ms.Close();
                                    {
                                        workflowAssembly = Assembly.Load(ms.ToArray());
                                    }
                                }

                            }
                        }
                    }
                }
            }

            if (workflowAssembly == null)
            {
                return null;
            }

            // GetTypes is not wrapped here, so a ReflectionTypeLoadException reaches the caller.
            Type[] foundTypes = workflowAssembly.GetTypes();
            if (foundTypes.Length > 0)
            {
                return foundTypes[0];
            }

            WfLog.Trace("Failed to retrive workflow assembly type for workflow id: {0}.  No types were found in the assembly",
                            workflowId);

            return null;
        }

        /// <summary>
        /// Builds a WorkflowInformation from columns 0 to 2: id, name, and a nullable description
        /// turned into an empty string. The version is always 0 here. Flags are read only when
        /// options are given. The business process view URLs are set only when the flags include
        /// BPJSDebugging.
        /// </summary>
        private WorkflowInformation LoadWorkflowInfoFromReader(DbDataReader reader, OptionsSystem options)
        {
            int workflowId = CommandReader.GetReaderInt32(reader, 0);
            string name = CommandReader.GetReaderString(reader, 1);
            string description = CommandReader.GetReaderStringNull(reader, 2) ?? string.Empty;
            int version = UnknownWorkflowVersionNumber;

            var output = new WorkflowInformation(workflowId, name, description, version);

            if (options != null)
            {
                output.Flags = (int)options.GetWorkflowOption(
                    workflowId, WorkflowServerOptionType.WorkflowFlags, true);
            }

            // The view URL is built with version 0, before callers fill in the latest version.
            output.WorkflowViewUrl = ServerApplication.GetUrlToWorkflow(name, version);
            if (output.HasFlag(WorkflowRegistrationFlags.BPJSDebugging))
            {
                output.BPViewUrl = ServerApplication.GetUrlToBusinessProcess(name, version, false);
                output.FullscreenBPViewUrl = ServerApplication.GetUrlToBusinessProcess(name, version, true);
            }

            return output;
        }

        /// <summary>
        /// Returns a template's XML, read the same way as in GetWorkflowCode. A template without a
        /// code row gives an empty string, whereas GetWorkflowCode returns null.
        /// </summary>
        public string GetWorkflowTemplateCode(int workflowTemplateId)
        {
            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.TemplateWorkflows.BuildGetWorkflowTemplateCodeCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "template_id", workflowTemplateId);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        if (reader.Read())
                        {
                            // One string on PostgreSQL too, as GetWorkflowCode reads it.
                            if (CommandBuilder.UsingOracleDb || reader is Npgsql.NpgsqlDataReader)
                            {
                                using (StringWriter sw = new StringWriter())
                                {
                                    var value = CommandReader.GetReaderString(reader, 0);
                                    sw.Write(value);
                                    sw.Flush();
                                    sw.Close();
                                    return sw.ToString();
                                }
                            }
                            else
                            {
                                var offset = 0;
                                var charsRead = (long)0;
                                var bufferSize = 1000;
                                var charBuffer = new char[bufferSize];

                                using (StringWriter sw = new StringWriter())
                                {
                                    charsRead = reader.GetChars(0, offset, charBuffer, 0, bufferSize);
                                    while (charsRead == bufferSize)
                                    {
                                        sw.Write(charBuffer);
                                        sw.Flush();

                                        offset += bufferSize;

                                        charsRead = reader.GetChars(0, offset, charBuffer, 0, bufferSize);
                                    }

                                    // Only the characters filled by the last read are written.
                                    sw.Write(charBuffer, 0, (int)charsRead);
                                    sw.Flush();

                                    sw.Close();
                                    return sw.ToString();
                                }
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets Version and LastUpdated from the latest-version row. When the workflow has no
        /// versions, both keep their earlier values, so Version stays 0.
        /// </summary>
        private void PopulateLatestWorkflowVersionInfo(WorkflowInformation workflow)
        {
            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetLastestVersionInfoCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_id", workflow.WorkflowId);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        if (reader.Read())
                        {
                            workflow.Version = CommandReader.GetReaderInt32(reader, 0);
                            workflow.LastUpdated = CommandReader.GetReaderDateTime(reader, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines the latest version number of the supplied workflow id from the database
        /// </summary>
        /// <param name="workflowId">the id of the workflow we are interested in</param>
        /// <param name="isSystemCall">If true, this method was called from the runtime and not a
        /// client request.  This lets us bypass authorization checks.</param>
        /// <returns>the version number if it is found, 0 otherwise</returns>
        public int GetLatestWorkflowVersionNumber(int workflowId, bool isSystemCall)
        {
            WfLog.TraceDatabase("Retrieving latest version of workflow id:  {0}", workflowId);

            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetLatestWorkflowVersionNumberCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);

                    // A missing result and a NULL value both mean there is no version, giving 0.
                    // Convert.ToInt32 accepts whatever numeric type the provider returns.
                    var output = CommandExecutor.ExecuteScalar(cmd, isSystemCall);
                    if (output is DBNull || output == null)
                    {
                        return 0;
                    }

                    return Convert.ToInt32(output);
                }
            }
        }

        /// <summary>
        /// Walks a composite activity tree and sets each child's Parent to the composite that holds
        /// it, recursing into composite children. In Sequence &gt; If &gt; Code, the If gets
        /// Sequence and the Code gets If. A non-composite proxy is left unchanged.
        /// </summary>
        private void InitializeActivity(IActivityProxyEx proxy)
        {
            if (proxy is ICompositeActivityProxyEx)
            {
                foreach (IActivityProxyEx child in ((ICompositeActivityProxyEx)proxy).Children)
                {
                    child.Parent = (ICompositeActivityProxyEx)proxy;
                    if (child is ICompositeActivityProxyEx)
                    {
                        this.InitializeActivity(child);
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the list of all names of worklfows that have run on this server node
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> RetrievePastWorkflowNames(bool useReportingTable)
        {
            // The HashSet drops names that appear on several rows, so each name is returned once,
            // in no particular order.
            HashSet<string> workflowNames = new HashSet<string>();

            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.Tracking.BuildGetWorkflowNamesCommand(cmd);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        while (reader.Read())
                        {
                            workflowNames.Add(CommandReader.GetReaderString(reader, 0));
                        }
                    }
                }
            }

            return workflowNames;
        }

        /// <summary>
        /// Gets a list of the version numbers and last update dates for the specified
        /// workflow id.
        /// </summary>
        /// <param name="workflowId">the id of the workflow we are intereseted in.</param>
        /// <returns>a list of version numbers, ordered descending by version number.  Can
        /// be the empty list.</returns>
        public List<WorkflowInformation> GetWorkflowVersions(int workflowId)
        {
            // Builds one entry per stored version. Name, description and flags are copied from the
            // workflow's summary, and each entry adds that version's number, update time and
            // whether it has running instances. Each row costs one more query on the search
            // connection.
            WfLog.TraceDatabase("Retrieving all version numbers of workflow id:  {0}", workflowId);

            // Loaded first on its own connection; the versions query runs separately afterwards.
            WorkflowInformation summary = this.GetWorkflowInformation(workflowId);

            List<WorkflowInformation> versions = new List<WorkflowInformation>();
            using (DbConnection conn = this.CreateSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetWorkflowVersionsCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(cmd, false))
                    {
                        while (reader.Read())
                        {
                            int version = CommandReader.GetReaderInt32(reader, 0);
                            DateTime lastUpdated = CommandReader.GetReaderDateTime(reader, 1);
                            var data = new WorkflowInformation();
                            data.Name = summary.Name;
                            data.Description = summary.Description;
                            data.Flags = summary.Flags;
                            data.Version = version;
                            data.WorkflowId = workflowId;
                            data.HasActiveInstances = this.HasRunningInstances(workflowId, version);
                            data.LastUpdated = lastUpdated;
                            versions.Add(data);
                        }
                    }
                }
            }

            return versions;
        }

        /// <summary>
        /// True when the count of running instances of this workflow version is above zero. A
        /// missing or NULL count gives false.
        /// </summary>
        public bool HasRunningInstances(int workflowId, int version)
        {
            // Uses the search connection, not the main connection used by the rest of this class.
            using (DbConnection conn = this.CreateSearchSqlConnection())
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    CommandBuilder.PublishedWorkflows.BuildGetCountRunningInstancesCommand(cmd);

                    CommandBuilder.AddParameterValue(cmd, "workflow_id", workflowId);
                    CommandBuilder.AddParameterValue(cmd, "version", version);
                    object output = CommandExecutor.ExecuteScalar(cmd, false);
                    if (output is DBNull || output == null)
                    {
                        return false;
                    }
                    return Convert.ToInt32(output) > 0;
                }
            }
        }
        #endregion
    }
}
