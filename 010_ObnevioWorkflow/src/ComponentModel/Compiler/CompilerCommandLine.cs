/*
 * Holds the arguments of the workflow compiler. ToString writes every non-null property as a
 * /key:"value" argument in a fixed order, separated by spaces. Parse builds a new instance from
 * such arguments by key, regardless of case. Pairs is the single list of keys and properties that
 * ToString walks, and Parse looks up the same key names.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Obnevio.Workflow.ComponentModel.Compiler
{
    /// <summary>
    /// The command line of the workflow compiler (Obnevio.Workflow.Compiler.exe): the designer source
    /// to compile, the file the compile result is written to, the reference lists and the assembly's
    /// identity. Written as /name:"value" pairs; Parse reads them back.
    /// </summary>
    public class CompilerCommandLine
    {
        public string WfxFile { get; set; }
        public string OutputFile { get; set; }
        public string ReferenceFile { get; set; }
        public string ScriptReferencesFile { get; set; }
        /// <summary>The version of the workflow's assembly (1.0.version.0).</summary>
        public string Version { get; set; }
        public string WorkflowId { get; set; }
        public string ServerId { get; set; }
        public string WorkflowWebServicesUrl { get; set; }
        public string CultureInfo { get; set; }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in this.Pairs())
            {
                // Unset properties are left out, while an empty string is still written as
                // /key:"".
                if (pair.Value == null)
                    continue;
                if (text.Length > 0)
                    text.Append(' ');
                // WfxFile "a.wfx" and OutputFile "b.xml" give /wfx:"a.wfx" /out:"b.xml". The value
                // is written as it stands, without escaping.
                text.Append('/').Append(pair.Key).Append(":\"").Append(pair.Value).Append('"');
            }
            return text.ToString();
        }

        /// <summary>Reads the arguments that ToString wrote (the quotes already taken off by the shell).</summary>
        public static CompilerCommandLine Parse(string[] args)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                // Splits at the first colon, so the value may itself hold colons: "/out:C:\b.xml"
                // gives key "out" and value "C:\b.xml".
                int colon = arg.IndexOf(':');
                // Needs a leading "/" and a name of at least one character before the colon. Other
                // arguments are ignored, and a key given twice keeps its last value.
                if (arg.StartsWith("/") && colon > 1)
                    values[arg.Substring(1, colon - 1)] = arg.Substring(colon + 1).Trim('"');
            }
            // A missing key reads as null, the same as a property ToString left out.
            Func<string, string> get = name => values.TryGetValue(name, out string value) ? value : null;
            return new CompilerCommandLine
            {
                WfxFile = get("wfx"), OutputFile = get("out"), ReferenceFile = get("references"), ScriptReferencesFile = get("scriptreferences"),
                Version = get("version"), WorkflowId = get("id"), ServerId = get("server"), WorkflowWebServicesUrl = get("url"), CultureInfo = get("culture")
            };
        }

        /// <summary>
        /// Adding a property means adding its pair here and its key to Parse, or it will not
        /// survive the round trip.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> Pairs()
        {
            yield return new KeyValuePair<string, string>("wfx", WfxFile);
            yield return new KeyValuePair<string, string>("out", OutputFile);
            yield return new KeyValuePair<string, string>("references", ReferenceFile);
            yield return new KeyValuePair<string, string>("scriptreferences", ScriptReferencesFile);
            yield return new KeyValuePair<string, string>("version", Version);
            yield return new KeyValuePair<string, string>("id", WorkflowId);
            yield return new KeyValuePair<string, string>("server", ServerId);
            yield return new KeyValuePair<string, string>("url", WorkflowWebServicesUrl);
            yield return new KeyValuePair<string, string>("culture", CultureInfo);
        }
    }
}
