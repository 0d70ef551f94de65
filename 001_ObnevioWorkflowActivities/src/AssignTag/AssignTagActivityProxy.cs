using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
namespace Obnevio.Workflow.Activities.AssignTag
{
    using Obnevio.Workflow;
    using AssignTagTag = Activities.AssignTag.AssignTagOptions;

    [SRBitmap("assignTag")]
    [SRDisplayName("AssignTagActivity_Name")]
    [SRDescription("AssignTagActivity_Desc")]
    [CombinedPropertiesSummaryAttribute(new[] { "ProfileId", "EntryInformation", "TagData" })]
    [DefaultProperty("TagData")]
    [CommonWorkflowCategory("CategoryMetadata")]
    [HelpTopic("Assign Tags")]
    [ProxyFor(typeof(Activities.AssignTag.AssignTagTaskActivity))]
    [DesignerVisible(true)]
    [System.ComponentModel.Designer(
      typeof(AssignTagValidator),
      typeof(Obnevio.Workflow.LFValidatorBase))]
    public class AssignTagActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        // Keys used by GetProperty and SetProperty. OptionsPropertyName names the runtime activity
        // property that Publish assigns, not a property of this proxy.
        protected const string RemoveTagDataPropertyName = "RemoveTagData";
        protected const string SetTagDataPropertyName = "SetTagData";
        protected const string TagDataPropertyName = "TagData";
        protected const string OptionsPropertyName = "Options";

        #region Constructors
        public AssignTagActivityProxy()
        : base()
        {
        }
        #endregion Constructors

        #region Properties

        [SRDisplayName("AssignTagActivity_TagData_Name")]
        [Sortable(11)]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.HasValue)]
        [EditControl(typeof(TagsEditControl), false)]
        [AssignTagOptionsSummary]
        public AssignTagTag TagData
        {
            get { return _options; }
            set
            {
                // AssignTagOptions does not overload !=, so this compares references. Assigning a
                // new object with the same tags still counts as a change, while editing the
                // current object's lists in place raises no notification.
                if (_options != value)
                {
                    AssignTagTag oldValue = _options;
                    _options = value;
                    OnPropertyChanged(TagDataPropertyName, oldValue, value);
                }
            }
        }

        // Hidden from the property grid. It returns the live list, so adding to it changes the
        // stored data without a change notification, and it is null when TagData or its set list
        // is null.
        [SRDisplayName("AssignTagActivity_SetTagData_Name")]
        [Sortable(12)]
        [Browsable(false)]
        public List<TagValue> SetTagData
        {
            get
            {
                if (_options != null)
                {
                    return _options.SetTagData;
                }
                return null;
            }
        }

        // Same read-through view as SetTagData, for the list of tags to remove.
        [SRDisplayName("AssignTagActivity_RemoveTagData_Name")]
        [Sortable(13)]
        [Browsable(false)]
        public List<TagValue> RemoveTagData
        {
            get
            {
                if (_options != null)
                {
                    return _options.RemoveTagData;
                }
                return null;
            }
        }

        // Overridden only to carry its own designer attributes; both accessors go straight to the
        // base property.
        [SRDisplayName("AssignTagActivity_Entry_Name")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return base.EntryInformation;
            }
            set
            {
                base.EntryInformation = value;
            }
        }

        #endregion Properties

        #region IActivityProxyEx implementation

        // Resolves the three tag property names here and passes every other name to the base
        // proxy.
        public override object GetProperty(
        string propertyName)
        {
            if (propertyName == SetTagDataPropertyName)
            {
                return SetTagData;
            }
            else if (propertyName == RemoveTagDataPropertyName)
            {
                return RemoveTagData;
            }
            else if (propertyName == TagDataPropertyName)
            {
                return TagData;
            }

            return base.GetProperty(propertyName);
        }

        // Writing either list replaces the whole options object. A new AssignTagOptions takes the
        // supplied list and shares the current object's other list, then goes through TagData so
        // OnPropertyChanged fires. For example, setting SetTagData to [A] while RemoveTagData is
        // [B] yields a new object with [A] and the same [B] list. The value is cast directly, so a
        // value of another type throws InvalidCastException.
        public override bool SetProperty(
        string propertyName,
        object value)
        {
            if (propertyName == SetTagDataPropertyName)
            {
                List<TagValue> tags = (List<TagValue>)value;
                AssignTagTag activityOptions = new AssignTagTag();
                activityOptions.SetTagData = tags;
                activityOptions.RemoveTagData = _options.RemoveTagData;
                this.TagData = activityOptions;
                return true;
            }
            else if (propertyName == RemoveTagDataPropertyName)
            {
                List<TagValue> tags = (List<TagValue>)value;
                AssignTagTag activityOptions = new AssignTagTag();
                activityOptions.SetTagData = _options.SetTagData;
                activityOptions.RemoveTagData = tags;
                this.TagData = activityOptions;
                return true;
            }
            else if (propertyName == TagDataPropertyName)
            {
                TagData = (AssignTagTag)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        // Only TagData is listed; SetTagData and RemoveTagData are still served by GetProperty and
        // SetProperty but are not advertised.
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(TagDataPropertyName);
            return propertyNames.AsReadOnly();
        }

        // After the base properties, passes the current options object to the publisher as the
        // activity's Options property.
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(
            this,
            OptionsPropertyName,
            _options);
        }

        // UpdateNameOfTokens rewrites matching comments in place and returns a cloned options
        // object. Only when something changed is _options swapped directly, bypassing the TagData
        // setter, so the grid and the summary are refreshed by hand instead.
        void ITokenRenamedTarget.OnTokenRenamed(
        string oldName,
        string newName,
        IActivityProxyEx source,
        TokenRenamedPart part,
        object data)
        {
            AssignTagTag newOptions;
            if (UpdateNameOfTokens(_options, oldName, newName, part, data, out newOptions))
            {
                _options = newOptions;
                NotifyPropertyRefresh(TagDataPropertyName, false, true, true);
                this.Description.RefreshSummary();
            }
        }
        #endregion IActivityProxyEx implementation

        #region ILfSerializable implementation

        // Reads the options element written after the base properties. ReadXml appends the tags it
        // reads to the lists of the existing _options object.
        protected override void ReadProperties(
        XmlReader reader)
        {
            base.ReadProperties(reader);

            _options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(
        XmlWriter writer)
        {
            base.WriteProperties(writer);

            _options.WriteXml(writer, null);
        }

        #endregion ILfSerializable implementation

        #region ObnevioActivityProxyBase overrides

        // Reports an error only when both lists are null or empty; one non-empty list, set or
        // remove, is enough. Checks on each tag are done by AssignTagValidator.
        protected override void ValidateProperty(
        string propertyName,
        IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == TagDataPropertyName)
            {
                if (SetTagData == null || SetTagData.Count == 0)
                {
                    if (RemoveTagData == null || RemoveTagData.Count == 0)
                    {
                        collection.AddError(
                        ActivityWarnings.Validation_NoTagsConfigured);
                    }
                }
            }
        }

        #endregion ObnevioActivityProxyBase overrides

        // Starts as an empty options object, so a new proxy's list views return empty lists.
        private AssignTagTag _options = new AssignTagTag();
        #region private Methods
        // Returns true when at least one comment in either list held the renamed token. The
        // comments are rewritten in place on tagValues' own TagValue objects before both lists are
        // cloned, so the passed-in options and newTags both carry the new text. When nothing
        // matched, newTags is an empty options object, which OnTokenRenamed ignores.
        public static bool UpdateNameOfTokens(
          AssignTagTag tagValues,
          string oldName,
          string newName,
          TokenRenamedPart part,
          object data,
          out AssignTagTag newTags)
        {
            var temp = new AssignTagTag();
            // The | does not short-circuit: set-tag and remove-tag comments are both visited on
            // this call.
            if (UpdateComment(tagValues.SetTagData, oldName, newName, part, data)
              | UpdateComment(tagValues.RemoveTagData, oldName, newName, part, data))
            {
                temp.SetTagData = new List<TagValue>();
                foreach (var setTag in tagValues.SetTagData)
                {
                    temp.SetTagData.Add(setTag.Clone());
                }
                temp.RemoveTagData = new List<TagValue>();
                foreach (var removeTag in tagValues.RemoveTagData)
                {
                    temp.RemoveTagData.Add(removeTag.Clone());
                }
                newTags = temp;
                return true;
            }
            newTags = temp;
            return false;
        }

        // Runs token renaming over every tag's comment in the list, writes back each comment whose
        // text changed, and returns true if any did.
        private static bool UpdateComment(
          List<TagValue> tags,
          string oldName,
          string newName,
          TokenRenamedPart part,
          object data)
        {
            var updated = false;
            foreach (var tag in tags)
            {
                string newValue;
                if (ActivityTokenUtil.UpdateNameOfTokens(tag.Comment, oldName, newName, part, data, out newValue, null))
                {
                    tag.Comment = newValue;
                    updated = true;
                }
            }
            return updated;
        }
        #endregion private Methods
    }
}
