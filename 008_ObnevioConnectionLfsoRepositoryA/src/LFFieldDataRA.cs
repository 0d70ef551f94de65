/*
 * Provides read and write access to an entry's field values and its template. Those values are
 * held in a FieldValueCollection that is either passed in or fetched on first use, then cached.
 * Reads and edits work on that cached collection. Update writes it back to the entry, saves, and
 * drops the cache so the next access reloads from the repository. String input is converted to the
 * field's native type first when it parses. Methods ending in ByIndex take 1-based positions and
 * subtract one before calling the collection.
 */
using System;
using System.Collections.Generic;
using Lf = Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFFieldDataRA : LFFieldData
    {
        internal LFFieldDataRA(Obnevio.RepositoryAccess.EntryInfo entry, LFConnection connection)
            : base(entry, connection)
        {
        }
        /// <summary>
        /// A collection supplied here is used as the cache, so the entry is not queried for its
        /// field values.
        /// </summary>
        internal LFFieldDataRA(Obnevio.RepositoryAccess.EntryInfo entry, Lf.FieldValueCollection collection, LFConnection connection)
            : base(entry, connection)
        {
            this.collection = collection;
        }

        public override LFCollection<LFErrorObject> BadFieldValues
        {
            get
            {
                // A new wrapper is built on each access, from a fresh GetBadFieldValues call.
                return new LFCollectionRA<LFErrorObject, Lf.BadFieldValue>(this.Info.GetBadFieldValues(), this.Connection);
            }
        }

        /// <summary>
        /// Reading this can trigger the lazy load of the field values.
        /// </summary>
        public override int FieldCount
        {
            get { return Fields.Count; }
        }

        #region LFFieldData

        private Lf.FieldValueCollection collection;

        private Lf.EntryInfo Info
        {
            get
            {
                return (Lf.EntryInfo)this.BackingObject;
            }
        }

        /// <summary>
        /// The cache is filled only on first use and is reset to null by Update. Until Update runs,
        /// edits exist only in this collection.
        /// </summary>
        private Lf.FieldValueCollection Fields
        {
            get
            {
                if (this.collection == null)
                {
                    this.collection = Info.GetFieldValues();
                }
                return this.collection;
            }
        }

        /// <summary>
        /// Changes only how the Template setter behaves: whether the current values are passed
        /// along or only the template name.
        /// </summary>
        private bool keepOldValues = false;
        public override bool KeepOldValues
        {
            get
            {
                return this.keepOldValues;
            }
            set
            {
                this.keepOldValues = value;
            }
        }

        public override LFTemplate Template
        {
            get
            {
                // A null or empty template name means no template, so null is returned.
                if (string.IsNullOrEmpty(Info.TemplateName)) return null;
                else return new LFTemplateRA(Lf.Template.GetInfo(Info.TemplateName, this.GetSession()), this.Connection);
            }
            set
            {
                // Clearing the template saves the entry at once and reloads the cache from the
                // repository. Values edited before this point but not saved through Update are
                // replaced.
                if (value == null)
                {
                    this.Info.SetTemplate(string.Empty, this.KeepOldValues);
                    this.Info.Save();
                    this.collection = Lf.Entry.GetFieldValues(this.Info.Id, this.GetSession());
                }
                else
                {
                    // The value must be an LFObject whose backing object is a TemplateInfo, or the
                    // casts throw. This branch calls no Save itself.
                    var name = ((Lf.TemplateInfo)((LFObject)value).BackingObject).Name;
                    if (this.KeepOldValues)
                    {
                        Info.SetTemplate(name, this.Fields, this.KeepOldValues);
                    }
                    else
                    {
                        Info.SetTemplate(name);
                    }
                }
            }
        }

        public override bool IsTemplateField(string fieldName)
        {
            return !Fields.IsIndependent(fieldName);
        }

        public override bool IsIndependentField(string fieldName)
        {
            return Fields.IsIndependent(fieldName);
        }

        public override void AppendValue(string field, object newVal)
        {
            // String elements are converted in place, so the caller's array is changed too.
            if (newVal is object[])
            {
                object[] vals = (object[])newVal;
                for (int i = 0; i < vals.Length; i++)
                {
                    if (vals[i] is string)
                    {
                        vals[i] = MassageValue(field, (string)vals[i]);
                    }
                }
                Fields.AppendValues(field, (object[])newVal);
            }
            else
            {
                if (newVal is string)
                {
                    newVal = MassageValue(field, (string)newVal);
                }
                Fields.AppendValues(field, newVal);
            }
        }

        public override void RemoveField(string field)
        {
            Fields.Remove(field);
        }

        public override void AppendValue(string field, string value)
        {
            // Unlike the object overload, this one always converts, even for a null value.
            object x = MassageValue(field, value);
            Fields.AppendValues(field, x);
        }

        public override object GetFieldValue(string field)
        {
            // A missing field is returned as null.
            object unused;
            if (!this.Fields.TryGetValue(field, out unused))
            {
                unused = null;
            }
            // TimeOfDay values are returned as strings, not as the repository type.
            if (unused is Lf.Common.TimeOfDay) return Convert.ToString(unused);
            return unused;
        }

        public override string GetFieldValueAsString(string field)
        {
            object unused;
            if (!this.Fields.TryGetValue(field, out unused))
            {
                unused = null;
            }
            // Convert.ToString(null) gives an empty string, so a missing field reads as "".
            return Convert.ToString(unused);
        }

        public override object GetFieldValueByIndex(int index)
        {
            // The index is 1-based; 1 reads position 0 of the collection.
            object unused = this.Fields[index - 1];
            if (unused is Lf.Common.TimeOfDay) return Convert.ToString(unused);
            return unused;
        }

        public override bool? IsMultiValue(string name)
        {
            return this.Fields.IsMultiValue(name);
        }

        public override LFTemplateField GetFieldObjectByIndex(int index)
        {
            return new LFTemplateFieldRA(Lf.Field.GetInfo(this.Fields.PositionToName(index - 1), this.GetSession()), this.Connection);
        }

        public override LFTemplateField GetFieldObjectByName(string fieldName)
        {
            return new LFTemplateFieldRA(Lf.Field.GetInfo(fieldName, this.GetSession()), this.Connection);
        }

        public override string GetFieldName(int index)
        {
            return this.Fields.PositionToName(index - 1);
        }

        public override LFFieldType GetFieldType(string field)
        {
            var session = this.GetSession();
            // When the collection does not report a type, the field definition is looked up by
            // name. That path makes a repository call.
            var fieldType = this.Fields.GetFieldType(field, session);
            if (fieldType == null)
            {
                var templateInfo = Lf.Field.GetInfo(field, session);
                fieldType = templateInfo.FieldType;
            }
            // Calling .Value assumes that either lookup returned a type, and it throws otherwise.
            return EnumRA.ParseFieldType(fieldType.Value);
        }

        public override LFFieldType GetFieldTypeByIndex(int index)
        {
            var fieldName = this.Fields.PositionToName(index - 1);
            return this.GetFieldType(fieldName);
        }

        public override int GetFieldGroup(string name)
        {
            return this.Fields.GetFieldGroupId(name);
        }

        public override int GetFieldGroupByIndex(int index)
        {
            return this.Fields.GetFieldGroupId(index - 1);
        }

        public override List<int> GetFieldRowNumbersByIndex(int index)
        {
            return this.Fields.GetFieldRowNumbers(index - 1);
        }

        public override void SetFieldRows(string name, List<int> rows)
        {
            this.Fields.SetFieldRowNumbers(name, rows);
        }

        public override void SetFieldValue(string field, object fieldValue)
        {
            // Null, or any value whose string form is empty, removes the field instead of storing
            // an empty value. For example, "" removes it.
            if (fieldValue == null || string.IsNullOrEmpty(Convert.ToString(fieldValue)))
            {
                this.Fields.Remove(field);
            }
            else
            {
                if (fieldValue is string)
                {
                    fieldValue = MassageValue(field, (string)fieldValue);
                }
                this.Fields[field] = fieldValue;
            }
        }

        public override void SetFieldValue(string field, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                object x = MassageValue(field, value);
                this.Fields[field] = x;
            }
            else
            {
                this.RemoveField(field);
            }
        }

        /// <summary>
        /// Converts text to the field's native type when parsing succeeds, otherwise leaves the
        /// string as is.
        /// </summary>
        private object MassageValue(string field, string value)
        {
            // Falls back to the original string whenever parsing fails or the field is of any
            // other type. Parsing uses the current culture.
            object x = value;
            var type = this.GetFieldType(field);
            if (type == LFFieldType.Date)
            {
                DateTime dt;
                if (DateTime.TryParse(value, out dt))
                {
                    x = dt;
                }
            }
            else if (type == LFFieldType.Long)
            {
                long l;
                if (long.TryParse(value, out l))
                {
                    x = l;
                }
            }
            else if (type == LFFieldType.Double)
            {
                // Double fields are parsed as decimal, so a value such as "1.5" is stored as
                // decimal 1.5.
                decimal d;
                if (decimal.TryParse(value, out d))
                {
                    x = d;
                }
            }
            return x;
        }

        /// <summary>
        /// Saves the entry. The cached collection is written first if it was ever loaded, and the
        /// cache is then cleared.
        /// </summary>
        public override void Update()
        {
            try
            {
                if (this.collection != null)
                {
                    Info.SetFieldValues(this.collection);
                }
                Info.Save();
                // Not reached when Save throws, so the cache and its edits survive a failed
                // update.
                this.collection = null;
            }
            catch (Lf.MultiStatusException ex)
            {
                // A multi-status failure is narrowed to its first inner error that is not a failed
                // dependency, with the outer message stored in Data["FullTrace"]. If every inner
                // error is a failed dependency, the original exception is rethrown.
                if (ex.ErrorCode == (int)CrErrorEnum.LFCR_E_MULTISTATUS && ex.ExtraErrorCount > 0)
                {
                    for (int i = 0; i < ex.ExtraErrorCount; i++)
                    {
                        var inner = ex.GetExtraError(i);
                        if (inner.ErrorCode == (int)CrErrorEnum.LFCR_E_FAILED_DEPENDENCY)
                        {
                            continue;
                        }
                        else
                        {
                            inner.Data["FullTrace"] = ex.Message;
                            throw inner;
                        }
                    }
                }
                throw;
            }
        }

        #endregion
    }
}
