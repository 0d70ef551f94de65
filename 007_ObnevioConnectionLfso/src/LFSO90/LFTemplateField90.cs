/*
 * Adapts a 90-library template field to LFTemplateField, covering both its definition and its list
 * of values. Most members forward directly to the backing field. The field type is converted
 * through Enum90 in both directions, and Create also needs the connection's repository object.
 */
using System;
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.LFSO90
{ 
    sealed class LFTemplateField90 : LFTemplateField
    {
        public LFTemplateField90(LFSO90Lib.ILFTemplateField templateField, LFConnection conn)
            : base(templateField, conn)
        {
            
        }

        LFSO90Lib.ILFTemplateField LFSO
        {
            get { return (LFSO90Lib.ILFTemplateField)this.BackingObject; }
        }

        public override int Count
        {
            get
            {
                return this.LFSO.Count;
            }
        }

        /// <summary>
        /// Default is read-only and is returned as an object, typed however the library supplies
        /// it.
        /// </summary>
        public override object Default
        {
            get
            {
                return this.LFSO.Default;
            }
        }

        public override int ID
        {
            get { return this.LFSO.ID; }
        }

        public override bool MultiValued
        {
            get
            {
                return this.LFSO.MultiValued;
            }
            set
            {
                this.LFSO.MultiValued = value;
            }
        }

        public override string Name
        {
            get
            {
                return this.LFSO.Name;
            }
            set
            {
                this.LFSO.Name = value;
            }
        }

        public override string Regex
        {
            get
            {
                return this.LFSO.Regex;
            }
            set
            {
                this.LFSO.Regex = value;
            }
        }

        public override string RegexError
        {
            get
            {
                return this.LFSO.RegexError;
            }
            set
            {
                this.LFSO.RegexError = value;
            }
        }

        public override bool Required
        {
            get
            {
                return this.LFSO.Required;
            }
            set
            {
                this.LFSO.Required = value;
            }
        }

        public override int Size
        {
            get
            {
                return this.LFSO.Size;
            }
            set
            {
                this.LFSO.Size = value;
            }
        }

        /// <summary>
        /// LFFieldType values cross to and from the library's type enum only through Enum90, on
        /// each get and on each set.
        /// </summary>
        public override LFFieldType Type
        {
            get
            {
                return Enum90.ParseFieldType(this.LFSO.Type);
            }
            set
            {
                this.LFSO.Type = Enum90.ToLFSO90(value);
            }
        }

        public override void Append(string newVal)
        {
            this.LFSO.Append(newVal);
        }

        /// <summary>
        /// The string indexer, Count, Append, ClearList and RemoveListItem all work on the same
        /// value list of the backing field. The library calls this list a drop-down list in its
        /// clear and remove calls.
        /// </summary>
        public override string this[int index]
        {
            get
            {
                return this.LFSO[index];
            }
            set
            {
                this.LFSO[index] = value;
            }
        }

        /// <summary>
        /// Checks the given string against the field's regex rule through the library and returns
        /// the library's verdict.
        /// </summary>
        public override bool ValidateRegex(string stringToValidate)
        {
            return this.LFSO.ValidateRegex(stringToValidate);
        }

        public override void Update()
        {
            this.LFSO.Update();
        }

        public override void ClearList()
        {
            this.LFSO.ClearDropDownList();
        }

        public override void RemoveListItem(int index)
        {
            this.LFSO.RemoveDropDownListEntry(index);
        }

        public override void Delete()
        {
            this.LFSO.Delete();
        }

        /// <summary>
        /// The connection's Repository backing object must be a 90-library database, because it is
        /// cast to LFSO90Lib.LFDatabase. The name, the converted field type and autoRename are
        /// passed on unchanged.
        /// </summary>
        public override void Create(string name, LFFieldType fieldType, bool autoRename)
        {
            this.LFSO.Create((LFSO90Lib.LFDatabase) this.Connection.Repository.BackingObject, name, Enum90.ToLFSO90(fieldType), autoRename);
        }
    }
}
