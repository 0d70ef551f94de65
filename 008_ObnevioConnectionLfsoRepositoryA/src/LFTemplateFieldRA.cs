/*
 * Adapts a repository field definition to the LFTemplateField contract. It reads and writes its
 * properties directly on the FieldInfo held as the backing object. Property setters only change
 * that in-memory object, and nothing reaches the repository until Update or Create runs. The
 * field's item list is loaded lazily into a local copy and edited there through Append, the
 * indexer, ClearList and RemoveListItem. Update writes the list back only when one of those calls
 * marked it modified. Effective rights are fetched once and then reused.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFTemplateFieldRA : LFTemplateField
    {
        #region Fields

        /// <summary>
        /// Local copy of the field's item list; it stays null until first read through ItemList or
        /// until ClearList replaces it.
        /// </summary>
        private List<string> itemList;

        #region Properties

        private FieldInfo Info
        {
            get { return (FieldInfo)this.BackingObject; }
        }

        internal LFTemplateFieldRA(FieldInfo fieldInfo, LFConnection connection)
            : base(fieldInfo, connection)
        {
        }

        /// <summary>
        /// Null means the effective rights have not been fetched yet.
        /// </summary>
        private FieldRights? rights = null;

        private FieldRights Rights
        {
            // The first read fetches the rights and stores them; later reads reuse the stored
            // value, so rights changed on the server afterwards are not seen by this instance.
            get { return rights ?? (rights = Info.GetEffectiveRights()).Value; }
        }

        #endregion Properties

        #endregion Fields

            #region LFRepositoryElement

            public override bool CanCreateValues
        {
            get { return this.Rights.HasFlag(FieldRights.CreateValue); }
        }

        public override bool CanEditValues
        {
            get { return this.Rights.HasFlag(FieldRights.EditValue); }
        }

        public override int Count
        {
            get { return ItemList.Count; }
        }

        public override object Default
        {
            get { return Info.DefaultValue; }
        }

        public override int ID
        {
            get { return Info.Id; }
        }

        public override bool MultiValued
        {
            get { return Info.IsMultiValue; }
            set { Info.IsMultiValue = value; }
        }

        public override string Name
        {
            get { return Info.Name; }
            set { Info.Name = value; }
        }

        public override string Regex
        {
            get { return Info.Constraint; }
            set { Info.Constraint = value; }
        }

        public override string RegexError
        {
            get { return Info.ConstraintError; }
            set { Info.ConstraintError = value; }
        }

        public override bool Required
        {
            get { return Info.IsRequired; }
            set { Info.IsRequired = value; }
        }

        public override int Size
        {
            get { return Info.Length; }
            set { Info.Length = value; }
        }

        public override LFFieldType Type
        {
            // Converts between the repository field type and LFFieldType in both directions
            // through EnumRA; setting calls ChangeType on the FieldInfo instead of assigning a
            // property.
            get { return EnumRA.ParseFieldType(this.Info.FieldType); }
            set { Info.ChangeType(EnumRA.ParseFieldType(value)); }
        }

        #endregion LFRepositoryElement

        /// <summary>
        /// Set by every list edit and cleared after Update saves, so an unchanged list is not
        /// rewritten.
        /// </summary>
        private bool modifiedItemList;
        private List<string> ItemList
        {
            get
            {
                // Loaded on first use; after ClearList the empty list assigned there is kept, and
                // the repository list is not read again.
                if (this.itemList == null)
                {
                    itemList = new List<string>(Info.GetItemList());
                }
                return this.itemList;
            }
        }

        #region LFTemplateField

        public override void Append(string newVal)
        {
            this.ItemList.Add(newVal);
            this.modifiedItemList = true;
        }

        /// <summary>
        /// The index is one-based: index 1 maps to element 0, and index 0 or Count+1 throws from
        /// the list.
        /// </summary>
        public override string this[int index]
        {
            get
            {
                return this.ItemList[index - 1];
            }
            set
            {
                modifiedItemList = true;
                this.ItemList[index - 1] = value;
            }
        }

        public override bool ValidateRegex(string stringToValidate)
        {
            return true;
        }

        #endregion LFTemplateField

        #region LFTemplateFieldBase

        public override void Update()
        {
            if (this.modifiedItemList)
            {
                // Uses the field directly; it is non-null here because each path that sets the
                // flag goes through ItemList or ClearList, and both of them assign it.
                this.Info.SetItemList(this.itemList);
            }

            // Save runs whether or not the list changed, so values changed through the property
            // setters are persisted here too.
            this.Info.Save();

            this.modifiedItemList = false;
        }

        #endregion LFTemplateFieldBase

        #region LFTemplateFieldEdit

        /// <summary>
        /// Replaces the list without reading the repository's copy, so a later Update writes an
        /// empty list.
        /// </summary>
        public override void ClearList()
        {
            this.itemList = new List<string>();
            this.modifiedItemList = true;
        }

        public override void RemoveListItem(int index)
        {
            this.modifiedItemList = true;
            // One-based like the indexer; the flag is set before RemoveAt, so an out-of-range
            // index still leaves the list marked as modified.
            this.ItemList.RemoveAt(index - 1);
        }

        #endregion

        #region LFTemplateFieldEditor

        public override void Delete()
        {
            Info.Delete();
        }

        #endregion LFTemplateFieldEditor

        #region LFTemplateFieldCreate

        /// <summary>
        /// Sets the name and type on the current FieldInfo, then replaces the backing object with
        /// what Field.Create returns, so Info and every property afterwards refer to the created
        /// field.
        /// </summary>
        public override void Create(string name, LFFieldType fieldType, bool autoRename)
        {
            this.Info.Name = name;
            this.Info.ChangeType(EnumRA.ParseFieldType(fieldType));
            this.BackingObject = Field.Create(Info, autoRename, this.GetSession());
        }

        #endregion LFTemplateFieldEdit

    }
}
