/*
 * Wraps a native LFSO81Lib template field as an LFTemplateField, forwarding properties, list
 * edits, validation, Update, Create and Delete to the native field. Field types cross the boundary
 * through Enum81.ParseFieldType on read and ToLFSO81 on write. Create is the only member that
 * reaches beyond this field, taking the native database from the connection's repository.
 */
using System;
using LFSO81Lib;


namespace Obnevio.Connection.Lfso.LFSO81
{
    internal  sealed class LFTemplateField81 : LFTemplateField
    {
        public LFTemplateField81(LFSO81Lib.ILFTemplateField templateField, LFConnection conn)
            : base(templateField, conn)
        { }

        private LFSO81Lib.ILFTemplateField LFSO
        {
            get { return (LFSO81Lib.ILFTemplateField)BackingObject; }
        }

        public override int Count
        {
            get { return LFSO.Count; }
        }

        public override object Default
        {
            get { return LFSO.Default; }
        }

        public override int ID
        {
            get { return LFSO.ID; }
        }

        public override bool MultiValued
        {
            get { return LFSO.MultiValued; }
            set { LFSO.MultiValued = value; }
        }

        public override string Name
        {
            get { return LFSO.Name; }
            set { LFSO.Name = value; }
        }

        public override string Regex
        {
            get { return LFSO.Regex; }
            set { LFSO.Regex = value; }
        }

        public override string RegexError
        {
            get { return LFSO.RegexError; }
            set { LFSO.RegexError = value; }
        }

        public override bool Required
        {
            get { return LFSO.Required; }
            set { LFSO.Required = value; }
        }

        public override int Size
        {
            get { return LFSO.Size; }
            set { LFSO.Size = value; }
        }

        public override LFFieldType Type
        {
            // Setting Type converts the shared LFFieldType with ToLFSO81 before assigning it, and
            // reading converts the native value back, so a round trip returns the same value only
            // when the two mappings match.
            get { return Enum81.ParseFieldType(LFSO.Type); }
            set { LFSO.Type = value.ToLFSO81(); }
        }

        public override void Append(string newVal)
        {
            LFSO.Append(newVal);
        }

        /// <summary>
        /// Index reads and writes go straight to the native indexer with no bounds check here, so
        /// the native object handles any out-of-range index.
        /// </summary>
        public override string this[int index]
        {
            get
            {
                return LFSO[index];
            }
            set
            {
                LFSO[index] = value;
            }
        }

        public override bool ValidateRegex(string stringToValidate)
        {
            return LFSO.ValidateRegex(stringToValidate);
        }

        public override void Update()
        {
            LFSO.Update();
        }

        public override void ClearList()
        {
            LFSO.ClearDropDownList();
        }

        public override void RemoveListItem(int index)
        {
            LFSO.RemoveDropDownListEntry(index);
        }

        public override void Create(string name, LFFieldType fieldType, bool autoRename)
        {
            // The repository's backing object must be an LFSO81Lib.LFDatabase; any other object
            // makes this cast throw InvalidCastException before the native Create runs.
            LFSO81Lib.LFDatabase repo = (LFSO81Lib.LFDatabase)Connection.Repository.BackingObject;
            LFSO.Create(repo, name, fieldType.ToLFSO81(), autoRename);
        }
        public override void Delete()
        {
            LFSO.Delete();
        }
    }
}
