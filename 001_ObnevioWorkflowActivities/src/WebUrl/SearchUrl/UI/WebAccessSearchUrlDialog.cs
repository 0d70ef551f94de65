/*
 * A WinForms dialog that edits one web access search URL token. The token has a name, a starting
 * URL, and either a saved search name or a search query, picked by two radio buttons. Each edit
 * runs a validator for the token name, starting URL or search, which records its result in a flag
 * or in validation text and then recomputes whether OK is enabled from all three. Callers load and
 * read the settings through WebAccessSearchUrl and assign Context, whose activity fills URL
 * autocomplete and the token lists of the three token boxes. Test resolves entered test values
 * into the URL and opens the generated search link.
 */
using Obnevio.Connection;
using Obnevio.RepositoryAccess;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.WebUrl.SearchUrl.UI
{
    public class WebAccessSearchUrlDialog : AbstractDialogForm
    {
        /// <summary>
        /// Set through Context; uxTest_Click reads its Instance as a WebAccessUrlActivityProxy to
        /// reach the root activity's profiles.
        /// </summary>
        private ITypeDescriptorContext context;
        /// <summary>
        /// Taken from loaded options, or a new Guid when null options are assigned, and handed back
        /// unchanged by the WebAccessSearchUrl getter.
        /// </summary>
        private Guid currentTokenId;
        /// <summary>
        /// Written by ValidateStartingUrl and read by UpdateOKButton.
        /// </summary>
        private bool isBaseUrlValid;
        /// <summary>
        /// Written by ValidateTokenName and read by UpdateOKButton.
        /// </summary>
        private bool isTokenNameValid;
        private bool readOnly;
        private string helpTopic = "Generate Web Access Search URLs";
        /// <summary>
        /// Test values from the last accepted test dialog, passed back in on the next Test click so
        /// earlier entries persist while this dialog is open.
        /// </summary>
        private Dictionary<string, string> testTokenValues = new Dictionary<string, string>();
        /// <summary>
        /// Existing token options that the token name must not duplicate; ValidateTokenName
        /// enumerates it from the constructor on, so it must not be null.
        /// </summary>
        private List<ITokenProxyOptions> urlProxies;

        public WebAccessSearchUrlDialog(List<ITokenProxyOptions> urlProxies)
        {
            // Must run first, because every following line uses controls it creates.
            InitializeComponent();
            this.urlProxies = urlProxies;

            uxUrlError.ErrorMessage = ActivityWarnings.InvalidWebURL;
            // Runs the validators against the still-empty controls, so OK starts disabled unless
            // values are later loaded.
            UpdateUI();
            ValidateTokenName();
            ValidateStartingUrl();
            ValidateSearch();

            // Attached after the initial validation; both search box handlers only call
            // ValidateSearch, so an edit in either box revalidates the search.
            uxStartingUrl.TextBox.TextChanged += uxStartingUrl_TextChanged;
            uxSearchNameTextbox.TextBox.TextChanged += uxSearchQueryTextbox_ValueChanged;
            uxSearchQueryTextbox.TextBox.TextChanged += uxSearchNameTextbox_ValueChanged;
        }

        public ITypeDescriptorContext Context
        {
            get { return context; }
            // Reassigning the same context does nothing. A new context whose instance is an
            // activity proxy appends its starting URLs to the existing autocomplete list and
            // reloads the tokens of all three boxes.
            set
            {
                if (this.context != value)
                {
                    context = value;
                    if (context != null && context.Instance is IActivityProxyEx)
                    {
                        WebAccessUrlActivityProxy activity = context.Instance as WebAccessUrlActivityProxy;
                        uxStartingUrl.TextBox.AutoCompleteCustomSource.AddRange(activity.StartingUrls);
                        UpdateControlTokens(activity);
                    }
                }
            }
        }

        public override string HelpTopic
        {
            get { return helpTopic; }
            set { helpTopic = value; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            // Locks the text fields and radios and hides Test. UpdateUI then disables both search
            // boxes, because each box needs its radio enabled. OK is not recomputed here; it picks
            // up ReadOnly at the next validation call.
            set
            {
                if (readOnly != value)
                {
                    readOnly = value;

                    uxTokenName.ReadOnly = value;
                    uxStartingUrl.ReadOnly = value;
                    uxSavedSearchRadio.Enabled = !value;
                    uxSearchSyntaxRadio.Enabled = !value;
                    uxTest.Visible = !value;

                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Gets or sets the link url proxy options.
        /// </summary>
        /// <value>Returns SearchUrlProxyOptions returned by the dialog.</value>
        public SearchUrlProxyOptions WebAccessSearchUrl
        {
            get
            {
                // Builds a new options object from the controls on each read; both the search name
                // and the query are returned, whichever link type is selected.
                return new SearchUrlProxyOptions()
                {
                    BaseUrl = BaseUrl,
                    TokenName = uxTokenName.Text,
                    TokenId = this.currentTokenId,
                    LinkType = LinkType,
                    SearchName = uxSearchNameTextbox.Value,
                    SearchQuery = uxSearchQueryTextbox.Value
                };
            }
            set
            {
                // Null options only get a fresh token id and leave the controls untouched.
                if (value != null)
                {
                    this.currentTokenId = value.TokenId;
                    // Setting the text fires uxTokenName_TextChanged, so the loaded name is
                    // checked against urlProxies at once.
                    this.uxTokenName.Text = value.TokenName;

                    this.BaseUrl = string.IsNullOrEmpty(value.BaseUrl) ?
                        string.Format("{0}{1}", Uri.UriSchemeHttp, Uri.SchemeDelimiter) :
                        value.BaseUrl;

                    // Checking a radio fires its CheckedChanged handler, which revalidates the
                    // search and updates which box is enabled.
                    this.LinkType = value.LinkType;
                    this.uxSearchNameTextbox.Value = value.SearchName;
                    this.uxSearchQueryTextbox.Value = value.SearchQuery;
                }
                else
                {
                    this.currentTokenId = Guid.NewGuid();
                }
            }
        }

        /// <summary>
        /// The selected link type.
        /// </summary>
        private WebAccessLinkType LinkType
        {
            get
            {
                if (uxSavedSearchRadio.Checked)
                {
                    return WebAccessLinkType.SearchName;
                }
                else if (uxSearchSyntaxRadio.Checked)
                {
                    return WebAccessLinkType.SearchQuery;
                }
                // Reached when neither radio is checked, so SearchName is the fallback.
                return WebAccessLinkType.SearchName;
            }
            set
            {
                switch (value)
                {
                    case WebAccessLinkType.SearchName:
                        uxSavedSearchRadio.Checked = true;
                        break;

                    case WebAccessLinkType.SearchQuery:
                        uxSearchSyntaxRadio.Checked = true;
                        break;

                    // Any other value leaves both radios as they are.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The value the user has input into the Search Url fields.
        /// </summary>
        private string Search
        {
            get
            {
                // When the saved search radio is unchecked, the query is returned, including the
                // case where neither radio is checked.
                if (uxSavedSearchRadio.Checked)
                {
                    return uxSearchNameTextbox.Value;
                }
                else
                {
                    return uxSearchQueryTextbox.Value;
                }
            }
        }

        /// <summary>
        /// tbe current Starting URL text value.
        /// </summary>
        private string BaseUrl
        {
            get { return uxStartingUrl.TextBox.Text; }
            set { uxStartingUrl.TextBox.Text = value; }
        }

        /// <summary>
        /// Updates the control tokens for the specified activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void UpdateControlTokens(IActivityProxyEx activity)
        {
            // For each of the three boxes: clear the old tokens, load the activity's tokens, then
            // reparse the box's current text, in that order.
            uxSearchNameTextbox.ClearProxyTokens();
            uxSearchNameTextbox.SetProxyTokens(activity);
            uxSearchNameTextbox.TextBox.ReparseTokens();

            uxSearchQueryTextbox.ClearProxyTokens();
            uxSearchQueryTextbox.SetProxyTokens(activity);
            uxSearchQueryTextbox.TextBox.ReparseTokens();

            uxStartingUrl.ClearProxyTokens();
            uxStartingUrl.SetProxyTokens(activity);
            uxStartingUrl.TextBox.ReparseTokens();
        }

        private bool IsSearchValid()
        {
            // Only the box that matches the selected link type counts; for example SearchQuery
            // with an empty query but a filled search name is invalid.
            return ((this.LinkType == WebAccessLinkType.SearchName && !string.IsNullOrEmpty(uxSearchNameTextbox.Value)) ||
                (this.LinkType == WebAccessLinkType.SearchQuery && !string.IsNullOrEmpty(uxSearchQueryTextbox.Value)));
        }

        private void UpdateOKButton()
        {
            // && binds tighter than ||, so ReadOnly alone enables OK even when every field is
            // invalid.
            uxOK.Enabled = isTokenNameValid && isBaseUrlValid && IsSearchValid() || this.ReadOnly;
        }

        private void UpdateUI()
        {
            // A box is editable only while its radio is both checked and enabled.
            uxSearchNameTextbox.Enabled = uxSavedSearchRadio.Checked && uxSavedSearchRadio.Enabled;
            uxSearchQueryTextbox.Enabled = uxSearchSyntaxRadio.Checked && uxSearchSyntaxRadio.Enabled;
        }

        private void uxSavedSearchRadio_CheckedChanged(object sender, EventArgs e)
        {
            // Revalidation moves the error to the newly selected box; UpdateUI then swaps which
            // box is enabled.
            ValidateSearch();
            UpdateUI();
        }

        private void uxSearchNameTextbox_ValueChanged(object sender, EventArgs e)
        {
            ValidateSearch();
        }

        private void uxSearchQueryTextbox_ValueChanged(object sender, EventArgs e)
        {
            ValidateSearch();
        }

        private void uxSearchSyntaxRadio_CheckedChanged(object sender, EventArgs e)
        {
            ValidateSearch();
            UpdateUI();
        }

        private void uxStartingUrl_TextChanged(object sender, EventArgs e)
        {
            ValidateStartingUrl();
        }

        /// <summary>
        /// Method for testing the user generated Search URL.
        /// This must be able to resolve the tokens for the current activity.
        /// </summary>
        private void uxTest_Click(object sender, EventArgs e)
        {
            // Check for Profile
            WorkflowConnectionProfileCollection profileList = AttachedPropertyUtils.GetProfiles((IAttachedPropertyContainer)(Context.Instance as WebAccessUrlActivityProxy).RootActivity);

            if (profileList.Count == 0)
            {
                // Without profiles no repository can be found, so the test stops after the error
                // message.
                RtlMessageBox.ShowError(
                    this,
                    WER.FormatErrorMessage(WFErr.NoProfileSpecified),
                    this.Text);
                return;
            }

            // build list of parent tokens
            List<string> usedTokens = new List<string>();
            string baseUrl;

            // Only the active search field is scanned, matching what Search later resolves.
            if (this.LinkType == WebAccessLinkType.SearchName)
            {
                // Check for any (new) tokens in the search name
                string websearchName = uxSearchNameTextbox.Value;
                if (TokenParser.HasTokens(websearchName))
                {
                    TokenParserMatch[] matches = TokenParser.RetrieveTokens(websearchName).ToArray();
                    // Distinct runs per field, so a token used in both the search text and the
                    // base URL is listed twice.
                    usedTokens.AddRange(matches.Distinct().Select(x => x.TokenName));
                }
            }
            else
            {
                // Check for any (new) tokens in the search query
                string websearchQuery = uxSearchQueryTextbox.Value;
                if (TokenParser.HasTokens(websearchQuery))
                {
                    TokenParserMatch[] matches = TokenParser.RetrieveTokens(websearchQuery).ToArray();
                    usedTokens.AddRange(matches.Distinct().Select(x => x.TokenName));
                }
            }

            // Check for any (new) tokens in the url base url
            baseUrl = this.BaseUrl;
            if (TokenParser.HasTokens(baseUrl))
            {
                TokenParserMatch[] matches = TokenParser.RetrieveTokens(baseUrl).ToArray();
                usedTokens.AddRange(matches.Distinct().Select(x => x.TokenName));
            }

            // Seeded with the previous test values; nothing happens unless the user confirms with
            // OK.
            using (SearchWebUrlTestDialog dlg = new SearchWebUrlTestDialog(profileList, usedTokens, testTokenValues))
            {
                if (dlg.ShowDialogRtl(this) == System.Windows.Forms.DialogResult.OK)
                {
                    //now try to generate the link
                    this.Cursor = Cursors.Hand;
                    // Stored before generation, so the values are kept for the next test even if
                    // resolution fails.
                    this.testTokenValues = dlg.TokenTestValues;
                    try
                    {
                        TokenResolver res = new TokenResolver(this.testTokenValues);
                        // The base URL is resolved and checked first; an invalid result throws and
                        // is reported by the catch below.
                        baseUrl = res.ResolveTokens(baseUrl);
                        if (!UrlIsValid(baseUrl))
                        {
                            throw new Exception(ActivityWarnings.InvalidWebURL);
                        }

                        // The repository comes from the profile chosen in the test dialog and is
                        // combined with the resolved base URL.
                        string repo = dlg.Profile.GetProfile(null, null).Repository;
                        WebAccessSearchUrl searchUrl = new WebAccessSearchUrl(repo, baseUrl);
                        searchUrl.LinkType = this.LinkType;
                        // The search text is resolved with the same test values before the link is
                        // generated.
                        string search = res.ResolveTokens(this.Search);
                        string url = searchUrl.GenerateSearchWebUrl(search);
                        var process = new Process();
                        // The generated URL is given to Process.Start as the file name to open.
                        process.StartInfo.FileName = url;
                        process.Start();
                    }
                    catch (Exception exp)
                    {
                        // Any failure, from token resolution to process start, is shown in a short
                        // error dialog; finally restores the cursor.
                        ShortErrorDialog.ShowDialog(exp, this);
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }

        private void uxTokenName_TextChanged(object sender, EventArgs e)
        {
            ValidateTokenName();
        }

        private void ValidateSearch()
        {
            if (!IsSearchValid())
            {
                // Only the active box shows the empty-value message; the other box's message is
                // cleared so a stale error doesn't remain.
                if (this.LinkType == WebAccessLinkType.SearchName)
                {
                    uxSearchQueryTextbox.ValidationError = string.Empty;
                    uxSearchNameTextbox.ValidationError = Obnevio.Workflow.Resources.Validation_WASearchUrl_SearchNameEmpty;
                }
                else if (this.LinkType == WebAccessLinkType.SearchQuery)
                {
                    uxSearchNameTextbox.ValidationError = string.Empty;
                    uxSearchQueryTextbox.ValidationError = Obnevio.Workflow.Resources.Validation_WASearchUrl_SearchQueryEmpty;
                }
            }
            else
            {
                uxSearchNameTextbox.ValidationError = string.Empty;
                uxSearchQueryTextbox.ValidationError = string.Empty;
            }
            // Always called last, so OK reflects the new search state.
            UpdateOKButton();
        }

        private void ValidateStartingUrl()
        {
            bool showError = false;

            if (string.IsNullOrEmpty(this.BaseUrl))
            {
                this.BaseUrl = string.Format("{0}{1}", Uri.UriSchemeHttp, Uri.SchemeDelimiter);
            }
            // A URL containing tokens can't be checked until it is resolved, so it counts as valid
            // here and is checked in the Test handler.
            if (!TokenParser.HasTokens(this.BaseUrl))
            {
                try
                {
                    showError = !UrlIsValid(this.BaseUrl);
                }
                catch (Exception)
                {
                    showError = true;
                }
            }

            // Test stays disabled while the URL is invalid and whenever the dialog is read-only.
            uxTest.Enabled = !showError && !this.ReadOnly;

            uxUrlError.Visible = showError;
            isBaseUrlValid = !showError;
            UpdateOKButton();
        }

        /// <summary>
        /// Checks whether the specified url is a valid absolute http or https url.
        /// </summary>		
        private bool UrlIsValid(string urlString)
        {
            Uri uri;

            Uri.TryCreate(urlString, UriKind.RelativeOrAbsolute, out uri);
            return uri != null &&
              uri.IsAbsoluteUri &&
              (urlString.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase) ||
              urlString.StartsWith(Uri.UriSchemeHttps + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Shows the specified image only if the token name is empty or already exists as another url in the proxy.
        /// </summary>
        private void ValidateTokenName()
        {
            // Both checks run in order, so a name that matches an existing token ends with the
            // conflict message even if the name is empty.
            bool showError = false;

            // Validate token name isn't empty
            if (string.IsNullOrEmpty(this.uxTokenName.Text))
            {
                showError = true;
                uxTokenNameError.ErrorMessage = Obnevio.Workflow.Resources.WebUrl_NoName;
            }

            // Validate token name doesn't already exist.
            foreach (ITokenProxyOptions url in this.urlProxies)
            {
                // String == compares ordinally and case-sensitively, so "Search" and "search"
                // count as different names.
                if (this.uxTokenName.Text == url.TokenName)
                {
                    showError = true;
                    uxTokenNameError.ErrorMessage = Obnevio.Workflow.Resources.WebUrl_NameConflict;
                }
            }
            uxTokenNameError.Visible = showError;
            isTokenNameValid = !showError;
            UpdateOKButton();
        }

        #region Windows Form Designer generated code

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container only when disposing explicitly, then
            // lets the base form dispose its controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebAccessSearchUrlDialog));
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxWebUrlTypeInstructions = new System.Windows.Forms.Label();
            this.uxStartingUrl = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxTest = new System.Windows.Forms.Button();
            this.uxSavedSearchRadio = new System.Windows.Forms.RadioButton();
            this.uxSearchSyntaxRadio = new System.Windows.Forms.RadioButton();
            this.uxRadioPanel = new Obnevio.UI.RtlPanel();
            this.uxSearchQueryTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxSearchNameTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxUrlError = new Obnevio.UI.ValidationButton();
            this.uxUrlFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxTokenNameLabel = new System.Windows.Forms.Label();
            this.uxTokenName = new Obnevio.UI.LfTextBox();
            this.uxTokenNameError = new Obnevio.UI.ValidationButton();
            this.uxTokenNamePanel = new Obnevio.UI.FlowPanel();
            this.uxRadioPanel.SuspendLayout();
            this.uxUrlFlowPanel.SuspendLayout();
            this.uxTokenNamePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxWebUrlTypeInstructions
            // 
            resources.ApplyResources(this.uxWebUrlTypeInstructions, "uxWebUrlTypeInstructions");
            this.uxWebUrlTypeInstructions.AutoEllipsis = true;
            this.uxWebUrlTypeInstructions.Name = "uxWebUrlTypeInstructions";
            // 
            // uxStartingUrl
            // 
            resources.ApplyResources(this.uxStartingUrl, "uxStartingUrl");
            this.uxStartingUrl.ArrangeByTabOrder = true;
            this.uxStartingUrl.BackColor = System.Drawing.Color.Transparent;
            this.uxStartingUrl.CacheTokensForTextBox = false;
            this.uxStartingUrl.IsValidationWarning = false;
            this.uxStartingUrl.LoadChildrentActivityTokens = false;
            this.uxStartingUrl.Name = "uxStartingUrl";
            this.uxStartingUrl.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LeftToRight;
            this.uxStartingUrl.ShowTokenDialogItem = true;
            this.uxStartingUrl.SupportsGoToDefinition = false;
            this.uxStartingUrl.SupportsTokenEditor = true;
            this.uxStartingUrl.TokenMenuModifier = null;
            this.uxStartingUrl.ValidationError = "";
            this.uxStartingUrl.ValidationErrors = null;
            this.uxStartingUrl.TextChanged += new System.EventHandler(this.uxStartingUrl_TextChanged);
            // 
            // uxTest
            // 
            resources.ApplyResources(this.uxTest, "uxTest");
            this.uxTest.Name = "uxTest";
            this.uxTest.UseVisualStyleBackColor = true;
            this.uxTest.Click += new System.EventHandler(this.uxTest_Click);
            // 
            // uxSavedSearchRadio
            // 
            resources.ApplyResources(this.uxSavedSearchRadio, "uxSavedSearchRadio");
            this.uxSavedSearchRadio.Name = "uxSavedSearchRadio";
            this.uxSavedSearchRadio.TabStop = true;
            this.uxSavedSearchRadio.UseVisualStyleBackColor = true;
            this.uxSavedSearchRadio.CheckedChanged += new System.EventHandler(this.uxSavedSearchRadio_CheckedChanged);
            // 
            // uxSearchSyntaxRadio
            // 
            resources.ApplyResources(this.uxSearchSyntaxRadio, "uxSearchSyntaxRadio");
            this.uxSearchSyntaxRadio.Name = "uxSearchSyntaxRadio";
            this.uxSearchSyntaxRadio.TabStop = true;
            this.uxSearchSyntaxRadio.UseVisualStyleBackColor = true;
            this.uxSearchSyntaxRadio.CheckedChanged += new System.EventHandler(this.uxSearchSyntaxRadio_CheckedChanged);
            // 
            // RadioPanel
            // 
            resources.ApplyResources(this.uxRadioPanel, "uxRadioPanel");
            this.uxRadioPanel.Controls.Add(this.uxSearchQueryTextbox);
            this.uxRadioPanel.Controls.Add(this.uxSearchNameTextbox);
            this.uxRadioPanel.Controls.Add(this.uxSavedSearchRadio);
            this.uxRadioPanel.Controls.Add(this.uxSearchSyntaxRadio);
            this.uxRadioPanel.Name = "uxRadioPanel";
            this.uxRadioPanel.RightToLeftLayout = false;
            this.uxRadioPanel.TabStop = true;
            // 
            // uxSearchQueryTextbox
            // 
            resources.ApplyResources(this.uxSearchQueryTextbox, "uxSearchQueryTextbox");
            this.uxSearchQueryTextbox.ArrangeByTabOrder = true;
            this.uxSearchQueryTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxSearchQueryTextbox.CacheTokensForTextBox = false;
            this.uxSearchQueryTextbox.IsValidationWarning = false;
            this.uxSearchQueryTextbox.LoadChildrentActivityTokens = false;
            this.uxSearchQueryTextbox.MultilineCount = 10;
            this.uxSearchQueryTextbox.Name = "uxSearchQueryTextbox";
            this.uxSearchQueryTextbox.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LeftToRight;
            this.uxSearchQueryTextbox.ShowTokenDialogItem = true;
            this.uxSearchQueryTextbox.SupportsAcceptsReturn = true;
            this.uxSearchQueryTextbox.SupportsGoToDefinition = false;
            this.uxSearchQueryTextbox.SupportsTokenEditor = true;
            this.uxSearchQueryTextbox.TokenMenuModifier = null;
            this.uxSearchQueryTextbox.ValidationError = "";
            this.uxSearchQueryTextbox.ValidationErrors = null;
            // 
            // uxSearchNameTextbox
            // 
            resources.ApplyResources(this.uxSearchNameTextbox, "uxSearchNameTextbox");
            this.uxSearchNameTextbox.ArrangeByTabOrder = true;
            this.uxSearchNameTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxSearchNameTextbox.CacheTokensForTextBox = false;
            this.uxSearchNameTextbox.IsValidationWarning = false;
            this.uxSearchNameTextbox.LoadChildrentActivityTokens = false;
            this.uxSearchNameTextbox.Name = "uxSearchNameTextbox";
            this.uxSearchNameTextbox.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LeftToRight;
            this.uxSearchNameTextbox.ShowTokenDialogItem = true;
            this.uxSearchNameTextbox.SupportsGoToDefinition = false;
            this.uxSearchNameTextbox.SupportsTokenEditor = true;
            this.uxSearchNameTextbox.TokenMenuModifier = null;
            this.uxSearchNameTextbox.ValidationError = "";
            this.uxSearchNameTextbox.ValidationErrors = null;
            // 
            // uxUrlError
            // 
            resources.ApplyResources(this.uxUrlError, "uxUrlError");
            this.uxUrlError.DisabledAlpha = ((byte)(200));
            this.uxUrlError.Name = "uxUrlError";
            this.uxUrlError.RightToLeftLayout = false;
            // 
            // uxUrlFlowPanel
            // 
            resources.ApplyResources(this.uxUrlFlowPanel, "uxUrlFlowPanel");
            this.uxUrlFlowPanel.ArrangeByTabOrder = true;
            this.uxUrlFlowPanel.Controls.Add(this.uxUrlError);
            this.uxUrlFlowPanel.Controls.Add(this.uxStartingUrl);
            this.uxUrlFlowPanel.Controls.Add(this.uxTest);
            this.uxUrlFlowPanel.Name = "uxUrlFlowPanel";
            this.uxUrlFlowPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LeftToRight;
            // 
            // uxTokenNameLabel
            // 
            resources.ApplyResources(this.uxTokenNameLabel, "uxTokenNameLabel");
            this.uxTokenNameLabel.Name = "uxTokenNameLabel";
            // 
            // uxTokenName
            // 
            resources.ApplyResources(this.uxTokenName, "uxTokenName");
            this.uxTokenName.Name = "uxTokenName";
            this.uxTokenName.UseInternalContextMenu = true;
            this.uxTokenName.TextChanged += new System.EventHandler(this.uxTokenName_TextChanged);
            // 
            // uxTokenNameError
            // 
            resources.ApplyResources(this.uxTokenNameError, "uxTokenNameError");
            this.uxTokenNameError.DisabledAlpha = ((byte)(200));
            this.uxTokenNameError.Name = "uxTokenNameError";
            this.uxTokenNameError.RightToLeftLayout = false;
            // 
            // uxTokenNamePanel
            // 
            resources.ApplyResources(this.uxTokenNamePanel, "uxTokenNamePanel");
            this.uxTokenNamePanel.ArrangeByTabOrder = true;
            this.uxTokenNamePanel.Controls.Add(this.uxTokenNameLabel);
            this.uxTokenNamePanel.Controls.Add(this.uxTokenNameError);
            this.uxTokenNamePanel.Controls.Add(this.uxTokenName);
            this.uxTokenNamePanel.Name = "uxTokenNamePanel";
            this.uxTokenNamePanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LeftToRight;
            // 
            // WebAccessSearchUrlDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxTokenNamePanel);
            this.Controls.Add(this.uxUrlFlowPanel);
            this.Controls.Add(this.uxRadioPanel);
            this.Controls.Add(this.uxWebUrlTypeInstructions);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.HelpButton = this.uxHelp;
            this.Name = "WebAccessSearchUrlDialog";
            this.uxRadioPanel.ResumeLayout(false);
            this.uxRadioPanel.PerformLayout();
            this.uxUrlFlowPanel.ResumeLayout(false);
            this.uxTokenNamePanel.ResumeLayout(false);
            this.uxTokenNamePanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Private Methods

        /// <summary>
        /// Holds designer-created components and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button uxHelp;
        private Button uxCancel;
        private Button uxOK;
        private Label uxWebUrlTypeInstructions;
        /// <summary>
        /// The starting URL box is a token text box, so base URLs may contain tokens that are
        /// resolved at test time.
        /// </summary>
        private Workflow.UI.TokenTextboxWithMenu uxStartingUrl;
        private Button uxTest;
        private RadioButton uxSearchSyntaxRadio;
        private RadioButton uxSavedSearchRadio;
        private RtlPanel uxRadioPanel;
        private Workflow.UI.TokenTextboxWithMenu uxSearchQueryTextbox;
        private Workflow.UI.TokenTextboxWithMenu uxSearchNameTextbox;
        private ValidationButton uxUrlError;
        private FlowPanel uxUrlFlowPanel;
        private Label uxTokenNameLabel;
        private LfTextBox uxTokenName;
        private ValidationButton uxTokenNameError;
        private FlowPanel uxTokenNamePanel;

        #endregion Windows Form Designer generated code
    }
}
