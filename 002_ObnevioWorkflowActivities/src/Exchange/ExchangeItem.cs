using System;
using System.Xml;
using System.Linq;
using System.ComponentModel;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Xml.XPath;
using System.Text;
using System.Windows.Forms;

using Obnevio.ComponentModel;
using Obnevio.Collections;
using Obnevio.Serialization;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.FieldControls;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// A wrapper generalized and special cased for ExchangeServices.
    /// The idea is to reflect an actual Exchange Item Service object without actually having to calling Microsoft.Exchange.WebSerices.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [CombinedPropertiesSummary(new String[] { "Fields" })]
    public abstract class ExchangeItem : 
        ILfSerializable,
        ICloneable,
        IEquatable<ExchangeItem>
    {
        // These names must match between WriteXml and ReadXml; persisted workflows depend on them.
        private const string XmlElementName = "ExchangeItem";
        private const string XmlElementFields = "Fields";

        private string exchangeItemId;
        /// <summary>
        /// The Id of the Exchange item.
        /// </summary>
        public string ExchangeItemId
        {
            get { return exchangeItemId; }
            set { exchangeItemId = value; }
        }

        /// <summary>
        /// The fields and their values belonging to this Activity.
        /// </summary>
        public ExchangeFieldMap Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        /// <summary>
        /// Make an instance of an ExchangeItem. This ExchangeItem will be of the same type that gets passed in.
        /// </summary>
        /// <param name="type">Type of ExchangeItem desired.</param>
        /// <returns>ExchangeItem of the desired type.</returns>
        public static ExchangeItem CreateExchangeItemInstanceFromItemType(ExchangeItemType type)
        {
            // Any type not listed, including new enum members, falls back to a task item.
            switch (type)
            {
                case ExchangeItemType.Appointment:
                    return new ExchangeAppointmentItem();

                case ExchangeItemType.Contact:
                    return new ExchangeContactItem();

                case ExchangeItemType.ICalendarEvent:
                    return new CalEventItem();

                case ExchangeItemType.ICalendarTodo:
                    return new CalTodoItem();

                default:
                    return new ExchangeTaskItem();
            }
        }

        /// <summary>
        /// Every ExchangeItem knows its Exchange Type.
        /// </summary>
        public abstract ExchangeItemType ItemType { get; }

        /// <summary>
        /// Populate the ExchangeItem with all the fields of its type. Leave them empty.
        /// </summary>
        public virtual void PopulateWithEmptyFields()
        {
            // Existing data is discarded first, so calling this twice leaves only empty fields.
            ClearFields();
            foreach (ExchangeItemField item in GetAllFields(true))
            {
                // Add is safe here because the dictionary was just cleared and GetAllFields yields
                // each enum value once.
                fields.Add(item, new ExchangeItemFieldData(item, null));
            }
        }

        /// <summary>
        /// Set the given ExchangeItemField with the given values.
        /// </summary>
        /// <param name="field">Does the field you're trying to set exist for this type of ExchangeItem?</param>
        /// <param name="value">Optional value.</param>
        public virtual void SetField(ExchangeItemField @field, string[] value = null)
        {
            // The field is replaced, not merged, and no applicability check is made, unlike
            // SetFieldDataIfApplicable.
            ExchangeItemFieldData newData = new ExchangeItemFieldData(@field, value);
            fields[@field] = newData;
        }

        /// <summary>
        /// Removes the data for the specificed field in this exchange item, if it exists.
        /// </summary>
        /// <param name="exchangeItemField">The exchange item field to remove.</param>
        public void RemoveField(ExchangeItemField exchangeItemField)
        {
            if (HasField(exchangeItemField))
            {
                fields.Remove(exchangeItemField);
            }
        }

        /// <summary>
        /// Get all the fields that an ExchangeItem can have.
        /// Can be overridden by ExchangeItems to get subsets of fields.
        /// </summary>
        /// <param name="sortList">If sortList is true, the returned list is sorted according to the lists supplied by <see cref="GetFieldSortOrder"/>"/> method.</param>
        /// <returns>List of valid fields for this item.</returns>
        public virtual List<ExchangeItemField> GetAllFields(bool sortList=true)
        {
            List<ExchangeItemField> items = new List<ExchangeItemField>();
            foreach (ExchangeItemField item in Enum.GetValues(typeof(ExchangeItemField)))
            {
                //exclude if not designervisible
                DesignerVisibleAttribute visibility = AttributeHelper.GetAttribute<DesignerVisibleAttribute>(item);
                // Enum members without the visibility attribute count as visible.
                if (visibility == null || visibility.Visible)
                {
                    // filters out fields we don't want to be included
                    if (FieldIsApplicable(item))
                    {
                        items.Add(item);
                    }
                }
            }

            if(sortList)
            {
                SortExchangeItemFieldList(items);
            }

            return items;
        }

        /// <summary>
        /// Gets a list of all fields in use for display.
        /// </summary>
        /// <returns>Returns a list comprised of all fields in use.</returns>
        public virtual ReadOnlyCollection<Display<object>> GetFieldsInUseForDisplay()
        {
            List<Display<object>> displayFields = new List<Display<object>>();
            foreach (ExchangeItemField item in fields.Keys)
            {
                // Each field is looked up twice by key; entries appear in dictionary order, not
                // sort order.
                displayFields.Add(new Display<object>(fields[item].Values, fields[item].GetDisplayName()));
            }
            return displayFields.AsReadOnly();
        }

        /// <summary>
        /// Gets all the fields in this ExchangeItem.
        /// </summary>
        /// <returns>List of ExchangeItemFieldData for each field in use.</returns>
        public virtual List<ExchangeItemFieldData> GetFieldsInUse()
        {
            // A new list is returned, so callers may change it without affecting the item; the
            // field data objects are shared.
            return new List< ExchangeItemFieldData>(fields.Values);
        }

        /// <summary>
        /// Find out if the given field contains data in his ExchangeItem.
        /// </summary>
        /// <param name="field">The field to test for existence.</param>
        /// <returns>True if the ExchangeItem contains the fields. False otherwise.</returns>
        public bool HasField(ExchangeItemField @field)
        {
            return fields.ContainsKey(@field);
        }

        /// <summary>
        /// Get the value of a field. If the value does not exist, and createNewDataItemIfUnassigned is true, return a new ExchangeItemFieldData for this field.
        /// </summary>
        /// <param name="field">Field for which to get Value.</param>
        /// <param name="createNewDataItemIfUnassigned">If true, return a new ExchangeItemFieldData for this field.</param>
        /// <returns>ExchangeItemFieldData for this field, or null if the field is unset and createNewDataItemIfUnassigned is false.</returns>
        public ExchangeItemFieldData GetField(ExchangeItemField @field, bool createNewDataItemIfUnassigned = true)
        {
            ExchangeItemFieldData data;
            if (!fields.TryGetValue(@field, out data))
            {
                if (!createNewDataItemIfUnassigned)
                {
                    return null;
                }

                // The created data is not stored, so writing to it does not change the item.
                return new ExchangeItemFieldData(@field);
            }

            return data;
        }

        /// <summary>
        /// Get a field's first value as a string.
        /// </summary>
        /// <param name="field">Target field.</param>
        /// <returns>String equivalent of Field or null if the field is unset.</returns>
        public string GetFieldValueOrNull(ExchangeItemField @field)
        {
            ExchangeItemFieldData item;
            if (fields.TryGetValue(@field, out item))
            {
                if (item.Values.Length > 0)
                {
                    // Only the first value is read; a field with no values returns null, same as
                    // an unset field.
                    return Convert.ToString(item.Values[0]);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the values corresponding to the specified field as an array.
        /// </summary>
        /// <param name="field">Target field.</param>
        /// <returns>The values of the specified field if it has values; otherwise null.</returns>
        public string[] GetFieldValuesOrNull(ExchangeItemField @field)
        {
            ExchangeItemFieldData item;
            if (fields.TryGetValue(@field, out item) && item.Values.Length > 0)
            {
                // The values are copied into a new array, so edits to the result do not reach the
                // field.
                return item.Values.Cast<Object>().Select(value => Convert.ToString(value)).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Gets the values corresponding to the specified field as an array.
        /// </summary>
        /// <param name="field">Target field.</param>
        /// <returns>The values of the specified field if it has values; otherwise an empty array.</returns>
        public string[] GetFieldValuesOrEmpty(ExchangeItemField @field)
        {
            // An empty result covers both an unset field and a field with no values.
            return this.GetFieldValuesOrNull(@field) ?? new string[] { };
        }

        /// <summary>
        /// Get the integer value of a data by string.
        /// </summary>
        /// <param name="field">The field to get the int from.</param>
        /// <returns>Integer value of the field.</returns>
        public int? GetFieldValueAsInt(ExchangeItemField @field)
        {
            int num;
            // An unset field parses the empty string and so returns null instead of throwing;
            // parsing uses the current culture.
            if(!Int32.TryParse(GetFieldValueOrNull(@field) ?? String.Empty, out num))
            {
                return null;
            }

            return num;
        }

        /// <summary>
        /// Get the double value of a data by string.
        /// </summary>
        /// <param name="field">The field to get the double from.</param>
        /// <returns>Double value of the field.</returns>
        public double? GetFieldValueAsDouble(ExchangeItemField @field)
        {
            double num;
            if (!Double.TryParse(GetFieldValueOrNull(@field) ?? String.Empty, out num))
            {
                return null;
            }

            return num;
        }

        /// <summary>
        /// Gets the datetime value of a data by string.
        /// </summary>
        /// <param name="field">The field to get the datetime from.</param>
        /// <returns>Datetime value of the field.</returns>
        public DateTime? GetFieldValueAsDateTime(ExchangeItemField field)
        {
            DateTime dateTime;
            // Uses the current culture, so the same text can parse differently on machines with
            // other regional settings.
            if(!DateTime.TryParse(GetFieldValueOrNull(field) ?? String.Empty, out dateTime))
            {
                return null;
            }

            return dateTime;
        }

        /// <summary>
        /// Reads out a field value that is an XML for a given object type.
        /// </summary>
        /// <param name="field">The field corresponding to the XML value.</param>
        /// <typeparam name="T">An object type which can be read in from an XML format.</typeparam>
        /// <returns>Returns an object of the given type, or null if there was no data.</returns>
        public T GetFieldWithXmlSource<T>(ExchangeItemField field) where T : class, ICanConvertFromXml
        {
            ExchangeItemFieldData data = GetField(field, false);
            if (data != null && data.Values != null && data.Values.Length > 0 && data.IsXMLData)
            {
                // T must have a public parameterless constructor, or CreateInstance throws at run
                // time.
                T value = (T)Activator.CreateInstance(typeof(T));
                value.LoadXml(data.Values[0]);
                return value;
            }
            return null;
        }

        /// <summary>
        /// Get the bool value of a data by string.
        /// </summary>
        /// <param name="field">The field to get the bool from.</param>
        /// <returns>Bool of the field.</returns>
        public bool GetFieldValueAsBool(ExchangeItemField @field)
        {
            bool value;
            // Anything other than "true" or "false", ignoring case, yields false, same as an unset
            // field.
            if (bool.TryParse(GetFieldValueOrNull(field) ?? string.Empty, out value))
            {
                return value;
            }
            return false;
        }

        /// <summary>
        /// Retrieves the time zone information from field that is a time zone.
        /// </summary>
        /// <param name="field">The field that has a time zone value.</param>
        /// <returns>Returns the time zone information for the time zone field.</returns>
        public TimeZoneInfo GetFieldValueAsTimeZone(ExchangeItemField field)
        {
            ExchangeItemFieldData data = GetField(field, true);
            string text = data.Values.Length > 0 ? data.Values[0] : null;
            if (!string.IsNullOrWhiteSpace(text))
            {
                // the text value is mapped to a time zone id through the field's choices
                string timeZoneId = data.TryGetValueFromChoices(text);

                if (timeZoneId != null)
                {
                    // FindSystemTimeZoneById throws if the id is not registered on this machine.
                    return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                }
            }
            return null;
        }

        /// <summary>
        /// Get the given field as an enum. Returns a the default value for T if the field is not an enum.
        /// </summary>
        /// <typeparam name="T">An enum type.</typeparam>
        /// <param name="field">The exchange field.</param>
        /// <param name="throwIfProblem">If true can throw an exception, otherwise will never throw an exception. If it can't parse a given enum value, the default value for the enum will be returned.</param>
        /// <returns>The enum corresponding to the field which is contained within the exchange item.</returns>
        public T GetFieldValueAsEnum<T>(ExchangeItemField @field, bool throwIfProblem=true) where T : struct
        {
            string value = GetFieldValueOrNull(@field);
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }

            // Checks the direct base type, so non-enum structs return default instead of failing
            // in TryParse.
            if (typeof(T).BaseType != typeof(Enum))
            {
                return default(T);
            }

            T enumValue;
            // Enum.TryParse also accepts numeric text, so "2" succeeds even if 2 is not a defined
            // member.
            if (Enum.TryParse<T>(value, out enumValue))
            {
                return enumValue;
            }

            // Text that is not an enum name is matched against the field's choices by display text
            // or value.
            return GetCustomStringValueAsEnum<T>(field, throwIfProblem);
        }

        /// <summary>
        /// Gets a custom string value for this item as an enum, matched against the field's choices.
        /// </summary>
        /// <typeparam name="T">An enum type.</typeparam>
        /// <param name="field">The field.</param>
        /// <param name="throwIfProblem">Whether to throw for issues. Uses default if not able to parse a string as an enum.</param>
        /// <returns>The enum value associated with the field.</returns>
        private T GetCustomStringValueAsEnum<T>(ExchangeItemField field, bool throwIfProblem=true) where T : struct
        {
            ExchangeItemFieldData fieldData = GetField(field, false);
            if (fieldData == null || fieldData.Values == null || fieldData.Values.Length == 0)
            {
                // This only throws if the value vanished since the caller checked; with
                // throwIfProblem false it returns default.
                if (throwIfProblem)
                {
                    throw WER.NewInvalidOperationException(WFErr.NotAListField,
                        fieldData == null ? new ExchangeItemFieldData(field).GetDisplayName() : fieldData.GetDisplayName());
                }

                return default(T);
            }

            string currentValue = fieldData.Values[0];
            List<Display<string>> choices = fieldData.GetChoices();
            foreach (Display<string> choice in choices)
            {
                // Matching ignores case and accepts either the displayed text or the stored choice
                // value.
                if (String.Equals(choice.DisplayValue, currentValue, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(choice.Value, currentValue, StringComparison.OrdinalIgnoreCase))
                {
                    T enumValue;
                    // If the matched choice value is not an enum name, the parse result is ignored
                    // and default is returned.
                    Enum.TryParse<T>(choice.Value, out enumValue);
                    return enumValue;
                }
            }

            if (throwIfProblem)
            {
                throw WER.NewInvalidOperationException(WFErr.NotAListField, fieldData.GetDisplayName());
            }

            return default(T);
        }

        /// <summary>
        /// Get the display name for the given field, if it is in use. Else null.
        /// </summary>
        /// <typeparam name="T">An enum type.</typeparam>
        /// <param name="field">The exchange field.</param>
        /// <returns>The display name for the corresponding field. Returns null if the field does not exist or is of a different type than the enum provided.</returns>
        public string GetFieldValueAsEnumDisplayName<T>(ExchangeItemField field) where T : struct
        {
            if (!HasField(field))
            {
                return null;
            }
            // Parse failures return the enum default, so an unparsable value shows the default's
            // display name.
            T value = GetFieldValueAsEnum<T>(field, false);
            string valueName = AttributeHelper.GetDisplayName(value);
            if (String.IsNullOrEmpty(valueName))
            {
                valueName = Convert.ToString(value); 
            }

            return valueName;
        }

        /// <summary>
        /// Get the default value of an enum value for a given field if it exists, null otherwise.
        /// </summary>
        /// <typeparam name="T">An enum type.</typeparam>
        /// <param name="field">The exchange field.</param>
        /// <returns>Returns the default string value for the corresponding value if the enum has a default value, otherwise just returns the string value for the enum paramater value.</returns>
        public string GetFieldValueAsEnumDefaultValue<T>(ExchangeItemField field) where T : struct
        {
            if(!HasField(field))
            {
                return null;
            }

            T value = GetFieldValueAsEnum<T>(field, false);
            // Without a DefaultValue attribute on the member, the member name itself is returned.
            DefaultValueAttribute attribute = AttributeHelper.GetEnumValueAttribute<DefaultValueAttribute>(value);
            if(attribute != null)
            {
                return Convert.ToString(attribute.Value);
            }

            return Convert.ToString(value);
        }

        /// <summary>
        /// Get the type name of this ExchangeItem. Uses the DisplayName attribute on the ExchangeItemType.
        /// </summary>
        /// <returns>String type name.</returns>
        public string GetItemTypeDisplayName()
        {
            return AttributeHelper.GetDisplayName(ItemType);
        }

        /// <summary>
        /// Use this to find out if the data field has a value that is of the enum type given.
        /// </summary>
        /// <typeparam name="T">An enum type.</typeparam>
        /// <param name="field">The exchange field.</param>
        /// <returns>True if the value of the field can be parsed as the enum provided.</returns>
        public bool FieldValueIsEnum<T>(ExchangeItemField @field) where T : struct
        {
            string value = GetFieldValueOrNull(field);
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            T enumValue;
            // Unlike GetFieldValueAsEnum, choice display text is not accepted here.
            if (Enum.TryParse<T>(value, out enumValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clear the fields dictionary for this ExchangeItem.
        /// </summary>
        public void ClearFields()
        {
            fields.Clear();
        }

        /// <summary>
        /// This will be used by the deserializer to reassemble the item.
        /// Use this method instead of the straight dictionary assignments to filter out Items we want to exclude.
        /// </summary>
        /// <param name="item">The ExchangeItemFieldData to set fields with.</param>
        public virtual void SetFieldDataIfApplicable(ExchangeItemFieldData item)
        {
            // Fields that do not apply to this item type are silently dropped, which also filters
            // data read back from older definitions.
            if (FieldIsApplicable(item.FieldName))
            {
                fields[(item.FieldName)] = item;
            }
        }

        /// <summary>
        /// Determines whether the given field is supported by this exchange item.
        /// </summary>
        /// <param name="field">The field to test.</param>
        /// <returns>True if the field is supported; otherwise false.</returns>
        public virtual bool FieldIsApplicable(ExchangeItemField field)
        {
            // The base supports only these common fields; derived items override this to add their
            // own.
            switch (field)
            {
                case ExchangeItemField.Subject:
                case ExchangeItemField.AssignTo:
                case ExchangeItemField.Sensitivity:
                case ExchangeItemField.ReminderMinutesBeforeStart:
                case ExchangeItemField.InReplyTo:
                case ExchangeItemField.Importance:
                case ExchangeItemField.BodyText:
                case ExchangeItemField.TotalWork:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sorts the given fields by the order supplied by <see cref="GetFieldSortOrder"/>; fields not listed go last.
        /// </summary>
        /// <param name="exfields">The fields to sort.</param>
        private void SortExchangeItemFieldList(List<ExchangeItemField> exfields)
        {
            List<ExchangeItemField> sortOrder = GetFieldSortOrder();
            Dictionary<ExchangeItemField, int> orderMap = new Dictionary<ExchangeItemField, int>();
            // The index is taken from the first occurrence; a duplicate in the sort order would
            // make Add throw.
            sortOrder.ForEach((item) => { orderMap.Add(item, sortOrder.IndexOf(item)); });
            exfields.Sort((left, right) =>
            {
                int leftIndex;
                // Fields missing from the order get Int32.MaxValue and sort after all listed ones;
                // List.Sort is unstable, so their relative order is not kept.
                int leftOrder = orderMap.TryGetValue(left, out leftIndex) ? leftIndex : Int32.MaxValue;

                int rightIndex;
                int rightOrder = orderMap.TryGetValue(right, out rightIndex) ? rightIndex : Int32.MaxValue;

                // IndexOf never yields -1 for an item of the list, so these checks do not change
                // the result.
                if (leftOrder == -1)
                {
                    leftOrder = Int32.MaxValue;
                }
                if (rightOrder == -1)
                {
                    rightOrder = Int32.MaxValue;
                }

                return leftOrder.CompareTo(rightOrder);
            });
        }

        /// <summary>
        /// When implemented in a derived class, gets a list of fields that specify 
        /// the order that the list should be sorted by.
        /// </summary>
        /// <returns>A list of sorted fields.</returns>
        protected abstract List<ExchangeItemField> GetFieldSortOrder();

        /// <summary>
        /// Underlying dictionary of fields that make up data in an exchange item.
        /// </summary>
        private ExchangeFieldMap fields = new ExchangeFieldMap();

        /// <summary>
        /// ExchangeItem's required public default constructor for the purposes of XML deserialization.
        /// </summary>
        protected ExchangeItem()
        {
        }

        /// <summary>
        /// Reads an exchange item from an xml reader.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="version">The version of the xml.</param>
        /// <param name="provider">The service provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Moves past the item start element; an empty ExchangeItem element would leave the
                // reader misplaced.
                reader.Read();

                if (reader.Name == ExchangeItem.XmlElementFields)
                {
                    bool isEmpty = reader.IsEmptyElement;
                    // IsEmptyElement is read before Read because it describes the current node
                    // only.
                    reader.Read();

                    if (!isEmpty)
                    {
                        // Each pass reads one field; later duplicates of a field name overwrite
                        // earlier ones, and no applicability filter is applied.
                        do
                        {
                            ExchangeItemFieldData data = new ExchangeItemFieldData();
                            data.ReadXml(reader, version, provider);
                            fields[data.FieldName] = data;
                        } while ((reader.Name != ExchangeItem.XmlElementFields) && (reader.NodeType != XmlNodeType.None));
                        reader.ReadEndElement(); //close fields
                    }
                }
                reader.ReadEndElement(); //close exchange item
            }
        }

        /// <summary>
        /// Writes an exchange item to an xml writer.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(ExchangeItem.XmlElementName);
            writer.WriteStartElement(ExchangeItem.XmlElementFields);
            // Fields are written in dictionary order; ReadXml does not depend on the order.
            foreach (ExchangeItemFieldData fieldData in fields.Values)
            {
                fieldData.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteEndElement(); //close ExchangeItem
        }

        /// <summary>
        /// Implementation of Icloneable.
        /// </summary>
        /// <returns>A deep clone of this ExchangeItem.</returns>
        public ExchangeItem Clone()
        {
            // The memberwise copy shares the id string, which is immutable; only the field map
            // needs a deep copy.
            ExchangeItem clone = (ExchangeItem)this.MemberwiseClone();
            // Without a new map the clone and original would share field data, and edits to one
            // would show in the other.
            clone.Fields = this.Fields.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Implementation of IEquatable.
        /// </summary>
        /// <param name="other">The second ExchangeItem to be compared to.</param>
        /// <returns>True if two ExchangeItems have equal fields in use.</returns>
        public bool Equals(ExchangeItem other)
        {
            if (other == null)
            {
                return false;
            }

            // Equality compares field data only; the item type and item id are ignored, so two
            // types with equal fields compare equal.
            List<ExchangeItemFieldData> thisFieldsInUse = this.GetFieldsInUse();
            List<ExchangeItemFieldData> otherFieldsInUse = other.GetFieldsInUse();

            if (thisFieldsInUse.Count != otherFieldsInUse.Count)
            {
                return false;
            }

            Dictionary<ExchangeItemField, ExchangeItemFieldData> otherFields = new Dictionary<ExchangeItemField, ExchangeItemFieldData>();

            foreach (ExchangeItemFieldData field in otherFieldsInUse)
            {
                // Add would throw on a duplicate field name, which the keyed map prevents.
                otherFields.Add(field.FieldName, field);
            }

            foreach (ExchangeItemFieldData field in thisFieldsInUse)
            {
                if (!otherFields.ContainsKey(field.FieldName))
                {
                    return false;
                }
                if (!field.Equals(otherFields[field.FieldName]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Serializable mapper between ExchangeItemFields and their ExchangeItemFieldDatas.
    /// Indexed by ExchangeItemField.
    /// </summary>
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [Serializable]
    public class ExchangeFieldMap : Dictionary<ExchangeItemField, ExchangeItemFieldData>, ICloneable
    {
        /// <summary>
        /// Gets a deep copy of this instance.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public ExchangeFieldMap Clone()
        {
            ExchangeFieldMap fieldMapCopy = new ExchangeFieldMap();
            foreach (ExchangeItemFieldData field in this.Values)
            {
                // Keys are taken from each field's own name, so a value stored under a different
                // key moves to its own name in the copy.
                fieldMapCopy[field.FieldName] = field.Clone();
            }
            return fieldMapCopy;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }

    /// <summary>
    /// Fancy display of the exchange item properties.
    /// </summary>
    internal class ExchangeItemPropertySummary : SummaryGenerationAttribute
    {
        /// <summary>Gets an xml string that represents the summary of the workflow object.</summary>
        /// <param name="context">Context to use when generating the summary.</param>
        /// <returns>A string that contains the activity summary.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            StringBuilder summary = new StringBuilder();

            // The context value must be an ExchangeItem, or the cast throws; none (no item chosen yet) has no summary.
            ExchangeItem item = (ExchangeItem)context.Value;
            if (item == null)
                return string.Empty;
            summary.AppendPropertySummary(Obnevio.Workflow.CommonWorkflowStrings.Type, AttributeHelper.GetDisplayName(item.ItemType));
            summary.AppendLine();
            summary.Append(String.Format("{0}:", Resources.ExchangeItem_Fields));
            foreach (ExchangeItemFieldData fieldData in item.GetFieldsInUse())
            {
                // IncludeEvenWhenBlank keeps fields with no value in the summary, so every field in use is
                // listed.
                summary.AppendPropertySummary(fieldData.GetDisplayName(), fieldData.GetDisplayValueAsJoinedString(), ActivitySummaryFormatFlags.IncludeEvenWhenBlank);
            }

            return summary.ToString();
        }
    }

    
}
