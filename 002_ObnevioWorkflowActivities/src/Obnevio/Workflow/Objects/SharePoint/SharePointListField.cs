using System;
using System.Collections.ObjectModel;
using Obnevio.Workflow.Activities.SharePoint;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects.SharePoint
{
    /// <summary>Yes/no attributes of a list field, as the server reads them (<see cref="SharePointFieldData.FieldAttributes"/>).</summary>
    [Flags]
    public enum SharePointListFieldAttributes
    {
        Required = SharePointFieldData.FieldAttributes.Required,
        Fillin = SharePointFieldData.FieldAttributes.FillInChoice,
        Percentage = SharePointFieldData.FieldAttributes.Percentage,
        PeopleOnly = SharePointFieldData.FieldAttributes.UserSelectionPeopleEnabled,
    }

    /// <summary>Text attributes of a list field (<see cref="SharePointFieldData.PropertyType"/>).</summary>
    public enum SharePointListFieldProperty
    {
        Format = SharePointFieldData.PropertyType.Format,
        MaxLength = SharePointFieldData.PropertyType.MaxLength,
    }

    /// <summary>The Format of a date and time field.</summary>
    public enum SharePointListFieldFormat
    {
        DateOnly,
        DateTime,
    }

    /// <summary>A field of a SharePoint list, as the workflow server reports it (<see cref="SharePointFieldData"/>).</summary>
    public class SharePointListField
    {
        private readonly SharePointFieldData data;

        public SharePointListField(SharePointFieldData data)
        {
            this.data = data;
        }

        public string Id
        {
            get { return this.data.Id; }
        }

        public string Name
        {
            get { return this.data.Name; }
        }

        public string DisplayName
        {
            get { return this.data.DisplayName; }
        }

        public SharePointColumnType Type
        {
            get { return this.data.Type; }
        }

        public string DefaultValue
        {
            get { return this.data.DefaultValue; }
        }

        public ReadOnlyCollection<string> Choices
        {
            get { return this.data.Choices.AsReadOnly(); }
        }

        /// <summary>Whether the field takes several values (multiple choice, several users).</summary>
        public bool IsMultivalued
        {
            get { return this.Type == SharePointColumnType.MultiChoice || this.Type == SharePointColumnType.UserMulti; }
        }

        public bool HasAttribute(SharePointListFieldAttributes attribute)
        {
            return (this.data.Attributes & (SharePointFieldData.FieldAttributes)attribute) != 0;
        }

        /// <summary>The text of the attribute; false when the field has it empty.</summary>
        public bool TryGetProperty(SharePointListFieldProperty property, ref string value)
        {
            string found;
            if (!this.data.Properties.TryGetValue((SharePointFieldData.PropertyType)property, out found) || string.IsNullOrEmpty(found))
                return false;
            value = found;
            return true;
        }

        /// <summary>The Format of the field; null when it names none of <see cref="SharePointListFieldFormat"/>.</summary>
        public SharePointListFieldFormat? GetFormat()
        {
            string format = null;
            SharePointListFieldFormat result;
            return this.TryGetProperty(SharePointListFieldProperty.Format, ref format) && Enum.TryParse(format, out result) ? result : (SharePointListFieldFormat?)null;
        }

        public static string GetTypeDisplayName(SharePointListField field)
        {
            return field.Type.GetEnumDisplayName();
        }
    }
}
