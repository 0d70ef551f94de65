/*
 * Gets a document's signatures in a workflow. At design time the proxy holds the retrieval flags
 * and saves them to XML, and Publish hands them to the runtime activity. At run time
 * GetTaskOptions builds the task's input: the entry, the profile, a copy of the flags and a path
 * for a listing file. After the task runs, ProcessResults reads the result file through
 * SignatureListing, one row per signature, and publishes totals and per-signature arrays as
 * tokens. SignatureListing defines the file's columns, which the proxy also offers as data tokens.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Workflow.ComponentModel;
using System.Xml;
using System.ComponentModel.Design;
using Obnevio.Workflow.Activities.Signatures.UI;
using Obnevio.Workflow.ComponentModel;
using System.Collections.ObjectModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Activities.Signatures.Runtime;
using System.IO;
using Obnevio.Serialization;
using System.ServiceModel;
using Obnevio.Workflow.Activities.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.UI;
using System.Diagnostics;
using Obnevio.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow.ComponentModel.Data;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Runtime side of the activity. The base class calls GetTaskOptions to build the task input
    /// and later calls ProcessResults with what the task returned.
    /// </summary>
    public class GetDocumentSignatureActivity : SingleEntryTaskObnevioActivityBase
    {
        public GetDocumentSignatureOptions Options
        {
            get
            {
                // OptionsBase is stored as the base type and cast here, so assigning an options
                // object of any other type makes this getter throw InvalidCastException.
                return (GetDocumentSignatureOptions)OptionsBase;
            }
            set
            {
                OptionsBase = value;
            }
        }

        /// <summary>
        /// Returns null until ProcessResults has stored the result file under
        /// WorkflowFileDataProperty, and also when the task returned no usable result.
        /// </summary>
        public Obnevio.Workflow.ComponentModel.WorkflowFileData Signatures
        {
            get
            {
                return GetValue(WorkflowFileData.WorkflowFileDataProperty) as WorkflowFileData;
            }
        }

        protected override Obnevio.Workflow.ComponentModel.IObnevioTaskOptions GetTaskOptions(
            System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            // Everything the task needs is packed into this object. The activity keeps no other
            // state between this call and ProcessResults except the file data property.
            Runtime.GetDocumentSignatureTaskOptions taskOptions = new Runtime.GetDocumentSignatureTaskOptions();
            EntryInformation82 entryToProcess = GetEntryInformation(context);
            taskOptions.Entry = ConvertEntryInformationToTaskEntry(entryToProcess);
            taskOptions.Profile = this.GetProfile(context);
            // Checks the entry against the profile's repository before the options are copied and
            // the file path is chosen, so a bad entry stops here.
            ActivityUtils.VerifyEntry(entryToProcess, taskOptions.Profile.Profile.Repository, context);

            // The task gets a copy of the options. MemberwiseClone copies the single flags field,
            // so later changes to this activity's Options don't reach the task.
            taskOptions.ProxyOptions = this.Options.Clone();

            // The listing path joins the activity's qualified name, the context GUID and ".xml".
            // For example, "GetSigs1" plus a GUID gives "GetSigs1<guid>.xml", so separate
            // executions of one activity get different files.
            WFFileInfo fileToClean = new WFFileInfo(this.QualifiedName + context.ContextGuid.ToString() + ".xml", context.Activity);
            taskOptions.SignatureListingFile = fileToClean.FullName;
            return taskOptions;
        }

        protected override void ProcessResults(
            System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults results)
        {
            // These defaults are what the tokens hold when the task fails or the file is missing:
            // a count of 0, IsTrusted true, IsModified false and empty arrays. IsTrusted is also
            // true when the document has no signatures.
            int signatureCount = 0;
            bool isTrusted = true;
            bool isModified = false;
            // These lists run in parallel. Index i in each of them describes the same signature,
            // in the order the rows appear in the file.
            List<DateTime> signedOn = new List<DateTime>();
            List<string> comment = new List<string>();
            List<string> signers = new List<string>();
            List<bool> signatureIsTrusted = new List<bool>();
            List<bool> signatureIsModified = new List<bool>();
            List<int> signatureId = new List<int>();

            if (results.SuccessWithResults)
            {
                // Only the first result of this type is used. Any further results are ignored.
                GetDocumentSignatureTaskResult result = results.GetFirstResult<GetDocumentSignatureTaskResult>();
                if (result != null)
                {
                    // The file data is stored before the existence check, so the Signatures
                    // property points to the result file even when no file was found to read.
                    this.SetValue(WorkflowFileData.WorkflowFileDataProperty, new WorkflowFileData(
                        result.FileName, WorkflowFileFlags.Temporary | WorkflowFileFlags.Local));
                    WFFileInfo reportResult = new WFFileInfo(result.FileName);
                    if (reportResult.Exists)
                    {
                        // The file reference supplies a Windows path for the reader, and both
                        // using blocks release the file when reading ends or throws.
                        using (WindowsFileRef resultFileRef = reportResult.GetWindowsFileReference())
                        {
                            using (SignatureListing resultReader = SignatureListing.CreateForRead(
                                resultFileRef.WindowsPath))
                            {
                                DocumentSignatureInformation signature = null;
                                // GetNextSignature returns null at the end of the file and also
                                // for any row that isn't a record, so the loop stops at the first
                                // such row.
                                do
                                {
                                    signature = resultReader.GetNextSignature();
                                    if (signature != null)
                                    {
                                        signedOn.Add(signature.SignedOn);
                                        signers.Add(signature.SignerName);
                                        comment.Add(signature.Comment);
                                        signatureIsTrusted.Add(signature.IsValid);
                                        signatureIsModified.Add(signature.IsModified);
                                        signatureId.Add(signature.SignatureId);
                                        signatureCount++;
                                        // Overall IsTrusted is an AND over all signatures and
                                        // IsModified is an OR. For example, signatures (valid,
                                        // unmodified) and (invalid, modified) give IsTrusted
                                        // false, IsModified true, SignatureIsTrusted [true, false]
                                        // and SignatureIsModified [false, true].
                                        if (!signature.IsValid)
                                        {
                                            isTrusted = false;
                                        }
                                        if (signature.IsModified)
                                        {
                                            isModified = true;
                                        }
                                    }
                                } while (signature != null);
                            }
                        }
                    }
                }
            }
            // Tokens are set on every path, whether or not the task succeeded. Their names must
            // match the SRCommonManagedToken declarations on the proxy class.
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "SignatureCount", signatureCount);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "IsTrusted", isTrusted);
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "IsModified", isModified);

            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "SignDate", signedOn.ToArray());
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "SignReason", comment.ToArray());
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "Signer", signers.ToArray());
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "SignatureIsTrusted", signatureIsTrusted.ToArray());
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "SignatureIsModified", signatureIsModified.ToArray());
            tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity, "SignatureId", signatureId.ToArray());
        }
    }

    /// <summary>
    /// Holds the retrieval flags that the proxy edits, the proxy serializes and the activity hands
    /// to the task.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class GetDocumentSignatureOptions : ILfSerializable, ICloneable
    {
        /// <summary>
        /// New options start with only LatestVersion set.
        /// </summary>
        SignatureRetrievalOptions flags = SignatureRetrievalOptions.LatestVersion;

        public const string XmlElementName = "GetSignatureOptions";
        public const string XmlElementFlags = "Flags";

        public SignatureRetrievalOptions Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        /// <summary>
        /// Determines the whether the flag is set in the options.
        /// </summary>
        /// <param name="optionFlag">The flag of which to test if it is set</param>
        /// <returns>True if the flag is set; false otherwise.</returns>
        public bool HasFlag(SignatureRetrievalOptions optionFlag)
        {
            return this.flags.HasFlag(optionFlag);
        }

        /// <summary>
        /// Sets the state of the specified flag.
        /// </summary>
        /// <param name="optionFlag">The flag to set</param>
        /// <param name="isSet">True to set it; false to reset it</param>
        public void SetFlag(SignatureRetrievalOptions optionFlag, bool isSet)
        {
            if (isSet)
            {
                // For example, flags LatestVersion combined with SetFlag(Verify, true) gives
                // LatestVersion|Verify. SetFlag(Verify, false) then clears only that bit and
                // leaves LatestVersion.
                this.flags |= optionFlag;
            }
            else
            {
                this.flags &= ~optionFlag;
            }
        }

        #region ILfSerializable Members

        /// <summary>
        /// The reader must be on the GetSignatureOptions element. Any other element name goes to
        /// the helper that throws an unexpected-element error.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == GetDocumentSignatureOptions.XmlElementName)
            {
                reader.ReadStartElement(GetDocumentSignatureOptions.XmlElementName);
                // None is passed as the default for the Flags element, so it replaces the
                // LatestVersion default set by the field.
                this.flags = XmlUtility.ReadElementContentAsEnum<SignatureRetrievalOptions>(reader,
                    GetDocumentSignatureOptions.XmlElementFlags, SignatureRetrievalOptions.None);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false /* emptyElement */);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(GetDocumentSignatureOptions.XmlElementName);
            // Writes one element holding one Flags child, which is the shape ReadXml expects.
            XmlUtility.WriteElementString(writer, GetDocumentSignatureOptions.XmlElementFlags, this.flags);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        public GetDocumentSignatureOptions Clone()
        {
            // A shallow copy is a full copy here, because the only instance field is an enum
            // value.
            return (GetDocumentSignatureOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }

    /// <summary>
    /// Adds nothing to LFValidatorBase. The proxy's Designer attribute names this type.
    /// </summary>
    class GetDocumentSignatureValidator : LFValidatorBase
    {
        public GetDocumentSignatureValidator()
            : base()
        {
        }
    }

    // Design-time proxy for GetDocumentSignatureActivity. Each token declared here must match a
    // name that ProcessResults sets. The summary attribute shows the profile, entry, filter flags
    // and effective verify flags.
    [ProxyFor(typeof(GetDocumentSignatureActivity))]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRDisplayName("GetDocumentSignatures_Name")]
    [SRDescription("GetDocumentSignatures_Desc")]
    [SRBitmap("GetDocumentSignatures")]
    [Designer(typeof(GetDocumentSignatureValidator), typeof(LFValidatorBase))]
    [Obnevio.ComponentModel.HelpTopic("Get Document Signatures")]
    [DefaultProperty("EntryInformation")]
    [SRCommonManagedToken("SignatureCount", typeof(int), true, MetaTypes = TokenMetaTypes.Number | TokenMetaTypes.ReadOnly)]
    [SRCommonManagedToken("IsTrusted", typeof(bool), true, MetaTypes = TokenMetaTypes.YesNo)]
    [SRCommonManagedToken("IsModified", typeof(bool), true, MetaTypes = TokenMetaTypes.YesNo)]
    [SRCommonManagedToken("SignDate", typeof(DateTime), true, MetaTypes = TokenMetaTypes.DateTime, MultiValued = true)]
    [SRCommonManagedToken("SignReason", typeof(string), true, MetaTypes = TokenMetaTypes.String, MultiValued = true)]
    [SRCommonManagedToken("Signer", typeof(string), true, MetaTypes = TokenMetaTypes.FullName | TokenMetaTypes.ReadOnly | TokenMetaTypes.MultiValued,
        MultiValued = true)]
    [SRCommonManagedToken("SignatureIsTrusted", typeof(bool), true, MetaTypes = TokenMetaTypes.YesNo | TokenMetaTypes.ReadOnly |
        TokenMetaTypes.MultiValued, MultiValued = true)]
    [SRCommonManagedToken("SignatureIsModified", typeof(bool), true, MetaTypes = TokenMetaTypes.YesNo | TokenMetaTypes.ReadOnly |
       TokenMetaTypes.MultiValued, MultiValued = true)]
    [SRCommonManagedToken("SignatureId", typeof(int), true, MetaTypes = TokenMetaTypes.Number | TokenMetaTypes.Output,
        MultiValued = true)]
    [Obnevio.Workflow.ComponentModel.CombinedPropertiesSummaryAttribute("ProfileId", "EntryInformation", "FilterFlags", "EffectiveVerifyFlags")]
    public class GetDocumentSignatureActivityProxy : SingleEntryActivityProxy, ISupportDataTokens
    {
        // The one options instance that VerifyFlags and FilterFlags both edit. Each of them owns a
        // separate bit mask within its Flags.
        private GetDocumentSignatureOptions options = new GetDocumentSignatureOptions();
        public const string OptionsProperty = "Options";
        public const string VerifyFlagsProperty = "VerifyFlags";
        public const string FilterFlagsProperty = "FilterFlags";

        public GetDocumentSignatureActivityProxy()
            : base()
        {
        }

        #region Proxy Properties

        [CommonWorkflowDisplayName("Signatures")]
        [Browsable(false)]
        [BindingSource(true)]
        public Workflow.Activities.Signatures.SignatureListing Signatures
        {
            get
            {
                return null;
            }
        }

        [SRDisplayName("GetDocumentSignatures_SignedDocument")]
        [Sortable(10)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SREntryInformationSummary("SignedDocument", false)]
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

        [Browsable(false)]
        public GetDocumentSignatureOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // This compares references, so setting the same instance again raises no change
                // event.
                if (options != value)
                {
                    GetDocumentSignatureOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsProperty, oldValue, value);
                }
            }
        }

        [SRDisplayName("GetDocumentSignatures_VerifyFlags")]
        [EditControl(typeof(VerifySignaturesEditControl), false)]
        public SignatureRetrievalOptions VerifyFlags
        {
            get
            {
                // Returns only the verification bits (Verify, IgnoreKeyValidity, CheckRecursive)
                // and masks off the filter bits.
                return this.options.Flags & (SignatureRetrievalOptions.Verify | SignatureRetrievalOptions.IgnoreKeyValidity |
                    SignatureRetrievalOptions.CheckRecursive);
            }
            set
            {
                SignatureRetrievalOptions oldValue = this.options.Flags;
                // Keeps the current filter bits and replaces the verification bits. For example,
                // flags LatestVersion|Verify with VerifyFlags set to Verify|CheckRecursive gives
                // LatestVersion|Verify|CheckRecursive.
                this.options.Flags = value | FilterFlags;
                OnPropertyChanged(VerifyFlagsProperty, oldValue, value);
            }
        }

        private const string EffectiveVerifyFlagsPropertyName = "EffectiveVerifyFlags";
        [Browsable(false)]
        [FlagsEnumSummary(typeof(SignatureRetrievalOptions), UseLineBreaksToSeparateValues = true, Format = "• {0}")]
        public SignatureRetrievalOptions EffectiveVerifyFlags
        {
            get
            {
                // The other verification bits count only while Verify is set. With
                // IgnoreKeyValidity alone this returns None, so the summary shows nothing.
                if (this.options.Flags.HasFlag(SignatureRetrievalOptions.Verify))
                {
                    return this.VerifyFlags;
                }
                return SignatureRetrievalOptions.None;
            }
        }

        [SRDisplayName("GetDocumentSignatures_FilterFlags")]
        [EditControl(typeof(FilterSignaturesEditControl), false)]
        [FlagsEnumSummary(typeof(SignatureRetrievalOptions), UseLineBreaksToSeparateValues = true, Format = "• {0}")]
        public SignatureRetrievalOptions FilterFlags
        {
            get
            {
                // Returns only the filter bits, LatestVersion and ExcludeCounterSignatures.
                return this.options.Flags & (SignatureRetrievalOptions.LatestVersion | SignatureRetrievalOptions.ExcludeCounterSignatures);
            }
            set
            {
                SignatureRetrievalOptions oldValue = this.options.Flags;
                // The mirror of the VerifyFlags setter: it keeps the current verification bits and
                // replaces the filter bits.
                this.options.Flags = value | VerifyFlags;
                OnPropertyChanged(FilterFlagsProperty, oldValue, value);
            }
        }

        #endregion

        #region ProxyBase Members

        // Lets the flag properties be read by name. EffectiveVerifyFlags can be read here, but
        // SetProperty has no case for it.
        public override object GetProperty(string name)
        {
            if (name == VerifyFlagsProperty)
            {
                return VerifyFlags;
            }
            else if (name == FilterFlagsProperty)
            {
                return this.FilterFlags;
            }
            else if (name == EffectiveVerifyFlagsPropertyName)
            {
                return this.EffectiveVerifyFlags;
            }
            return base.GetProperty(name);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == VerifyFlagsProperty)
            {
                // Unboxing cast: a value that isn't a SignatureRetrievalOptions throws
                // InvalidCastException, and null throws NullReferenceException.
                VerifyFlags = (SignatureRetrievalOptions)value;
                return true;
            }
            else if (propertyName == FilterFlagsProperty)
            {
                FilterFlags = (SignatureRetrievalOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Adds the two flag names after the base names. The Options object itself is handled
            // by Publish and the XML methods, not through this list.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(VerifyFlagsProperty);
            propertyNames.Add(FilterFlagsProperty);
            return propertyNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Copies the proxy's options object to the runtime activity's Options property, which
            // GetTaskOptions later clones.
            publisher.AssignToProperty(this, OptionsProperty, Options);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Options are read right after the base properties. This order must match
            // WriteProperties, and null is passed for the version and provider.
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Writes the options element after the base properties, in the order ReadProperties
            // expects.
            options.WriteXml(writer, null);
        }

        #endregion

        #region ISupportDataTokens Members

        List<DataToken> ISupportDataTokens.GetTokens(Obnevio.Workflow.ComponentModel.IActivityProxyEx activity,
            ActivityBindingProxy binding, CultureInfo cultureInfo)
        {
            // Builds one token per listing column, with the name, type, localized display name and
            // meta type taken from CreateColumns. Only cultureInfo affects the result.
            List<DataToken> tokens = new List<DataToken>();
            foreach (WorkflowDataColumn column in SignatureListing.CreateColumns(cultureInfo))
            {
                tokens.Add(new DataToken(column.Name, column.ColumnType, column.DisplayName, column.MetaType));
            }
            return tokens;
        }

        #endregion
    }

    /// <summary>
    /// File-backed table of signatures. A listing is opened through CreateForRead or
    /// CreateForWrite, so only one of reader and writer is set, and the caller disposes it.
    /// </summary>
    public class SignatureListing : WorkflowFileData, IDisposable
    {
        #region XML RESOURCES

        /// <summary>
        /// These names are the keys CreateSignature reads by. Changing one also changes the data
        /// token names the proxy exposes.
        /// </summary>
        public const string SignatureIdColumn = "Id";
        public const string SignatureIsModifiedColumn = "IsModified";
        public const string SignatureVersionColumn = "Version";
        public const string SignatureIsTrustedColumn = "IsTrusted";
        public const string SignatureSignedOnColumn = "SignedOn";
        public const string IsCounterSignatureColumn = "IsCounterSig";
        public const string CommentColumn = "Comment";
        public const string SignatureSignerColumn = "Signer";
        public const string SignerSIDColumn = "SignerSID";
        public const string SignerIssuedToColumn = "IssuedTo";

        #endregion 
        
        private WorkflowDataTableWriter writer = null;
        private WorkflowDataTableReader reader = null;

        private SignatureListing(string fileName)
            : base(fileName, WorkflowFileFlags.Temporary | WorkflowFileFlags.Local)
        {
        }

        /// <summary>
        /// Counts only rows written through this instance. A listing opened for reading, or one
        /// already disposed, returns 0.
        /// </summary>
        public int SignatureCount
        {
            get
            {
                if (this.writer != null)
                {
                    return this.writer.RowCount;
                }
                return 0;
            }
        }
        /// <summary>
        /// Opens the specified file for reading
        /// </summary>
        /// <param name="filename">The file to open for reading</param>
        /// <returns>A disposable object providing read-only access to the file</returns>
        public static SignatureListing CreateForRead(string filename)
        {
            SignatureListing listing = new SignatureListing(filename);
            // The reader is opened at once, so a missing or unreadable file fails here and not on
            // the first GetNextSignature call.
            listing.reader = new WorkflowDataTableReader(filename);
            return listing;
        }

        /// <summary>
        /// Opens the specified file for writing and overwrites the existing file content. If the file does not exist, a new file is created.
        /// Any existing attributes are discarded and replaced with the <paramref name="attributes"/> argument.
        /// </summary>
        /// <param name="filename">The filename to open for writing.</param>
        /// <param name="attributes">A dictionary of attributes to set on the file; null to register no attributes</param>
        /// <returns>A disposable object providing write access to the file</returns>
        public static SignatureListing CreateForWrite(string filename, Dictionary<string, string> attributes = null)
        {
            // Creates the parent folder first, so the writer can create the file in a folder that
            // doesn't exist yet.
            string directory = Path.GetDirectoryName(filename);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            SignatureListing listing = new SignatureListing(filename);
            // Columns are built with the current UI culture. Culture only changes display names,
            // not column names or types.
            listing.writer = new WorkflowDataTableWriter(filename, CreateColumns(null), attributes);
            return listing;
        }

        /// <summary>
        /// Constructs the data columns of the signature information file
        /// </summary>
        /// <param name="cultureInfo">Culture info with custom workflow resource strings mapped for display name</param>
        /// <returns>List of columns</returns>
        public static WorkflowDataColumnCollection CreateColumns(CultureInfo cultureInfo)
        {
            // A null culture means CurrentUICulture. Several display-name resource keys differ
            // from the column names: Version uses "DocumentVersion", SignedOn uses "SignDate",
            // IsCounterSig uses "IsCounterSignature" and Comment uses "SignReason".
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentUICulture;
            }
            // Column order must match the argument order of WriteRow in AddSignature: Id, Version,
            // IsModified, IsTrusted, SignedOn, IsCounterSig, Comment, Signer, SignerSID, IssuedTo.
            WorkflowDataColumnCollection columns = new WorkflowDataColumnCollection();
            columns.Add(SignatureListing.SignatureIdColumn, typeof(int), 
                CommonWorkflowTokens.ResourceManager.GetString(SignatureListing.SignatureIdColumn, cultureInfo),
                TokenMetaTypes.Number | TokenMetaTypes.Output);
            columns.Add(SignatureVersionColumn, typeof(int), CommonWorkflowTokens.ResourceManager.GetString("DocumentVersion", cultureInfo),
                TokenMetaTypes.Number);
            columns.Add(SignatureIsModifiedColumn, typeof(bool), CommonWorkflowTokens.ResourceManager.GetString(SignatureIsModifiedColumn,
                cultureInfo), TokenMetaTypes.YesNo);
            columns.Add(SignatureIsTrustedColumn, typeof(bool), CommonWorkflowTokens.ResourceManager.GetString(SignatureIsTrustedColumn,
                cultureInfo), TokenMetaTypes.YesNo);
            columns.Add(SignatureSignedOnColumn, typeof(DateTime), CommonWorkflowTokens.ResourceManager.GetString("SignDate", cultureInfo),
                TokenMetaTypes.DateTime);
            columns.Add(IsCounterSignatureColumn, typeof(bool),
                CommonWorkflowTokens.ResourceManager.GetString("IsCounterSignature", cultureInfo), TokenMetaTypes.YesNo);
            columns.Add(CommentColumn, typeof(string),
                CommonWorkflowTokens.ResourceManager.GetString("SignReason", cultureInfo), TokenMetaTypes.String);
            columns.Add(SignatureSignerColumn, typeof(string),
                CommonWorkflowTokens.ResourceManager.GetString(SignatureSignerColumn, cultureInfo),
                TokenMetaTypes.FullName);
            columns.Add(SignerSIDColumn, typeof(string), CommonWorkflowTokens.ResourceManager.GetString(SignatureListing.SignerSIDColumn,
                cultureInfo), TokenMetaTypes.FullName | TokenMetaTypes.Output);
            columns.Add(SignerIssuedToColumn, typeof(string), CommonWorkflowTokens.ResourceManager.GetString(SignatureListing.SignerIssuedToColumn,
                cultureInfo), TokenMetaTypes.String);
            return columns;
        }

        public void Dispose()
        {
            // Fields are set to null after disposal, so a second Dispose does nothing. After
            // disposal GetNextSignature returns null and AddSignature does nothing.
            if (this.reader != null)
            {
                this.reader.Dispose();
                this.reader = null;
            }
            if (this.writer != null)
            {
                this.writer.Dispose();
                this.writer = null;
            }
            GC.SuppressFinalize(this);
        }

        public void AddSignature(DocumentSignatureInformation signature)
        {
            // On a listing opened for reading this does nothing and raises no error.
            if (this.writer != null)
            {
                this.writer.WriteRow(signature.SignatureId, signature.DocumentVersion, signature.IsModified, signature.IsValid,
                    signature.SignedOn, signature.IsCounterSignature, signature.Comment, signature.SignerName,
                    signature.SignerSID, signature.IssuedTo);
            }
        }

        public DocumentSignatureInformation GetNextSignature()
        {
            if (this.reader != null)
            {
                WorkflowDataRow row = this.reader.GetNextRow();
                // Rows that aren't records end the read in the same way as the end of the file.
                if (row != null && row.RowType == WorkflowDataRowType.Record)
                {
                    return this.CreateSignature(row);
                }
            }
            return null;
        }

        private DocumentSignatureInformation CreateSignature(WorkflowDataRow row)
        {
            DocumentSignatureInformation newSignature = new DocumentSignatureInformation();
            // Cells are read by column name and cast to the types declared in CreateColumns. A
            // null cell in an int, bool or DateTime column makes the unboxing cast throw.
            newSignature.Comment = (string)row[SignatureListing.CommentColumn];
            newSignature.DocumentVersion = (int)row[SignatureVersionColumn];
            newSignature.IsCounterSignature = (bool)row[SignatureListing.IsCounterSignatureColumn];
            newSignature.IsModified = (bool)row[SignatureListing.SignatureIsModifiedColumn];
            newSignature.IssuedTo = (string)row[SignatureListing.SignerIssuedToColumn];
            newSignature.IsValid = (bool)row[SignatureListing.SignatureIsTrustedColumn];
            newSignature.SignatureId = (int)row[SignatureListing.SignatureIdColumn];
            newSignature.SignedOn = (DateTime)row[SignatureListing.SignatureSignedOnColumn];
            newSignature.SignerName = (string)row[SignatureListing.SignatureSignerColumn];
            newSignature.SignerSID = (string)row[SignatureListing.SignerSIDColumn];
            return newSignature;
        }
    }
}
