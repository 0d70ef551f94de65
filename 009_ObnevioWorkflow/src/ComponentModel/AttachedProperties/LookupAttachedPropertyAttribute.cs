using System;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>Marks an attached property whose value the designer picks in a dialog: the dialog's type name and caption.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LookupAttachedPropertyAttribute : Attribute
    {
        public LookupAttachedPropertyAttribute(string dialogPath, string caption)
        {
            DialogPath = dialogPath;
            Caption = caption;
        }

        public string DialogPath { get; private set; }

        public string Caption { get; private set; }
    }

    /// <summary>Designer dialogs named by <see cref="LookupAttachedPropertyAttribute"/>.</summary>
    public static class WorkflowDesignerStrings
    {
        public const string SelectConnectionProfileDialogPath = "Obnevio.Workflow.UI.ChooseConnectionProfileDialog";
        public const string SelectConnectionProfileDialogCaption = "Select Connection Profile";
    }
}
