using System;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    /// <summary>
    /// Class that wraps the EntryInfo interface for field data in Obnevio 8.
    /// </summary>
    internal class LFFieldDataRA : LFFieldData
    {
        /// <summary>
        /// The lazily loaded field values; pending edits live here until Update writes them back.
        /// </summary>
        private FieldValueCollection collection;
        private bool keepOldValues = false;

        /// <summary>
        /// This method initializes an instance from an EntryInfo object and an LFConnection object.
        /// </summary>
        /// <param name="entry">
        /// An existing EntryInfo object containing the fields.
        /// </param>
        /// <param name="connection">
        /// The LFConnection to be used internally.
        /// </param>
        internal LFFieldDataRA(EntryInfo entry, LFConnection connection)
            : base(entry, connection) { }

        /// <summary>
        /// This property returns a collection of field values that Obnevio has determined have invalid values.
        /// </summary>
        public override LFCollection<LFErrorObject> BadFieldValues
        {
            get { throw WER.NewNotImplementedException(); }
        }

        /// <summary>
        /// This property returns the total number of fields on this entry.
        /// </summary>
        public override int FieldCount
        {
            // Counts a fresh fetch, so unsaved appends or removals in the cached collection are
            // not reflected.
            get { return Info.GetFieldValues().Count; }
        }

        private EntryInfo Info
        {
            get { return (EntryInfo)this.BackingObject; }
        }

        private FieldValueCollection Fields
        {
            get
            {
                if (this.collection == null)
                {
                    this.collection = this.Info.GetFieldValues();
                }

                return this.collection;
            }
        }

        /// <summary>
        /// This property determines whether to keep the old values when changing the template.
        /// </summary>
        public override bool KeepOldValues
        {
            get { return this.keepOldValues; }
            set { this.keepOldValues = value; }
        }

        /// <summary>
        /// This property gets or sets the current template.  It returns null if there is no template.
        /// <br></br>
        /// LFFieldData.Template = null; //does not remove the fields currently on the entry.
        /// <br></br>
        /// If this.KeepOldValues = false;
        /// <br></br>
        /// LFFieldData.Template = LFConnection.GetTemplateByName("Document")l; //removes all current fields from the entry that are not from "Document" template.
        /// </summary>
        public override LFTemplate Template
        {
            // Looks the template up by name each time; returns null when the entry has no template name.
            get
            {
                if (string.IsNullOrEmpty(this.Info.TemplateName))
                {
                    return null;
                }

                return new LFTemplateRA(Obnevio.RepositoryAccess.Template.GetInfo(this.Info.TemplateName, this.GetSession()), this.Connection);
            }
            set
            {
                if (value == null)
                {
                    if (this.KeepOldValues)
                    {
                        // Reading Fields forces the current values to be cached before
                        // RemoveTemplate, so Update can write them back afterwards.
                        FieldValueCollection throwaway = this.Fields; //loads the current field values before the template is removed.
                    }
                    this.Info.RemoveTemplate();
                }
                else
                {
                    string name = ((TemplateInfo)value.BackingObject).Name;
                    if (KeepOldValues)
                    {
                        // Passes the cached values so they carry over to the new template.
                        this.Info.SetTemplate(name, this.Fields);
                    }
                    else
                    {
                        this.Info.SetTemplate(name);
                    }
                }
            }
        }

        /// <summary>
        /// This method appends one or multiple vales to the field, depending on the input type. 
        /// </summary>
        /// <param name="field">Field name.</param>
        /// <param name="newVal">New value or array of values to append to the field.</param>
        public override void AppendValue(string field, object newVal)
        {
            // An object array is appended as separate values; anything else is appended as a
            // single value.
            if (newVal is object[])
            {
                this.Fields.AppendValues(field, (object[])newVal);
            }
            else
            {
                this.Fields.AppendValues(field, newVal);
            }
        }

        /// <summary>
        /// This method appends a string value to the field.
        /// </summary>
        /// <param name="field">The name of the field.</param>
        /// <param name="value">A string to append.</param>
        public override void AppendValue(string field, string value)
        {
            this.Fields.AppendValues(field, value);
        }

        /// <summary>
        /// This method returns the value of the specified field as an object.
        /// This method is used to return a LFDate or LFTime object if the field type is date or time.
        /// This method returns a string otherwise.
        /// </summary>
        /// <param name="field">A string containing the field label.</param>
        /// <returns>
        /// An object that can be an date, a time, or a string.
        /// </returns>
        public override object GetFieldValue(string field)
        {
            return this.Fields[field];
        }

        /// <summary>
        /// This method returns the value of the specified field as a string.
        /// </summary>
        /// <param name="field">A string containing the field label.</param>
        /// <returns>A string containing the field value.</returns>
        public override string GetFieldValueAsString(string field)
        {
            return Convert.ToString(this.Fields[field]);
        }

        /// <summary>
        ///  This method gets a specific object by its index.
        /// </summary>
        /// <param name="index">A 1-based index.</param>
        /// <returns>An object that must be cast to necessary type before it can be used.</returns>
        public override object GetFieldValueByIndex(int index)
        {
            // 1-based: index 1 reads position 0.
            return this.Fields[index - 1];
        }

        /// <summary>
        ///  This method gets a specific object by its index.
        /// </summary>
        /// <param name="index">A 1-based index</param>
        /// <returns>An LFTemplateField instance containing information about the field.</returns>
        public override LFTemplateField GetFieldObjectByIndex(int index)
        {
            return new LFTemplateFieldRA(Obnevio.RepositoryAccess.Field.GetInfo(this.Fields.PositionToName(index - 1), this.GetSession()), this.Connection);
        }

        /// <summary>
        ///  This method gets a specific object by its name.
        /// </summary>
        /// <param name="fieldName">Field name property of a field instance.</param>
        /// <returns>An LFTemplateField instance containing information about the field.</returns>
        public override LFTemplateField GetFieldObjectByName(string fieldName)
        {
            return new LFTemplateFieldRA(Obnevio.RepositoryAccess.Field.GetInfo(fieldName, this.GetSession()), this.Connection);
        }

        /// <summary>
        /// This method gets the name of a field.
        /// </summary>
        /// <param name="index">A 1-based index.</param>
        /// <returns>A string containing the name of the field.</returns>
        public override string GetFieldName(int index)
        {
            return this.Fields.PositionToName(index - 1);
        }
        
        /// <summary>
        /// This method returns the type of the specified field.
        /// </summary>
        /// <param name="field">A string containing the field label.</param>
        /// <returns>An LFFieldType object.</returns>
        public override LFFieldType GetFieldType(string field)
        {
            // PositionOfField is passed straight to a 1-based method, so this is only right if
            // that position is itself 1-based.
            LFTemplateField templateField = GetFieldObjectByIndex(this.Fields.PositionOfField(field));
            return templateField.Type;
        }

        /// <summary>
        /// This method returns the type of object specified by its index (1-based).
        /// </summary>
        /// <param name="index">A 1-based index.</param>
        /// <returns>An LFFieldType object.</returns>
        public override LFFieldType GetFieldTypeByIndex(int index)
        {
            LFTemplateField templateField = GetFieldObjectByIndex(index);
            return templateField.Type;
        }

        /// <summary>
        /// This method sets the field value for the specified field.  This can be used to set single and multivalue fields.
        /// </summary>
        /// <param name="field">Field name.</param>
        /// <param name="fieldValue">Field value to set.</param>
        public override void SetFieldValue(string field, object fieldValue)
        {
            // A null or DBNull fieldValue removes the field.
            if (fieldValue == null || Convert.IsDBNull(fieldValue)) //checks for a DBNull.
            {
                this.Fields.Remove(field);
            }
            else
            {
                this.Fields[field] = fieldValue;
            }
        }

        /// <summary>
        /// This method sets the string of a specific field name.
        /// </summary>
        /// <param name="field">Field name.</param>
        /// <param name="value">The new string value to set.</param>
        public override void SetFieldValue(string field, string value)
        {
            if (value == null)
            {
                // Null removes the field instead of storing null.
                this.RemoveField(field);
            }
            else
            {
                this.Fields[field] = value;
            }
        }

        /// <summary>
        /// This method updates changes to the repository.
        /// </summary>
        public override void Update()
        {
            // Writes back only when fields were loaded; when collection is null only Save runs.
            if (this.collection != null)
            {
                this.Info.SetFieldValues(this.collection);
            }

            this.Info.Save();

            // Clearing the cache makes the next access reload what was saved.
            this.collection = null;
        }

        /// <summary>
        /// This method removes a specific field from the entry.
        /// </summary>
        /// <param name="field">Field name.</param>
        public override void RemoveField(string field)
        {
            this.Fields.Remove(field);
        }

        /// <summary>
        /// This method determines whether the specified field is a template field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>True, if it is a template field; false if it is an independent field.</returns>
        public override bool IsTemplateField(string fieldName)
        {
            return !Fields.IsIndependent(fieldName);
        }

        /// <summary>
        /// This method determines whether the specified field is an independent field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>True, if it is an independent field; false if it is a template field.</returns>
        public override bool IsIndependentField(string fieldName)
        {
            return Fields.IsIndependent(fieldName);
        }
    }
}
