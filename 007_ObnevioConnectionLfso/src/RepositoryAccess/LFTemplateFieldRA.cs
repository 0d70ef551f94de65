/*
 * Wraps a repository FieldInfo as an LFTemplateField. Scalar properties read and write the
 * FieldInfo directly. List values are edited by fetching the item list, changing it and storing it
 * back with SetItemList. Only Append saves at once; other setters and list edits reach Save
 * through Update or a later Append. Create replaces the backing object with the field returned by
 * Field.Create, so later calls use that object.
 */
using System;


using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFTemplateFieldRA : LFTemplateField
    {
        internal LFTemplateFieldRA(FieldInfo fieldInfo, LFConnection connection)
            : base(fieldInfo, connection)
        {
        }


        public override int Count
        {
            get
            {
                // Fetches the item list on each read just to count it.
                return Info.GetItemList().Count;
            }
        }

        public override object Default
        {
            get
            {
                // Reads the same FieldInfo that Info returns, cast directly from BackingObject.
                return ((FieldInfo)this.BackingObject).DefaultValue;
            }
        }

        public override int ID
        {
            get
            {
                return Info.Id;
            }
        }

        public override bool MultiValued
        {
            get
            {
                return Info.IsMultiValue;
            }
            set
            {
                Info.IsMultiValue = value;
            }
        }

        public override string Name
        {
            get
            {
                return Info.Name;
            }
            set
            {
                Info.Name = value;
            }
        }

        /// <summary>
        /// Regex and RegexError always read as empty and their setters discard the value, and
        /// ValidateRegex accepts any string.
        /// </summary>
        public override string Regex
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        public override string RegexError
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        public override bool Required
        {
            get
            {
                return Info.IsRequired;
            }
            set
            {
                Info.IsRequired = value;
            }
        }

        public override int Size
        {
            get
            {
                return Info.Length;
            }
            set
            {
                Info.Length = value;
            }
        }

        public override LFFieldType Type
        {
            get
            {
                return EnumRA.ParseFieldType(Info.FieldType);
            }
            set
            {
                // The API field type is converted with ToLFSORA and applied through ChangeType
                // rather than a property setter.
                Info.ChangeType(value.ToLFSORA());
            }
        }

        private FieldInfo Info
        {
            get
            {
                return (FieldInfo)BackingObject;
            }
        }

        public override void Append(string newVal)
        {
            // Append saves the field right after storing the list, unlike the indexer setter,
            // ClearList and RemoveListItem.
            var collection = Info.GetItemList();
            collection.Add(newVal);
            Info.SetItemList(collection);
            this.Info.Save();
        }

        /// <summary>
        /// Positions are 1-based: this[1] is item 0 of the list, and the setter stores the changed
        /// list without saving.
        /// </summary>
        public override string this[int index]
        {
            get
            {
                return Info.GetItemList()[index - 1];
            }
            set
            {
                var collection = Info.GetItemList();
                collection[index - 1] = value;
                Info.SetItemList(collection);
            }
        }

        public override bool ValidateRegex(string stringToValidate)
        {
            return true;
        }

        public override void Update()
        {
            this.Info.Save();
        }

        public override void ClearList()
        {
            var collection = Info.GetItemList();
            collection.Clear();
            Info.SetItemList(collection);
        }

        public override void RemoveListItem(int index)
        {
            var collection = Info.GetItemList();
            // The index is 1-based: index 1 removes the first item, and the items after it move up
            // one position.
            collection.RemoveAt(index - 1);
            Info.SetItemList(collection);
        }

        public override void Create(string name, LFFieldType fieldType, bool autoRename)
        {
            // Name and type are set on the current FieldInfo first because that object is what
            // Field.Create is passed; its return value then becomes the backing object.
            Info.Name = name;
            Info.ChangeType(fieldType.ToLFSORA());
            this.BackingObject = Field.Create(this.Info, autoRename, this.Connection.GetSession());
        }

        public override void Delete()
        {
            this.Info.Delete();
        }
    }
}
