/*
 * Runs an interactive command loop on the running server's console. Each line is matched
 * case-insensitively and dispatched to trace toggles, server option changes, base64 decoding,
 * encryption, bare HTTP POSTs, connection diagnostics, search-catalog commands or a manual
 * workflow launcher. The launcher (DebugWorkflows) loads a saved parameter set from an XML
 * settings file into static "last used" fields, then prompts to keep or replace each value. It
 * starts one or more workflow instances with the combined parameters and can write them back. The
 * static fields live for the whole process, so values entered in one "run" become the defaults for
 * the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using static Obnevio.Workflow.CommonWorkflowSR;
using Obnevio.Workflow.Migration;
using Obnevio.Workflow.Operations;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Console front end for the server; its only public entry point blocks in
    /// ProcessConsoleCommands until the user exits.
    /// </summary>
    public class ConsoleModeProcessor
    {
        /// <summary>
        /// Number of instances "run" starts. It is only replaced by a parsed number above zero, so
        /// it is always at least 1 and carries over between runs.
        /// </summary>
        private static int numberOfExecutions = 1;

        /// <summary>
        /// Shared between runs: SetLastUsed fills these from the settings file, and DebugWorkflows
        /// overwrites them from prompts and the repository lookup before copying them back into the
        /// parameters.
        /// </summary>
        private static string lastWorkflowName;
        /// <summary>
        /// Zero means no entry is known yet, which makes DebugWorkflows skip the "use last entry"
        /// question and go straight to the entry prompts.
        /// </summary>
        private static int lastEntryId;
        private static string lastEntryPath;
        private static string lastEntryServer;
        private static string lastEntryRepository;
        private static string lastEntryUserName;
        /// <summary>
        /// Held only in memory: it is never put into the parameters dictionary, so SaveParameters
        /// does not write it to the settings file.
        /// </summary>
        private static string lastEntryPassword;
        private static string lastEntryGuid;
        private static string lastUserSID;
        /// <summary>
        /// Root element of the settings file; LoadParameters also uses this name as the end marker
        /// of its read loop.
        /// </summary>
        private const string parametersXMLElement = "Parameters";

        /// <summary>
        /// Process Console commands for the running state of the service
        /// </summary>
        public void ProcessConsoleCommands()
        {
            // The console's user is the account that runs the server.
            System.Threading.Thread.CurrentPrincipal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
            bool exit = false;
            do
            {
                Console.WriteLine("Hit <Enter> to exit...");
                string cmd = Console.ReadLine();

                // A bare Enter or "exit" ends the loop; a null from ReadLine, as at end of input,
                // also counts as empty and exits.
                if (string.IsNullOrEmpty(cmd) || string.Equals("exit", cmd, StringComparison.OrdinalIgnoreCase))
                {
                    exit = true;
                }
                else
                {
                    // debug commands:
                    if (string.Equals(cmd, "verbose", StringComparison.OrdinalIgnoreCase))
                    {
                        // toggle the VerboseTrace setting
                        WfLog.ConsoleTraceVerbose = !WfLog.ConsoleTraceVerbose;
                        // if verbose mode was enabled then enable trace mode too:
                        if (WfLog.ConsoleTraceVerbose)
                        {
                            WfLog.ConsoleTrace = true;
                        }
                    }
                    else if (cmd.StartsWith("decode", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // Only the form "decode base64 <text>" with single spaces is handled:
                            // splitting on each space must give exactly three parts, and any other
                            // shape is silently ignored.
                            string[] parts = cmd.Split(new char[] { ' ' });
                            if (parts.Length == 3 && string.Equals(parts[1], "base64", StringComparison.OrdinalIgnoreCase))
                            {
                                // Invalid base64 throws FormatException, which the catch prints in
                                // full with its stack trace; bytes that are not valid UTF-8 are
                                // replaced by Encoding.UTF8 rather than failing.
                                byte[] buffer = System.Convert.FromBase64String(parts[2]);
                                Console.WriteLine(Encoding.UTF8.GetString(buffer));
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }
                    else if (string.Equals(cmd, "trace", StringComparison.OrdinalIgnoreCase))
                    {
                        // toggle the ConsoleTrace setting
                        WfLog.ConsoleTrace = !WfLog.ConsoleTrace;
                    }
                    else if (string.Equals(cmd, "encrypt", StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Enter value: ");
                        string content2Decrypt = Console.ReadLine();
                        // The screen is cleared after the value is read, so the typed text is gone
                        // before the Cipher of the SecureString built from it is printed.
                        Console.Clear();
                        Console.WriteLine(new SecureString(content2Decrypt).Cipher);
                    }
                    else if (string.Equals(cmd, "setoption", StringComparison.OrdinalIgnoreCase))
                    {
                        // This exact-match branch must stay before the StartsWith("setoption")
                        // branch below, which would also match the bare word and then ignore it
                        // for having fewer than three tokens.
                        Console.Clear();
                        Console.Write("Enter option name: ");
                        string name = Console.ReadLine().Trim();
                        Console.Write("Enter option value: ");
                        string value = Console.ReadLine().Trim();
                        SetOptionValue(name, value);
                    }
                    else if (cmd.StartsWith("setoption", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] tokens = cmd.Split(new char[] { ' ' });
                        if (tokens.Length > 2)
                        {
                            // Everything after the name is rejoined with single spaces, so
                            // "setoption Foo a b" sets Foo to "a b", while "setoption Foo" alone
                            // has two tokens and does nothing.
                            string name = tokens[1];
                            string value = string.Join(" ", tokens, 2, tokens.Length - 2);
                            SetOptionValue(name, value);
                        }

                    }
                    else if (cmd.StartsWith("Post ", StringComparison.OrdinalIgnoreCase))
                    {
                        // Substring(5) removes the "Post " prefix, and what is left is used as the
                        // request URL. A malformed URL is reported like a failed request.
                        try
                        {
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(cmd.Substring(5).Trim());
                            request.Method = "POST";
                            // The request has no body, so the length is set to zero and no request
                            // stream is written before GetResponse.
                            request.ContentLength = 0;
                            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                            {
                                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                                {
                                    Console.WriteLine(reader.ReadToEnd());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the message is printed; HTTP error statuses arrive here too, as
                            // GetResponse raises them as WebException.
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else if (string.Equals(cmd, "quiet", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(cmd, "q", StringComparison.OrdinalIgnoreCase))
                    {
                        // "quiet" turns off both trace output and console logging, while "log"
                        // below restores console logging only and leaves trace off.
                        WfLog.ConsoleTrace = false;
                        WfLog.ConsoleMode = false;
                    }
                    else if (string.Equals(cmd, "log", StringComparison.OrdinalIgnoreCase))
                    {
                        WfLog.ConsoleMode = true;
                    }
                    else if (!ProcessDebugCommands(cmd))
                    {
                        // ProcessDebugCommands returns false for every input, so this block is
                        // reached for any command not matched above, including "scgc" after its
                        // own handling.
                        if (string.Equals(cmd, "gcollect", StringComparison.OrdinalIgnoreCase))
                        {
                            // Forces a collection of generations 0 through 2.
                            GC.Collect(2);
                        }
                        else if (string.Equals(cmd, "cct", StringComparison.OrdinalIgnoreCase))
                        {
                            // Toggles stack-trace collection and prints the new state; "dump cct"
                            // prints the diagnostic report gathered while it is on.
                            ConnectionManager.CollectStackTraces = !ConnectionManager.CollectStackTraces;
                            Console.WriteLine("Collecting Connection Traces: {0}", ConnectionManager.CollectStackTraces);
                        }
                        else if (string.Equals(cmd, "dump cct", StringComparison.OrdinalIgnoreCase))
                        {
                            Console.WriteLine(ConnectionManager.DumpDiagnosticReport());
                        }
                        else if (cmd.StartsWith("fse", StringComparison.OrdinalIgnoreCase))
                        {
                            // The three-letter prefix is removed, so "fse index 12" passes "index
                            // 12"; any command starting with those letters lands here, and unknown
                            // subcommands do nothing.
                            ProcessFSE(cmd.Substring(3).Trim());
                        }
                        else if (string.Equals(cmd, "run", StringComparison.OrdinalIgnoreCase))
                        {
                            DebugWorkflows();
                        }
                    }
                }
            } while (!exit);
        }

        /// <summary>
        /// Parses the name as a WorkflowServerOptionType, ignoring case; unknown names are dropped
        /// without a message, and numeric text also parses, as Enum.TryParse accepts it. When the
        /// member carries a WorkflowServerOptionAttribute, that attribute converts the text;
        /// otherwise the raw string is stored. The old value is read first so the change can be
        /// reported, and any conversion or set failure is printed in full.
        /// </summary>
        private static void SetOptionValue(string optionName, string optionValue)
        {
            try
            {
                WorkflowServerOptionType option;
                if (Enum.TryParse(optionName, true, out option))
                {
                    object value = optionValue;
                    var equivalency = AttributeHelper.GetEnumValueAttribute<WorkflowServerOptionAttribute>(option);
                    if (equivalency != null)
                    {
                        value = equivalency.ConvertFromString(optionValue);
                    }
                    object oldValue = ServerApplication.GetOptions().GetServerOption(option);
                    ServerApplication.GetOptions().SetServerOption(option, value);
                    Console.WriteLine("Set option '{0}' from '{1}' to '{2}'", option, oldValue, value);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Handles "index", "create" and "search" on the IFSESystem. "index" is matched ignoring
        /// case, but "create" and "search" use the default StartsWith, which is case- and
        /// culture-sensitive.
        /// </summary>
        private void ProcessFSE(string command)
        {
            try
            {
                var fseSystem = ServerApplication.GetSystemInterface<IFSESystem>();

                if (command.StartsWith("index", StringComparison.OrdinalIgnoreCase))
                {
                    string term = command.Substring("index".Length).Trim();
                    // "index" alone indexes every workflow, a number indexes that one workflow id,
                    // and any other text does nothing.
                    if (string.IsNullOrWhiteSpace(term))
                    {
                        fseSystem.IndexAllWorkflows();
                    }
                    else
                    {
                        int id = 0;
                        if (int.TryParse(term, out id))
                        {
                            fseSystem.IndexWorkflow(id);
                        }
                    }
                }
                else if (command.StartsWith("create"))
                {
                    string term = command.Substring("create".Length).Trim();
                    if (string.IsNullOrWhiteSpace(term))
                    {
                        // Without a name, the catalog is named after the machine.
                        fseSystem.CreateCatalog(System.Environment.MachineName);
                    }
                    else
                    {
                        fseSystem.CreateCatalog(term);
                    }
                }
                else if (command.StartsWith("search"))
                {
                    string term = command.Substring("search".Length).Trim();
                    Console.Clear();
                    Console.WriteLine("Searching...");
                    // The stopwatch times only SearchDefinitions, and the elapsed time is printed
                    // with the result count before each Id and Name.
                    var s = new System.Diagnostics.Stopwatch();
                    s.Start();
                    var result = fseSystem.SearchDefinitions(term);
                    Console.WriteLine("Found {0} results in {1}.", result.Count, CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(s.Elapsed, 2, true));
                    foreach (var item in result)
                    {
                        Console.WriteLine("{0} {1}", item.Id, item.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Copies each known key found in the loaded dictionary into its static field and leaves
        /// fields for absent keys unchanged; a null dictionary changes nothing. The casts expect
        /// string values, plus an int for LfEntryId; another type throws InvalidCastException,
        /// which DebugWorkflows catches and prints, ending that run.
        /// </summary>
        private void SetLastUsed(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                if (parameters.ContainsKey("LfUser"))
                {
                    lastEntryUserName = (string)parameters["LfUser"];
                }
                if (parameters.ContainsKey("LfUserSID"))
                {
                    lastUserSID = (string)parameters["LfUserSID"];
                }
                if (parameters.ContainsKey("LfEntryPath"))
                {
                    lastEntryPath = (string)parameters["LfEntryPath"];
                }
                if (parameters.ContainsKey("LfEntryId"))
                {
                    lastEntryId = (int)parameters["LfEntryId"];
                }
                if (parameters.ContainsKey("LfEntryGuid"))
                {
                    lastEntryGuid = (string)parameters["LfEntryGuid"];
                }
                if (parameters.ContainsKey("LfServer"))
                {
                    lastEntryServer = (string)parameters["LfServer"];
                }
                if (parameters.ContainsKey("LfRepository"))
                {
                    lastEntryRepository = (string)parameters["LfRepository"];
                }
                if (parameters.ContainsKey("FenteNor"))
                {
                    lastWorkflowName = (string)parameters["FenteNor"];
                }
            }
        }

        /// <summary>
        /// Asks for a workflow name and a starting entry, offering the last used values as
        /// defaults. It resolves the entry through a repository connection when new details are
        /// given and starts the chosen number of instances. Any exception ends the run with its
        /// message printed, and nothing after the failing step happens.
        /// </summary>
        private void DebugWorkflows()
        {
            try
            {
                // The file is reloaded on every run, so its values replace in-memory values typed
                // in an earlier unsaved run for every key it contains.
                Dictionary<string, object> parameters = LoadParameters();
                SetLastUsed(parameters);
                bool saveParameters = false;
                bool doLogin = false;

                Console.Clear();
                string workflowName = lastWorkflowName;
                if (string.IsNullOrEmpty(lastWorkflowName))
                {
                    Console.WriteLine("Please enter the workflow name to run: ");
                }
                else
                {
                    Console.WriteLine(string.Format("Please enter the workflow name to run or hit enter to use workflow {0}: ", lastWorkflowName));
                }

                string input = Console.ReadLine();
                // A typed name marks the inputs as new, which later brings up the save prompt;
                // Enter keeps the last name.
                if (!string.IsNullOrWhiteSpace(input))
                {
                    workflowName = input;
                    doLogin = true;
                }

                // Lookup and permission check can both throw, ending the run before any prompt
                // about entries; the name is remembered only after both pass.
                int workflowId = ServerApplication.Instance.GetWorkflowId(workflowName);

                PermissionChecker.CheckPermissionToEditWorkflow(workflowId);
                lastWorkflowName = workflowName;

                bool askForEntry = true;
                // With a known entry, only an answer starting with "n" or "f" (such as "no" or
                // "false") asks for a new one; any other answer, including empty or null, reuses
                // it.
                if (lastEntryId > 0)
                {
                    askForEntry = false;
                    Console.WriteLine("Last Entry: {0}", lastEntryPath);
                    Console.WriteLine("Would you like to use the last entry entered (y/n)? ");
                    string answer = Console.ReadLine();

                    askForEntry = answer != null &&
                        (answer.StartsWith("n", StringComparison.OrdinalIgnoreCase) ||
                        answer.StartsWith("f", StringComparison.OrdinalIgnoreCase));
                }

                if (askForEntry)
                {
                    doLogin = true;
                    Console.WriteLine("Answer the prompts to look up the starting entry. Hit enter to use the existing value (if any)");
                    // Each prompt shows the current value, and a blank answer keeps it.
                    Console.WriteLine("Enter Obnevio Server ({0}): ", lastEntryServer);
                    input = Console.ReadLine();
                    if (!string.IsNullOrWhiteSpace(input))
                    {
                        lastEntryServer = input;
                    }

                    Console.WriteLine("Enter Obnevio Repository ({0}): ", lastEntryRepository);
                    input = Console.ReadLine();
                    if (!string.IsNullOrWhiteSpace(input))
                    {
                        lastEntryRepository = input;
                    }

                    Console.WriteLine("Enter user login ({0}): ", lastEntryUserName);
                    input = Console.ReadLine();
                    if (!string.IsNullOrWhiteSpace(input))
                    {
                        lastEntryUserName = input;
                    }

                    // The stored password is not displayed; a blank answer keeps the one held from
                    // earlier in this process.
                    Console.WriteLine("Enter Password: ", lastEntryPassword);
                    input = Console.ReadLine();
                    if (!string.IsNullOrWhiteSpace(input))
                    {
                        lastEntryPassword = input;
                    }

                    // Text that does not parse as an int keeps the previous entry id.
                    Console.WriteLine("Enter Obnevio Entry Id ({0}): ", lastEntryId);
                    input = Console.ReadLine();
                    int tmpEntryId;
                    if (!string.IsNullOrWhiteSpace(input) && int.TryParse(input, out tmpEntryId))
                    {
                        lastEntryId = tmpEntryId;
                    }

                    // Resolves the entry with the entered details. The path and GUID from the
                    // repository, and the user name and SID reported by the connection, replace
                    // the held values. A failed connection or lookup throws and ends the run.
                    using (var connection = LFConnection.OpenConnection(new ConnectionProfile(string.Empty, lastEntryServer, lastEntryRepository, lastEntryUserName, lastEntryPassword).ToConnectionInfo()))
                    {
                        var entry = connection.Repository.GetEntryById(lastEntryId);
                        lastEntryPath = entry.FullPath;
                        lastEntryGuid = entry.EntryGUID;
                        lastEntryUserName = connection.UserName;
                        lastUserSID = connection.UserSID;
                    }
                }

                if (doLogin)
                {
                    // Shown only when something new was typed; "yes" or "y" in any case saves, and
                    // any other answer continues without saving.
                    Console.WriteLine("Type 'yes' to save the inputs for later use and continue, or hit enter to not save the data and continue.", lastEntryId);
                    input = Console.ReadLine();
                    if (!string.IsNullOrWhiteSpace(input))
                    {
                        if (string.Compare(input, "Yes", true) == 0 || string.Compare(input, "Y", true) == 0)
                        {
                            saveParameters = true;
                        }
                    }
                }

                Console.WriteLine("How many instances would you like to start (Hit enter to use the value '{0}'? ", numberOfExecutions);
                input = Console.ReadLine();

                int number;
                // Non-numeric, zero or negative input keeps the previous count.
                if (!string.IsNullOrWhiteSpace(input) && int.TryParse(input, out number) && number > 0)
                {
                    numberOfExecutions = number;
                }

                // LoadParameters returns null when the file is missing, unreadable or has an empty
                // root.
                if (parameters == null)
                {
                    parameters = new Dictionary<string, object>();
                }

                // These keys are overwritten with the current values; any other keys loaded from
                // the file stay in the dictionary and are passed to the workflow as well.
                parameters["LfUser"] = lastEntryUserName;
                parameters["LfUserSID"] = lastUserSID;
                parameters["LfEntryPath"] = lastEntryPath;
                parameters["LfEntryId"] = lastEntryId;
                parameters["LfEntryGuid"] = lastEntryGuid;
                parameters["LfServer"] = lastEntryServer;
                parameters["LfRepository"] = lastEntryRepository;
                parameters["FenteNor"] = lastWorkflowName;

                // Both branches start instances the same way, and every instance is created from
                // the same dictionary object.
                if (numberOfExecutions == 1)
                {
                    System.Workflow.Runtime.WorkflowInstance workflowInstance = WorkflowManager.StartWorkflowInstance(new WorkflowCreationDetails(workflowId, "Manual Rule", parameters), Guid.Empty);
                    Console.WriteLine("Workflow instance {0} was started.", workflowInstance.InstanceId);
                }
                else
                {
                    for (int i = 0; i < numberOfExecutions; i++)
                    {
                        System.Workflow.Runtime.WorkflowInstance workflowInstance = WorkflowManager.StartWorkflowInstance(new WorkflowCreationDetails(workflowId, "Manual Rule", parameters), Guid.Empty);
                        Console.WriteLine("Workflow instance {0} was started.", workflowInstance.InstanceId);
                    }
                }

                // Saving happens only after all instances start, so a failure while starting means
                // nothing is saved.
                if (saveParameters)
                {
                    SaveParameters(parameters);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Writes each entry as a serialized element named by its key under a Parameters root. It
        /// writes only when the settings file's directory exists, and any failure is swallowed
        /// without a message. Disposing the writer closes the open root element.
        /// </summary>
        private void SaveParameters(Dictionary<string, object> parameters)
        {
            string parametersFile = Files.CreateSettingsFile("ServiceDebugParameters.xml", null, true, false);
            if (Directory.Exists(Path.GetDirectoryName(parametersFile)))
            {
                try
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    settings.Indent = true;
                    // With CheckCharacters off, the writer does not reject characters outside the
                    // XML character range.
                    settings.CheckCharacters = false;

                    using (XmlWriter writer = XmlWriter.Create(parametersFile, settings))
                    {
                        writer.WriteStartElement(parametersXMLElement);

                        foreach (KeyValuePair<string, object> entry in parameters)
                        {
                            ObjectSerializer.Instance.Serialize<object>(entry.Value, writer, entry.Key);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns null when there is no settings file, when the Parameters root is empty or on any
        /// exception. A file without a Parameters element yields an empty dictionary.
        /// </summary>
        private Dictionary<string, object> LoadParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string parametersFilePath = Files.GetSettingsFile("ServiceDebugParameters.xml", null, true);

            if (!string.IsNullOrEmpty(parametersFilePath))
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreComments = true;
                    settings.IgnoreWhitespace = true;
                    settings.CheckCharacters = false;

                    using (XmlReader reader = XmlReader.Create(parametersFilePath, settings))
                    {
                        // The loop moves to the first child, then ends only when the reader's
                        // current name is Parameters, the closing tag, so each Deserialize call
                        // must move the reader past the element it read.
                        if (reader.ReadToFollowing(parametersXMLElement))
                        {
                            if (reader.IsEmptyElement)
                            {
                                reader.Read();
                                return null;
                            }

                            reader.Read();
                            do
                            {
                                string name = reader.Name;
                                object value = ObjectSerializer.Instance.Deserialize<object>(reader, name);
                                // A repeated element name makes Add throw, and the catch then
                                // turns the whole load into null.
                                parameters.Add(name, value);
                            }
                            while (reader.Name != parametersXMLElement);
                        }
                    }

                    return parameters;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

        }

        // debug commands:
        private bool ProcessDebugCommands(string value)
        {
            // Lowercased so the comparison ignores case like the other commands.
            value = value.ToLowerInvariant();
            // Trigger the scripting gc.
            if (value == "scgc")
            {
                TriggerScriptingGC();
            }
            return false;
        }

        /// <summary>
        /// A debug command to trigger the scripting GC.
        /// </summary>
        private void TriggerScriptingGC()
        {
            // The timeout is read in whole seconds; input that is not an integer does nothing. The
            // current UTC time is passed alongside it.
            var scriptingSystem = ServerApplication.GetSystem<ScriptingServicesSystem>();
            Console.WriteLine("Enter timeout value in seconds: ");
            int timeout;
            if (int.TryParse(Console.ReadLine(), out timeout))
            {
                scriptingSystem.ProcessDomainsForCleanup(TimeSpan.FromSeconds(timeout), DateTime.UtcNow);
            }
        }
    }
}
