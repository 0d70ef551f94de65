using System;
using System.Collections.Generic;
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
            this.ListValues = new List<string>();
        }

        public FieldDefinition(LFTemplateField field)
            : this(field.Name)
        {
            this.FieldType = field.GetFieldType();
            this.IsMultivalued = field.MultiValued;
            this.DefaultValue = field.Default;
            this.FieldSize = field.Size;
            this.RegEx = field.Regex;
            this.RegexError = field.RegexError;
            for (int i = 0; i < field.Count; i++)
                this.ListValues.Add(field[i]);
        }

        public string Name { get; set; }

        public FieldType FieldType { get; set; }

        public bool IsMultivalued { get; set; }

        public object DefaultValue { get; set; }

        public int FieldSize { get; set; }

        public string RegEx { get; set; }

        public string RegexError { get; set; }

        /// <summary>The items of a list field.</summary>
        public List<string> ListValues { get; private set; }

        public FieldDefinition Clone()
        {
            FieldDefinition clone = (FieldDefinition)this.MemberwiseClone();
            clone.ListValues = new List<string>(this.ListValues);
            return clone;
        }
    }
}
