/*
 * Serves as the shared base for PDF form activities. It holds one PDFFormFieldOptions object,
 * reads and writes it as XML, validates it, and finds the attached PDF through the root activity's
 * attachment container. On publish it expands into three generated activities in a fixed order. A
 * download activity writes the bound entry to a temporary file, a PDF field activity processes
 * that file, and a delete activity removes it. The path returned by the first step feeds the other
 * two. Subclasses supply the task type and may copy more settings onto the generated field
 * activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Collections.ObjectModel;
using System.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.Files;
using Obnevio.Workflow.ComponentModel.Design;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.PDF.UI;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI;
using static Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// Attaches PDFAttachmentValidator, which checks the attached file and the token strings of
    /// this proxy.
    /// </summary>
    [Designer(typeof(PDFAttachmentValidator), typeof(LFValidatorBase))]
    [ProxyFor(typeof(SequenceActivity))]
    public abstract class PDFFieldActivityProxyBase : SingleEntryActivityProxy, IAttachedPropertyActivity<WorkflowAttachmentFile>, IManageTokens, ITokenRenamedTarget
    {

        /// <summary>
        /// The single name under which the options are read, set, listed, validated and reported as
        /// changed.
        /// </summary>
        protected const string OptionsPropertyName = "Options";

        /// <summary>
        /// Records whether or not the no token name error message has been added to avoid duplicates.
        /// </summary>
        protected bool noTokenNameError = false;

        /// <summary>
        /// Gets the task type performed by this activity.
        /// </summary>
        protected abstract PDFFormFieldTaskType TaskType
        {
            get;
        }

        /// <summary>
        /// Starts as an empty options object, so Options is not null on a new proxy; reading XML
        /// later replaces it.
        /// </summary>
        private PDFFormFieldOptions options = new PDFFormFieldOptions();

        /// <summary>
        /// PDF Form
        /// </summary>
        protected PDFFieldActivityProxyBase()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the template entry information.
        /// </summary>
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl=false),
        SREntryInformationSummary("PDF", false),
        BindingTarget(true),
        SRDisplayName("PDFFieldActivity_Entry_Name")]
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

        /// <summary>
        /// Gets or sets options for a PDF Form workflow activity.
        /// </summary>
        public virtual PDFFormFieldOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                // Change notification fires only when the reference differs. Editing the current
                // instance in place raises nothing, which is why callers assign a modified clone.
                if (!object.ReferenceEquals(options, value))
                {
                    PDFFormFieldOptions fileValue = this.options;
                    this.options = value;
                    OnPropertyChanged(OptionsPropertyName, fileValue, value);
                    RefreshRootSummary();
                }
            }
        }

        string IAttachedPropertyActivity<WorkflowAttachmentFile>.AttachedPropertyId
        {
            get
            {
                return options.AttachmentId;
            }
            set
            {
                // Cloning before setting AttachmentId hands the Options setter a new reference, so
                // the change is recorded and the summary refreshes.
                PDFFormFieldOptions newOptions = options.Clone();
                newOptions.AttachmentId = value;
                this.Options = newOptions;

                RefreshRootSummary();
            }
        }

        /// <summary>
        /// Gets or sets the input attachment.
        /// </summary>
        [Browsable(false)]
        public virtual WorkflowAttachmentFile Attachment
        {
            get
            {
                // Returns null in three cases: no attachment id is set, the root activity is not
                // an attachment container, or the container has no attachment collection.
                if (string.IsNullOrEmpty(options.AttachmentId))
                {
                    return null;
                }
                IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    var attachments = AttachedPropertyUtils.GetAttachments(container, false);
                    if (attachments != null)
                    {
                        return attachments.GetProperty(options.AttachmentId);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the value of a property by its name.
        /// </summary>
        /// <param name="propertyName">Name of the property to retrieve.</param>
        /// <returns>value of the property.</returns>
        public override object GetProperty(string propertyName)
        {
            // Routes the options name to the Options property, so generic property access and XML
            // reading use the same state.
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of a property by its name.
        /// </summary>
        /// <param name="propertyName">Name of the property to set.</param>
        /// <param name="value">Value of the property.</param>
        /// <returns>true if the setting of the property value was successful</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            // Goes through the Options setter, so change notification and the summary refresh
            // still happen. A value of another type throws InvalidCastException.
            if (propertyName == OptionsPropertyName)
            {
                this.Options = (PDFFormFieldOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets a ReadOnlyCollection of property names for this proxy.
        /// </summary>
        /// <returns>name of the builtin properties for this proxy</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            return new List<string>(base.GetPropertyNames())
            {
                OptionsPropertyName
            }.AsReadOnly();
        }

        /// <summary>
        /// Publishes this proxy into the given publisher.
        /// </summary>
        /// <param name="publisher">Underlying publisher.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Each generated activity is named from SafeName. For example, with SafeName "Fill1"
            // they are "Fill1_PDFEntry", "Fill1_PDFField" and "Fill1_DeleteWFFile".
            base.Publish(publisher);

            // The download activity is published first because its output path is passed to both
            // later steps.
            string targetPDFFile = PublishTargetPDF(publisher);

            PublishPDFFieldActivity(publisher, targetPDFFile);

            PublishCleanupActivity(publisher, targetPDFFile);
        }

        /// <summary>
        /// Renames tokens inside a clone of the options and swaps the clone in only if at least one
        /// field changed. Fields are parsed when their data is a string, or a string sequence with
        /// exactly one element. The field is assigned directly, so the change is reported through
        /// NotifyPropertyRefresh instead of OnPropertyChanged.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool modified = false;
            PDFFormFieldOptions newOptions = options.Clone();
            foreach (PDFFieldProxy field in newOptions.PDFFields)
            {
                string textToParse = null;
                if (field.FieldData is string)
                    textToParse = field.FieldData as string;
                else if (field.FieldData is IEnumerable<string>)
                {
                    IEnumerable<string> enumVal = field.FieldData as IEnumerable<string>;
                    // For example, a list such as ["%(Name)"] is parsed, while ["a", "b"] or an
                    // empty list is left unchanged.
                    if (enumVal.Count() == 1)
                        textToParse = enumVal.First();
                }
                if (textToParse != null)
                {
                    string newValue;
                    if (ActivityTokenUtil.UpdateNameOfTokens(textToParse, oldName, newName, part, data, out newValue))
                    {
                        PDFUtility.SetFieldValue(field, newValue);
                        modified = true;
                    }
                }
            }
            if (modified)
            {
                this.options = newOptions;
                NotifyPropertyRefresh(OptionsPropertyName, false, false, true);
                this.Description.RefreshSummary();
            }
        }

        /// <summary>
        /// The base proxy publishes no profile id here; PublishTargetPDF and
        /// PublishPDFFieldActivity copy ProfileId onto the generated activities instead.
        /// </summary>
        protected override void PublishProfileId(IWorkflowProxyPublisher publisher)
        {
            //note: ProfileId is maintained by each publishing proxy itself.
        }

        /// <summary>
        /// Reads a xml document and extracts the properties of this proxy.
        /// </summary>
        /// <param name="reader">xml document to extract the properties from.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            // The base properties are read before the options, the same order in which
            // WriteProperties writes them.
            base.ReadProperties(reader);

            ReadPDFProperties(reader);
        }

        /// <summary>
        /// Writes the proxy properties into an XML document
        /// </summary>
        /// <param name="writer">xml document to write the properties to.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            WritePDFProperties(writer);
        }

        /// <summary>
        /// Extra PDF checks run only for the options property; other names get the base validation
        /// alone.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == OptionsPropertyName)
            {
                ValidatePDFProperty(collection);
            }
        }

        /// <summary>
        /// Export settings for the temporary file. Only the electronic document file is included:
        /// no images, no text and no zip. LimitEntrySize is false, so the size limit set here is
        /// not turned on.
        /// </summary>
        protected virtual ExportedEntryOptions CreateExportedEntryOptions()
        {
            ExportedEntryOptions result = new ExportedEntryOptions();
            result.DocumentExportOption = DocumentExportStyle.ExportAllPages;  //always export edoc
            result.LimitEntrySize = false;
            result.EntrySizeLimit = 5120000;
            result.IncludeImages = false;
            result.IncludeText = false;
            result.IncludeEdocFile = true;
            result.ZipDocument = false;
            result.UseDocumentSizeFilter = false;

            return result;
        }

        /// <summary>
        /// Returns early when options are missing or no attachment is chosen, so field and group
        /// checks need an attachment. The flag is reset on each run, so the empty-token-name error
        /// appears at most once however many selected fields lack a name.
        /// </summary>
        protected virtual void ValidatePDFProperty(IValidationErrorCollection collection)
        {
            if (Options == null)
            {
                collection.AddError(Validation_PropertyNotSet, PDFFieldActivity_SamplePDFForm_Name);
                return;
            }
            if (string.IsNullOrEmpty(Options.AttachmentId))
            {
                collection.AddError(Validation_PDFFileRequired);
                return;
            }
            noTokenNameError = false;
            foreach (var currField in options.PDFFields.FindAll(delegate (PDFFieldProxy field) { return field.Selected; }))
            {
                if (!noTokenNameError && string.IsNullOrEmpty(currField.TokenName))
                {
                    collection.AddError(Validation_EmptyTokenName);
                    noTokenNameError = true;
                }
            }
            foreach (var currGroup in Options.PDFGroups)
            {
                try
                {
                    // Matching an empty string forces the pattern to compile. An invalid pattern
                    // such as "(" throws ArgumentException. A null pattern throws
                    // ArgumentNullException, which derives from it, so both are reported with the
                    // group name.
                    Regex.Match(string.Empty, currGroup.Regex);
                }
                catch (ArgumentException e)
                {
                    collection.AddError(Validation_PatternInvalid, currGroup.Name, e.Message);
                }
            }
        }

        /// <summary>
        /// Reads a xml document and extracts the properties of this proxy.
        /// </summary>
        /// <param name="reader">xml document to extract the properties from.</param>
        protected virtual void ReadPDFProperties(XmlReader reader)
        {
            // Replaces the options with a fresh instance before reading, so nothing from the
            // previous state carries over. The field is assigned directly, so no change
            // notification is raised.
            this.options = new PDFFormFieldOptions();
            this.options.ReadXml(reader);
        }

        /// <summary>
        /// Writes the proxy properties into an XML document
        /// </summary>
        /// <param name="writer">xml document to write the properties to.</param>
        protected virtual void WritePDFProperties(XmlWriter writer)
        {
            this.options.WriteXml(writer);
        }

        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // No EntryInformation binding is published for this proxy itself. It is copied onto
            // the generated download and field activities instead.
            if (property == nameof(EntryInformation))
            {
                //do nothing
                return;
            }
            base.OnPublishBinding(publisher, property, binding);
        }

        public override void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property)
        {
            // A binding to Signatures is redirected to the generated field activity. It is found
            // by the same SafeName + "_PDFField" name that PublishPDFFieldActivity uses.
            if (binding.BoundProperty == "Signatures")
            {
                string safeName = this.SafeName + "_PDFField";
                IActivityProxyEx dynamicActivity = publisher.GetDynamicActivity(this, safeName, true);
                publisher.AddBinding(proxy, property, bindingType, dynamicActivity.SafeName, "Signatures");
            }
            else
            {
                base.PublishBinding(publisher, binding, bindingType, proxy, property);
            }
        }

        /// <summary>
        /// Builds the generated field activity that reads the temporary file. Only selected fields
        /// are added, as the same field objects and not copies. The task type, groups, flattening,
        /// password, profile and metadata flag are copied from this proxy.
        /// </summary>
        private void PublishPDFFieldActivity(IWorkflowProxyPublisher publisher, string targetPDFFile)
        {
            string safeName = this.SafeName + "_PDFField";
            var pdfActivityProxy = ActivityPublisher.StartPublishActivity<PDFFieldActivityProxy>(publisher, this, safeName);
            pdfActivityProxy.Options.TargetPDFFile = targetPDFFile;
            foreach (PDFFieldProxy pdfFieldProxy in this.options.PDFFields)
            {
                if(pdfFieldProxy.Selected)
                    pdfActivityProxy.Options.PDFFields.Add(pdfFieldProxy);
            }
            pdfActivityProxy.Options.TaskType = this.TaskType;
            pdfActivityProxy.Options.PDFGroups = this.options.PDFGroups;
            pdfActivityProxy.Options.FlattenFields = this.options.FlattenFields;
            pdfActivityProxy.Options.Password = this.options.Password;
            pdfActivityProxy.ProfileId = this.ProfileId;
            pdfActivityProxy.Options.ReadStandardMetadata = this.options.ReadStandardMetadata;

            pdfActivityProxy.SetBinding(nameof(EntryInformation), this.GetBinding(nameof(EntryInformation)));

            // This hook runs before the activity is closed, so any settings a subclass adds are
            // part of what is published.
            PublishPDFFieldActivityProperties(pdfActivityProxy);

            ActivityPublisher.StopPublishActivity<PDFFieldActivityProxy>(publisher, pdfActivityProxy);
        }

        protected virtual void PublishPDFFieldActivityProperties(PDFFieldActivityProxy pdfActivityProxy)
        {
        }

        /// <summary>
        /// Deletes the temporary file written by the download activity, using the same path that
        /// the field activity used.
        /// </summary>
        protected virtual void PublishCleanupActivity(IWorkflowProxyPublisher publisher, string targetPDFFile)
        {
            string safeName = this.SafeName + "_DeleteWFFile";
            var deleteWFFileActivityProxy = ActivityPublisher.StartPublishActivity<DeleteWFFileActivityProxy>(publisher, this, safeName);
            deleteWFFileActivityProxy.DeletePath = targetPDFFile;
            ActivityPublisher.StopPublishActivity<DeleteWFFileActivityProxy>(publisher, deleteWFFileActivityProxy);
        }

        /// <summary>
        /// Publishes a download activity that writes the bound entry under a folder named after
        /// SafeName. It returns the combined path; for example, with SafeName "Fill1" the path is
        /// Path.Combine("Fill1", "Fill1_PDFEntry").
        /// </summary>
        protected virtual string PublishTargetPDF(IWorkflowProxyPublisher publisher)
        {
            string volumeFileSafeName = this.SafeName + "_PDFEntry";
            DownloadEntry.DownloadEntryActivityProxy tempFileActivityProxy = ActivityPublisher.StartPublishActivity<DownloadEntry.DownloadEntryActivityProxy>(publisher, this, volumeFileSafeName);
            tempFileActivityProxy.ProfileId = this.ProfileId;
            tempFileActivityProxy.Options = CreateExportedEntryOptions();
            // A new GUID is generated on every publish.
            tempFileActivityProxy.Options.Name = Guid.NewGuid().ToString();
            tempFileActivityProxy.OutputPath = this.SafeName;
            tempFileActivityProxy.Options.VolumeFile = volumeFileSafeName;
            tempFileActivityProxy.SetBinding(nameof(this.EntryInformation), this.GetBinding(nameof(this.EntryInformation)));
            ActivityPublisher.StopPublishActivity<DownloadEntry.DownloadEntryActivityProxy>(publisher, tempFileActivityProxy);

            return Path.Combine(tempFileActivityProxy.OutputPath, tempFileActivityProxy.Options.VolumeFile);
        }

        /// <summary>
        /// The base returns no tokens; subclasses that produce output override this.
        /// </summary>
        public virtual IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            return new List<Token>();
        }
    }
}
