/*
 * A Windows Forms dialog edits one web-link URL token: its name, a base URL that may contain
 * tokens, an entry binding chosen from an activity tree, and a numeric database id. The WebLinkUrl
 * setter loads a proxy into the controls, and the getter builds a new proxy from their current
 * values. Setting Context fills the activity tree and the URL autocompletion. Text-change handlers
 * validate the name and the URL, show or hide error buttons by resizing the control beside each
 * one, and recompute whether OK is enabled. Test resolves tokens with values from a test dialog,
 * generates an entry URL over a repository connection and starts it as a process.
 */
using Obnevio.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ToolTip = System.Windows.Forms.ToolTip;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.WebUrl.UI
{
    public partial class WebLinkUrlDialog : Form
    {
        /// <summary>
        /// Starts true while isTokenNameValid starts false, so the first invalid name counts as a
        /// change and shrinks the text box once. UpdateControls runs only on such changes, which
        /// keeps every shrink paired with a later grow.
        /// </summary>
        private bool isLastTokenNameValid = true;
        private string helpTopic = "Generate WebLink URLs";
        /// <summary>
        /// Same pairing as isLastTokenNameValid, applied to the starting URL and its error button.
        /// </summary>
        private bool isLastBaseUrlValid = true;
        /// <summary>
        /// Entry id offered in the test dialog. It starts at 1 and is replaced only after a test
        /// whose resolved URL passes UrlIsValid.
        /// </summary>
        private int lastTestedEntry = 1;
        /// <summary>
        /// Token name to test value map, kept across tests so values typed once are offered again.
        /// </summary>
        private Dictionary<string, string> testTokenValues = new Dictionary<string, string>();

        public WebLinkUrlDialog(List<ITokenProxyOptions> urlProxies)
        {
            InitializeComponent();
            uxActivityBindingControl.NoBindingsText = ActivityWarnings.NoBindingsForWebLink;
            if (!DesignMode)
            {
                // Only outside DesignMode, so the designer still shows the red background set in
                // InitializeComponent.
                uxErrorWithName.BackColor = Color.Transparent;
                uxErrorWithUrl.BackColor = Color.Transparent;
            }
            uxErrorWithName.Image = Resources.ValidationErrorMini;
            uxErrorWithUrl.Image = Resources.ValidationErrorMini;
            // uxStartingUrl.TextChanged is also wired to this handler in InitializeComponent, so
            // the handler can run for both the panel and its inner TextBox.
            uxStartingUrl.TextBox.TextChanged += uxStartingUrl_TextChanged; // Validation updates.
            // Read by uxTokenName_TextChanged to detect duplicate names.
            this.urlProxies = urlProxies;
        }


        /// <summary>
        /// Web Link Url.
        /// </summary>
        public EntryWebUrlProxy WebLinkUrl
        {
            get
            {
                // A new proxy is built on each read. Entry is null when no activity and property
                // pair is selected.
                EntryWebUrlProxy proxy = new EntryWebUrlProxy();

                // Update the values from the dialog. 
                proxy.BaseUrl = this.BaseUrl;
                proxy.AdditionalProperty = DbId;
                proxy.Entry = Entry;
                proxy.TokenName = this.TokenName;
                // Keeps the id loaded by the setter, or the new Guid made for a null value, so the
                // token keeps its identity across edits. Without a setter call it is Guid.Empty.
                proxy.TokenId = currentTokenId;

                return proxy;
            }
            set
            {
                if (value != null)
                {
                    currentTokenId = value.TokenId;
                    // Update the dialog from the values. 
                    uxTokenName.Text = value.TokenName;

                    uxActivityBindingControl.SetBinding(value.Entry);
                    BaseUrl = string.IsNullOrEmpty(value.BaseUrl) ? string.Format("{0}{1}",
                        Uri.UriSchemeHttp, Uri.SchemeDelimiter) : value.BaseUrl;
                    // Negative ids are clamped, e.g. -1 shows as 0.
                    uxDbId.Value = value.AdditionalProperty < 0 ? 0 : value.AdditionalProperty;
                }
                else
                {
                    // Only a fresh id is made; the controls keep their current contents.
                    this.currentTokenId = Guid.NewGuid();
                }
            }
        } // End WebLinkUrl.

        /// <summary>
        /// Read only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                // Every editing control follows the flag and Test is hidden. UpdateOKButton then
                // lets ReadOnly stand in for an enabled Test button.
                readOnly = value;
                uxTokenName.ReadOnly = readOnly;
                uxActivityBindingControl.ReadOnly = readOnly;
                uxStartingUrl.ReadOnly = readOnly;
                uxDbId.ReadOnly = readOnly;
                uxTest.Visible = !readOnly;
            }
        }

        /// <summary>
        /// Type context.
        /// </summary>
        public ITypeDescriptorContext Context
        {
            get
            {
                return context;
            }
            set
            {
                // Assigning the same context again does nothing, so the tree is not rebuilt.
                if (context != value)
                {
                    context = value;

                    // Create the activity tree.
                    if (context != null && context.Instance is IActivityProxyEx)
                    {
                        // The tree offers only bindings of type EntryInformation82.
                        uxActivityBindingControl.InitActivitiesTree(context.Instance as IActivityProxyEx, new Type[] { typeof(EntryInformation82) });

                        // Offer the activity's starting Urls for autocompletion.
                        WebLinkUrlActivityProxy activity = context.Instance as WebLinkUrlActivityProxy;
                        // The URLs are appended to the existing autocomplete list, which is not
                        // cleared when the context changes.
                        uxStartingUrl.TextBox.AutoCompleteCustomSource.AddRange(activity.StartingUrls);
                    }
                }
            }
        }

        /// <summary>
        /// URL name.
        /// </summary>
        private string TokenName
        {
            get
            {
                return uxTokenName.Text;
            }
        }

        /// <summary>
        /// The entry.
        /// </summary>
        private ActivityBindingProxy Entry
        {
            get
            {
                ActivityBindingProxy activityBindingProxy = null;

                // Both the activity and the property must be chosen; otherwise Entry is null.
                if (uxActivityBindingControl.BindingActivity != null &&
                     uxActivityBindingControl.BindingProperty != null)
                {
                    activityBindingProxy = new ActivityBindingProxy();
                    activityBindingProxy.BoundActivityProxy = uxActivityBindingControl.BindingActivity;
                    activityBindingProxy.BoundProperty = uxActivityBindingControl.BindingProperty;
                }

                return activityBindingProxy;
            }
        }

        /// <summary>
        /// Base URL.
        /// </summary>
        private string BaseUrl
        {
            get
            {
                return uxStartingUrl.TextBox.Text;
            }
            set
            {
                uxStartingUrl.TextBox.Text = value;
            }
        }

        private int DbId
        {
            get
            {
                return Convert.ToInt32(uxDbId.Value);
            }
        }

        /// <summary>
        /// Updates the OK button.
        /// </summary>
        private void UpdateOKButton()
        {
            // OK needs a valid name, a valid binding, and either Test enabled (URL valid and not
            // read-only) or read-only mode. In read-only mode an invalid URL does not disable OK.
            uxOK.Enabled = isTokenNameValid && uxActivityBindingControl.IsValidBindingSelected &&
                (uxTest.Enabled || ReadOnly);
        } //End UpdateOKButton() method.

        /// <summary>
        /// Updates the control sizes if an error button appears/disappears.
        /// </summary>
        /// <param name="control">Control that needs updating.</param>
        /// <param name="errorButton">Button to show error.</param>
        /// <param name="isValid">Valid button.</param>
        private void UpdateControls(Control control, FlatButton errorButton, bool isValid)
        {
            // Margins plus the button width, e.g. 3 + 3 + 16 = 22: invalid shrinks the control by
            // 22 and shows the button, and valid gives the 22 back.
            int totalWidth = control.Margin.Right + errorButton.Margin.Left + errorButton.Width;
            if (!isValid)
            {
                control.Width -= totalWidth;
                errorButton.Visible = true;
            }
            else
            {
                control.Width += totalWidth;
                errorButton.Visible = false;
            }
        } //End UpdateControls() method.

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="control">Control.</param>
        /// <param name="error">Error.</param>
        private void ShowError(Control control, string error)
        {
            // An empty message shows nothing.
            if (!string.IsNullOrEmpty(error))
            {
                uxErrorLabel.Text = error;
                // The strip opens just below the control, at its left edge, or at its right edge
                // under right-to-left layout.
                this.uxErrorValidationStrip.Show(control, RightToLeft == RightToLeft.No ? 0 : control.Width, control.Height);
            }
        } //End ShowError() method.

        /// <summary>
        /// Updates the control tokens in the dialog using the given entry.
        /// </summary>
        /// <param name="activity">The activity to load tokens from.</param>
        public void UpdateControlTokens(IActivityProxyEx activity)
        {
            // Old tokens are cleared before loading the activity's tokens, and the text is
            // reparsed so existing text is re-tokenized against the new set.
            uxStartingUrl.ClearProxyTokens();
            uxStartingUrl.SetProxyTokens(activity);
            uxStartingUrl.TextBox.ReparseTokens();
        } // End UpdateControlTokens() method.

        #region Event Handlers

        /// <summary>
        /// Token name has changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void uxTokenName_TextChanged(object sender, EventArgs e)
        {
            // Valid means non-empty and not equal (case-sensitive) to any TokenName in urlProxies.
            // The loop does not stop at the first match, but the result is the same.
            isTokenNameValid = !String.IsNullOrEmpty(uxTokenName.Text);
            foreach (ITokenProxyOptions options in this.urlProxies)
            {
                if (uxTokenName.Text == options.TokenName)
                {
                    // Duplicate name.
                    isTokenNameValid = false;
                }
            }

            if (isLastTokenNameValid != isTokenNameValid)
            {
                UpdateControls(uxTokenName, uxErrorWithName, isTokenNameValid);
            }
            isLastTokenNameValid = isTokenNameValid;

            UpdateOKButton();

        } // End uxTokenName_TextChanged event handler.

        /// <summary>
        /// Activity selected has changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void uxActivityBindingControl_ActivitySelectedChanged(object sender, EventArgs e)
        {
            UpdateOKButton();
        } //End ActivitySelectedChanged() method.

        /// <summary>
        /// Validates the starting url whenever it changes.
        /// </summary>
        private void uxStartingUrl_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(BaseUrl))
            {
                BaseUrl = string.Format("{0}{1}",
                        Uri.UriSchemeHttp, Uri.SchemeDelimiter);
            }
            // Tokenized URLs are accepted unchecked because their values are only known when
            // tested.
            if (TokenParser.HasTokens(BaseUrl))
            {
                isBaseUrlValid = true;
            }
            else
            {
                // Any exception from UrlIsValid counts as invalid.
                try
                {
                    isBaseUrlValid = UrlIsValid(BaseUrl);
                }
                catch (Exception)
                {
                    isBaseUrlValid = false;
                }
            }
            // Whenever the url changes we should reevaluate our ability to test it.
            uxTest.Enabled = isBaseUrlValid && !this.ReadOnly;

            // Only a change of validity resizes, matching the pairing kept by isLastBaseUrlValid.
            if (isLastBaseUrlValid != isBaseUrlValid)
            {
                UpdateControls(uxStartingUrl, uxErrorWithUrl, isBaseUrlValid);
            }
            isLastBaseUrlValid = isBaseUrlValid;
            UpdateOKButton();
        }

        /// <summary>
        /// Returns true if the given urlString is a valid http or https web url.
        /// </summary>
        /// <param name="urlString">Url to check.</param>
        /// <returns>True if the url is a valid http or https url.</returns>
        private bool UrlIsValid(string urlString)
        {
            Uri webURI;
            if (Uri.TryCreate(urlString, UriKind.RelativeOrAbsolute, out webURI))
            {
                return webURI.IsAbsoluteUri &&
                    (urlString.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase) ||
                     urlString.StartsWith(Uri.UriSchemeHttps + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase));
            }
            return false;
        }

        private void uxTest_Click(object sender, EventArgs e)
        {
            // Needs Context set to a WebLinkUrlActivityProxy; the cast throws otherwise.
            WebLinkUrlActivityProxy process = (WebLinkUrlActivityProxy)Context.Instance;
            WorkflowConnectionProfileCollection profiles = AttachedPropertyUtils.GetProfiles((IAttachedPropertyContainer)process.RootActivity);
            // With no connection profile on the root activity, nothing can be tested, so an error
            // is shown and the dialog stays open.
            if (profiles.Count == 0)
            {
                RtlMessageBox.ShowError(this, WER.FormatErrorMessage(WFErr.NoProfileSpecified), this.Text);
                return;

            }

            List<string> tokensForTest = new List<string>();

            string url = this.BaseUrl;
            if (TokenParser.HasTokens(url))
            {
                // Names of the distinct tokens in the URL become the inputs the test dialog asks
                // for.
                tokensForTest.AddRange(TokenParser.RetrieveTokens(url).Distinct().Select(x => x.TokenName));
            }

            using (WebUrlTestDialog dlg = new WebUrlTestDialog(profiles, tokensForTest, testTokenValues))
            {
                dlg.HelpTopic = "WebLink URLs";
                dlg.EntryID = lastTestedEntry;
                // The field is rebound to the dialog's collection before it is shown, so the
                // resolver below and later tests read that collection.
                testTokenValues = dlg.TokenTestValues;
                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                {
                    try
                    {
                        TokenResolver parser = new TokenResolver(this.testTokenValues);
                        url = parser.ResolveTokens(url);
                        // The URL is checked after token substitution; a failure goes to the catch
                        // as an InvalidWebURL error.
                        if (!UrlIsValid(url))
                        {
                            throw new Exception(ActivityWarnings.InvalidWebURL);
                        }

                        // Saved only once the resolved URL is valid, so a failed test keeps the
                        // previous entry id.
                        lastTestedEntry = dlg.EntryID;
                        EntryWebLinkUrl entryWebLinkUrl = new EntryWebLinkUrl(url, DbId);
                        // The connection comes from the profile picked in the test dialog and is
                        // disposed after the URL is generated. The URL is started as a process
                        // with FileName set to it, leaving the operating system to open it.
                        using (LFConnection connection = LFConnection.OpenConnection(dlg.Profile.GetProfile().ToConnectionInfo()))
                        {
                            string generatedUrl = entryWebLinkUrl.GenerateEntryWebUrl(connection, dlg.EntryID);
                            Process newProcess = new Process();
                            newProcess.StartInfo.FileName = generatedUrl;
                            newProcess.Start();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Every failure in resolving, connecting or starting is reported here
                        // instead of escaping the click.
                        ShortErrorDialog.ShowDialog(exc, this);
                    }
                }
            }
        }

        /// <summary>
        /// Error with name clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        private void uxErrorWithName_Click(object sender, EventArgs e)
        {
            // An empty name gets the missing-name message; any other invalid name must match an
            // existing token name.
            if (!isTokenNameValid)
            {
                if (String.IsNullOrEmpty(this.TokenName))
                {
                    ShowError(uxErrorWithName, Resources.WebUrl_NoName);
                }
                else
                {
                    ShowError(uxErrorWithName, Resources.WebUrl_NameConflict);
                }
            }
        } //End uxErrorWithName_Click() method.

        private void uxErrorWithUrl_Click(object sender, EventArgs e)
        {
            // The message is shown only while the URL is invalid.
            if (!isBaseUrlValid)
            {
                ShowError(uxErrorWithUrl, ActivityWarnings.InvalidWebURL);
            }
        }

        #endregion

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The request is marked handled before the base call, and the F1 source is reported.
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void uxHelp_Click(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            // Uses the fixed helpTopic; the event source tells a button click from F1.
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, helpTopic, true, (fromButton ? HelpEventSource.ButtonClick : HelpEventSource.F1Press));
        }

        /// <summary>
        /// Unregisters this form from the LfHelpProvider if the LfHelpProvider is primary.
        /// </summary>
        /// <param name="disposing">True when disposing managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The form is unregistered from help before its components are disposed.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code


        private System.ComponentModel.ITypeDescriptorContext context;
        private List<ITokenProxyOptions> urlProxies;
        private bool readOnly;
        /// <summary>
        /// Defaults to false, so OK stays disabled until a name change is validated.
        /// </summary>
        private bool isTokenNameValid;
        /// <summary>
        /// Defaults to false and is set only by uxStartingUrl_TextChanged; it drives Test and the
        /// URL error button.
        /// </summary>
        private bool isBaseUrlValid;
        /// <summary>
        /// Copied into every proxy returned by WebLinkUrl.
        /// </summary>
        private Guid currentTokenId;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Besides layout, this wires the TextChanged, Click and ActivitySelectedChanged handlers
        /// that drive validation.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebLinkUrlDialog));
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxTokenName = new Obnevio.UI.LfTextBox();
            this.uxTokenNameLabel = new System.Windows.Forms.Label();
            this.uxWebUrlTypeInstructions = new System.Windows.Forms.Label();
            this.uxWebLinkDbidLabel = new System.Windows.Forms.Label();
            this.uxStartingUrl = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxBindingInstructions = new System.Windows.Forms.Label();
            this.uxTest = new System.Windows.Forms.Button();
            this.uxDbId = new Obnevio.UI.LfNumericUpDown();
            this.uxToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uxErrorWithName = new Obnevio.UI.FlatButton();
            this.uxErrorWithUrl = new Obnevio.UI.FlatButton();
            this.uxErrorValidationStrip = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxErrorLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.uxDbIDFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxTokenNameFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxActivityBindingControl = new Obnevio.Workflow.UI.ActivityBindingControl();
            ((System.ComponentModel.ISupportInitialize)(this.uxDbId)).BeginInit();
            this.uxErrorValidationStrip.SuspendLayout();
            this.uxDbIDFlowPanelWithLabels.SuspendLayout();
            this.uxTokenNameFlowPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.uxHelp_Click);
            // 
            // uxTokenName
            // 
            resources.ApplyResources(this.uxTokenName, "uxTokenName");
            this.uxTokenName.Name = "uxTokenName";
            this.uxTokenName.UseInternalContextMenu = true;
            this.uxTokenName.TextChanged += new System.EventHandler(this.uxTokenName_TextChanged);
            // 
            // uxTokenNameLabel
            // 
            
            resources.ApplyResources(this.uxTokenNameLabel, "uxTokenNameLabel");
            this.uxTokenNameLabel.Name = "uxTokenNameLabel";
            // 
            // uxWebUrlTypeInstructions
            // 
            resources.ApplyResources(this.uxWebUrlTypeInstructions, "uxWebUrlTypeInstructions");
            this.uxWebUrlTypeInstructions.AutoEllipsis = true;
            this.uxWebUrlTypeInstructions.Name = "uxWebUrlTypeInstructions";
            // 
            // uxWebLinkDbidLabel
            // 
            resources.ApplyResources(this.uxWebLinkDbidLabel, "uxWebLinkDbidLabel");
            this.uxWebLinkDbidLabel.Name = "uxWebLinkDbidLabel";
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
            this.uxStartingUrl.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Left_And_Right;
            this.uxStartingUrl.ShowTokenDialogItem = true;
            this.uxStartingUrl.SupportsGoToDefinition = false;
            this.uxStartingUrl.SupportsTokenEditor = true;
            this.uxStartingUrl.TokenMenuModifier = null;
            
            this.uxStartingUrl.ValidationError = "";
            
            this.uxStartingUrl.ValidationErrors = null;
            this.uxStartingUrl.TextChanged += new System.EventHandler(this.uxStartingUrl_TextChanged);
            // 
            // uxBindingInstructions
            // 
            this.uxBindingInstructions.AutoEllipsis = true;
            resources.ApplyResources(this.uxBindingInstructions, "uxBindingInstructions");
            this.uxBindingInstructions.Name = "uxBindingInstructions";
            // 
            // uxTest
            // 
            resources.ApplyResources(this.uxTest, "uxTest");
            this.uxTest.Name = "uxTest";
            this.uxTest.UseVisualStyleBackColor = true;
            this.uxTest.Click += new System.EventHandler(this.uxTest_Click);
            // 
            // uxDbId
            // 
            resources.ApplyResources(this.uxDbId, "uxDbId");
            this.uxDbId.Name = "uxDbId";
            this.uxDbId.UseCustomContextMenu = true;
            // 
            // uxErrorWithName
            // 
            resources.ApplyResources(this.uxErrorWithName, "uxErrorWithName");
            this.uxErrorWithName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.uxErrorWithName.DisabledAlpha = ((byte)(200));
            this.uxErrorWithName.Name = "uxErrorWithName";
            this.uxErrorWithName.RightToLeftLayout = false;
            this.uxErrorWithName.Click += new System.EventHandler(this.uxErrorWithName_Click);
            // 
            // uxErrorWithUrl
            // 
            resources.ApplyResources(this.uxErrorWithUrl, "uxErrorWithUrl");
            this.uxErrorWithUrl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.uxErrorWithUrl.DisabledAlpha = ((byte)(200));
            this.uxErrorWithUrl.Name = "uxErrorWithUrl";
            this.uxErrorWithUrl.RightToLeftLayout = false;
            this.uxErrorWithUrl.Click += new System.EventHandler(this.uxErrorWithUrl_Click);
            // 
            // uxErrorValidationStrip
            // 
            this.uxErrorValidationStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxErrorLabel});
            this.uxErrorValidationStrip.Name = "errorValidationStrip";
            this.uxErrorValidationStrip.ShowImageMargin = false;
            resources.ApplyResources(this.uxErrorValidationStrip, "uxErrorValidationStrip");
            // 
            // uxErrorLabel
            // 
            
            resources.ApplyResources(this.uxErrorLabel, "uxErrorLabel");
            this.uxErrorLabel.Name = "uxErrorLabel";
            // 
            // uxDbIDFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxDbIDFlowPanelWithLabels, "uxDbIDFlowPanelWithLabels");
            this.uxDbIDFlowPanelWithLabels.Control1 = this.uxDbId;
            this.uxDbIDFlowPanelWithLabels.Controls.Add(this.uxDbId);
            this.uxDbIDFlowPanelWithLabels.Controls.Add(this.uxWebLinkDbidLabel);
            this.uxDbIDFlowPanelWithLabels.Label1 = this.uxWebLinkDbidLabel;
            this.uxDbIDFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxDbIDFlowPanelWithLabels.Name = "uxDbIDFlowPanelWithLabels";
            // 
            // uxTokenNameFlowPanelWithLabels
            // 
            this.uxTokenNameFlowPanelWithLabels.Control1 = this.uxTokenName;
            this.uxTokenNameFlowPanelWithLabels.Controls.Add(this.uxTokenName);
            this.uxTokenNameFlowPanelWithLabels.Controls.Add(this.uxTokenNameLabel);
            this.uxTokenNameFlowPanelWithLabels.Label1 = this.uxTokenNameLabel;
            resources.ApplyResources(this.uxTokenNameFlowPanelWithLabels, "uxTokenNameFlowPanelWithLabels");
            this.uxTokenNameFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxTokenNameFlowPanelWithLabels.Name = "uxTokenNameFlowPanelWithLabels";
            // 
            // uxActivityBindingControl
            // 
            resources.ApplyResources(this.uxActivityBindingControl, "uxActivityBindingControl");
            this.uxActivityBindingControl.CheckActivityParentForNull = true;
            this.uxActivityBindingControl.Name = "uxActivityBindingControl";
            this.uxActivityBindingControl.ReadOnly = false;
            this.uxActivityBindingControl.RightToLeftLayout = false;
            this.uxActivityBindingControl.ActivitySelectedChanged += new System.EventHandler(this.uxActivityBindingControl_ActivitySelectedChanged);
            // 
            // WebLinkUrlDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxErrorWithUrl);
            this.Controls.Add(this.uxErrorWithName);
            this.Controls.Add(this.uxWebUrlTypeInstructions);
            this.Controls.Add(this.uxStartingUrl);
            this.Controls.Add(this.uxBindingInstructions);
            this.Controls.Add(this.uxActivityBindingControl);
            this.Controls.Add(this.uxTest);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxDbIDFlowPanelWithLabels);
            this.Controls.Add(this.uxTokenNameFlowPanelWithLabels);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebLinkUrlDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.uxDbId)).EndInit();
            this.uxErrorValidationStrip.ResumeLayout(false);
            this.uxDbIDFlowPanelWithLabels.ResumeLayout(false);
            this.uxDbIDFlowPanelWithLabels.PerformLayout();
            this.uxTokenNameFlowPanelWithLabels.ResumeLayout(false);
            this.uxTokenNameFlowPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.UI.LfTextBox uxTokenName;
        private System.Windows.Forms.Label uxTokenNameLabel;
        private Label uxWebUrlTypeInstructions;
        private Label uxWebLinkDbidLabel;
        /// <summary>
        /// Holds the base URL text and its tokens; BaseUrl reads and writes its inner TextBox.
        /// </summary>
        private TokenTextboxWithMenu uxStartingUrl;
        private Label uxBindingInstructions;
        private ActivityBindingControl uxActivityBindingControl;
        private Button uxTest;
        private Obnevio.UI.LfNumericUpDown uxDbId;
        private ToolTip uxToolTip;
        /// <summary>
        /// Shown by UpdateControls when the name is invalid; clicking it opens the error strip.
        /// </summary>
        private FlatButton uxErrorWithName;
        private FlatButton uxErrorWithUrl;
        /// <summary>
        /// Popup holding uxErrorLabel, opened by ShowError beside an error button.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip uxErrorValidationStrip;
        private System.Windows.Forms.ToolStripMenuItem uxErrorLabel;
        private FlowPanelWithLabels uxDbIDFlowPanelWithLabels;
        private FlowPanelWithLabels uxTokenNameFlowPanelWithLabels;


        #endregion
    }
}
