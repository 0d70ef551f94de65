using System;
using System.Xml;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;

namespace Obnevio.Workflow.Conditions.Proxies
{
    /// <summary>
    /// A condition of the editor on an entry (the one its binding names). It runs as the business-process entry
    /// filter of its kind; a kind that has no such filter is saved as Unknown, which the runtime evaluates as false.
    /// </summary>
    public abstract class EntryConditionProxy : ConditionEx, IEntryCondition
    {
        private readonly EntryConditionType kind;

        protected EntryConditionProxy()
            : this(EntryConditionType.Unknown)
        {
        }

        protected EntryConditionProxy(EntryConditionType kind)
        {
            this.kind = kind;
        }

        public override EntryConditionType ConditionType
        {
            get { return this.kind; }
        }

        public ActivityBindingProxy EntryInformation { get; set; }

        /// <summary>Whether the operator may compare the entry before and after a change.</summary>
        public bool AllowChangeOperator { get; set; }
    }

    /// <summary>A condition on a field's value, saved with the field's name and type as the metadata field filter reads them.</summary>
    public class EntryFieldConditionProxy : EntryConditionProxy
    {
        public EntryFieldConditionProxy() : base(EntryConditionType.Field) { }

        public string FieldName { get; set; }

        public MetadataFieldType FieldType { get; set; }

        protected override void SaveXmlInternal(XmlElement myElement, IServiceProvider provider)
        {
            myElement.SetAttribute("FieldType", this.FieldType.ToString());
            myElement.SetAttribute("FieldName", this.FieldName);
        }
    }

    public class EntryNameConditionProxy : EntryConditionProxy { public EntryNameConditionProxy() : base(EntryConditionType.Name) { } }
    public class EntryParentConditionProxy : EntryConditionProxy { public EntryParentConditionProxy() : base(EntryConditionType.Parent) { } }
    public class EntryPathConditionProxy : EntryConditionProxy { public EntryPathConditionProxy() : base(EntryConditionType.Path) { } }

    /// <summary>A condition on whether a tag is set, saved with the tag's name as the metadata tag filter reads it.</summary>
    public class EntryTagConditionProxy : EntryConditionProxy
    {
        public EntryTagConditionProxy() : base(EntryConditionType.Tag) { }

        public string TagName { get; set; }

        protected override void SaveXmlInternal(XmlElement myElement, IServiceProvider provider)
        {
            myElement.SetAttribute("Tag", this.TagName);
        }
    }

    public class EntryTemplateConditionProxy : EntryConditionProxy { public EntryTemplateConditionProxy() : base(EntryConditionType.Template) { } }
    public class EntryVolumeConditionProxy : EntryConditionProxy { }
    public class IsRecordConditionProxy : EntryConditionProxy { }
    public class IsVersionedConditionProxy : EntryConditionProxy { }
    public class EntryParentIdConditionProxy : EntryConditionProxy { }
    public class FolderDocCountConditionProxy : EntryConditionProxy { }
    public class FolderFolderCountConditionProxy : EntryConditionProxy { }
    public class FolderEntryCountConditionProxy : EntryConditionProxy { }
    public class DocPageCountConditionProxy : EntryConditionProxy { public DocPageCountConditionProxy() : base(EntryConditionType.PageCount) { } }
    public class DocumentSignatureCountConditionProxy : EntryConditionProxy { }
    public class DocumentSignatureReasonProxy : EntryConditionProxy { }
    public class DocumentSignatureStatusConditionProxy : EntryConditionProxy { }
    public class DocumentSignatureSignedByGroupConditionProxy : EntryConditionProxy { }
    public class DocumentSignatureSignedByUserConditionProxy : EntryConditionProxy { }
    public class WithinFolderConditionProxy : EntryConditionProxy { }
    public class WithinParentFolderConditionProxy : EntryConditionProxy { }
    public class WithinFolderConditionRecursiveProxy : EntryConditionProxy { }
    public class WithinParentFolderConditionRecursiveProxy : EntryConditionProxy { }
    public class DocExtensionConditionProxy : EntryConditionProxy { public DocExtensionConditionProxy() : base(EntryConditionType.Extension) { } }
    public class DocStampConditionProxy : EntryConditionProxy { }
    public class AnnotationTextConditionProxy : EntryConditionProxy { }
    public class EntryIdConditionProxy : EntryConditionProxy { }
    public class EntryTypeConditionProxy : EntryConditionProxy { public EntryTypeConditionProxy() : base(EntryConditionType.Type) { } }
    public class EntryServerConditionProxy : EntryConditionProxy { }
    public class EntryRepositoryConditionProxy : EntryConditionProxy { }

    /// <summary>A condition on the user who changed the entry.</summary>
    public class UserNameConditionProxy : ConditionEx
    {
        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.User; }
        }
    }

    /// <summary>A condition on the groups of the user who changed the entry; no entry filter evaluates it.</summary>
    public class UserIsInGroupConditionProxy : ConditionEx
    {
        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Unknown; }
        }
    }

    /// <summary>A condition on a token's value; no entry filter evaluates it.</summary>
    public class TokenConditionProxy : ConditionEx
    {
        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Unknown; }
        }
    }
}
