/*
 * Edits one web access URL token: its name, a base URL that may contain tokens, an entry bound
 * from an earlier activity, and a link type and option chosen through several combo boxes. The
 * WebAccessUrl property loads an EntryWebUrlProxy into the controls, and reading it builds a new
 * proxy from them; LinkType and LinkOption translate between combo box indices and enum values.
 * Text and selection handlers recompute validity flags, show or hide the error icons and call
 * UpdateOKButton, which gates OK. Context must be set before Test is clicked, because the test
 * reads profiles from the root activity of Context.Instance, resolves tokens, builds the final URL
 * over a live connection and launches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Connection.Lfso;
using System.Diagnostics;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.WebUrl.UI
{
    /// <summary>
    /// A dialog for creating a WebUrl
    /// </summary>
    public class WebAccessUrlDialog : Form // Do not inherit this from ActivityDialog - Token back dialog should be over parent dialog.
    {
        /// <summary>
        /// Indices into uxLinkAction, matching the order in which the constructor adds items: 0
        /// view entry, 1 view metadata, 2 check in, 3 check out. Index 2 has no constant because
        /// check-in shows no extra options.
        /// </summary>
        private const int Action_ViewEntry = 0;
        private const int Action_ViewMetadata = 1;
        private const int Action_Checkout = 3;

        /// <summary>
        /// Indices into uxFolderAsRoot: the constructor adds Yes first and No second.
        /// </summary>
        private const int ViewAsRoot_Yes = 0;
        private const int ViewAsRoot_No = 1;

        /// <summary>
        /// Indices into uxEDocOption, which holds four items in this order. LinkType and LinkOption
        /// read them to tell default, page view, export and Office plug-in links apart.
        /// </summary>
        private const int EDoc_Default = 0;
        private const int EDoc_ViewPages = 1;
        private const int EDoc_Export = 2;
        private const int EDoc_Plugin = 3;

        /// <summary>
        /// Positions in uxEDocOption2, which lists default, download and Office plug-in for
        /// check-out links.
        /// </summary>
        private const int EDoc_CheckoutExport = 1;
        private const int EDoc_CheckoutPlugin = 2;
        #region fields
        private System.ComponentModel.ITypeDescriptorContext context;

        // Existing tokens that the token name is checked against for conflicts
        private List<ITokenProxyOptions> urlProxies;

        /// <summary>
        /// Read-only mode hides Test and lets OK ignore URL validity; see UpdateOKButton.
        /// </summary>
        private bool readOnly = false;
        /// <summary>
        /// Current validity of the name and the URL; the name starts invalid because the box starts
        /// empty.
        /// </summary>
        private bool isTokenNameValid = false;
        private bool isBaseUrlValid = false;
        /// <summary>
        /// Last validity for which the error icons were updated. The icons are toggled only when
        /// the current flag differs from these.
        /// </summary>
        private bool isLastTokenNameValid = true;
        private bool isLastBaseUrlValid = true;
        /// <summary>
        /// Id written into the proxy that WebAccessUrl returns. It is kept from a loaded proxy, or
        /// a new Guid is made when a null proxy is assigned.
        /// </summary>
        private Guid currentTokenId;

        /// <summary>
        /// Topic opened by both F1 and the Help button through ShowHelp.
        /// </summary>
        private string helpTopic = "Generate Web Access URLs";

        /// <summary>
        /// Entry id offered by the test dialog; each accepted test stores the chosen id here, so
        /// the next test starts from it.
        /// </summary>
        private int lastTestedEntry = 1;

        /// <summary>
        /// Test values for tokens in the base URL. The same dictionary is handed to every
        /// WebUrlTestDialog and then to the TokenResolver, so values persist across test runs while
        /// the dialog is open.
        /// </summary>
        private Dictionary<string, string> testTokenValues = new Dictionary<string, string>();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.UI.LfTextBox uxTokenName;
        private System.Windows.Forms.Label uxTokenNameLabel;
        private System.Windows.Forms.Label uxWebUrlTypeInstructions;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxStartingUrl;
        private System.Windows.Forms.Label uxBindingInstructions;
        private Obnevio.Workflow.UI.ActivityBindingControl uxActivityBindingControl;
        private System.Windows.Forms.Button uxTest;
        private Obnevio.UI.FlatButton uxErrorWithName;
        private Obnevio.UI.FlatButton uxErrorWithUrl;
        private System.Windows.Forms.ToolStripMenuItem uxErrorLabel;
        private Obnevio.UI.LfWhiteComboBox uxEDocOption;
        private System.Windows.Forms.Label uxEDocOptionLabel;
        private Obnevio.UI.LfWhiteComboBox uxLinkAction;
        private System.Windows.Forms.Label uxLinkActionLabel;
        private System.Windows.Forms.Label uxMetadataTabLabel;
        private Obnevio.UI.FlowPanel uxLinkActionContainer;
        private Obnevio.UI.FlowPanel uxMetadataTabContainer;
        private Obnevio.UI.FlowPanel uxFolderAsRootContainer;
        private System.Windows.Forms.Label uxFolderAsRootLabel;
        private Obnevio.UI.FlowPanel uxEDocOptionsContainer;
        private Obnevio.UI.FlowPanel uxEDocOptionsContainer2;
        private System.Windows.Forms.ComboBox uxEDocOption2;
        private System.Windows.Forms.Label uxEDocOptionLabel2;
        private Obnevio.UI.FlowPanel uxTokenNameFlowPanel;
        private Obnevio.UI.FlowPanel uxTestFlowPanel;
        private Obnevio.UI.ThemedContextMenuStrip uxErrorValidationStrip;
        private System.Windows.Forms.ComboBox uxMetadataTab;
        private Obnevio.UI.LfWhiteComboBox uxFolderAsRoot;
        #endregion

        /// <summary>
        /// Create an instance of <see cref="WebAccessUrlDialog"/>.
        /// </summary>
        /// <param name="urlProxies">URL proxies that this token will be compared against to ensure no conflicts occur.</param>
        public WebAccessUrlDialog(List<ITokenProxyOptions> urlProxies)
        {
            InitializeComponent();

            // Text the binding control shows when no earlier activity offers a usable binding.
            uxActivityBindingControl.NoBindingsText = Obnevio.Workflow.ActivityWarnings.NoBindingsForWebAccess;

            // The designer gives the error buttons a red back color; at run time it is made
            // transparent so only the mini error image shows.
            if (!DesignMode)
            {
                this.uxErrorWithName.BackColor = System.Drawing.Color.Transparent;
                this.uxErrorWithUrl.BackColor = System.Drawing.Color.Transparent;
            }
            this.uxErrorWithName.Image = Resources.ValidationErrorMini;
            this.uxErrorWithUrl.Image = Resources.ValidationErrorMini;


            // The same handler is also attached to the inner TextBox's TextChanged event and, in
            // InitializeComponent, to the control's TextChanged event, so one edit can run it
            // several times. Each run recomputes its flags from the current text, so repeats reach
            // the same state.
            this.uxStartingUrl.ValueChanged += new EventHandler<ChangedEventArgs<string>>(uxStartingUrl_TextChanged);

            // The list is kept by reference, and every name change compares against its current
            // contents.
            this.urlProxies = urlProxies;

            this.uxStartingUrl.TextBox.TextChanged += new EventHandler(uxStartingUrl_TextChanged);

            // Item positions must match the Action_ constants. For positions 1 to 3, the LinkType
            // getter returns the Display value stored here directly.
            this.uxLinkAction.Items.Add(new Collections.Display<WebAccessLinkType>(WebAccessLinkType.ViewEntry, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.ViewEntry, false, false, false)));
            this.uxLinkAction.Items.Add(new Collections.Display<WebAccessLinkType>(WebAccessLinkType.ViewMetadata, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.ViewMetadata, false, false, false)));
            this.uxLinkAction.Items.Add(new Collections.Display<WebAccessLinkType>(WebAccessLinkType.CheckinDocument, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.CheckinDocument, false, false, false)));
            this.uxLinkAction.Items.Add(new Collections.Display<WebAccessLinkType>(WebAccessLinkType.CheckoutDocument, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.CheckoutDocument, false, false, false)));
            this.uxLinkAction.SelectedIndex = 0;

            // This order should not be swapped
            this.uxEDocOption.Items.Add(Resources.WebAccessLinkOption_EDoc_Default);
            // Positions 0 to 3 are EDoc_Default, EDoc_ViewPages, EDoc_Export and EDoc_Plugin,
            // which LinkType and LinkOption compare against.
            this.uxEDocOption.Items.Add(Resources.WebAccessLinkOption_EDoc_DocViewer);
            this.uxEDocOption.Items.Add(Resources.WebAccessLinkOption_EDoc_Download);
            this.uxEDocOption.Items.Add(Resources.WebAccessLinkOption_EDoc_OfficePlugin);
            this.uxEDocOption.SelectedIndex = 0;

            // This order should not be swapped
            this.uxFolderAsRoot.Items.Add(new Obnevio.Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.ViewAsRoot, CommonWorkflowStrings.Yes));
            this.uxFolderAsRoot.Items.Add(new Obnevio.Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.None, CommonWorkflowStrings.No));
            // The dialog starts on No, so the e-document option combo box stays enabled.
            this.uxFolderAsRoot.SelectedIndex = 1;


            // Every WebAccessLinkOption listed here can be matched by the LinkOption setter.
            // Because None is the first item, assigning None also resets the tab choice to this
            // item.
            this.uxMetadataTab.Items.Add(new Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.None, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkOption.None, false, false, false)));
            this.uxMetadataTab.Items.Add(new Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.ViewFields, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkOption.ViewFields, false, false, false)));
            this.uxMetadataTab.Items.Add(new Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.ViewTags, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkOption.ViewTags, false, false, false)));
            this.uxMetadataTab.Items.Add(new Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.ViewLinks, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkOption.ViewLinks, false, false, false)));
            this.uxMetadataTab.Items.Add(new Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.ViewLinkGroups, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkOption.ViewLinkGroups, false, false, false)));
            this.uxMetadataTab.Items.Add(new Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.ViewVersionControl, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkOption.ViewVersionControl, false, false, false)));
            this.uxMetadataTab.Items.Add(new Collections.Display<WebAccessLinkOption>(WebAccessLinkOption.ViewDigitalSignatures, Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkOption.ViewDigitalSignatures, false, false, false)));
            this.uxMetadataTab.SelectedIndex = 0;

            // The LinkOption getter maps positions 0, 1 and 2 to Checkout, CheckoutExport and
            // OfficePluginCheckout, and the setter maps them back, so this order is fixed.
            this.uxEDocOption2.Items.Add(Resources.WebAccessLinkOption_EDoc_Default);
            this.uxEDocOption2.Items.Add(Resources.WebAccessLinkOption_EDoc_Download);
            this.uxEDocOption2.Items.Add(Resources.WebAccessLinkOption_EDoc_OfficePlugin);
            this.uxEDocOption2.SelectedIndex = 0;
        }

        /// <summary>
        /// Sets whether this dialog is readonly
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // Work is done only on a real change, so assigning the same value again leaves
                // control states alone.
                if (readOnly != value)
                {
                    readOnly = value;
                    uxActivityBindingControl.ReadOnly = readOnly;
                    uxTokenName.ReadOnly = readOnly;
                    uxActivityBindingControl.ReadOnly = readOnly;
                    uxStartingUrl.ReadOnly = readOnly;

                    // Test is hidden instead of disabled. UpdateOKButton accepts ReadOnly in place
                    // of an enabled Test button.
                    uxTest.Visible = !readOnly;
                    uxLinkAction.Enabled = !readOnly;
                    uxEDocOption.Enabled = !readOnly;
                    uxFolderAsRoot.Enabled = !readOnly;
                    uxMetadataTab.Enabled = !readOnly;
                    uxEDocOption2.Enabled = !readOnly;
                }
            }
        }

        /// <summary>
        /// Context for the token dialog.
        /// </summary>
        public System.ComponentModel.ITypeDescriptorContext Context
        {
            get
            {
                return context;
            }
            set
            {
                // Tree and autocomplete setup runs only when a different context is assigned, so
                // assigning the same instance again does not add the starting URLs a second time.
                if (context != value)
                {
                    context = value;
                    if (context != null)
                    {
                        var proxy = context.Instance as IActivityProxyEx;
                        if (proxy != null)
                        {
                            // The tree lets the user pick only properties of type
                            // EntryInformation82, which the Entry property then wraps as the bound
                            // entry.
                            this.uxActivityBindingControl.InitActivitiesTree(proxy, new Type[] { typeof(EntryInformation82) });
                            var webAccessUrlProxy = context.Instance as WebAccessUrlActivityProxy;
                            // Known starting URLs from the activity proxy become autocomplete
                            // suggestions for the base URL box.
                            this.uxStartingUrl.TextBox.AutoCompleteCustomSource.AddRange(webAccessUrlProxy.StartingUrls);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the controls that use tokens
        /// </summary>
        /// <param name="activity">Current activity to use tokens of it and its parents</param>
        public void UpdateControlTokens(IActivityProxyEx activity)
        {
            // Tokens are cleared before the activity's tokens are set, so tokens of an earlier
            // activity do not remain. Reparsing then re-marks tokens already in the text against
            // the new set.
            this.uxStartingUrl.ClearProxyTokens();
            this.uxStartingUrl.SetProxyTokens(activity);
            this.uxStartingUrl.TextBox.ReparseTokens();
        }

        /// <summary>
        /// Sets/Gets the values of the dialog
        /// </summary>
        public EntryWebUrlProxy WebAccessUrl
        {
            get
            {
                // Each read builds a new proxy from the current control state; Entry is null when
                // no complete binding is selected.
                EntryWebUrlProxy entryUrlOptions = new EntryWebUrlProxy();
                entryUrlOptions.BaseUrl = this.BaseUrl;
                entryUrlOptions.Entry = this.Entry;
                entryUrlOptions.TokenName = this.TokenName;
                entryUrlOptions.TokenId = currentTokenId;
                entryUrlOptions.LinkType = LinkType;
                entryUrlOptions.LinkOption = LinkOption;
                return entryUrlOptions;
            }
            set
            {
                if (value != null)
                {
                    // Keeping the loaded id means that editing an existing token returns the same
                    // TokenId.
                    currentTokenId = value.TokenId;
                    // Setting the text raises TextChanged, which revalidates the name against
                    // urlProxies and updates OK.
                    uxTokenName.Text = value.TokenName;
                    uxActivityBindingControl.SetBinding(value.Entry);
                    this.BaseUrl = string.IsNullOrEmpty(value.BaseUrl) ? string.Format("{0}{1}", Uri.UriSchemeHttp, Uri.SchemeDelimiter) : value.BaseUrl;
                    // LinkType is applied before LinkOption. For DownloadEdoc, LinkType sets only
                    // the action and folder combo boxes and leaves uxEDocOption to the LinkOption
                    // setter, which picks export or plug-in.
                    this.LinkType = value.LinkType;
                    this.LinkOption = value.LinkOption;
                }
                else
                {
                    // A null value means a new token, so only a fresh id is made and the controls
                    // keep their defaults.
                    this.currentTokenId = Guid.NewGuid();
                }
            }
        }

        /// <summary>
        /// Name of this dialog's token.
        /// </summary>
        private string TokenName
        {
            get
            {
                return uxTokenName.Text;
            }
        }

        /// <summary>
        /// ActivityBindingProxy used as the entry to the url.
        /// </summary>
        private ActivityBindingProxy Entry
        {
            get
            {
                // Both an activity and a property must be chosen; a half-made selection yields
                // null, not a partial proxy.
                ActivityBindingProxy entry = null;
                if (uxActivityBindingControl.BindingActivity != null && uxActivityBindingControl.BindingProperty != null)
                {
                    entry = new ActivityBindingProxy();
                    entry.BoundActivityProxy = uxActivityBindingControl.BindingActivity;
                    entry.BoundProperty = uxActivityBindingControl.BindingProperty;
                }

                return entry;
            }
        }

        /// <summary>
        /// Base url entry with tokens.
        /// </summary>
        private string BaseUrl
        {
            get
            {
                return this.uxStartingUrl.TextBox.Text;
            }
            set
            {
                this.uxStartingUrl.TextBox.Text = value;
            }
        }

        /// <summary>
        /// Combines three combo boxes into one link type. Example: action index 0, folder index 1
        /// (No) and e-document index 2 give DownloadEdoc; action index 1 gives ViewMetadata from
        /// the item value.
        /// </summary>
        private WebAccessLinkType LinkType
        {
            get
            {
                // If the view entry action is selected
                if (this.uxLinkAction.SelectedIndex == Action_ViewEntry)
                {
                    // If we are viewing a folder
                    if (this.uxFolderAsRoot.SelectedIndex == ViewAsRoot_Yes)
                    {
                        return WebAccessLinkType.ViewFolder;
                    }
                    // Default doc viewing option
                    if (this.uxEDocOption.SelectedIndex == EDoc_Default)
                    {
                        return WebAccessLinkType.Default;
                    }
                    // View Doc
                    if (this.uxEDocOption.SelectedIndex == EDoc_ViewPages)
                    {
                        return WebAccessLinkType.ViewEntry;
                    }
                    // Download
                    return WebAccessLinkType.DownloadEdoc;
                }
                // Other actions map directly to the selected item's value
                return ((WebAccessLinkType)((Obnevio.Collections.Display<WebAccessLinkType>)this.uxLinkAction.SelectedItem).Value);
            }
            set
            {
                // Each view case sets all three combo boxes so the getter gives back the same
                // value. Example: ViewEntry sets action 0, folder No and e-document 1, which the
                // getter reads as ViewEntry.
                switch (value)
                {
                    case WebAccessLinkType.Default:
                        // Default link type
                        this.uxLinkAction.SelectedIndex = Action_ViewEntry;
                        this.uxFolderAsRoot.SelectedIndex = ViewAsRoot_No;
                        this.uxEDocOption.SelectedIndex = EDoc_Default;
                        break;
                    case WebAccessLinkType.ViewEntry:
                        this.uxLinkAction.SelectedIndex = Action_ViewEntry;
                        this.uxFolderAsRoot.SelectedIndex = ViewAsRoot_No;
                        this.uxEDocOption.SelectedIndex = EDoc_ViewPages;
                        break;
                    case WebAccessLinkType.ViewFolder:
                        this.uxLinkAction.SelectedIndex = Action_ViewEntry;
                        this.uxFolderAsRoot.SelectedIndex = ViewAsRoot_Yes;
                        this.uxEDocOption.SelectedIndex = EDoc_Default;
                        break;
                    case WebAccessLinkType.DownloadEdoc:
                        this.uxLinkAction.SelectedIndex = Action_ViewEntry;
                        this.uxFolderAsRoot.SelectedIndex = ViewAsRoot_No;
                        // EDoc option selected index is set when setting LinkOption
                        break;
                    default:
                        // Values not handled by a case above are looked up among the uxLinkAction
                        // items; a value that matches no item leaves the selection unchanged.
                        foreach (Obnevio.Collections.Display<WebAccessLinkType> selection in this.uxLinkAction.Items)
                        {
                            if (selection.Value == value)
                            {
                                this.uxLinkAction.SelectedItem = selection;
                                break;
                            }
                        }
                        break;
                }
            }
        }

        private WebAccessLinkOption LinkOption
        {
            // The option depends on the link type computed from the current selections. Example:
            // DownloadEdoc with e-document index 3 gives OfficePlugin; CheckinDocument gives None.
            get
            {
                // When viewing a folder as root, the option is ViewAsRoot
                if (LinkType == WebAccessLinkType.ViewFolder)
                {
                    return WebAccessLinkOption.ViewAsRoot;
                }
                if (LinkType == WebAccessLinkType.DownloadEdoc)
                {
                    // If we are downloading the edoc, set the EDoc option source accordingly
                    if (this.uxEDocOption.SelectedIndex == EDoc_Export)
                    {
                        return WebAccessLinkOption.Export;
                    }
                    else if (this.uxEDocOption.SelectedIndex == EDoc_Plugin)
                    {
                        return WebAccessLinkOption.OfficePlugin;
                    }
                }
                else if (LinkType == WebAccessLinkType.ViewMetadata)
                {
                    // For metadata links, the chosen tab's stored WebAccessLinkOption is returned
                    // unchanged.
                    return ((Obnevio.Collections.Display<WebAccessLinkOption>)this.uxMetadataTab.SelectedItem).Value;
                }
                else if (LinkType == WebAccessLinkType.CheckoutDocument)
                {
                    if (this.uxEDocOption2.SelectedIndex == 0)
                    {
                        return WebAccessLinkOption.Checkout;
                    }
                    else if (this.uxEDocOption2.SelectedIndex == 1)
                    {
                        return WebAccessLinkOption.CheckoutExport;
                    }
                    else if (this.uxEDocOption2.SelectedIndex == 2)
                    {
                        return WebAccessLinkOption.OfficePluginCheckout;
                    }
                }
                // Otherwise none
                return WebAccessLinkOption.None;
            }
            set
            {
                // The checks are independent ifs, so a value changes only the combo box that
                // matches it. The metadata loop below then runs for every value and changes the
                // tab only when it finds a match.
                if (value == WebAccessLinkOption.ViewAsRoot)
                {
                    this.uxFolderAsRoot.SelectedIndex = ViewAsRoot_Yes;
                }
                if (value == WebAccessLinkOption.Export || value == WebAccessLinkOption.OfficePlugin)
                {
                    this.uxEDocOption.SelectedIndex = value == WebAccessLinkOption.Export ? EDoc_Export : EDoc_Plugin;
                }
                if (value == WebAccessLinkOption.Checkout || value == WebAccessLinkOption.OfficePluginCheckout || value == WebAccessLinkOption.CheckoutExport)
                {
                    switch (value)
                    {
                        case WebAccessLinkOption.Checkout:
                            this.uxEDocOption2.SelectedIndex = 0;
                            break;
                        case WebAccessLinkOption.CheckoutExport:
                            this.uxEDocOption2.SelectedIndex = 1;
                            break;
                        case WebAccessLinkOption.OfficePluginCheckout:
                            this.uxEDocOption2.SelectedIndex = 2;
                            break;
                    }
                }
                // ViewAsRoot, Export, OfficePlugin and the check-out values are not among the tab
                // items, so this loop changes the tab only for None and the View tab options.
                foreach (Obnevio.Collections.Display<WebAccessLinkOption> selection in this.uxMetadataTab.Items)
                {
                    if (selection.Value == value)
                    {
                        this.uxMetadataTab.SelectedItem = selection;
                        break;
                    }
                }

            }
        }

        private void UpdateOKButton()
        {
            // OK needs a non-empty, unique name and a valid binding. The URL counts through
            // uxTest.Enabled, which the URL handler sets only when the URL is valid and the dialog
            // is editable; in read-only mode URL validity is not required.
            uxOK.Enabled = isTokenNameValid && uxActivityBindingControl.IsValidBindingSelected && (uxTest.Enabled || ReadOnly);
        }


        /// <summary>
        /// Shows the error button when the value is invalid and hides it when valid. The control
        /// argument does not affect the result.
        /// </summary>
        private void UpdateControls(System.Windows.Forms.Control control, FlatButton errorButton, bool isValid)
        {
            if (!isValid)
            {
                errorButton.Visible = true;
            }
            else
            {
                errorButton.Visible = false;
            }
        }

        /// <summary>
        /// An empty message shows nothing. Otherwise the strip opens just below the control, at its
        /// left edge for left-to-right layouts and its right edge for right-to-left.
        /// </summary>
        private void ShowError(System.Windows.Forms.Control control, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                uxErrorLabel.Text = error;
                uxErrorValidationStrip.Show(control, this.RightToLeft == System.Windows.Forms.RightToLeft.No ? 0 : control.Width, control.Height);
            }
        }

        private void uxTokenName_TextChanged(object sender, System.EventArgs e)
        {
            // Empty text is invalid, and so is any name equal to an existing proxy's TokenName.
            // The == comparison is ordinal and case-sensitive, so "Url1" conflicts with "Url1" but
            // not with "url1".
            isTokenNameValid = !string.IsNullOrEmpty(uxTokenName.Text);

            // Check for duplicate names
            for (int i = 0; i < urlProxies.Count; i++)
            {
                if (uxTokenName.Text == urlProxies[i].TokenName)
                {
                    isTokenNameValid = false;
                }
            }

            // The error icon is updated only when validity flips. Because isLastTokenNameValid
            // starts true, the first edit that leaves the name invalid shows the icon.
            if (isLastTokenNameValid != isTokenNameValid)
            {
                UpdateControls(uxTokenName, this.uxErrorWithName, isTokenNameValid);
            }
            isLastTokenNameValid = isTokenNameValid;
            UpdateOKButton();
        }

        private void uxActivityBindingControl_ActivitySelectedChanged(object sender, EventArgs e)
        {
            UpdateOKButton();
        }

        private void uxStartingUrl_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.BaseUrl))
            {
                this.BaseUrl = string.Format("{0}{1}", Uri.UriSchemeHttp, Uri.SchemeDelimiter);
            }

            // A URL with tokens can only be checked once the tokens are resolved
            if (TokenParser.HasTokens(this.uxStartingUrl.Value))
            {
                // Text with tokens cannot be checked as a URL until it is resolved, so it is
                // accepted here; Test checks it after resolving.
                isBaseUrlValid = true;
            }
            else
            {
                try
                {
                    isBaseUrlValid = UrlIsValid(this.BaseUrl);
                }
                catch (Exception)
                {
                    isBaseUrlValid = false;
                }
            }
            // The Test button's enabled state doubles as the URL validity flag that UpdateOKButton
            // reads.
            uxTest.Enabled = (isBaseUrlValid && !ReadOnly);
            if (isLastBaseUrlValid != isBaseUrlValid)
            {
                UpdateControls(this.uxStartingUrl, uxErrorWithUrl, isBaseUrlValid);
            }
            isLastBaseUrlValid = isBaseUrlValid;
            UpdateOKButton();
        }

        /// <summary>
        /// Returns true if the URL is an absolute http or https URL
        /// </summary>
        /// <param name="urlString">String representation of Url</param>
        /// <returns>Returns true if the URL is valid</returns>
        private bool UrlIsValid(string urlString)
        {
            Uri uriResult;
            Uri.TryCreate(urlString, UriKind.RelativeOrAbsolute, out uriResult);
            return uriResult != null && uriResult.IsAbsoluteUri 
                && (urlString.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase)
                || urlString.StartsWith(Uri.UriSchemeHttps + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase));
        }

        private void uxTest_Click(object sender, EventArgs e)
        {
            // Profiles come from attached properties on the root activity, so Context must already
            // be a WebAccessUrlActivityProxy. Without profiles no connection can be made, so an
            // error is shown and nothing else runs.
            var profiles = AttachedPropertyUtils.GetProfiles((IAttachedPropertyContainer)((WebAccessUrlActivityProxy)Context.Instance).RootActivity);
            if (profiles.Count == 0)
            {
                RtlMessageBox.ShowError(this, WER.FormatErrorMessage(WFErr.NoProfileSpecified), this.Text);
                return;
            }
            var tokensInString = new List<string>();
            string test = this.BaseUrl;
            if (TokenParser.HasTokens(test))
            {
                // Only the names of tokens found in the base URL are sent, so the test dialog can
                // ask for a value for each of them.
                tokensInString.AddRange(TokenParser.RetrieveTokens(test).Distinct().Select(x => x.TokenName));
            }
            using (WebUrlTestDialog dlg = new WebUrlTestDialog(profiles, tokensInString, testTokenValues))
            {
                dlg.HelpTopic = "Web Access URLs";
                dlg.EntryID = lastTestedEntry;
                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                {
                    // Everything from token resolution to launching the URL runs inside the try.
                    // Any failure, including an unresolved URL that is not http or https, is shown
                    // in ShortErrorDialog, and the cursor is then reset.
                    Cursor = Cursors.Hand;
                    lastTestedEntry = dlg.EntryID;
                    try
                    {
                        // Resolution uses the values collected in testTokenValues; the validity
                        // check runs again on the resolved text because the handler accepted
                        // tokenized text without checking.
                        TokenResolver resolver = new TokenResolver(testTokenValues);
                        test = resolver.ResolveTokens(test);
                        if (!UrlIsValid(test))
                        {
                            throw new global::System.Exception(ActivityWarnings.InvalidWebURL);
                        }
                        // The current link type and option are copied from the combo boxes, so
                        // Test opens the same kind of link the saved token will describe.
                        EntryWebAccessUrl url = new EntryWebAccessUrl(dlg.Profile.GetProfile(null, null).Repository, test);
                        url.LinkType = LinkType;
                        url.LinkOption = LinkOption;
                        // The connection stays open only while the entry URL is generated and the
                        // process is started, then it is disposed.
                        using (LFConnection connection = LFConnection.OpenConnection(dlg.Profile.GetProfile(null, null).ToConnectionInfo()))
                        {

                            // Open the Web URL
                            string urlString = url.GenerateEntryWebUrl(connection, dlg.EntryID);
                            var proc = new Process();
                            proc.StartInfo.FileName = urlString;
                            proc.Start();
                        }
                    }
                    catch (global::System.Exception ex)
                    {
                        ShortErrorDialog.ShowDialog(ex, this);
                    }
                    Cursor = Cursors.Default;
                }
            }
        }

        private void uxErrorWithName_Click(object sender, System.EventArgs e)
        {
            if (!isTokenNameValid)
            {
                if (string.IsNullOrEmpty(this.TokenName))
                {
                    // Show error message
                    ShowError(uxErrorWithName, Resources.WebUrl_NoName);

                }
                else
                {
                    // Name conflict
                    ShowError(uxErrorWithName, Resources.WebUrl_NameConflict);
                }
            }
        }

        private void uxErrorWithUrl_Click(object sender, EventArgs e)
        {
            if (!isBaseUrlValid)
            {
                // Show error message
                ShowError(uxErrorWithUrl, ActivityWarnings.InvalidWebURL);
            }
        }

        /// <summary>
        /// Marking the event handled before calling the base method stops F1 help from also being
        /// handled elsewhere; the topic is logged as coming from F1.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = true;

            this.ShowHelp(false);

            base.OnHelpRequested(hevent);
        }

        private void uxHelp_Click(object sender, EventArgs e)
        {
            // The same topic as F1 is opened, but it is logged as coming from the Help button.
            this.ShowHelp(fromButton: true);
        }

        private void ShowHelp(Boolean fromButton)
        {
            Project.LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, (fromButton) ? Project.HelpEventSource.Button : Project.HelpEventSource.F1, null);
        }

        /// <summary>
        /// Raised when changing the selected index changed.
        /// </summary>
        private void uxLinkAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateOptionsUI();
        }

        /// <summary>
        /// Raised when changing the selected index changed.
        /// </summary>
        private void uxFolderAsRoot_SelectedIndexChanged(object sender, EventArgs e)
        {
            // UpdateOptionsUI runs first and disables the e-document combo box when Yes is chosen.
            // The e-document choice is then reset to Default, since LinkType returns ViewFolder
            // before it looks at that choice.
            UpdateOptionsUI();
            if (this.uxFolderAsRoot.SelectedIndex == ViewAsRoot_Yes)
            {
                this.uxEDocOption.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Re-Validates the state of the UI and updates the enabled and visibility states of the UI controls.
        /// </summary>
        private void UpdateOptionsUI()
        {
            // Each container is visible only for its action. Check-in (index 2) shows none of
            // them, so its link uses option None.
            this.uxEDocOptionsContainer.Visible = this.uxLinkAction.SelectedIndex == Action_ViewEntry;
            this.uxFolderAsRootContainer.Visible = this.uxLinkAction.SelectedIndex == Action_ViewEntry;
            this.uxMetadataTabContainer.Visible = this.uxLinkAction.SelectedIndex == Action_ViewMetadata;
            this.uxEDocOptionsContainer2.Visible = this.uxLinkAction.SelectedIndex == Action_Checkout;

            // Users can't select an edoc option when the folder is viewed as root
            this.uxEDocOption.Enabled = this.uxFolderAsRoot.SelectedIndex == ViewAsRoot_No;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The form is unregistered from the help provider before the designer components and
            // base form are disposed.
            Project.LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-built layout: it creates the controls, applies localized resources and wires
        /// the Click, TextChanged and SelectedIndexChanged handlers. The constructor runs it first
        /// and then fills the combo boxes, so SelectedIndexChanged handlers run as the defaults are
        /// set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebAccessUrlDialog));
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxTokenNameLabel = new System.Windows.Forms.Label();
            this.uxWebUrlTypeInstructions = new System.Windows.Forms.Label();
            this.uxBindingInstructions = new System.Windows.Forms.Label();
            this.uxTest = new System.Windows.Forms.Button();
            this.uxErrorValidationStrip = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxErrorLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.uxErrorWithName = new Obnevio.UI.FlatButton();
            this.uxErrorWithUrl = new Obnevio.UI.FlatButton();
            this.uxStartingUrl = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxTokenName = new Obnevio.UI.LfTextBox();
            this.uxEDocOption = new Obnevio.UI.LfWhiteComboBox();
            this.uxEDocOptionLabel = new System.Windows.Forms.Label();
            this.uxLinkAction = new Obnevio.UI.LfWhiteComboBox();
            this.uxLinkActionLabel = new System.Windows.Forms.Label();
            this.uxMetadataTab = new System.Windows.Forms.ComboBox();
            this.uxMetadataTabLabel = new System.Windows.Forms.Label();
            this.uxLinkActionContainer = new Obnevio.UI.FlowPanel();
            this.uxMetadataTabContainer = new Obnevio.UI.FlowPanel();
            this.uxFolderAsRootContainer = new Obnevio.UI.FlowPanel();
            this.uxFolderAsRootLabel = new System.Windows.Forms.Label();
            this.uxFolderAsRoot = new Obnevio.UI.LfWhiteComboBox();
            this.uxActivityBindingControl = new Obnevio.Workflow.UI.ActivityBindingControl();
            this.uxEDocOptionsContainer = new Obnevio.UI.FlowPanel();
            this.uxEDocOptionsContainer2 = new Obnevio.UI.FlowPanel();
            this.uxEDocOption2 = new System.Windows.Forms.ComboBox();
            this.uxEDocOptionLabel2 = new System.Windows.Forms.Label();
            this.uxTokenNameFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxTestFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxErrorValidationStrip.SuspendLayout();
            this.uxLinkActionContainer.SuspendLayout();
            this.uxMetadataTabContainer.SuspendLayout();
            this.uxFolderAsRootContainer.SuspendLayout();
            this.uxEDocOptionsContainer.SuspendLayout();
            this.uxEDocOptionsContainer2.SuspendLayout();
            this.uxTokenNameFlowPanel.SuspendLayout();
            this.uxTestFlowPanel.SuspendLayout();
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
            // uxErrorWithName
            // 
            resources.ApplyResources(this.uxErrorWithName, "uxErrorWithName");
            this.uxErrorWithName.BackColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.uxErrorWithName.DisabledAlpha = 200;
            this.uxErrorWithName.Name = "uxErrorWithName";
            this.uxErrorWithName.RightToLeftLayout = false;
            this.uxErrorWithName.Click += new System.EventHandler(this.uxErrorWithName_Click);
            // 
            // uxErrorWithUrl
            // 
            resources.ApplyResources(this.uxErrorWithUrl, "uxErrorWithUrl");
            this.uxErrorWithUrl.BackColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.uxErrorWithUrl.DisabledAlpha = 200;
            this.uxErrorWithUrl.Name = "uxErrorWithUrl";
            this.uxErrorWithUrl.RightToLeftLayout = false;
            this.uxErrorWithUrl.Click += new System.EventHandler(this.uxErrorWithUrl_Click);
            // 
            // uxStartingUrl
            // 
            resources.ApplyResources(this.uxStartingUrl, "uxStartingUrl");
            this.uxStartingUrl.ArrangeByTabOrder = true;
            this.uxStartingUrl.BackColor = System.Drawing.Color.Transparent;
            this.uxStartingUrl.CacheTokensForTextBox = false;
            this.uxStartingUrl.IsValidationWarning = false;
            this.uxStartingUrl.LoadChildrentActivityTokens = false;
            this.uxStartingUrl.MaxLength = 7000;
            this.uxStartingUrl.Name = "uxStartingUrl";
            this.uxStartingUrl.ResizeControlsToFitHorizontally = (Obnevio.UI.FlowPanel.AutoResize)17;
            this.uxStartingUrl.ShowTokenDialogItem = true;
            this.uxStartingUrl.SupportsGoToDefinition = false;
            this.uxStartingUrl.SupportsTokenEditor = true;
            this.uxStartingUrl.TokenMenuModifier = null;
            this.uxStartingUrl.ValidationError = "";
            this.uxStartingUrl.ValidationErrors = null;
            this.uxStartingUrl.TextChanged += new System.EventHandler(this.uxStartingUrl_TextChanged);
            // 
            // uxTokenName
            // 
            resources.ApplyResources(this.uxTokenName, "uxTokenName");
            this.uxTokenName.Name = "uxTokenName";
            this.uxTokenName.UseInternalContextMenu = true;
            this.uxTokenName.TextChanged += new System.EventHandler(this.uxTokenName_TextChanged);
            // 
            // uxEDocOption
            // 
            resources.ApplyResources(this.uxEDocOption, "uxEDocOption");
            this.uxEDocOption.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxEDocOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxEDocOption.FormattingEnabled = true;
            this.uxEDocOption.Name = "uxEDocOption";
            // 
            // uxEDocOptionLabel
            // 
            resources.ApplyResources(this.uxEDocOptionLabel, "uxEDocOptionLabel");
            this.uxEDocOptionLabel.Name = "uxEDocOptionLabel";
            // 
            // uxLinkAction
            // 
            resources.ApplyResources(this.uxLinkAction, "uxLinkAction");
            this.uxLinkAction.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxLinkAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxLinkAction.FormattingEnabled = true;
            this.uxLinkAction.Name = "uxLinkAction";
            this.uxLinkAction.SelectedIndexChanged += new System.EventHandler(this.uxLinkAction_SelectedIndexChanged);
            // 
            // uxLinkActionLabel
            // 
            resources.ApplyResources(this.uxLinkActionLabel, "uxLinkActionLabel");
            this.uxLinkActionLabel.Name = "uxLinkActionLabel";
            // 
            // uxMetadataTab
            // 
            resources.ApplyResources(this.uxMetadataTab, "uxMetadataTab");
            this.uxMetadataTab.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxMetadataTab.FormattingEnabled = true;
            this.uxMetadataTab.Name = "uxMetadataTab";
            // 
            // uxMetadataTabLabel
            // 
            resources.ApplyResources(this.uxMetadataTabLabel, "uxMetadataTabLabel");
            this.uxMetadataTabLabel.Name = "uxMetadataTabLabel";
            // 
            // uxLinkActionContainer
            // 
            resources.ApplyResources(this.uxLinkActionContainer, "uxLinkActionContainer");
            this.uxLinkActionContainer.ArrangeByTabOrder = true;
            this.uxLinkActionContainer.Controls.Add(this.uxLinkAction);
            this.uxLinkActionContainer.Controls.Add(this.uxLinkActionLabel);
            this.uxLinkActionContainer.Name = "uxLinkActionContainer";
            // 
            // uxMetadataTabContainer
            // 
            resources.ApplyResources(this.uxMetadataTabContainer, "uxMetadataTabContainer");
            this.uxMetadataTabContainer.Controls.Add(this.uxMetadataTabLabel);
            this.uxMetadataTabContainer.Controls.Add(this.uxMetadataTab);
            this.uxMetadataTabContainer.Name = "uxMetadataTabContainer";
            // 
            // uxFolderAsRootContainer
            // 
            resources.ApplyResources(this.uxFolderAsRootContainer, "uxFolderAsRootContainer");
            this.uxFolderAsRootContainer.Controls.Add(this.uxFolderAsRootLabel);
            this.uxFolderAsRootContainer.Controls.Add(this.uxFolderAsRoot);
            this.uxFolderAsRootContainer.Name = "uxFolderAsRootContainer";
            // 
            // uxFolderAsRootLabel
            // 
            resources.ApplyResources(this.uxFolderAsRootLabel, "uxFolderAsRootLabel");
            this.uxFolderAsRootLabel.Name = "uxFolderAsRootLabel";
            // 
            // uxFolderAsRoot
            // 
            resources.ApplyResources(this.uxFolderAsRoot, "uxFolderAsRoot");
            this.uxFolderAsRoot.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxFolderAsRoot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxFolderAsRoot.FormattingEnabled = true;
            this.uxFolderAsRoot.Name = "uxFolderAsRoot";
            this.uxFolderAsRoot.SelectedIndexChanged += new System.EventHandler(this.uxFolderAsRoot_SelectedIndexChanged);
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
            // uxEDocOptionsContainer
            // 
            resources.ApplyResources(this.uxEDocOptionsContainer, "uxEDocOptionsContainer");
            this.uxEDocOptionsContainer.ArrangeByTabOrder = true;
            this.uxEDocOptionsContainer.Controls.Add(this.uxEDocOption);
            this.uxEDocOptionsContainer.Controls.Add(this.uxEDocOptionLabel);
            this.uxEDocOptionsContainer.Name = "uxEDocOptionsContainer";
            this.uxEDocOptionsContainer.ResizeControlsToFitHorizontally = (Obnevio.UI.FlowPanel.AutoResize)17;
            // 
            // uxEDocOptionsContainer2
            // 
            resources.ApplyResources(this.uxEDocOptionsContainer2, "uxEDocOptionsContainer2");
            this.uxEDocOptionsContainer2.ArrangeByTabOrder = true;
            this.uxEDocOptionsContainer2.Controls.Add(this.uxEDocOption2);
            this.uxEDocOptionsContainer2.Controls.Add(this.uxEDocOptionLabel2);
            this.uxEDocOptionsContainer2.Name = "uxEDocOptionsContainer2";
            this.uxEDocOptionsContainer2.ResizeControlsToFitHorizontally = (Obnevio.UI.FlowPanel.AutoResize)17;
            // 
            // uxEDocOption2
            // 
            resources.ApplyResources(this.uxEDocOption2, "uxEDocOption2");
            this.uxEDocOption2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxEDocOption2.FormattingEnabled = true;
            this.uxEDocOption2.Name = "uxEDocOption2";
            // 
            // uxEDocOptionLabel2
            // 
            resources.ApplyResources(this.uxEDocOptionLabel2, "uxEDocOptionLabel2");
            this.uxEDocOptionLabel2.Name = "uxEDocOptionLabel2";
            // 
            // uxTokenNameFlowPanel
            // 
            resources.ApplyResources(this.uxTokenNameFlowPanel, "uxTokenNameFlowPanel");
            this.uxTokenNameFlowPanel.ArrangeByTabOrder = true;
            this.uxTokenNameFlowPanel.Controls.Add(this.uxTokenName);
            this.uxTokenNameFlowPanel.Controls.Add(this.uxErrorWithName);
            this.uxTokenNameFlowPanel.Controls.Add(this.uxTokenNameLabel);
            this.uxTokenNameFlowPanel.Name = "uxTokenNameFlowPanel";
            this.uxTokenNameFlowPanel.ResizeControlsToFitHorizontally = (Obnevio.UI.FlowPanel.AutoResize)17;
            // 
            // uxTestFlowPanel
            // 
            resources.ApplyResources(this.uxTestFlowPanel, "uxTestFlowPanel");
            this.uxTestFlowPanel.ArrangeByTabOrder = true;
            this.uxTestFlowPanel.Controls.Add(this.uxStartingUrl);
            this.uxTestFlowPanel.Controls.Add(this.uxErrorWithUrl);
            this.uxTestFlowPanel.Name = "uxTestFlowPanel";
            this.uxTestFlowPanel.ResizeControlsToFitHorizontally = (Obnevio.UI.FlowPanel.AutoResize)17;
            // 
            // WebAccessUrlDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxTestFlowPanel);
            this.Controls.Add(this.uxTokenNameFlowPanel);
            this.Controls.Add(this.uxWebUrlTypeInstructions);
            this.Controls.Add(this.uxBindingInstructions);
            this.Controls.Add(this.uxLinkActionContainer);
            this.Controls.Add(this.uxFolderAsRootContainer);
            this.Controls.Add(this.uxActivityBindingControl);
            this.Controls.Add(this.uxMetadataTabContainer);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxEDocOptionsContainer);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxEDocOptionsContainer2);
            this.Controls.Add(this.uxTest);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebAccessUrlDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxErrorValidationStrip.ResumeLayout(false);
            this.uxLinkActionContainer.ResumeLayout(false);
            this.uxLinkActionContainer.PerformLayout();
            this.uxMetadataTabContainer.ResumeLayout(false);
            this.uxMetadataTabContainer.PerformLayout();
            this.uxFolderAsRootContainer.ResumeLayout(false);
            this.uxFolderAsRootContainer.PerformLayout();
            this.uxEDocOptionsContainer.ResumeLayout(false);
            this.uxEDocOptionsContainer.PerformLayout();
            this.uxEDocOptionsContainer2.ResumeLayout(false);
            this.uxEDocOptionsContainer2.PerformLayout();
            this.uxTokenNameFlowPanel.ResumeLayout(false);
            this.uxTokenNameFlowPanel.PerformLayout();
            this.uxTestFlowPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
