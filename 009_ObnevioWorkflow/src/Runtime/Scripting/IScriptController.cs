/*
 * Contract for script tasks built from their options and executor context: it creates the entry
 * point and argument array, maps raised exceptions to a returned array, and cleans up the
 * arguments.
 */
namespace Obnevio.Workflow.Runtime.Scripting
{
    using System;

    using Obnevio.Workflow.Runtime;
    using Obnevio.Workflow.Runtime.Systems.Tasks;

    public interface IScriptController
    {
        ScriptEntryPointDefinition CreateEntryPointDefinition(ScriptTaskOptions options, TaskExecutorContext status);

        object[] CreateScriptArguments(ScriptTaskOptions options, TaskExecutorContext status);

        Exception[] ProcessScriptExceptions(ScriptTaskOptions options, TaskExecutorContext status, Exception[] errors);

        void CleanupScriptArguments(object[] args);
    }
}
