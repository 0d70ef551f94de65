using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obnevio.Workflow.Activities.SharePoint;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>A list of a SharePoint site as the workflow server reads it from the site's list collection.</summary>
    [DataContract]
    [Serializable]
    public class SharePointListData
    {
        [DataMember] public string Title { get; set; }
        [DataMember] public string Id { get; set; }
        [DataMember] public string DefaultViewUrl { get; set; }

        /// <summary>1: folders can be made in the list; 2: the list is a document library.</summary>
        [DataMember] public int Flags { get; set; }
    }

    /// <summary>A field of a SharePoint list as the workflow server reads it from the list's schema.</summary>
    [DataContract]
    [Serializable]
    public class SharePointFieldData
    {
        /// <summary>Yes/no attributes of a field, named as the field's schema names them (except the ones set apart).</summary>
        [Flags]
        public enum FieldAttributes
        {
            Required = 0x1,
            FillInChoice = 0x2,
            Percentage = 0x4,
            DisplayNameHidden = 0x8,
            NameHidden = 0x10,
            UserSelectionPeopleEnabled = 0x20,
        }

        /// <summary>Text attributes of a field, named as the field's schema names them.</summary>
        public enum PropertyType
        {
            Format,
            MaxLength,
        }

        [DataMember] public string Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public SharePointColumnType Type { get; set; }
        [DataMember] public FieldAttributes Attributes { get; set; }
        [DataMember] public Dictionary<PropertyType, string> Properties { get; set; } = new Dictionary<PropertyType, string>();
        [DataMember] public string DefaultValue { get; set; }
        [DataMember] public List<string> Choices { get; set; } = new List<string>();

        public void SetAttribute(FieldAttributes attribute, bool set)
        {
            Attributes = set ? Attributes | attribute : Attributes & ~attribute;
        }
    }
}
