using System;
using Obnevio.Project.Script.ComponentModel.Dom;

namespace Obnevio.Project.Script
{
    /// <summary>A parameter a script's entry point takes.</summary>
    public class ScriptParameter
    {
        public ScriptParameter(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }
    }

    /// <summary>A method of a script type that a test run can call.</summary>
    public class ScriptEntryPoint
    {
        public ScriptEntryPoint(string typeName, string methodName, bool isStatic, string documentPath, string projectName, Type returnType, ScriptParameter[] parameters)
        {
            TypeName = typeName;
            MethodName = methodName;
            IsStatic = isStatic;
            DocumentPath = documentPath;
            ProjectName = projectName;
            ReturnType = returnType;
            Parameters = parameters;
        }

        public string TypeName { get; private set; }

        public string MethodName { get; private set; }

        public bool IsStatic { get; private set; }

        public string DocumentPath { get; private set; }

        public string ProjectName { get; private set; }

        public Type ReturnType { get; private set; }

        public ScriptParameter[] Parameters { get; private set; }
    }

    /// <summary>
    /// What the script studio asks of the activity whose scripts it tests: which methods are entry points,
    /// the values they are called with, and what to do before and after a run.
    /// </summary>
    public interface IWFScriptRunner : IDisposable
    {
        /// <summary>The return type an entry point must have; null for none.</summary>
        Type ScriptMethodReturnType { get; }

        ScriptParameter[] ScriptMethodParameters { get; }

        TimeSpan Timeout { get; }

        ScriptEntryPoint[] FilterType(IScriptDocument document, IScriptType scriptType);

        bool BeforeScriptRuns();

        object[] GetParameterTestValues(ScriptEntryPoint entryPoint);

        void NotifyScriptRan();
    }
}
