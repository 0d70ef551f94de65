/*
 * A Windows Forms page that lets the user route a task in one of three ways, chosen by radio
 * buttons: to the user's default folder, to a specific folder typed as token text, or through a
 * folder map with a fallback folder. The properties translate between the radio and field states
 * and the RoutingTarget value and option objects. Changing ReadOnly, setting FolderCollection,
 * toggling a radio button and loading the page all lead to UpdateEnabledStates, which recomputes
 * every control's enabled state. Folder browsing, default-folder configuration, token validation
 * and token customization are passed out through events for the host to handle, and Context should
 * be set before LoadTokens, since the token list comes from the context's proxy.
 */
namespace Obnevio.Workflow.Activities.Routing.UI
{
    using Obnevio.UI;
    using Obnevio.Workflow.Activities.LookupUser;
    using Obnevio.Workflow.Activities.LookupUser.UI;
    using Obnevio.Workflow.ComponentModel;
    using MiteNix;
    using Obnevio.Workflow.UI;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A control shown on the first tab of the route to user wizard page. 
    /// </summary>
    public class UserDestinationTabPage : RtlUserControl
    {
        /// <summary>
        /// Changes should go through the ReadOnly setter so that the enabled states are recomputed;
        /// writing the field directly would leave the controls stale.
        /// </summary>
        private bool readOnly = false;
        private ITypeDescriptorContext context;
        /// <summary>
        /// Only affects the cursor of the two fallback-folder text boxes; it does not lock or block
        /// anything.
        /// </summary>
        private bool updatingDefaultFolder;

        private IContainer components;
        private Label uxPageCaption;
        private PictureBox uxPageIcon;
        private FolderMapEditControl uxFolderMap;
        private LfLinkLabel uxConfigureUserFolders;
        private TokenTextboxWithMenu uxFolder;
        private Button uxBrowse;
        private RadioButton uxRouteToFolder;
        private RadioButton uxRouteToUserFolder;
        private RadioButton uxRouteToFolderCollection;
        private Label uxFallbackLabel;
        private LfLinkLabel uxConfigureUserFolders2;
        private LfTextBox uxUserFolder;
        private LfTextBox uxUserFolder2;

        /// <summary>
        /// Creates a new instance of the <see cref="UserDestinationTabPage"/> class.
        /// </summary>
        public UserDestinationTabPage()
        {
            InitializeComponent();

            // The icon is only a temporary source for the bitmap and is disposed right away; the
            // bitmap stays in the PictureBox and is disposed in Dispose.
            using (Icon icon = new Icon(Obnevio.Workflow.Resources.FolderAttachment, 32, 32))
            {
                uxPageIcon.Image = icon.ToBitmap();
            }
        }

        #region Events

        /// <summary>
        /// An event that occurs when the internal token menu is being prepared.
        /// </summary>
        internal event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        /// <summary>
        /// An event that occurs when a token needs to be validated.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// An event that occurs when a request to show the folder browser is raised.
        /// </summary>
        public event EventHandler<RequestEventArgs<string,string>> ShowFolderBrowser;

        /// <summary>
        /// An event that occurs when the configure default folders link is clicked by the end user.
        /// </summary>
        public event EventHandler ConfigureDefaultFolders;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="UserDestinationTabPage"/> control is read only.
        /// </summary>
        /// <value>
        /// <c>True</c> if saving is disabled otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }

            set
            {
                // Assigning the current value does nothing, so the enabled states are not
                // recomputed.
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    UpdateEnabledStates();
                }
            }
        }

        /// <summary>
        /// Gets or sets the type descriptor context when launching any modal dialogs.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context
        {
            get
            {
                return this.context;
            }

            set
            {
                if (this.context != value)
                {
                    this.context = value;
                    // The folder map only receives the activity when the context's Instance
                    // implements IActivityProxyEx; a null or non-proxy context leaves the map's
                    // earlier ContextActivity in place.
                    if (context != null && context.Instance is IActivityProxyEx proxyEx)
                    {
                        uxFolderMap.ContextActivity = proxyEx;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets where the task is routed to.
        /// </summary>
        public RoutingTarget RouteTo
        {
            get
            {
                // The checks run in this order: user folder, then specific folder. If neither
                // radio is checked, including when none of the three is, FolderCollection is
                // reported.
                if (uxRouteToUserFolder.Checked)
                {
                    return RoutingTarget.UserFolder;
                }
                else if (uxRouteToFolder.Checked)
                {
                    return RoutingTarget.SpecificFolder;
                }
                else
                {
                    return RoutingTarget.FolderCollection;
                }
            }
            set
            {
                // A value outside the three known members leaves the radio buttons unchanged.
                // Checking a radio raises CheckedChanged, which routes through the handlers to
                // UpdateEnabledStates.
                if (value == RoutingTarget.UserFolder)
                {
                    uxRouteToUserFolder.Checked = true;
                }
                else if (value == RoutingTarget.SpecificFolder)
                {
                    uxRouteToFolder.Checked = true;
                }
                else if (value == RoutingTarget.FolderCollection)
                {
                    uxRouteToFolderCollection.Checked = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the specific folder the task is routed to.
        /// </summary>
        public string SpecifiedFolder
        {
            get
            {
                // The raw text of the token box, which may hold unresolved tokens rather than a
                // literal path.
                return uxFolder.Value;
            }

            set
            {
                uxFolder.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the folder collection used to map users to their default folder.
        /// </summary>
        public CustomFolderMapOptions FolderCollection
        {
            get
            {
                return uxFolderMap.GetValue();
            }

            set
            {
                // States are recomputed after the value is set because, in read-only mode, the
                // map's enabled state depends on the new value's CustomMappingId.
                uxFolderMap.SetValue(value);
                UpdateEnabledStates();
            }
        }

        /// <summary>
        /// Gets or sets the fall back folder for when no folder is found in the folder map.
        /// </summary>
        public string UserDefaultFolder
        {
            get
            {
                return uxUserFolder.Text;
            }

            set
            {
                // The same fallback path is written to both read-only boxes, one under the
                // user-folder option and one under the folder-collection option; the getter reads
                // only the first.
                uxUserFolder.Text = value;
                uxUserFolder2.Text = value;
            }
        }

        /// <summary>
        /// Gets the control that shows the default folder path.
        /// </summary>
        public Control UserDefaultFolderControl
        {
            get
            {
                // When the specific-folder option is selected, this still returns the second box,
                // the one under the folder-collection option.
                if (uxRouteToUserFolder.Checked)
                {
                    return uxUserFolder;
                }
                else
                {
                    return uxUserFolder2;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently updating the default folder.
        /// </summary>
        public bool UpdatingDefaultFolder
        {
            get
            {
                return this.updatingDefaultFolder;
            }

            set
            {
                if (this.updatingDefaultFolder != value)
                {
                    this.updatingDefaultFolder = value;
                    // The wait cursor is purely visual; the text boxes stay as they were in every
                    // other respect.
                    this.uxUserFolder.Cursor = this.updatingDefaultFolder ? Cursors.WaitCursor : Cursors.Default;
                    this.uxUserFolder2.Cursor = this.updatingDefaultFolder ? Cursors.WaitCursor : Cursors.Default;
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads tokens into the internal text box.
        /// </summary>
        /// <param name="filterActivityTokens">Filters the tokens shown based on token value.</param>
        /// <remarks>
        /// This is done dynamically since the token list needs the proxy to be set. And the proxy is set
        /// after this control is initialized.
        /// </remarks>
        public void LoadTokens(CancelEventHandler beforeShowToken, Func<Token, object?, bool> filterActivityTokens)
        {
            // Combines the event's current subscribers into the text box's event. Handlers added
            // to CustomizeTokens afterwards are not forwarded, and each further call adds the same
            // handlers again.
            uxFolder.CustomizeTokens += CustomizeTokens;
            // The handler is detached during the refresh and reattached afterwards, so repeated
            // calls leave exactly one subscription and the handler does not run while tokens are
            // reloaded.
            uxFolder.BeforeShowTokenDialog -= beforeShowToken;

            RefreshTokens(filterActivityTokens);

            uxFolder.BeforeShowTokenDialog += beforeShowToken;
        }

        /// <summary>
        /// Refreshes the tokens in the internal text box.
        /// </summary>
        /// <param name="filterActivityTokens">Filters the tokens shown based on token value.</param>
        public void RefreshTokens(Func<Token, object?, bool> filterActivityTokens)
        {
            // The proxy is null when no context is set or its Instance is not an IActivityProxyEx;
            // it is passed on as null in that case.
            IActivityProxyEx? proxy = this.context != null ? this.context.Instance as IActivityProxyEx : null;

            // After the token list is replaced, the existing text is reparsed so tokens already in
            // the box are matched against the new list.
            uxFolder.SetProxyTokens(proxy, filterActivityTokens, TokenMetaTypes.TypeGeP | TokenMetaTypes.SubTypeLfsoFlag);
            uxFolder.TextBox.ReparseTokens();
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.uxRouteToFolder.CheckedChanged += HandleRouteToFolderCheckedChanged;
            this.uxRouteToUserFolder.CheckedChanged += HandleRouteToUserFolderCheckedChanged;

            UpdateEnabledStates();
        }

        #region Handlers

        private void HandleRouteToUserFolderCheckedChanged(object? sender, EventArgs e)
        {
            UpdateEnabledStates();
        }

        private void HandleRouteToFolderCollectionCheckedChanged(object? sender, EventArgs e)
        {
            UpdateEnabledStates();
        }

        private void HandleRouteToFolderCheckedChanged(object? sender, EventArgs e)
        {
            UpdateEnabledStates();
        }

        private void HandleBrowseClick(object? sender, EventArgs e)
        {
            EventHandler<RequestEventArgs<string, string>>? temp = ShowFolderBrowser;
            if (temp != null)
            {
                // The request carries the current folder text. The box is only overwritten when a
                // handler marks the request Handled, so a cancelled browse keeps the old value. If
                // no one subscribes, the button does nothing.
                RequestEventArgs<string, string> args = new RequestEventArgs<string, string>(null, uxFolder.Value);
                temp(this, args);

                if (args.Handled)
                {
                    uxFolder.Value = args.Value;
                }
            }
        }

        /// <summary>
        /// Both configure links share this handler, so either one raises the same
        /// ConfigureDefaultFolders event.
        /// </summary>
        private void HandleConfigureUserFoldersLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EventHandler? configureDefaultFolder = ConfigureDefaultFolders;
            if (configureDefaultFolder != null)
            {
                configureDefaultFolder(this, EventArgs.Empty);
            }
        }

        private void HandleFolderValidateToken(object? sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // The event is forwarded with the original sender, the token text box, rather than
            // this control.
            EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>? validateToken = ValidateToken;
            if (validateToken != null)
            {
                validateToken(sender, e);
            }
        }

        #endregion

        #region Routines
        /// <summary>
        /// Updates the enabled states of the controls.
        /// </summary>
        private void UpdateEnabledStates()
        {
            // The rules are as follows. A radio button is enabled unless the page is read-only. A
            // value field follows its radio's Checked state even when the page is read-only.
            // Buttons and links that change something need both write access and a checked radio.
            // For example, when read-only with the specific-folder option, uxFolder stays enabled
            // but is read-only, and uxBrowse is disabled.
            uxRouteToUserFolder.Enabled = !this.readOnly;
            uxUserFolder.Enabled = uxRouteToUserFolder.Checked;
            uxConfigureUserFolders.Enabled = !this.readOnly && uxRouteToUserFolder.Checked;

            uxRouteToFolder.Enabled = !this.readOnly;
            uxFolder.Enabled = uxRouteToFolder.Checked;
            // Read-only mode is enforced on the token box through its own ReadOnly flag, because
            // its Enabled state only follows the radio button.
            uxFolder.ReadOnly = this.readOnly;
            uxBrowse.Enabled = !this.readOnly && uxRouteToFolder.Checked;

            uxRouteToFolderCollection.Enabled = !this.readOnly;
            uxFolderMap.ReadOnly = ReadOnly;

            // In read-only mode, the map is enabled whenever the current map value has a non-empty
            // CustomMappingId, no matter which radio is checked. This reads the value back through
            // FolderCollection, that is, uxFolderMap.GetValue().
            if (ReadOnly)
            {
                uxFolderMap.Enabled = !string.IsNullOrEmpty(FolderCollection.CustomMappingId);
            }
            else
            {
                uxFolderMap.Enabled = uxRouteToFolderCollection.Checked;
            }
            // The fallback label and fallback box follow only the folder-collection radio, even
            // when the page is read-only.
            uxFallbackLabel.Enabled = uxRouteToFolderCollection.Checked;
            uxUserFolder2.Enabled = uxRouteToFolderCollection.Checked;
            uxConfigureUserFolders2.Enabled = !this.readOnly && uxRouteToFolderCollection.Checked;
        }

        #endregion Routines

        #region RtlUserControl Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, 
        /// false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only when disposing is true. The image is cleared
            // after disposal so the PictureBox no longer holds a disposed bitmap.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (uxPageIcon != null && uxPageIcon.Image != null)
                {
                    uxPageIcon.Image.Dispose();
                    uxPageIcon.Image = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the child controls, with layout and text taken from the resources. The
        /// user-folder radio starts checked, so a new page reports RoutingTarget.UserFolder. The
        /// CheckedChanged, Click, LinkClicked and ValidateToken handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserDestinationTabPage));
            this.uxPageCaption = new Label();
            this.uxPageIcon = new PictureBox();
            this.uxConfigureUserFolders = new LfLinkLabel();
            this.uxBrowse = new Button();
            this.uxRouteToFolder = new RadioButton();
            this.uxRouteToUserFolder = new RadioButton();
            this.uxRouteToFolderCollection = new RadioButton();
            this.uxFallbackLabel = new Label();
            this.uxConfigureUserFolders2 = new LfLinkLabel();
            this.uxUserFolder2 = new LfTextBox();
            this.uxUserFolder = new LfTextBox();
            this.uxFolderMap = new FolderMapEditControl();
            this.uxFolder = new TokenTextboxWithMenu();
            ((ISupportInitialize)this.uxPageIcon).BeginInit();
            this.SuspendLayout();
            // 
            // uxPageCaption
            // 
            resources.ApplyResources(this.uxPageCaption, "uxPageCaption");
            this.uxPageCaption.Name = "uxPageCaption";
            // 
            // uxPageIcon
            // 
            resources.ApplyResources(this.uxPageIcon, "uxPageIcon");
            this.uxPageIcon.Name = "uxPageIcon";
            this.uxPageIcon.TabStop = false;
            // 
            // uxConfigureUserFolders
            // 
            resources.ApplyResources(this.uxConfigureUserFolders, "uxConfigureUserFolders");
            this.uxConfigureUserFolders.Cursor = Cursors.Hand;
            this.uxConfigureUserFolders.LookStupidLikeStandardLinkLabel = true;
            this.uxConfigureUserFolders.Name = "uxConfigureUserFolders";
            this.uxConfigureUserFolders.SpaceClicksLink = false;
            this.uxConfigureUserFolders.TabStop = true;
            this.uxConfigureUserFolders.UseSystemPainting = true;
            this.uxConfigureUserFolders.LinkClicked += new LinkLabelLinkClickedEventHandler(this.HandleConfigureUserFoldersLinkClicked);
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new EventHandler(this.HandleBrowseClick);
            // 
            // uxRouteToFolder
            // 
            resources.ApplyResources(this.uxRouteToFolder, "uxRouteToFolder");
            this.uxRouteToFolder.Name = "uxRouteToFolder";
            this.uxRouteToFolder.TabStop = true;
            this.uxRouteToFolder.UseVisualStyleBackColor = true;
            this.uxRouteToFolder.CheckedChanged += new EventHandler(this.HandleRouteToFolderCheckedChanged);
            // 
            // uxRouteToUserFolder
            // 
            resources.ApplyResources(this.uxRouteToUserFolder, "uxRouteToUserFolder");
            this.uxRouteToUserFolder.Checked = true;
            this.uxRouteToUserFolder.Name = "uxRouteToUserFolder";
            this.uxRouteToUserFolder.TabStop = true;
            this.uxRouteToUserFolder.UseVisualStyleBackColor = true;
            this.uxRouteToUserFolder.CheckedChanged += new EventHandler(this.HandleRouteToUserFolderCheckedChanged);
            // 
            // uxRouteToFolderCollection
            // 
            resources.ApplyResources(this.uxRouteToFolderCollection, "uxRouteToFolderCollection");
            this.uxRouteToFolderCollection.Name = "uxRouteToFolderCollection";
            this.uxRouteToFolderCollection.TabStop = true;
            this.uxRouteToFolderCollection.UseVisualStyleBackColor = true;
            this.uxRouteToFolderCollection.CheckedChanged += new EventHandler(this.HandleRouteToFolderCollectionCheckedChanged);
            // 
            // uxFallbackLabel
            // 
            resources.ApplyResources(this.uxFallbackLabel, "uxFallbackLabel");
            this.uxFallbackLabel.AutoEllipsis = true;
            this.uxFallbackLabel.Name = "uxFallbackLabel";
            // 
            // uxConfigureUserFolders2
            // 
            resources.ApplyResources(this.uxConfigureUserFolders2, "uxConfigureUserFolders2");
            this.uxConfigureUserFolders2.Cursor = Cursors.Hand;
            this.uxConfigureUserFolders2.LookStupidLikeStandardLinkLabel = true;
            this.uxConfigureUserFolders2.Name = "uxConfigureUserFolders2";
            this.uxConfigureUserFolders2.SpaceClicksLink = false;
            this.uxConfigureUserFolders2.TabStop = true;
            this.uxConfigureUserFolders2.UseSystemPainting = true;
            this.uxConfigureUserFolders2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.HandleConfigureUserFoldersLinkClicked);
            // 
            // uxUserFolder2
            // 
            resources.ApplyResources(this.uxUserFolder2, "uxUserFolder2");
            this.uxUserFolder2.Name = "uxUserFolder2";
            this.uxUserFolder2.ReadOnly = true;
            this.uxUserFolder2.UseInternalContextMenu = true;
            // 
            // uxUserFolder
            // 
            resources.ApplyResources(this.uxUserFolder, "uxUserFolder");
            this.uxUserFolder.Name = "uxUserFolder";
            this.uxUserFolder.ReadOnly = true;
            this.uxUserFolder.UseInternalContextMenu = true;
            // 
            // uxFolderMap
            // 
            resources.ApplyResources(this.uxFolderMap, "uxFolderMap");
            this.uxFolderMap.Name = "uxFolderMap";
            this.uxFolderMap.RightToLeftLayout = false;
            this.uxFolderMap.ShowLinkBelowDropDown = false;
            // 
            // uxFolder
            // 
            resources.ApplyResources(this.uxFolder, "uxFolder");
            this.uxFolder.BackColor = Color.Transparent;
            this.uxFolder.CacheTokensForTextBox = false;
            this.uxFolder.Name = "uxFolder";
            this.uxFolder.RightToLeftLayout = false;
            this.uxFolder.ShowTokenDialogItem = true;
            this.uxFolder.SupportsGoToDefinition = false;
            this.uxFolder.SupportsTokenEditor = true;
            this.uxFolder.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleFolderValidateToken);
            // 
            // UserDestinationTabPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxConfigureUserFolders);
            this.Controls.Add(this.uxUserFolder2);
            this.Controls.Add(this.uxRouteToFolderCollection);
            this.Controls.Add(this.uxFallbackLabel);
            this.Controls.Add(this.uxConfigureUserFolders2);
            this.Controls.Add(this.uxFolderMap);
            this.Controls.Add(this.uxFolder);
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.uxRouteToFolder);
            this.Controls.Add(this.uxRouteToUserFolder);
            this.Controls.Add(this.uxPageCaption);
            this.Controls.Add(this.uxPageIcon);
            this.Controls.Add(this.uxUserFolder);
            this.Name = "UserDestinationTabPage";
            ((ISupportInitialize)this.uxPageIcon).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region InternalClasses
        /// <summary>
        /// Defines who the task is routed to.
        /// </summary>
        public enum RoutingTarget
        {
            /// <summary>
            /// Routes the task to a user folder.
            /// </summary>
            UserFolder,

            /// <summary>
            /// Routes the task to one of the user's folders.
            /// </summary>
            FolderCollection,

            /// <summary>
            /// Routes the task to the specified folder.
            /// </summary>
            SpecificFolder
        }

        #endregion InternalClasses
    }
}
