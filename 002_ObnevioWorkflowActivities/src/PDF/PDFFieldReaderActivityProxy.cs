/*
 * Design-time proxy for the PDF field reader activity. It exposes the shared PDF form options plus
 * a ReadStandardMetadata flag that is stored inside Options, and it publishes tokens for the
 * activity. GetProperty, SetProperty and GetPropertyNames add that flag to the base property set
 * by name. GetManagedTokens builds a match token, one token per field and per group, and, when the
 * flag is on, the standard metadata tokens. Validation requires at least one selected field or
 * group and checks that token names are unique among workflow tokens. It is rerun when SafeName
 * changes or when the root token service raises TokensChanged; Initialize subscribes to that event
 * and Uninitialize unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.PDF.UI;
using Obnevio.Workflow.ComponentModel;


namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// Pdf form fields activity proxy
    /// </summary>
    [CombinedPropertiesSummary("ProfileId", "EntryInformation", "Options")]
    [SRDisplayName("PDFFieldReaderActivity_Name")]
    [SRDescription("PDFFieldReaderActivity_Desc")]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRBitmap("pdfFieldReader")]
    [HelpTopic("Retrieve PDF Form Contents")]
    [DefaultProperty("Options")]
    public sealed class PDFFieldReaderActivityProxy : PDFFieldActivityProxyBase, ITokenRenamedSource
    {
        #region Constant Fields

        /// <summary>
        /// Property name for read metadata.
        /// </summary>
        public const string ReadMetaData = "ReadStandardMetadata";

        #endregion // Constant Fields

        #region Overrides

        public override object GetProperty(string name)
        {
            // Only the ReadStandardMetadata name is handled here; every other name goes to the
            // base implementation.
            if (name == ReadMetaData)
            {
                return ReadStandardMetadata;
            }

            return base.GetProperty(name);
        }

        public override bool SetProperty(string name, object value)
        {
            if (name == ReadMetaData)
            {
                // The cast requires a boxed bool, and returning true reports that the name was
                // handled, so the base setter is not reached.
                ReadStandardMetadata = (bool)value;
                return true;
            }

            return base.SetProperty(name, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Copies the base names into a new list, so adding the extra name does not modify the
            // base collection.
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(ReadMetaData);
            return list.AsReadOnly();
        }

        #endregion // Overrides

        #region Properties

        /// <summary>
        /// Form fields and fill-out behavior.
        /// </summary>
        [SRDisplayName("PDFFieldActivity_SamplePDFForm_Name")]
        [EditControl(typeof(PDFFormFieldsEditControl), false)]
        [DefaultVisible(true)]
        [PDFFormFieldOptionsSummary]
        [Sortable(11)]
        public override PDFFormFieldOptions Options
        {
            get { return base.Options; }
            set { base.Options = value; }
        }

        /// <summary>
        /// We know exactly what activity type we represent
        /// </summary>
        protected override PDFFormFieldTaskType TaskType
        {
            get { return PDFFormFieldTaskType.FieldReader; }
        }

        /// <summary>
        /// Read standard metadata
        /// </summary>
        [SRDisplayName("PDFFieldActivity_ReadStandardMetadata_Name")]
        [SRInstructions("PDFFieldActivity_ReadStandardMetadata_Text")]
        [EditControl(typeof(EditCheckboxControl), false, ShowInstructions = false)]
        [Sortable(12)]
        [DefaultVisible(true)]
        [SRBooleanSummary("ReadStandardMetadata", "")]
        public bool ReadStandardMetadata
        {
            get
            {
                // The flag has no field of its own; it lives in Options, so both get and set
                // depend on Options being non-null.
                return Options.ReadStandardMetadata;
            }

            set
            {
                bool oldValue = Options.ReadStandardMetadata;
                Options.ReadStandardMetadata = value;
                // The change is raised with the old and new value; since the name is not SafeName,
                // the override below does not refresh validation for it.
                OnPropertyChanged(ReadMetaData, oldValue, value);
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Returns a list of tokens in the activity
        /// </summary>
        /// <param name="cultureInfo">Culture of tokens to use</param>
        public override IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            List<Token> tokens = new List<Token>();

            if (Options != null)
            {
                // The match token is a global boolean metadata token, named from the
                // culture-specific resource string.
                tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("PDFMatchTokenName", cultureInfo)
                    , typeof(bool), null, false, TokenMetaTypes.Global | TokenMetaTypes.Metadata));

                // Sorting is done on the Clone result rather than on Options.PDFFields, so tokens
                // come out in field token name order without reordering the options the user
                // edited.
                PDFFieldProxyCollection collection = Options.PDFFields.Clone();
                collection.Sort(PDFFieldProxyCompareOptions.FieldTokenName);

                collection.AddTokens(tokens, this);

                // group token
                foreach (PDFFieldGroup group in Options.PDFGroups)
                {
                    // Each group yields one array token typed as a string collection and named by
                    // the group name.
                    tokens.Add(new Token(SafeName, group.Name, typeof(Collection<string>), null, false
                        , TokenMetaTypes.Array, TokenMetaFlags.Genuine));
                }
            }

            // The metadata tokens are added only when Options is set, because the flag is read
            // through Options.
            if (Options != null && ReadStandardMetadata)
            {
                // For example, with the flag on, eight string array tokens are added, one per
                // standard metadata name such as Author or ModDate.
                foreach (string tokenName in PDFFormFieldOptions.GetStandardMetadata)
                {
                    tokens.Add(new Token(SafeName, tokenName, typeof(string), null, false, TokenMetaTypes.Array));
                }
            }

            return tokens;
        }


        /// <summary>
        /// Initialize the activity
        /// </summary>
        /// <param name="workflow">The workflow.</param>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);

            if (workflow.RootActivity != null)
            {
                // Subscribes through the root activity's token service, so a change to any token
                // in the workflow triggers revalidation of this activity's options.
                IProxyTokenService proxyTokenService = ((IActivityProxyEx)workflow.RootActivity).GetTokenService();
                if (proxyTokenService != null)
                {
                    proxyTokenService.TokensChanged += TokenService_TokensChanged;
                }
            }
        }

        /// <summary>
        /// Uninitialize the activity
        /// </summary>
        /// <param name="workflow">The workflow.</param>
        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);

            if (workflow.RootActivity != null)
            {
                // Mirrors Initialize, so the handler is detached from the same service it was
                // attached to.
                IProxyTokenService proxyTokenService = ((IActivityProxyEx)workflow.RootActivity).GetTokenService();
                if (proxyTokenService != null)
                {
                    proxyTokenService.TokensChanged -= TokenService_TokensChanged;
                }
            }
        }

        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            // Only a change to Options can rename tokens here. Both the old and new field
            // collections are turned into field token lists and compared by ActivityTokenUtil; any
            // other property returns null.
            if (propertyName == OptionsPropertyName)
            {
                PDFFieldProxyCollection oldFields = ((PDFFormFieldOptions)oldValue).PDFFields;
                PDFFieldProxyCollection newFields = ((PDFFormFieldOptions)newValue).PDFFields;
                List<FieldToken> oldCollection = new List<FieldToken>();
                List<FieldToken> newCollection = new List<FieldToken>();
                oldFields.AddFieldTokens(oldCollection, this);
                newFields.AddFieldTokens(newCollection, this);

                return ActivityTokenUtil.GetRenamedTokens(this, oldCollection, newCollection);
            }

            return null;
        }

        protected override void ValidatePDFProperty(IValidationErrorCollection collection)
        {
            base.ValidatePDFProperty(collection);

            if (Options != null)
            {
                // Only selected fields count toward the required-content check and the uniqueness
                // checks.
                List<PDFFieldProxy> range = Options.PDFFields.FindAll(delegate(PDFFieldProxy field) { return field.Selected; });

                //Check field tokens should not be all empty
                if (range.Count == 0 && Options.PDFGroups.Count == 0)
                {
                    // With no selected fields and no groups the activity would read nothing, so
                    // one error is added and the uniqueness checks are skipped.
                    collection.AddError(Resources.Validation_PDFFieldRequired,
                        Resources.PDFFieldActivity_SamplePDFForm_Name);
                    return;
                }

                List<string> existingItemTokens = new List<string>();
                ICompositeActivityProxyEx rootActivity = RootActivity;
                if (!(rootActivity == null))
                {
                    IProxyTokenService proxyTokenService = GetTokenService();

                    // Collects the full names of all tokens visible from this activity's context;
                    // when there is no root activity, the list starts empty.
                    IList<Token> allTokens =
                        proxyTokenService.RetrieveTokenDataFromContextActivity(this).GetAllTokens();
                    foreach (Token token in allTokens)
                    {
                        existingItemTokens.Add(token.FullName);
                    }
                }

                foreach (PDFFieldProxy field in range)
                {
                    CheckTokenUniqueness(collection, field.TokenName, existingItemTokens);
                }


                foreach (PDFFieldGroup group in Options.PDFGroups)
                {
                    // Once the flag is set, the empty-name error is not added again for later
                    // groups.
                    if (!noTokenNameError && string.IsNullOrEmpty(group.Name))
                    {
                        collection.AddError(Resources.Validation_EmptyTokenName);
                        noTokenNameError = true;
                    }

                    // Groups are checked against the same growing list as the fields, so a group
                    // sharing a selected field's token name is also checked against that field's
                    // full name.
                    CheckTokenUniqueness(collection, group.Name, existingItemTokens);
                }

            }
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);
            if (property == "SafeName")
            {
                // Token full names are built from SafeName, so renaming the activity changes every
                // name checked for uniqueness.
                RefreshPropertyValidationErrors(OptionsPropertyName);
            }
        }

        private void CheckTokenUniqueness(IValidationErrorCollection collection, string tokenName, List<string> existingItemTokens)
        {
            string error;
            if (!ActivityTokenUtil.IsTokenUnique(SafeName, tokenName, existingItemTokens, out error))
            {
                collection.AddWarning(error);
            }

            // Each name is added only after its own check, so later names in this activity are
            // compared against earlier ones. With two selected fields both named Total, the second
            // is checked against the first's full name added here.
            existingItemTokens.Add(string.Format(Resources.TokenFullNameFormat, SafeName, tokenName));
        }

        private void TokenService_TokensChanged(object sender, EventArgs e)
        {
            // Workflow token changes can create or remove collisions, so the validation errors for
            // Options are refreshed.
            RefreshPropertyValidationErrors(OptionsPropertyName);
        }

        #endregion // Methods
    }
}
