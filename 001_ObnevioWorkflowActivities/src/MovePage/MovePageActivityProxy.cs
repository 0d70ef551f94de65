/*
 * Exposes the move-page settings of a workflow activity to the designer as three editable
 * properties: Action, PageRange and PageLocation. All three live in one MovePageOptions instance,
 * while the source and target entries are kept by the base class. Designer edits go through the
 * property setters, which raise change notifications. Access by name goes through GetProperty,
 * SetProperty and GetPropertyNames, which must agree on the same three names. The options object
 * is written and read as XML after the base properties and handed to the publisher as a whole, and
 * token names inside its page range and insert index are rewritten when a token is renamed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

using Obnevio.Workflow.Activities.MovePage.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.MovePage
{
    [SRDisplayName("MovePageActivity_Name")]
    [SRDescription("MovePageActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("movePage")]
    [DesignerVisible(true)]
    [DefaultProperty("Action")]
    [HelpTopic("Move Pages")]
    [ProxyFor(typeof(MovePageActivity))]
    [CombinedPropertiesSummary(new string[] { "ProfileId", "PageLocation" })]
    [Designer(typeof(MovePageValidator), typeof(LFValidatorBase))]
    [SRManagedToken("MovedPagesToken", typeof(int), true, MetaTypes = TokenMetaTypes.ErrorNumberAndMessage)]
    public class MovePageActivityProxy : DoubleEntryActivityProxy, ITokenRenamedTarget
    {
        // These names serve both for change notifications and for by-name access in GetProperty,
        // SetProperty and GetPropertyNames, so renaming one means all three methods must follow.
        protected const string MoveActionPropertyName = "Action";
        protected const string PageLocationPropertyName = "PageLocation";
        protected const string PageRangePropertyName = "PageRange";

        private const string OptionsPropertyName = "movePageOptions";

        // Single store for the move settings: Action, PageRange and PageLocation read and write
        // through it, and it is the object that gets serialized and published.
        private MovePageOptions options = new MovePageOptions();
        

        public MovePageActivityProxy()
        {
        }

        [SRDisplayName("MovePageActivity_MoveAction_Name")]
        [Sortable(10)]
        [EditControl(typeof(MovePageActionEditControl), false)]
        public MovePageOptions.MoveAction Action
        {
            get
            {
                return this.options.Action;
            }
            set
            {
                // Only a real change raises a notification, and the old value is captured before
                // assignment so the event carries both values; PageLocation and PageRange follow
                // the same pattern.
                if (this.options.Action != value)
                {
                    MovePageOptions.MoveAction old = this.options.Action;
                    this.options.Action = value;
                    OnPropertyChanged(MoveActionPropertyName, old, value);
                }
            }
        }

        // Overridden only to attach designer attributes, so storage and behaviour stay in the base
        // class. The Sortable keys in this class run Action 10, EntryInformation 20, TargetEntry
        // 30, PageRange 40 and PageLocation 50.
        [SRDisplayName("MovePageActivity_EntryInformation_Name")]
        [Sortable(20)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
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

        [SRDisplayName("MovePageActivity_PageLocation_Name")]
        [Sortable(50)]
        [EditControl(typeof(MovePageLocationEditControl), UseDefaultEditControl = false)]
        [MovePageSummary]
        public MovePageLocationOptions PageLocation
        {
            get
            {
                return this.options.PageLocation;
            }
            set
            {
                if (this.options.PageLocation != value)
                {
                    MovePageLocationOptions old = this.options.PageLocation;
                    this.options.PageLocation = value;
                    OnPropertyChanged(PageLocationPropertyName, old, value);
                }
            }
        }

        [CommonWorkflowDisplayName("PageRange")]
        [EditControl(typeof(MovePageRangeEditControl), false)]
        [Sortable(40)]
        public string PageRange
        {
            get
            {
                return this.options.PageRange;
            }
            set
            {
                if (this.options.PageRange != value)
                {
                    string old = this.options.PageRange;
                    this.options.PageRange = value;
                    OnPropertyChanged(PageRangePropertyName, old, value);
                }
            }
        }

        [SRDisplayName("MovePageActivity_TargetEntry_Name")]
        [Sortable(30)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        public override EntryInformation82 TargetEntry
        {
            get
            {
                return base.TargetEntry;
            }
            set
            {
                base.TargetEntry = value;
            }
        }

        // Resolves the three move settings by name and defers every other name to the base class,
        // so base properties stay reachable.
        public override object GetProperty(string propertyName)
        {
            if (propertyName == MoveActionPropertyName)
                return this.Action;
            else if (propertyName == PageLocationPropertyName)
                return this.PageLocation;
            else if (propertyName == PageRangePropertyName)
                return this.PageRange;
            else
                return base.GetProperty(propertyName);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first and the three move settings are appended, and the list is
            // returned read-only so callers cannot alter it.
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(MoveActionPropertyName);
            list.Add(PageLocationPropertyName);
            list.Add(PageRangePropertyName);

            return list.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Publishes the whole options object under the name Options, the same name as the
            // MovePageOptions-typed property of MovePageTaskOptions, rather than the three
            // settings one by one.
            publisher.AssignToProperty(this, "Options", options);
        }

        // Returns true once a move setting is assigned. The casts throw InvalidCastException if
        // value has another type, and assigning through the properties keeps their change
        // notifications.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == MoveActionPropertyName)
            {
                this.Action = (MovePageOptions.MoveAction)value;
                return true;
            }
            else if (propertyName == PageLocationPropertyName)
            {
                this.PageLocation = (MovePageLocationOptions)value;
                return true;
            }
            else if (propertyName == PageRangePropertyName)
            {
                this.PageRange = (string)value;
                return true;
            }
            else
                return base.SetProperty(propertyName, value);
        }

        // Rewrites references to a renamed token inside the page range text and inside the insert
        // index of the location. Each property that changed is refreshed on its own, and the
        // summary is refreshed once at the end.
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool changed = false;

            string newPageRange = null;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.PageRange, oldName, newName, part, data, out newPageRange))
            {
                // The value is written to the options directly, which bypasses the PageRange
                // setter and its OnPropertyChanged; NotifyPropertyRefresh updates the display
                // instead.
                this.options.PageRange = newPageRange;
                NotifyPropertyRefresh(PageRangePropertyName, false, true, true);
                changed = true;
            }

            string newPageLocationString = null;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.PageLocation.PageInsertIndex, oldName, newName, part, data, out newPageLocationString))
            {
                // The location is swapped for a clone before editing, so the instance it held
                // before is not changed in place.
                this.options.PageLocation = this.options.PageLocation.Clone();
                this.options.PageLocation.PageInsertIndex = newPageLocationString;
                NotifyPropertyRefresh(PageLocationPropertyName, false, true, true);
                changed = true;
            }

            // A single summary refresh covers the case where both values changed.
            if (changed)
            {
                Description.RefreshSummary();
            }
        }
        
        // Options are read after the base properties, the same order WriteProperties uses. The
        // version argument is passed as null.
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            
            this.options.ReadXml(reader, null, this);
        }
        
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if ((propertyName == PageRangePropertyName) &&
                this.PageRange == " ")
            {
                collection.AddError(ActivityWarnings.Validation_MustBeSpecified, CommonWorkflowStrings.PageRange);
            }
            // An insert location needs a page number, so null or empty text is an error. Other
            // text is left for GetTargetPageLoc in the task module to judge at run time.
            if ((propertyName == PageLocationPropertyName) &&
                this.PageLocation.PageLocation == MovePageLocation.Insert &&
                String.IsNullOrEmpty(this.PageLocation.PageInsertIndex))
            {
                collection.AddError(ActivityWarnings.Validation_MovePagePageNumberIsNull, Resources.MovePageActivity_PageLocation_Name);
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            this.options.WriteXml(writer, this);
        }
    }
}
