using System.Globalization;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// A control whose height follows from the width it is given.
    /// </summary>
    public interface IHeightDependsOnWidth
    {
        int GetHeight(int proposedWidth);
    }

    /// <summary>
    /// Something that can bring a named property into focus for editing.
    /// </summary>
    public interface IPropertySelector
    {
        void SelectProperty(string propertyName);
        void SelectNextProperty();
    }

    /// <summary>
    /// A control that takes part in the Edit menu (undo, clipboard, select all).
    /// </summary>
    public interface ISupportEditMenu
    {
        bool CanUndo();
        bool CanRedo();
        bool CanCut();
        bool CanCopy();
        bool CanPaste();
        bool CanDelete();
        bool CanSelectAll();
        void Undo();
        void Redo();
        void Cut();
        void Copy();
        void Paste();
        void Delete();
        void SelectAll();
    }

    /// <summary>
    /// Marks an object whose names are checked by a name validation service.
    /// </summary>
    public interface INameValidation
    {
    }

    /// <summary>
    /// A display-name attribute that can give its name in a chosen culture.
    /// </summary>
    public interface ILocalizedDisplayName
    {
        string GetDisplayName(CultureInfo cultureInfo);
    }

    /// <summary>
    /// A control that can be switched to read only.
    /// </summary>
    public interface IReadOnly
    {
        bool ReadOnly { get; set; }
    }

    /// <summary>
    /// An object that gives instruction text for its editor.
    /// </summary>
    public interface IHasInstructions
    {
        string Instructions { get; }
    }
}
