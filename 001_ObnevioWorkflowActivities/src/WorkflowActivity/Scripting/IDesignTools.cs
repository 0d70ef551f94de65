/*
 * Design-time helper contract: a DesignMode flag, exception logging, message, error and warning
 * display methods (the latter two return bool), and two Watch overloads.
 */
using System;

namespace WorkflowActivity.Scripting
{
    public interface IDesignTools
    {
        bool DesignMode { get; }
        void LogException(Exception error);
        void MessageBox(string message);
        bool ShowError(string error, string caption);
        bool ShowWarning(string warning, string caption);
        void Watch(string name, object value);
        void Watch(string name, object value, Type valueType, string key);
    }
}
