/*
 * A WinForms control for the routing activity's trustee settings. It lets the user route to the
 * workflow initiator, to one user or group chosen from a trustee directory, or to a trustee
 * resolved at runtime from a token, with a lookup property saying how that token value is matched.
 * LoadOptions fills the controls from RoutingActivityOptions while the isLoading flag holds back
 * ValueChanged, and SaveOptions writes the selection back, keeping stored directory and format
 * values when their items cannot be resolved. The directory and lookup-format combo boxes fill
 * themselves through delay-load handlers, and choosing a directory rebuilds the format list and
 * drops a trustee from another directory. RequestFolderLookup answers at once for initiator and
 * token routing; otherwise it queues a thread-pool lookup whose result returns to the UI thread
 * through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.Project;
using Obnevio.RepositoryAccess;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.DirectoryServices;

namespace Obnevio.Workflow.Activities.Routing.UI
{
    /// <summary>
    /// The selection lives partly in the child controls and partly in the current* and format*
    /// fields, which hold values loaded from options that may not match any item currently shown.
    /// </summary>
    public class TrusteeTabPage : RtlUserControl
    {
        /// <summary>
        /// These two masks are always passed together to SetProxyTokens, by both the
        /// ContextActivity setter and LoadTokens, as the primary and secondary token meta types the
        /// token box offers.
        /// </summary>
        const TokenMetaTypes TrusteeTokenTypes = (TokenMetaTypes)123182095647216L;
        const TokenMetaTypes TrusteeSecondaryTokenTypes = (TokenMetaTypes)30078402560L;

        /// <summary>
        /// Starts as User, matching the DefaultValue attribute, so the TrusteeStyle setter skips
        /// ChangeTrusteeStyle for User and the default texts and icon are applied by OnLoad
        /// instead.
        /// </summary>
        ProxyTrusteeStyle trusteeStyle = ProxyTrusteeStyle.User;
        /// <summary>
        /// These default* texts are captured in the constructor so that ChangeTrusteeStyle can
        /// restore them when the style goes back from Group to User or Both.
        /// </summary>
        string defaultCaptionText;
        string defaultRouteToTrusteeText;
        string defaultRouteFromTokenText;
        string defaultSelectText;
        string defaultLookupFormatLabel;
        bool isReadOnly = false;
        /// <summary>
        /// True only while LoadOptions runs; OnValueChanged, HandleLookupFormatChanged and
        /// HandleDelayLoadLookupFormat all check it so that loading raises no ValueChanged and adds
        /// no delay-loaded formats.
        /// </summary>
        bool isLoading = false;

        ComponentModel.IActivityProxyEx contextActivity;
        ConnectionProfile profile;

        /// <summary>
        /// The trustee for single-trustee routing. LoadOptions resolves it from the activity's
        /// trustee collection, BrowseForTrustee replaces it, and HandleDirectorySelectionChanged
        /// clears it when the new directory has a different id.
        /// </summary>
        WorkflowTrusteeReference currentTrusteeReference;
        /// <summary>
        /// Directory id and name as loaded from options; SaveOptions writes them back when no
        /// directory is selected, and the name fills the directory-not-found message.
        /// </summary>
        string currentDirectoryId;
        /// <summary>
        /// Stored trustee name, used by SaveOptions when no trustee reference was resolved.
        /// </summary>
        string currentUserName;
        string currentDirectoryName;

        /// <summary>
        /// formatName and formatDisplay hold the loaded lookup format for token routing.
        /// SaveOptions writes them back when the format must be kept but nothing is selected, and
        /// formatDisplay fills the property-not-found message.
        /// </summary>
        string formatName;
        string formatDisplay;

        /// <summary>
        /// When null, the FolderBrowse handler attached in BrowseForTrustee does nothing, leaving
        /// the dialog's FolderPath as it is.
        /// </summary>
        private Func<string, string> folderBrowserCallback = null;

        public event EventHandler TrusteeStyleChanged;
        /// <summary>
        /// Guards HandleDirectorySelectionChanged against running again while it clears and refills
        /// the lookup-format list.
        /// </summary>
        bool isDirectorySelectionLoading;

        /// <summary>
        /// Designer container for components such as the tooltip and error strip; Dispose releases
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox uxPageIcon;
        private Obnevio.UI.ComboBoxEx uxDirectory;
        private System.Windows.Forms.Label uxDirectoryLabel;
        private System.Windows.Forms.Label uxRouteToLabel;
        private System.Windows.Forms.RadioButton uxRouteToInitiator;
        private System.Windows.Forms.RadioButton uxRouteToTrustee;
        private Obnevio.UI.LfTextBox uxTrustee;
        private System.Windows.Forms.Button uxBrowseForTrustee;
        private System.Windows.Forms.RadioButton uxRouteToToken;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxTrusteeToken;
        private Obnevio.UI.ComboBoxEx uxLookupFormat;
        private System.Windows.Forms.Label uxPageCaption;
        private System.Windows.Forms.LinkLabel uxManage;
        private System.Windows.Forms.Label uxLookupFormatLabel;
        private System.Windows.Forms.ToolTip uxToolTip;
        private Obnevio.UI.FlowPanel uxDirectoryContainer;
        private Obnevio.UI.FlowPanel uxPropertyContainer;
        private Obnevio.UI.FlatButton uxErrorWithFormat;
        private Obnevio.UI.FlatButton uxErrorWithDirectory;
        private System.Windows.Forms.ContextMenuStrip uxErrorValidationStrip;
        private System.Windows.Forms.ToolStripMenuItem uxErrorLabel;

        /// <summary>
        /// Creates a new instance of the TrusteeTabPage control.
        /// </summary>
        public TrusteeTabPage()
        {
            // Must run first, because the lines after it read the texts that the designer
            // assigned.
            InitializeComponent();

            // Store the default text for certain labels so that they can be changed back if the style requires it.
            defaultCaptionText = this.uxPageCaption.Text;
            defaultRouteToTrusteeText = this.uxRouteToTrustee.Text;
            defaultRouteFromTokenText = this.uxRouteToToken.Text;
            defaultSelectText = this.uxDirectoryLabel.Text;
            defaultLookupFormatLabel = this.uxLookupFormatLabel.Text;

            // Edits in the token box reach this control's ValueChanged through
            // HandleTrusteeValueChanged, which is subscribed here rather than in
            // InitializeComponent.
            this.uxTrusteeToken.ValueChanged += HandleTrusteeValueChanged;

            // The error buttons get their image at runtime with auto-size off; both stay hidden
            // until LoadOptions finds a missing directory or format, and Dispose releases the
            // images.
            uxErrorWithDirectory.AutoSize = false;
            uxErrorWithDirectory.Image = Resources.ValidationErrorMini;
            uxErrorWithFormat.AutoSize = false;
            uxErrorWithFormat.Image = Resources.ValidationErrorMini;
        }

        /// <summary>
        /// Raised after the token dialog of the token text box is shown.
        /// </summary>
        public event EventHandler AfterShowTokenDialog
        {
            add
            {
                // Subscriptions go straight through to the inner token box, so a handler added
                // here is the same as one added on uxTrusteeToken itself.
                lock (uxTrusteeToken)
                {
                    uxTrusteeToken.AfterShowTokenDialog += value;
                }
            }
            remove
            {
                lock (uxTrusteeToken)
                {
                    uxTrusteeToken.AfterShowTokenDialog -= value;
                }
            }
        }

        /// <summary>
        /// Raised before the token dialog of the token text box is shown.
        /// </summary>
        public event CancelEventHandler BeforeShowTokenDialog
        {
            add
            {
                // Like AfterShowTokenDialog, this forwards to the inner token box; a handler can
                // set Cancel on the CancelEventArgs it receives.
                lock (uxTrusteeToken)
                {
                    uxTrusteeToken.BeforeShowTokenDialog += value;
                }
            }
            remove
            {
                lock (uxTrusteeToken)
                {
                    uxTrusteeToken.BeforeShowTokenDialog -= value;
                }
            }
        }

        /// <summary>
        /// Raised when the value of the IsReadOnly property changes.
        /// </summary>
        public event EventHandler ReadOnlyChanged;

        /// <summary>
        /// Raised when the value of the Token or Directory changes.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Gets or sets the value for whether this control is used for users or groups.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue(ProxyTrusteeStyle.User)]
        [Localizable(false)]
        [Category("Appearance")]
        [DisplayName("Trustee Style")]
        public ProxyTrusteeStyle TrusteeStyle
        {
            get
            {
                return trusteeStyle;
            }
            set
            {
                // Acts only on a real change. When the value does differ, ChangeTrusteeStyle
                // updates icon, layout and texts at once; TrusteeStyleChanged is not raised from
                // here.
                if (trusteeStyle != value)
                {
                    trusteeStyle = value;
                    ChangeTrusteeStyle(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current node's properties are editable.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [Localizable(false)]
        [Category("Appearance")]
        [DisplayName("Read Only")]
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                // A change refreshes which controls are enabled and then raises ReadOnlyChanged,
                // in that order, so handlers see the updated controls.
                if (this.isReadOnly != value)
                {
                    this.isReadOnly = value;
                    UpdateReadOnlyState();
                }
            }
        }

        /// <summary>
        /// Gets or sets the activity used for populating the tokens.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public ComponentModel.IActivityProxyEx ContextActivity
        {
            get
            {
                return this.contextActivity;
            }
            set
            {
                // Setting the activity reloads the token box's tokens with its existing filter and
                // filter state, then reparses the text so tokens already typed are resolved
                // against the new activity.
                this.contextActivity = value;

                var proxyName = value?.SafeName ?? String.Empty;
                this.uxTrusteeToken.SetProxyTokens(value, false, TrusteeTokenTypes, TrusteeSecondaryTokenTypes, uxTrusteeToken.TokenFilter, uxTrusteeToken.TokenFilterUserState);
                this.uxTrusteeToken.TextBox.ReparseTokens();
            }
        }

        /// <summary>
        /// Sets the connection profile for getting a list of users for use with the trustee browse dialog.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                return this.profile;
            }
            set
            {
                // Read by BrowseForTrustee, which locks the dialog to this profile when it is not
                // null, and by LoadOptions, which uses its Repository to preselect a default
                // directory.
                this.profile = value;
            }
        }

        /// <summary>
        /// Specifies the method to call when a browse is performed for directory or groups.
        /// </summary>
        /// <remarks>If null is specified, the default folder browser will be used.</remarks>
        public Func<string, string> FolderBrowserCallback
        {
            get
            {
                return folderBrowserCallback;
            }
            set
            {
                folderBrowserCallback = value;
            }

        }

        /// <summary>
        /// Gets the currently selected directory.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public WorkflowTrusteeDirectory SelectedDirectory
        {
            get
            {
                // Null both when nothing is selected and when the selected item is not a Display
                // of WorkflowTrusteeDirectory.
                var display = this.uxDirectory.SelectedItem as Display<WorkflowTrusteeDirectory>;
                if (display != null)
                {
                    return display.Value;
                }
                return null;

            }
        }

        /// <summary>
        /// Gets the currently selected lookup format.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public WorkflowTrusteePropertyReference SelectedProperty
        {
            get
            {
                // Null when no format is selected; a format may also be missing because the
                // directory has no properties.
                var display = this.uxLookupFormat.SelectedItem as Display<WorkflowTrusteePropertyReference>;
                if (display != null)
                {
                    return display.Value;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the current trustee reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public WorkflowTrusteeReference SelectedTrustee
        {
            get
            {
                // Only a resolved reference; stays null when the stored trustee id was not found,
                // even though uxTrustee then shows a not-found text.
                return this.currentTrusteeReference;
            }
        }

        /// <summary>
        /// Gets the current token text.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public string TokenText
        {
            get
            {
                return this.uxTrusteeToken.Value;
            }
        }

        /// <summary>
        /// Gets the current route to initiator checkbox's value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public bool RouteToInitiator
        {
            get
            {
                return this.uxRouteToInitiator.Checked;
            }
        }

        /// <summary>
        /// Gets the current route to trustee checkbox's value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public bool RouteToTrustee
        {
            get
            {
                return this.uxRouteToTrustee.Checked;
            }
        }

        /// <summary>
        /// Gets the current route from token checkbox's value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Localizable(false)]
        [Browsable(false)]
        public bool RouteByToken
        {
            get
            {
                return this.uxRouteToToken.Checked;
            }
        }

        /// <summary>
        /// Gets whether this control is currently loading a value.
        /// </summary>
        protected internal bool IsLoadingValue
        {
            get
            {
                return this.isLoading;
            }
        }

        /// <summary>
        /// Bundles everything LookupFolder needs, since ThreadPool.QueueUserWorkItem passes a
        /// single state object to the worker.
        /// </summary>
        private class FolderLookupRequest
        {
            public WorkflowTrusteeDirectory Directory { get; set; }
            public WorkflowTrusteeReference Trustee { get; set; }
            public string CurrentValue { get; set; }
            public Action<string, Exception> Callback { get; set; }
            public Control InvokeTarget { get; set; }
        }

        /// <summary>
        /// Performs an asynchronous lookup for the folder that will be used for routing.
        /// </summary>
        /// <param name="currentValue">The initial value to use.</param>
        /// <param name="invokeTarget">The control to invoke the call the callback in.</param>
        /// <param name="callback">The method to call after the folder is resolved.</param>
        public void RequestFolderLookup(string currentValue, Control invokeTarget, Action<string, Exception> callback)
        {
            // The checks run in a fixed order: initiator, then token, then directory. The first
            // two call back at once on the calling thread with fixed resource texts and never
            // start a background lookup.
            if (this.RouteToInitiator)
            {
                callback.Invoke(Resources.InitiatorDefaultFolder, null);
                return;
            }

            if (this.RouteByToken)
            {
                var message = string.Empty;
                if (!String.IsNullOrEmpty(this.uxTrusteeToken.Value))
                {
                    // With token text present, the folder is decided at runtime and the message
                    // embeds the token via String.Format; the user or group wording follows
                    // TrusteeStyle. An empty token gives the wording without a value.
                    var token = TrusteeStyle == ProxyTrusteeStyle.User ? 
                        Resources.RuntimeDecidedUserFolderWithValue :
                        Resources.RuntimeDecidedGroupFolderWithValue;

                    message = String.Format(token, this.uxTrusteeToken.Value);
                }
                else
                {
                    message = TrusteeStyle == ProxyTrusteeStyle.User ? 
                            Resources.RuntimeDecidedUserFolder :
                            Resources.RuntimeDecidedGroupFolder;
                }

                callback.Invoke(message, null);
                return;
            }
            var directory = this.SelectedDirectory;
            var trustee = this.SelectedTrustee;
            // Both a selected directory and a resolved trustee are needed; if either is missing
            // the callback gets NoFolderAvailable at once.
            if (directory == null || trustee == null)
            {
                callback.Invoke(Resources.NoFolderAvailable, null);
                return;
            }

            var request = new FolderLookupRequest()
            {
                Callback = callback,
                CurrentValue = currentValue,
                Directory = directory,
                InvokeTarget = invokeTarget,
                Trustee = trustee
            };

#pragma warning disable 618
            // The callback is not called here. LookupFolder later posts it to invokeTarget's
            // thread, so callers must not expect the result before this method returns.
            ThreadPool.QueueUserWorkItem(LookupFolder, request);
#pragma warning restore 618
        }

        /// <summary>
        /// Loads the configured layout from the given options.
        /// </summary>
        /// <param name="options">The options to populate from.</param>
        /// <param name="contextActivity">The activity to be used for populating tokens.</param>
        /// <param name="connectionProfile">The profile to be used for populating the default directory and getting trustees.</param>
        public void LoadOptions(RoutingActivityOptions options, ComponentModel.IActivityProxyEx contextActivity, ConnectionProfile connectionProfile)
        {
            // The finally block clears isLoading even if a step throws, so ValueChanged is not
            // left suppressed.
            this.isLoading = true;
            try
            {
                // The context activity is set first because GetTrusteeCollection and
                // GetDirectoryCollection both read it.
                this.ContextActivity = contextActivity;
                this.ConnectionProfile = connectionProfile;

                // Style is set before the radio buttons. In Group style ChangeTrusteeStyle hides
                // the initiator option and moves its check to the trustee option.
                this.TrusteeStyle = options.RouteToGroup ? ProxyTrusteeStyle.Group : ProxyTrusteeStyle.User;

                // A selection option other than these three leaves the radio buttons as they were;
                // the designer checks the initiator option by default.
                switch (options.RoutingSelectionOption)
                {
                    case RoutingActivityUserSelectionOption.Initiator:
                        this.uxRouteToInitiator.Checked = true;
                        break;
                    case RoutingActivityUserSelectionOption.FromToken:
                        this.uxRouteToToken.Checked = true;
                        this.uxTrusteeToken.Value = options.RoutingUserData;
                        break;
                    case RoutingActivityUserSelectionOption.SingleUser:
                        this.uxRouteToTrustee.Checked = true;
                        // The stored id is looked up in the activity's trustees. A found trustee
                        // shows its own text. A stored id that is not found shows a not-found
                        // warning with the stored name. Tag keeps the raw id either way, so
                        // SaveOptions can write it back unchanged.
                        this.currentUserName = options.RoutingUserName;
                        var trustees = this.GetTrusteeCollection();
                        if (trustees != null)
                        {
                            currentTrusteeReference = trustees.Find(options.RoutingUserData);
                        }
                        this.uxTrustee.Tag = options.RoutingUserData;
                        if (currentTrusteeReference != null)
                        {
                            this.uxTrustee.Text = currentTrusteeReference.ToString();
                        }
                        else if (!string.IsNullOrEmpty(options.RoutingUserData))
                        {
                            this.uxTrustee.Text = String.Format(ActivityWarnings.TrusteeNotFound, options.RoutingUserName);
                        }
                        break;
                }

                this.currentDirectoryId = options.RoutingDirectoryId;
                this.currentDirectoryName = options.RoutingDirectoryName;
                var directory = (WorkflowTrusteeDirectory)null;
                this.uxErrorWithDirectory.Visible = false;
                // A stored directory is selected from the collection, synchronizing only when the
                // page is editable. If it is not found, the error button is shown, and the stored
                // id and name stay in place for SaveOptions.
                if (!string.IsNullOrEmpty(currentDirectoryId))
                {
                    var collection = GetDirectoryCollection(!IsReadOnly);
                    if (collection != null)
                    {
                        directory = collection.GetProperty(currentDirectoryId);
                    }
                    if (directory != null)
                    {
                        var display = new Display<WorkflowTrusteeDirectory>(directory, directory.Name);
                        this.uxDirectory.SelectItem(display, true);
                    }
                    else
                    {
                        this.uxErrorWithDirectory.Visible = true;
                    }
                }
                else
                {
                    // With no stored directory, the first directory whose Domain equals the
                    // profile's Repository, ignoring case, is preselected. Any exception,
                    // including one from a null ConnectionProfile, is swallowed, so loading goes
                    // on with no default.
                    try
                    {
                        var localCollection = GetDirectoryCollection(!IsReadOnly);
                        var thisDomain = this.ConnectionProfile.Repository;
                        if (localCollection != null)
                        {
                            foreach (var user in localCollection)
                            {
                                if (string.Equals(user.Domain, thisDomain, StringComparison.OrdinalIgnoreCase))
                                {
                                    var directoryDisplay = new Display<WorkflowTrusteeDirectory>(user, user.Name);
                                    this.uxDirectory.SelectItem(directoryDisplay, true);
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    { 
                    }
                }

                this.uxErrorWithFormat.Visible = false;
                // The lookup format is restored only for token routing, by name within the
                // directory resolved above. If no directory was resolved, or the name is absent,
                // the error button appears and formatName and formatDisplay are still kept.
                if (options.RoutingSelectionOption == RoutingActivityUserSelectionOption.FromToken)
                {
                    this.formatDisplay = options.RoutingLookupFormatDisplay;
                    this.formatName = options.RoutingLookupFormatName;
                    if (!string.IsNullOrEmpty(this.formatName))
                    {
                        WorkflowTrusteePropertyReference foundProp = null; 
                        if (directory != null)
                        {
                            foundProp = directory.Properties.Find(this.formatName);
                        }
                        if (foundProp != null)
                        {
                            var propDisplay = new Display<WorkflowTrusteePropertyReference>(foundProp, foundProp.PropertyDisplayName);
                            this.uxLookupFormat.SelectItem(propDisplay, true);
                        }
                        else
                        {
                            this.uxErrorWithFormat.Visible = true;
                        }
                    }
                }
            }
            finally
            {
                this.isLoading = false;
            }
        }

        /// <summary>
        /// Saves the currently selected layout.
        /// </summary>
        /// <param name="options">The options to populate.</param>
        public void SaveOptions(RoutingActivityOptions options)
        {
            var directory = this.SelectedDirectory;
            var property = this.SelectedProperty;
            var forceFormatSave = false;  // keeps the stored lookup format when no property is selected
            // For the initiator, the user data is the initiator token built by TokenParser, and
            // the name is that same token text.
            if (this.uxRouteToInitiator.Checked)
            {
                // initiator uses the directory's account property.
                if (directory != null)
                {
                    foreach (var prop in directory.Properties)
                    {
                        if (prop.PropertyName == "Account")
                        {
                            property = prop;
                            break;
                        }
                    }
                }

                // If no Account property is found, forceFormatSave keeps the loaded format instead
                // of clearing it.
                forceFormatSave = true;
                options.RoutingSelectionOption = RoutingActivityUserSelectionOption.Initiator;
                options.RoutingUserData = TokenParser.CreateToken(CommonWorkflowStrings.Initiator, true);
                options.RoutingUserName = options.RoutingUserData;
            }
            else if (this.uxRouteToTrustee.Checked)
            {
                // Single-trustee routing stores no lookup format. An unresolved trustee falls back
                // to the raw id kept in Tag and the loaded name, so a trustee that cannot be found
                // survives a load and save unchanged.
                options.RoutingSelectionOption = RoutingActivityUserSelectionOption.SingleUser;
                property = null;
                if (currentTrusteeReference != null)
                {
                    options.RoutingUserData = currentTrusteeReference.InternalId;
                    options.RoutingUserName = currentTrusteeReference.ToString();
                }
                else
                {
                    options.RoutingUserData = this.uxTrustee.Tag as string;
                    options.RoutingUserName = currentUserName;
                }
            }
            else if (this.uxRouteToToken.Checked)
            {
                // Token routing stores the raw token text as both user data and name; the format
                // comes from the selection, or from the loaded values if nothing is selected.
                options.RoutingSelectionOption = RoutingActivityUserSelectionOption.FromToken;
                forceFormatSave = true;
                options.RoutingUserData = this.uxTrusteeToken.Value;
                options.RoutingUserName = this.uxTrusteeToken.Value;
            }

            // With no selected directory, such as one that was not found at load, the loaded id
            // and name are written back rather than cleared.
            if (directory != null)
            {
                options.RoutingDirectoryId = directory.InternalId;
                options.RoutingDirectoryName = directory.Name;
            }
            else
            {
                options.RoutingDirectoryId = this.currentDirectoryId;
                options.RoutingDirectoryName = this.currentDirectoryName;
            }

            // For example, token routing with an empty format box writes back formatName and
            // formatDisplay as loaded. With a property selected it writes that property's names.
            // Single-trustee routing sets property to null with forceFormatSave false, so it
            // reaches the last branch and writes empty strings.
            if (forceFormatSave && property == null)
            {
                options.RoutingLookupFormatDisplay = this.formatDisplay;
                options.RoutingLookupFormatName = this.formatName;
            }
            else if (property != null)
            {
                options.RoutingLookupFormatDisplay = property.PropertyDisplayName;
                options.RoutingLookupFormatName = property.PropertyName;
            }
            else
            {
                options.RoutingLookupFormatDisplay = string.Empty;
                options.RoutingLookupFormatName = string.Empty;
            }
        }

        /// <summary>
        /// Changes the default page icon to the given icon.
        /// </summary>
        /// <param name="icon"></param>
        public void ChangePageIcon(Icon icon)
        {
#pragma warning disable 618
            // The old image is held so it can be disposed only after the new one replaces it. The
            // icon is scaled to a 32 by 32 Icon and converted to a bitmap, and the scaled Icon is
            // disposed by the using block.
            var image = this.uxPageIcon.Image;
            using (var resized = new Icon(icon, 32, 32))
            {
                this.uxPageIcon.Image = resized.ToBitmap();
            }
            if (image != null)
            {
                image.Dispose();
            }
#pragma warning restore 618
        }

        /// <summary>
        /// Loads the list of tokens into the box.
        /// </summary>
        /// <param name="activityProxy">The activity to use for getting the tokens.</param>
        /// <param name="tokenFilter">The filter used to filter out certain tokens. Set to null to filter out tokens from the current activity.</param>
        /// <param name="tokenFilterState">Any user object needed by the filter.</param>
        public void LoadTokens(ComponentModel.IActivityProxyEx activityProxy, Func<ComponentModel.Token, object, bool> tokenFilter = null, object tokenFilterState = null)
        {
            // Unlike the ContextActivity setter, this installs FilterTokens with the activity's
            // SafeName as state, so named tokens from that same activity are left out; a null
            // proxy gives an empty name.
            var proxyName = activityProxy?.SafeName ?? String.Empty;
            this.uxTrusteeToken.SetProxyTokens(activityProxy, false, TrusteeTokenTypes, TrusteeSecondaryTokenTypes, FilterTokens, proxyName);
        }

        /// <summary>
        /// Displays the Browse for trustee dialog.
        /// </summary>
        /// <param name="searchMode">The search mode to use for the dialog. Specify null to let the control walk through the various options.</param>
        /// <param name="viewInPlace">True to show the dialog in place of its parent, false to render it as a normal dialog.</param>
        /// <param name="initialPropertyShown">Indicates which additional property group to show when the dialog is loaded</param>
        /// <returns>True if the dialog was found and completed, otherwise false.</returns>
        public bool BrowseForTrustee(WorkflowUserSearchDialog.SearchMode? searchMode = null, bool viewInPlace = false, WorkflowUserSearchDialog.AdditionalPropertyTypes initialPropertyShown = WorkflowUserSearchDialog.AdditionalPropertyTypes.None)
        {
            // Returns false without showing anything when no directory is selected. Otherwise it
            // returns true whether the dialog was accepted, cancelled or failed.
            var directory = this.uxDirectory.SelectedItem as Display<WorkflowTrusteeDirectory>;
            if (directory != null)
            {
                try
                {
                    using (var form = new WorkflowUserSearchDialog())
                    {
                        form.AllowChanges = !IsReadOnly;
                        form.ReadOnly = IsReadOnly;

                        // With a profile set, the dialog is locked to that single profile and
                        // cannot switch profiles.
                        if (this.profile != null)
                        {
                            form.SelectedProfile = profile;
                            form.SingleProfileMode = true;
                            form.AllowChangeConnectionProfile = false;
                        }
                        // A null searchMode is taken from TrusteeStyle; a style not listed falls
                        // back to Users.
                        if (searchMode == null)
                        {
                            switch (TrusteeStyle)
                            {
                                case ProxyTrusteeStyle.Group:
                                    searchMode = WorkflowUserSearchDialog.SearchMode.Groups;
                                    break;
                                case ProxyTrusteeStyle.User:
                                    searchMode = WorkflowUserSearchDialog.SearchMode.Users;
                                    break;
                                case ProxyTrusteeStyle.Both:
                                    searchMode = WorkflowUserSearchDialog.SearchMode.Both;
                                    break;
                                default:
                                    searchMode = WorkflowUserSearchDialog.SearchMode.Users;
                                    break;
                            }
                        }

                        form.SelectedProvider = ActivityActions.GetTrusteeDirectory(directory.Value);
                        // The current trustee is preselected only if the search mode allows its
                        // kind: a group unless the mode is Users, a user unless the mode is
                        // Groups. If the provider no longer knows it, its displayed text becomes
                        // the search value.
                        if (currentTrusteeReference != null)
                        {
                            var trustee = form.SelectedProvider.GetTrusteeByQualifiedName(this.currentTrusteeReference.QualifiedName, false);
                            if (trustee != null)
                            {
                                // If a group was found but the style is set to User, don't let it be selected.
                                if ((trustee.IsGroup && searchMode.Value != WorkflowUserSearchDialog.SearchMode.Users) ||
                                    (!trustee.IsGroup && searchMode.Value != WorkflowUserSearchDialog.SearchMode.Groups))
                                {
                                    form.SelectedUser = trustee;
                                }
                            }
                            else
                            {
                                form.SearchValue = this.uxTrustee.Text;
                            }
                        }
                        form.SearchModeSetting = searchMode.Value;
                        form.ShowAdditionalProperties = initialPropertyShown;
                        form.ViewInPlace = viewInPlace;
                        // The handler replaces the dialog's FolderPath with the callback's result.
                        // It uses the sender when that is a WorkflowUserSearchDialog and the
                        // captured form otherwise.
                        form.FolderBrowse += (sender, e) =>
                        {
                            if (FolderBrowserCallback != null)
                            {
                                if (sender is WorkflowUserSearchDialog)
                                {
                                    ((WorkflowUserSearchDialog)sender).FolderPath = FolderBrowserCallback.Invoke(((WorkflowUserSearchDialog)sender).FolderPath);
                                    return;
                                }
                                form.FolderPath = FolderBrowserCallback.Invoke(form.FolderPath);
                            }
                        };
                        // On OK the chosen trustee is matched in the activity's collection by
                        // provider id and directory id; it is added if new, or has its names
                        // refreshed if already there. This happens even when the style check below
                        // rejects the choice.
                        if (form.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            var selectedTrustee = form.SelectedUser;
                            var collection = this.GetTrusteeCollection();
                            var existing = collection.FindByProviderId(selectedTrustee.Id, directory.Value.InternalId);
                            if (existing == null)
                            {
                                existing = new WorkflowTrusteeReference(directory.Value, selectedTrustee.AccountName, selectedTrustee.Id, selectedTrustee.DisplayName, selectedTrustee.QualifiedName);
                                collection.Add(existing);
                            }
                            else
                            {
                                existing.DisplayName = selectedTrustee.DisplayName;
                                existing.AccountName = selectedTrustee.AccountName;
                                existing.QualifiedName = selectedTrustee.QualifiedName;
                            }

                            // Only set the values and fire off the event if the selected trustee matches the trustee style.
                            if ((selectedTrustee.IsGroup && TrusteeStyle != ProxyTrusteeStyle.User) ||
                                !selectedTrustee.IsGroup && TrusteeStyle != ProxyTrusteeStyle.Group)
                            {
                                this.currentTrusteeReference = existing;
                                this.uxTrustee.Text = existing.ToString();
                                this.OnValueChanged();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the dialog or the trustee collection are shown in a short error
                    // dialog; the method still returns true.
                    Workflow.ShortErrorDialog.ShowDialog(ex, this);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the TrusteeStyleChanged event.
        /// </summary>
        protected virtual void OnTrusteeStyleChanged()
        {
#pragma warning disable 612, 618
            // Raises TrusteeStyleChanged with empty event args when it has subscribers.
            if (TrusteeStyleChanged != null)
            {
                TrusteeStyleChanged(this, EventArgs.Empty);
            }
#pragma warning restore 618, 612
        }

        /// <summary>
        /// Raises the ReadOnlyChanged event.
        /// </summary>
        protected virtual void OnReadOnlyChanged()
        {
            if (this.ReadOnlyChanged != null)
            {
                this.ReadOnlyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The style is applied again here because the setter skips the default User style.
            // Enabled states are synced before base.OnLoad raises Load, so Load handlers see a
            // consistent page.
            ChangeTrusteeStyle(this.TrusteeStyle);
            UpdateEnabledState();
            base.OnLoad(e);
        }

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // Suppressed while LoadOptions runs, so loading saved options does not look like a
            // user edit.
            if (ValueChanged != null && !isLoading)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        private void UpdateReadOnlyState()
        {
            UpdateEnabledState();
            OnReadOnlyChanged();
        }

        private void UpdateEnabledState()
        {   
            // Browse needs both the trustee option and a selected directory, even when read-only,
            // where it becomes a view button. The format box is editable only for token routing on
            // an editable page. The token box is enabled only for token routing, and the manage
            // link is hidden when read-only.
            var hasDirectory = this.uxDirectory.SelectedItem != null;

            this.uxDirectory.Enabled = !IsReadOnly;
            this.uxManage.Visible = !IsReadOnly;
            this.uxRouteToInitiator.Enabled = !IsReadOnly;
            this.uxRouteToTrustee.Enabled = !IsReadOnly;
            this.uxRouteToToken.Enabled = !IsReadOnly;

            this.uxBrowseForTrustee.Enabled = (this.uxRouteToTrustee.Checked && hasDirectory);
            this.uxBrowseForTrustee.Text = IsReadOnly ? CommonWorkflowSR.Buttons.ViewButtonDialog : CommonWorkflowSR.Buttons.ChooseButtonDialog;
            this.uxLookupFormat.Enabled = !IsReadOnly && this.uxRouteToToken.Checked;
            this.uxTrusteeToken.ReadOnly = IsReadOnly;
            this.uxTrusteeToken.Enabled = this.uxRouteToToken.Checked;
        }

        private void ChangeTrusteeStyle(ProxyTrusteeStyle value)
        {
            // The first switch sets icon and layout, the second sets the texts. Group hides the
            // initiator option and moves its check to the trustee option so that a selection stays
            // visible.
            switch (value)
            {
                case ProxyTrusteeStyle.Group:
                    ChangePageIcon(Resources.userGroup);
                    this.uxRouteToInitiator.Visible = false;

                    if (this.uxRouteToInitiator.Checked)
                    {
                        this.uxRouteToTrustee.Checked = true;
                    }

                    // The rows below the hidden initiator option move up by the gap between the
                    // trustee and initiator rows. For example, with the initiator at 40 and the
                    // trustee at 63, the shift is 23 and the trustee row lands at 40; a later call
                    // finds a shift of 0, so repeated Group calls move nothing further.
                    var shift = uxRouteToTrustee.Top - uxRouteToInitiator.Top;
                    uxRouteToTrustee.Top -= shift;
                    uxTrustee.Top -= shift;
                    uxBrowseForTrustee.Top -= shift;
                    uxRouteToToken.Top -= shift;
                    uxTrusteeToken.Top -= shift;
                    uxPropertyContainer.Top -= shift;
                    break;
                case ProxyTrusteeStyle.User:
                case ProxyTrusteeStyle.Both:
                default:
                    this.uxRouteToInitiator.Visible = true;
                    ChangePageIcon(Resources.lookupUser);
                    break;
            }

            switch (value)
            {
                case ProxyTrusteeStyle.Group:
                    this.uxPageCaption.Text = Resources.TrusteeTabPage_CaptionGroup;
                    this.uxDirectoryLabel.Text = Resources.TrusteeTabPage_GroupDirectoryLabel;
                    this.uxRouteToTrustee.Text = Resources.TrusteeTabPage_RouteToGroup;
                    this.uxRouteToToken.Text = Resources.TrusteeTabPage_RouteToGroupToken;
                    this.uxLookupFormatLabel.Text = Resources.TrusteeTabPage_FindGroupBy;
                    break;
                case ProxyTrusteeStyle.User:
                case ProxyTrusteeStyle.Both:
                default:
                    this.uxPageCaption.Text = defaultCaptionText;
                    this.uxDirectoryLabel.Text = defaultSelectText;
                    this.uxRouteToTrustee.Text = defaultRouteToTrusteeText;
                    this.uxRouteToToken.Text = defaultRouteFromTokenText;
                    this.uxLookupFormatLabel.Text = defaultLookupFormatLabel;
                    break;
            }
            // Repaints so that the new icon, texts and positions show at once.
            this.Invalidate();
        }

        /// <summary>
        /// Gets the trustee collection for the context activity.
        /// </summary>
        /// <returns>The trustee collection for the context activity.</returns>
        private WorkflowTrusteeReferenceCollection GetTrusteeCollection()
        {
            // Trustees live on the root activity, cast to IAttachedPropertyContainer. The explicit
            // cast yields null for a null root, which is checked, and throws for a root that does
            // not implement the interface. Returns null when there is no context activity.
            var context = this.ContextActivity;
            if (context != null)
            {
                var options = new PropertyDesignerOptions(this);
                options.ContextActivity = context;
                var container = (IAttachedPropertyContainer)context.RootActivity;
                if (container != null)
                {
                    return container.GetTrustees(true);
                }
            }
            return null;
        }

        /// <summary>
        /// With synchronize set, the directories come from SynchronizeTrusteeDirectories with
        /// designer options for this control; otherwise the container's stored list is returned.
        /// Returns null when there is no context activity.
        /// </summary>
        private WorkflowTrusteeDirectoryCollection GetDirectoryCollection(bool synchronize = true)
        {
            var context = this.ContextActivity;
            if (context != null)
            {
                var options = new PropertyDesignerOptions(this);
                options.ContextActivity = context;
                var container = (IAttachedPropertyContainer)context.RootActivity;
                if (container != null)
                {
                    if (synchronize)
                    {
                        return container.SynchronizeTrusteeDirectories(options, true);
                    }
                    return container.GetTrusteeDirectories();
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the directory combo box from the synchronized collection when it asks for its
        /// items; it adds nothing when there is no context activity.
        /// </summary>
        private void HandleDelayLoadDirectories(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            var directories = this.GetDirectoryCollection(true);
            if (directories != null)
            {
                foreach (var directory in directories)
                {
                    var display = new Display<WorkflowTrusteeDirectory>(directory, directory.Name);
                    e.Add(display);
                }
            }
        }

        /// <summary>
        /// Runs whenever the directory selection changes, including when it is set from code. The
        /// lookup-format rebuild is skipped when nothing is selected or a rebuild is already
        /// running, but the directory id is still recorded and enabled states are refreshed.
        /// </summary>
        private void HandleDirectorySelectionChanged(object sender, EventArgs e)
        {
            var display = this.uxDirectory.SelectedItem as Display<WorkflowTrusteeDirectory>;

            if (display != null && !isDirectorySelectionLoading)
            {
                isDirectorySelectionLoading = true;
                this.uxErrorWithDirectory.Visible = false;
                // The previous property name is kept so the same lookup property can be reselected
                // in the new directory.
                var previous = this.uxLookupFormat.SelectedItem as Display<WorkflowTrusteePropertyReference>;
                string previousValue = string.Empty;
                if (previous != null)
                {
                    previousValue = previous.Value.PropertyName;
                }
                this.uxLookupFormat.Items.Clear();

                // Turn off delay loading so that the items added here are kept.
                this.uxLookupFormat.ShouldDelayLoad = false;

                var toSelect = -1;
                var newDirectory = display.Value;
                var oldValue = this.currentTrusteeReference;
                // A trustee whose directory id differs from the new directory's id is cleared,
                // along with its name, text and Tag; a trustee from the same directory is kept.
                if(this.currentTrusteeReference != null && newDirectory.InternalId != oldValue.InternalDirectoryId)
                {
                    // Choose a different trustee if the old one isn't in the given directory
                    currentTrusteeReference = null;
                    currentUserName = string.Empty;
                    uxTrustee.Text = string.Empty;
                    uxTrustee.Tag = null;
                }
                try
                {
                    
                    foreach (var prop in newDirectory.Properties)
                    {
                        var display2 = new Display<WorkflowTrusteePropertyReference>(prop, prop.PropertyDisplayName);
                        var newIndex = this.uxLookupFormat.Items.Add(display2);
                        // Matching uses ordinal comparison on PropertyName. For example, if the
                        // previous format was at index 0 in the old directory and the new
                        // directory has the same name at index 2, index 2 is selected. With no
                        // match the first item is selected, and an empty list selects nothing.
                        if (string.Equals(previousValue, prop.PropertyName))
                        {
                            toSelect = newIndex;
                        }
                    }

                    if (toSelect >= 0)
                    {
                        this.uxLookupFormat.SelectedIndex = toSelect;
                    }
                    else if (this.uxLookupFormat.Items.Count > 0)
                    {
                        this.uxLookupFormat.SelectedIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    Workflow.ShortErrorDialog.ShowDialog(ex);
                }
                // The guard is cleared after the try, so an error shown in the dialog does not
                // block later directory changes.
                isDirectorySelectionLoading = false;

                if (!isLoading)
                {
                    OnValueChanged();
                }
            }

            // Store the current selection on the routing activity proxy.
            var proxy = this.contextActivity as RoutingActivityProxy;
            if (proxy != null)
            {
                // Recorded on a RoutingActivityProxy context only; an empty string is stored when
                // no directory is selected.
                proxy.RoutingDialogTrusteeDirectory = display != null ? display.Value.InternalId : string.Empty;
            }

            this.UpdateEnabledState();
        }


        private void HandleBrowseForTrusteeClicked(object sender, EventArgs e)
        {
            BrowseForTrustee();
        }

        private void HandleManageDirectoriesLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // After the manager dialog closes, the directory list is rebuilt from a
                // synchronized collection, and the previous selection is found again by
                // InternalId. If it is gone, index -1 clears the selection. A null collection
                // would throw and end in the error dialog.
                using (var connection = WorkflowConnection.CreateDefaultConnection())
                {
                    using (var editor = new TrusteeDirectoryManager(connection))
                    {
                        editor.ShowDialog(this);
                        var current = this.SelectedDirectory;
                        var collection = this.GetDirectoryCollection();
                        this.uxDirectory.Items.Clear();
                        var toSelect = -1;
                        foreach (var directory in collection)
                        {
                            var display = new Display<WorkflowTrusteeDirectory>(directory, directory.Name);
                            var index = this.uxDirectory.Items.Add(display);
                            if (current != null && directory.InternalId == current.InternalId)
                            {
                                toSelect = index;
                            }
                        }
                        this.uxDirectory.IsDataLoaded = true;
                        this.uxDirectory.SelectedIndex = toSelect;
                    }
                }
            }
            catch (Exception ex)
            {
                Workflow.ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        private void HandleDelayLoadLookupFormat(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            var dir = this.SelectedDirectory;
            // Adds formats only outside LoadOptions and when a directory is selected, so during
            // loading the list stays empty unless an item is selected explicitly.
            if (dir != null && !isLoading)
            {
                foreach (var prop in dir.Properties)
                {
                    var display = new Display<WorkflowTrusteePropertyReference>(prop, prop.PropertyDisplayName);
                    e.Add(display);
                }
            }
        }

        private void HandleLookupFormatChanged(object sender, EventArgs e)
        {
            // Choosing a format hides the format error button and raises ValueChanged; during
            // loading neither happens, so an error set by LoadOptions stays visible.
            if (!isLoading)
            {
                this.uxErrorWithFormat.Visible = false;
                OnValueChanged();
            }
        }

        private void HandleRouteToTokenCheckChanged(object sender, EventArgs e)
        {
            // Each radio handler refreshes enabled states on both check and uncheck, but raises
            // ValueChanged only for the newly checked button, so one switch between options raises
            // one event.
            UpdateEnabledState();
            if (this.uxRouteToToken.Checked)
            {   
                OnValueChanged();
            }
        }

        private void HandleRouteToTrusteeCheckChanged(object sender, EventArgs e)
        {
            UpdateEnabledState();
            if (this.uxRouteToTrustee.Checked)
            {
                OnValueChanged();
            }
        }

        private void HandleRouteToInitiatorCheckChanged(object sender, EventArgs e)
        {
            UpdateEnabledState();
            if (this.uxRouteToInitiator.Checked)
            {
                OnValueChanged();
            }
        }

        private void HandleTrusteeValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // Goes through OnValueChanged, so token changes made while loading raise nothing.
            OnValueChanged();
        }

        private void LookupFolder(object state)
        {
            // Runs on a thread-pool thread, so the thread culture is set first for any text or
            // exceptions produced here.
            BaseProject.SetThreadCulture();

            var request = (FolderLookupRequest)state;
            Exception lookupException = null;

            string input = request.CurrentValue;
            try
            {
                using (var connection = WorkflowConnection.CreateDefaultConnection())
                {
                    // The directory is found in the connection's cached settings by qualified
                    // name, then the trustee's WorkingFolder is read. Any failure is kept in
                    // lookupException and passed to the callback rather than thrown, with input
                    // still holding currentValue.
                    var cacheDir = connection.Settings.Directories.GetItemByQualifiedName(request.Directory.QualifiedName);
                    if (cacheDir != null)
                    {
                        var cacheUser = cacheDir.GetTrusteeByQualifiedName(request.Trustee.QualifiedName);
                        input = cacheUser.WorkingFolder;
                    }
                }
            }
            catch (Exception ex)
            {
                lookupException = ex;
            }

            try
            {
                // An empty result, whether from the lookup or from an empty currentValue, becomes
                // the EmptyDefaultUserFolder text.
                if (string.IsNullOrEmpty(input))
                {
                    input = Resources.EmptyDefaultUserFolder;
                }

                // BeginInvoke runs the callback on the target's UI thread and is skipped when the
                // target is disposed. Errors here, such as the target having no window handle, are
                // reported silently so the pool thread does not crash.
                if (!request.InvokeTarget.IsDisposed)
                {
                    request.InvokeTarget.BeginInvoke(request.Callback, input, lookupException);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportSilentUIError(ex);
            }
        }

        private void uxTrusteeToken_ValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // Forwards validation from the inner token box, keeping the original sender.
            if (this.ValidateToken != null)
            {
                this.ValidateToken(sender, e);
            }
        }

        private bool FilterTokens(ComponentModel.Token token, object userState) {
            string proxyActivity = userState as string;
            // Returns false, which leaves the token out, for a named token whose ActivityName
            // equals userState, ignoring case. For example, with state "Route1", a named token
            // from activity "route1" is dropped, while unnamed tokens and tokens from other
            // activities stay.
            if (!String.IsNullOrEmpty(token.Name) && string.Equals(token.ActivityName, proxyActivity, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Raised when a token of the token text box is validated.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        private void HandleErrorWithFormatClick(object sender, EventArgs e)
        {
            // Shows the error strip beside the button: at x offset 0 for left-to-right layout or
            // the button width for right-to-left, and just below it.
            this.uxErrorLabel.Text = String.Format(ActivityWarnings.PropertyNotFound, formatDisplay);
            this.uxErrorValidationStrip.Show(this.uxErrorWithFormat, this.RightToLeft == System.Windows.Forms.RightToLeft.No ? 0 : uxErrorWithDirectory.Width, uxErrorWithDirectory.Height);
        }

        private void HandleErrorWithDirectoryClick(object sender, EventArgs e)
        {
            // Shows the directory-not-found message with the loaded directory name, using the same
            // placement rule as the format error.
            this.uxErrorLabel.Text = String.Format(ActivityWarnings.DirectoryNotFound, currentDirectoryName);
            this.uxErrorValidationStrip.Show(this.uxErrorWithDirectory, this.RightToLeft == System.Windows.Forms.RightToLeft.No ? 0 : uxErrorWithDirectory.Width, uxErrorWithDirectory.Height);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The images assigned at runtime are disposed and cleared here, along with the
            // component container, before the base class disposes the child controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (this.uxPageIcon != null && uxPageIcon.Image != null)
                {
#pragma warning disable 618
                    this.uxPageIcon.Image.Dispose();
                    this.uxPageIcon.Image = null;
#pragma warning restore 618
                }
                if (this.uxErrorWithDirectory != null && this.uxErrorWithDirectory.Image != null)
                {
#pragma warning disable 618
                    this.uxErrorWithDirectory.Image.Dispose();
                    this.uxErrorWithDirectory.Image = null;
#pragma warning restore 618
                }
                if (this.uxErrorWithFormat != null && this.uxErrorWithFormat.Image != null)
                {
#pragma warning disable 618
                    this.uxErrorWithFormat.Image.Dispose();
                    this.uxErrorWithFormat.Image = null;
#pragma warning restore 618
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It wires the delay-load and selection handlers of both combo boxes, the
        /// three radio handlers, browse, manage and error clicks, and checks the initiator option
        /// by default.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrusteeTabPage));
            this.uxLookupFormatLabel = new System.Windows.Forms.Label();
            this.uxPageCaption = new System.Windows.Forms.Label();
            this.uxPageIcon = new System.Windows.Forms.PictureBox();
            this.uxDirectory = new Obnevio.UI.ComboBoxEx();
            this.uxDirectoryLabel = new System.Windows.Forms.Label();
            this.uxRouteToLabel = new System.Windows.Forms.Label();
            this.uxRouteToInitiator = new System.Windows.Forms.RadioButton();
            this.uxRouteToTrustee = new System.Windows.Forms.RadioButton();
            this.uxTrustee = new Obnevio.UI.LfTextBox();
            this.uxBrowseForTrustee = new System.Windows.Forms.Button();
            this.uxRouteToToken = new System.Windows.Forms.RadioButton();
            this.uxTrusteeToken = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxLookupFormat = new Obnevio.UI.ComboBoxEx();
            this.uxManage = new System.Windows.Forms.LinkLabel();
            this.uxToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uxDirectoryContainer = new Obnevio.UI.FlowPanel();
            this.uxErrorWithDirectory = new Obnevio.UI.FlatButton();
            this.uxPropertyContainer = new Obnevio.UI.FlowPanel();
            this.uxErrorWithFormat = new Obnevio.UI.FlatButton();
            this.uxErrorValidationStrip = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxErrorLabel = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.uxPageIcon)).BeginInit();
            this.uxDirectoryContainer.SuspendLayout();
            this.uxPropertyContainer.SuspendLayout();
            this.uxErrorValidationStrip.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.uxLookupFormatLabel, "uxLookupFormatLabel");
            this.uxLookupFormatLabel.Name = "uxLookupFormatLabel";
            this.uxToolTip.SetToolTip(this.uxLookupFormatLabel, resources.GetString("uxLookupFormatLabel.ToolTip"));

            resources.ApplyResources(this.uxPageCaption, "uxPageCaption");
            this.uxPageCaption.Name = "uxPageCaption";

            resources.ApplyResources(this.uxPageIcon, "uxPageIcon");
            this.uxPageIcon.Name = "uxPageIcon";
            this.uxPageIcon.TabStop = false;

            resources.ApplyResources(this.uxDirectory, "uxDirectory");
            this.uxDirectory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxDirectory.FormattingEnabled = true;
            this.uxDirectory.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxDirectory.IsDataLoaded = false;
            this.uxDirectory.Name = "uxDirectory";
            this.uxDirectory.UserDelayLoadData = null;
            this.uxDirectory.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadDirectories);
            this.uxDirectory.SelectedIndexChanged += new System.EventHandler(this.HandleDirectorySelectionChanged);

            resources.ApplyResources(this.uxDirectoryLabel, "uxDirectoryLabel");
            this.uxDirectoryLabel.Name = "uxDirectoryLabel";

            resources.ApplyResources(this.uxRouteToLabel, "uxRouteToLabel");
            this.uxRouteToLabel.Name = "uxRouteToLabel";

            resources.ApplyResources(this.uxRouteToInitiator, "uxRouteToInitiator");
            this.uxRouteToInitiator.Checked = true;
            this.uxRouteToInitiator.Name = "uxRouteToInitiator";
            this.uxRouteToInitiator.TabStop = true;
            this.uxRouteToInitiator.UseVisualStyleBackColor = true;
            this.uxRouteToInitiator.CheckedChanged += new System.EventHandler(this.HandleRouteToInitiatorCheckChanged);

            resources.ApplyResources(this.uxRouteToTrustee, "uxRouteToTrustee");
            this.uxRouteToTrustee.Name = "uxRouteToTrustee";
            this.uxRouteToTrustee.UseVisualStyleBackColor = true;
            this.uxRouteToTrustee.CheckedChanged += new System.EventHandler(this.HandleRouteToTrusteeCheckChanged);

            resources.ApplyResources(this.uxTrustee, "uxTrustee");
            this.uxTrustee.Name = "uxTrustee";
            this.uxTrustee.ReadOnly = true;
            this.uxTrustee.UseInternalContextMenu = true;

            resources.ApplyResources(this.uxBrowseForTrustee, "uxBrowseForTrustee");
            this.uxBrowseForTrustee.Name = "uxBrowseForTrustee";
            this.uxBrowseForTrustee.UseVisualStyleBackColor = true;
            this.uxBrowseForTrustee.Click += new System.EventHandler(this.HandleBrowseForTrusteeClicked);

            resources.ApplyResources(this.uxRouteToToken, "uxRouteToToken");
            this.uxRouteToToken.Name = "uxRouteToToken";
            this.uxRouteToToken.UseVisualStyleBackColor = true;
            this.uxRouteToToken.CheckedChanged += new System.EventHandler(this.HandleRouteToTokenCheckChanged);

            resources.ApplyResources(this.uxTrusteeToken, "uxTrusteeToken");
            this.uxTrusteeToken.BackColor = System.Drawing.Color.Transparent;
            this.uxTrusteeToken.CacheTokensForTextBox = false;
            this.uxTrusteeToken.Name = "uxTrusteeToken";
            this.uxTrusteeToken.RightToLeftLayout = false;
            this.uxTrusteeToken.ShowTokenDialogItem = true;
            this.uxTrusteeToken.SupportsGoToDefinition = false;
            this.uxTrusteeToken.SupportsTokenEditor = true;
            this.uxTrusteeToken.ValidateToken += new System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(this.uxTrusteeToken_ValidateToken);

            resources.ApplyResources(this.uxLookupFormat, "uxLookupFormat");
            this.uxLookupFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxLookupFormat.FormattingEnabled = true;
            this.uxLookupFormat.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxLookupFormat.IsDataLoaded = false;
            this.uxLookupFormat.Name = "uxLookupFormat";
            this.uxToolTip.SetToolTip(this.uxLookupFormat, resources.GetString("uxLookupFormat.ToolTip"));
            this.uxLookupFormat.UserDelayLoadData = null;
            this.uxLookupFormat.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadLookupFormat);
            this.uxLookupFormat.SelectedIndexChanged += new System.EventHandler(this.HandleLookupFormatChanged);

            resources.ApplyResources(this.uxManage, "uxManage");
            this.uxManage.Name = "uxManage";
            this.uxManage.TabStop = true;
            this.uxManage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleManageDirectoriesLinkClicked);

            resources.ApplyResources(this.uxDirectoryContainer, "uxDirectoryContainer");
            this.uxDirectoryContainer.ArrangeByTabOrder = true;
            this.uxDirectoryContainer.Controls.Add(this.uxErrorWithDirectory);
            this.uxDirectoryContainer.Controls.Add(this.uxDirectoryLabel);
            this.uxDirectoryContainer.Controls.Add(this.uxDirectory);
            this.uxDirectoryContainer.Controls.Add(this.uxManage);
            this.uxDirectoryContainer.Name = "uxDirectoryContainer";
            this.uxDirectoryContainer.ResizeControlsToFitHorizontally = (Obnevio.UI.FlowPanel.AutoResize)16;

            this.uxErrorWithDirectory.BorderColor = System.Drawing.Color.Black;
            this.uxErrorWithDirectory.DisabledAlpha = ((byte)(200));
            this.uxErrorWithDirectory.DisabledImage = null;
            this.uxErrorWithDirectory.DisabledStyle = (Obnevio.UI.FlatButton.DisabledDrawStyle)2;
            this.uxErrorWithDirectory.DrawBorder = true;
            this.uxErrorWithDirectory.HotColor = System.Drawing.SystemColors.ControlDark;
            this.uxErrorWithDirectory.Image = null;
            resources.ApplyResources(this.uxErrorWithDirectory, "uxErrorWithDirectory");
            this.uxErrorWithDirectory.Name = "uxErrorWithDirectory";
            this.uxErrorWithDirectory.PressedColor = System.Drawing.SystemColors.ControlDarkDark;
            this.uxErrorWithDirectory.RightToLeftLayout = false;
            this.uxErrorWithDirectory.StretchImage = false;
            this.uxErrorWithDirectory.Click += new System.EventHandler(this.HandleErrorWithDirectoryClick);

            resources.ApplyResources(this.uxPropertyContainer, "uxPropertyContainer");
            this.uxPropertyContainer.ArrangeByTabOrder = true;
            this.uxPropertyContainer.Controls.Add(this.uxErrorWithFormat);
            this.uxPropertyContainer.Controls.Add(this.uxLookupFormatLabel);
            this.uxPropertyContainer.Controls.Add(this.uxLookupFormat);
            this.uxPropertyContainer.Name = "uxPropertyContainer";

            this.uxErrorWithFormat.BorderColor = System.Drawing.Color.Black;
            this.uxErrorWithFormat.DisabledAlpha = ((byte)(200));
            this.uxErrorWithFormat.DisabledImage = null;
            this.uxErrorWithFormat.DisabledStyle = (Obnevio.UI.FlatButton.DisabledDrawStyle)2;
            this.uxErrorWithFormat.DrawBorder = true;
            this.uxErrorWithFormat.HotColor = System.Drawing.SystemColors.ControlDark;
            this.uxErrorWithFormat.Image = null;
            resources.ApplyResources(this.uxErrorWithFormat, "uxErrorWithFormat");
            this.uxErrorWithFormat.Name = "uxErrorWithFormat";
            this.uxErrorWithFormat.PressedColor = System.Drawing.SystemColors.ControlDarkDark;
            this.uxErrorWithFormat.RightToLeftLayout = false;
            this.uxErrorWithFormat.StretchImage = false;
            this.uxErrorWithFormat.Click += new System.EventHandler(this.HandleErrorWithFormatClick);

            this.uxErrorValidationStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxErrorLabel});
            this.uxErrorValidationStrip.Name = "errorValidationStrip";
            this.uxErrorValidationStrip.ShowImageMargin = false;
            resources.ApplyResources(this.uxErrorValidationStrip, "uxErrorValidationStrip");

            resources.ApplyResources(this.uxErrorLabel, "uxErrorLabel");
            this.uxErrorLabel.Name = "uxErrorLabel";

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRouteToTrustee);
            this.Controls.Add(this.uxTrustee);
            this.Controls.Add(this.uxRouteToInitiator);
            this.Controls.Add(this.uxTrusteeToken);
            this.Controls.Add(this.uxBrowseForTrustee);
            this.Controls.Add(this.uxRouteToToken);
            this.Controls.Add(this.uxRouteToLabel);
            this.Controls.Add(this.uxPageCaption);
            this.Controls.Add(this.uxPageIcon);
            this.Controls.Add(this.uxDirectoryContainer);
            this.Controls.Add(this.uxPropertyContainer);
            this.Name = "TrusteeTabPage";
            ((System.ComponentModel.ISupportInitialize)(this.uxPageIcon)).EndInit();
            this.uxDirectoryContainer.ResumeLayout(false);
            this.uxDirectoryContainer.PerformLayout();
            this.uxPropertyContainer.ResumeLayout(false);
            this.uxPropertyContainer.PerformLayout();
            this.uxErrorValidationStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
