/*
 * Adapts an LFSO80Lib template field to LFTemplateField: properties and the string indexer read
 * and write the COM field, ClearList and RemoveListItem map to its drop-down list methods, and
 * Create builds the field in the connection's repository database.
 */
using System;
using System.Linq;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFTemplateField80 : LFTemplateField
    {
        public LFTemplateField80(ILFTemplateField templateField, LFConnection conn)
            :base(templateField, conn)
        {
        }

        private ILFTemplateField LFSO
        {
            get { return (ILFTemplateField)BackingObject; }
        }

        public override int Count
        {
            get { return LFSO.Count; }
        }

        public override object Default
        {
            // Returned untyped, as the COM object gives it; nothing here converts it to the field
            // type.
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
            // Get maps the COM value with Enum80.ParseFieldType; set converts the library's
            // LFFieldType back with ToLFSO80.
            get { return Enum80.ParseFieldType(LFSO.Type); }
            set { LFSO.Type = value.ToLFSO80(); }
        }
        public override void Append(string newVal)
        {
            LFSO.Append(newVal);
        }
        public override string this[int index]
        {
            // String items by index, read and written straight on the COM field.
            get { return LFSO[index]; }
            set { LFSO[index] = value; }
        }
        public override bool ValidateRegex(string stringToValidate)
        {
            // The COM side checks the string against the field's Regex, and its answer is
            // returned.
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
            // Create needs the repository's COM database, so Connection.Repository must wrap an
            // LFSO80Lib LFDatabase or the cast throws.
            LFSO80Lib.LFDatabase db = (LFSO80Lib.LFDatabase)Connection.Repository.BackingObject;

            // The name, converted field type and autoRename flag go to the COM Create together
            // with that database.
            LFSO.Create(db, name, fieldType.ToLFSO80(), autoRename);
        }

        public override void Delete()
        {
            LFSO.Delete();
        }

    }
}
