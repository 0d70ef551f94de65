using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// A field of a forms business process as the forms server describes it, with its attribute.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ObnevioFormAttributeData
    {
        /// <summary>The field stands for a process attribute.</summary>
        public const int ATTRIBUTE_IDENTIFIER = 0x1;
        /// <summary>The attribute is the primary one of its field.</summary>
        public const int PRIMARY_ATTRIBUTE_IDENTIFIER = 0x2;
        /// <summary>The attribute holds other attributes.</summary>
        public const int COMPLEX_IDENTIFIER = 0x4;
        /// <summary>The attribute repeats (it or a parent is a collection).</summary>
        public const int REPEATING_IDENTIFIER = 0x8;
        /// <summary>The field is on a form.</summary>
        public const int FORM_IDENTIFIER = 0x10;
        /// <summary>A choice field that also takes a value not among its choices.</summary>
        public const int ALLOWS_OTHER_VALUE_IDENTIFIER = 0x20;

        [DataMember] public string AttributeId { get; set; }
        [DataMember] public string AttributeName { get; set; }
        [DataMember] public string AttributeType { get; set; }
        [DataMember] public string ParentCollectionId { get; set; }
        [DataMember] public string FieldId { get; set; }
        [DataMember] public int FieldType { get; set; }
        [DataMember] public string MemberPath { get; set; }
        [DataMember] public string FormName { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public string ToolTip { get; set; }
        [DataMember] public int Position { get; set; }
        [DataMember] public string[] Choices { get; set; }
        [DataMember] public string[] ChoiceValues { get; set; }
        [DataMember] public int Flags { get; set; }
    }

    /// <summary>
    /// A business process of the forms server.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ObnevioFormBusinessProcessData
    {
        /// <summary>The process is active.</summary>
        public const int ACTIVE_IDENTIFIER = 0x1;

        [DataMember] public string ProcessId { get; set; }
        [DataMember] public string ProcessName { get; set; }
        [DataMember] public int Flags { get; set; }
    }
}
