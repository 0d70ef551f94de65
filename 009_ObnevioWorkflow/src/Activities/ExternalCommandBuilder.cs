/*
 * Builds and parses flat key/value command lines. CreateCommand writes each pair as a key followed
 * by its quoted value. The constructor reads an argument array back into a dictionary, which
 * GetArg then queries.
 */
using System.Collections.Generic;
using System.Text;

namespace Obnevio.Workflow.Activities
{
    public class ExternalCommandBuilder
    {
        Dictionary<string, string> argPairs;

        public ExternalCommandBuilder(string[] args)
        {
            argPairs = ParseCommand(args);
        }

        public string GetArg(string argKey)
        {
            string result = string.Empty;
            // TryGetValue sets result to null for a missing key, so an unknown key yields null,
            // not the empty string.
            argPairs.TryGetValue(argKey, out result);
            return result;
        }

        public static string CreateCommand(params string[] args)
        {
            StringBuilder commandLine = new StringBuilder();

            if (args == null || args.Length == 0)
                return commandLine.ToString();

            // Arguments are taken two at a time and a trailing unpaired one is dropped, e.g. five
            // arguments give two pairs.
            for (int i = 0; i < args.Length - 1; i += 2)
            {
                commandLine.AppendFormat("{0} \"{1}\" ", args[i], args[i + 1]);
            }

            return commandLine.ToString();
        }

        private static Dictionary<string, string> ParseCommand(string[] args)
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            if (args == null || args.Length == 0)
                return retVal;

            for (int i = 0; i < args.Length - 1; i += 2)
            {
                // Add throws on a repeated key, so duplicate keys make the constructor fail.
                retVal.Add(args[i], args[i + 1]);
            }

            return retVal;
        }
    }
    public class ExternalCommandKey
    {
        public const string Processor = "processor";
        public const string OptionFile = "option";
        public const string ReturnFile = "return";
        public const string ErrorFile = "error";
        public const string EnvOptFile = "envopt";
        public const string TraceFile = "trace";
    }
}
