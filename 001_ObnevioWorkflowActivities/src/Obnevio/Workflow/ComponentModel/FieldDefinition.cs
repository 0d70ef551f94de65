using System;
using System.Linq;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A template field as the field activities and their dialogs use it: its name and type,
    /// whether it holds several values, and what the repository allows as its value (default,
    /// size, pattern, list items).
    /// </summary>
    [Serializable]
    public class FieldDefinition
    {
        public FieldDefinition(string name)
        {
            this.Name = name;
            this.ListValues = new string[0];
        }

        public FieldDefinition(LFTemplateField field)
            : this(field.Name)
        {
            this.Load(field, true);
        }

        /// <summary>
        /// Takes the definition from the repository's field; loaded tells whether it now counts as
        /// loaded (IsLoaded). A load error of before is cleared.
        /// </summary>
        public void Load(LFTemplateField field, bool loaded)
        {
            this.FieldType = field.GetFieldType();
            this.IsMultivalued = field.MultiValued;
            this.DefaultValue = field.Default;
            this.FieldSize = field.Size;
            this.RegEx = field.Regex;
            this.RegexError = field.RegexError;
            this.ListValues = Enumerable.Range(0, field.Count).Select(i => field[i]).ToArray();
            this.IsLoaded = loaded;
            this.Error = null;
        }

        /// <summary>Whether the definition has been read from the repository (not only named, as stored values are).</summary>
        public bool IsLoaded { get; private set; }

        /// <summary>Why the definition could not be read from the repository.</summary>
        public string Error { get; set; }

        /// <summary>Has the definition read again from the repository the next time it is shown (a list's items may have changed).</summary>
        public void RequestRefresh()
        {
            this.IsLoaded = false;
        }

        /// <summary>Whether the repository's field no longer has the type or multi-value setting that the stored value was made for.</summary>
        public bool HasChanged(LFTemplateField field)
        {
            return field.GetFieldType() != this.FieldType || field.MultiValued != this.IsMultivalued;
        }

        public string Name { get; set; }

        public FieldType FieldType { get; set; }

        public bool IsMultivalued { get; set; }

        public object DefaultValue { get; set; }

        public int FieldSize { get; set; }

        public string RegEx { get; set; }

        public string RegexError { get; set; }

        /// <summary>
        /// The text that an empty value of this field shows in a masked box; a value equal to it
        /// counts as empty. Loading sets none: TokenTextBox.GenerateMask shows a date/time mask as
        /// the caption of the empty box, not as its text.
        /// </summary>
        public string DefaultMask { get; set; }

        /// <summary>The items of a list field.</summary>
        public string[] ListValues { get; private set; }

        public FieldDefinition Clone()
        {
            return (FieldDefinition)this.MemberwiseClone();
        }
    }
}
