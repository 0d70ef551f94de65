// The remote shell command of the admin console (KnownOperation.ExecuteShellCommand; no file of the first commit holds
// it), written from its factory and its sibling KillProcessOperation: the command in the "Value" parameter runs through
// this machine's shell under the server's account, as one of the server's external processes; the answer is its exit
// code and its output (standard output, then standard error).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations
{
    internal sealed class ShellOperation : WcfOperationBase
    {
        private string command;

        protected override KnownOperation Operation
        {
            get { return KnownOperation.ExecuteShellCommand; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            string value = context.Parameters.GetParameter<string>("Value");
            if (string.IsNullOrEmpty(value))
            {
                throw WER.NewArgumentNullException("Value");
            }

            PermissionChecker.CheckPermission(WorkflowServerActionTypes.Server);

            this.command = value;

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // The shell reads the command from its input, so that no quoting stands between them (cmd takes the rest of its line).
            bool unix = Environment.OSVersion.Platform == PlatformID.Unix;
            ProcessStartInfo start = new ProcessStartInfo(unix ? "/bin/sh" : Environment.GetEnvironmentVariable("ComSpec"), unix ? string.Empty : "/c " + this.command)
            {
                CreateNoWindow = true,
                RedirectStandardInput = unix,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            try
            {
                // Started as the server's external processes are (listed with them, and ended by KillProcess); not
                // disposed, as that list asks it whether it has exited.
                Process process = WorkflowProcess.Start(start, "Shell command: " + this.command);
                if (unix)
                {
                    process.StandardInput.Write(this.command);
                    process.StandardInput.Close();
                }
                Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return WcfOperationResult.Create(new KeyValuePair<int, string>(process.ExitCode, output + error.Result));
            }
            catch (Exception e)
            {
                return new WcfOperationResult() { Error = e };
            }
        }
    }
}
