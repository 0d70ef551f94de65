/*
 * Acts as the designer-side counterpart of DeleteSignaturesActivity. It keeps one
 * DeleteSignatureOptions object, exposes its Target as the editable TargetProperties, and saves
 * and loads those options as XML after the base properties. When a token is renamed, it rewrites
 * the token name inside the signature IDs. It flags a validation error when neither IDs nor a
 * signature filter define what to delete. Publish passes the options object to the runtime
 * activity's Options property.
 */
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.Signatures.Runtime;
using Obnevio.Workflow.ComponentModel;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// ProxyFor pairs this proxy with DeleteSignaturesActivity, and the Designer attribute attaches
    /// DeleteSignaturesValidator for validation.
    /// </summary>
    [Obnevio.Workflow.ComponentModel.ProxyFor(typeof(DeleteSignaturesActivity))]
    [Obnevio.Workflow.CommonWorkflowCategoryAttribute("CategoryMetadata")]
    [Obnevio.Workflow.SRDisplayNameAttribute("DeleteSignaturesActivity_Name")]
    [Obnevio.Workflow.SRDescriptionAttribute("DeleteSignaturesActivity_Desc")]
    [Obnevio.Workflow.SRBitmapAttribute("DeleteSignaturesActivity")]
    [System.ComponentModel.Designer(typeof(DeleteSignaturesValidator), typeof(Obnevio.Workflow.LFValidatorBase))]
    [Obnevio.ComponentModel.HelpTopicAttribute("Delete Document Signatures")]
    [System.ComponentModel.DefaultProperty("TargetProperties")]
    [CombinedPropertiesSummary(new string[] { "ProfileId", "EntryInformation", "TargetProperties" })]
    public class DeleteSignaturesActivityProxy : SingleEntryActivityProxy, UI.DocumentSignatureTarget.IDesigner, ITokenRenamedTarget
    {
        public const string OptionsProperty = "Options";
        public const string TargetPropertiesPropertyName = "TargetProperties";

        public DeleteSignaturesActivityProxy()
        {
        }

        // TargetProperties reads and writes through this object, so replacing Options also
        // replaces the TargetProperties the designer sees.
        private DeleteSignatureOptions options = new DeleteSignatureOptions();

        // The shared target editor hides its no-countersigning choice here and shows
        // delete-specific wording for the ID and filter modes.
        bool Obnevio.Workflow.Activities.Signatures.UI.DocumentSignatureTarget.IDesigner.ShowNoCountersigningOption
        {
            get { return false; }
        }

        string Workflow.Activities.Signatures.UI.DocumentSignatureTarget.IDesigner.SignatureByIDText
        {
            get { return Resources.DeleteSignatures_Target_ByIDText; }
        }

        string Workflow.Activities.Signatures.UI.DocumentSignatureTarget.IDesigner.SignaturesByFilterText
        {
            get { return Resources.DeleteSignatures_Target_ByFilterText; }
        }

        [SRDisplayName("DeleteSignature_SignedDocument")]
        [Sortable(10)]
        [BindingTarget(true)]
        [EditControlAttribute(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [SREntryInformationSummary("SignedDocument", false)]
        public override Obnevio.Workflow.ComponentModel.EntryInformation82 EntryInformation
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

        [System.ComponentModel.Browsable(false)]
        public DeleteSignatureOptions Options
        {
            get { return this.options; }
            set
            {
                // DeleteSignatureOptions does not overload ==, so this is a reference check:
                // assigning the same instance raises no notification, while an equal but distinct
                // instance does.
                if (this.options != value)
                {
                    DeleteSignatureOptions oldValue = this.options;
                    this.options = value;
                    this.OnPropertyChanged(OptionsProperty, oldValue, value);
                }
            }
        }

        [SRDisplayName("DeleteSignature_Target_Name")]
        [EditControlAttribute(typeof(UI.DocumentSignatureTarget))]
        [Sortable(20)]
        [SignatureTargetPropertiesSummary(true)]
        public SignatureTargetProperties TargetProperties
        {
            // The target is stored only inside options, so this reads whatever Options currently
            // holds.
            get { return this.options.Target; }
            set
            {
                if (this.options.Target != value)
                {
                    SignatureTargetProperties oldValue = this.options.Target;
                    this.options.Target = value;
                    // The change is reported under the TargetProperties name even though it is
                    // made inside Options.
                    this.OnPropertyChanged(TargetPropertiesPropertyName, oldValue, value);
                }
            }
        }

        public override object GetProperty(string name)
        {
            // GetProperty, SetProperty and GetPropertyNames together make TargetProperties
            // reachable by name alongside the base properties; Options is not listed among them.
            if (name == TargetPropertiesPropertyName)
            {
                return this.TargetProperties;
            }
            return base.GetProperty(name);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TargetPropertiesPropertyName)
            {
                // A value of any other type throws InvalidCastException at this cast; null passes
                // it.
                this.TargetProperties = (SignatureTargetProperties)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>();
            names.AddRange(base.GetPropertyNames());
            names.Add(TargetPropertiesPropertyName);
            return names.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Runs after base publishing and passes this proxy's options object as the value of
            // the runtime activity's Options property.
            publisher.AssignToProperty(this, OptionsProperty, this.Options);
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // IDs are rewritten in place in the stored array, so no new value is assigned and the
            // change is announced through a property refresh instead of OnPropertyChanged.
            string[] ids = this.options.Target.TargetSignatureIds;
            if (ids != null)
            {
                bool changed = false;
                for (int i = 0; i < ids.Length; i++)
                {
                    string name;
                    if (ActivityTokenUtil.UpdateNameOfTokens(ids[i], oldName, newName, part, data, out name, null))
                    {
                        ids[i] = name;
                        changed = true;
                    }
                }
                // The refresh and summary update only run when at least one ID actually contained
                // the renamed token.
                if (changed)
                {
                    NotifyPropertyRefresh(TargetPropertiesPropertyName, false, true, true);
                    this.Description.RefreshSummary();
                }
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Options are read right after the base properties, and WriteProperties writes them in
            // the same order; the two orders must stay matched for saved workflows to load. Null
            // is passed for the version and the provider.
            this.options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            if (propertyName == TargetPropertiesPropertyName)
            {
                // We need to know whether the signature IDs parameter is explicitly setup. If not, it's required that
                // a signature filter is explicitly setup to clarify what signatures this activity is going to delete.
                bool setSignatureIds = TargetProperties.TargetSignatureIds == null || TargetProperties.TargetSignatureIds.Length == 0 || string.IsNullOrEmpty(TargetProperties.TargetSignatureIds[0]);
                // setSignatureIds is true when IDs are absent: null, an empty array, or a first
                // entry that is null or empty; only the first entry is inspected. The error needs
                // this together with the DocumentOnly level; IDs being set, or any other level,
                // passes.
                if (setSignatureIds && TargetProperties.SigningLevel == DocumentSigningLevel.DocumentOnly)
                {
                    collection.AddError(Obnevio.Workflow.ActivityWarnings.SignaturesToDeleteNotSet, 1);
                };
            }
            base.ValidateProperty(propertyName, collection);
        }
    }
}
