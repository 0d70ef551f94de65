/*
 * Lets the user pick where a group's routed items go: to each member's folder, to the group's
 * default folder, to one tokenized folder path, or to a folder collection that falls back to
 * either member folders or the group folder. The route radio buttons decide RouteTo, and each
 * change of a radio button, of ReadOnly or of FolderCollection calls UpdateEnabledStates, which
 * rebuilds every control's enabled state from the read-only flag and the checked buttons. The page
 * does no lookups of its own: it raises events for folder browsing, default-folder setup, token
 * validation and style changes. Its properties read and write the controls directly. Context
 * should be set before LoadTokens or RefreshTokens, because the token list is built from the
 * context's activity proxy and is built with a null proxy when no context is set.
 */
using System;
namespace Obnevio.Workflow.Activities.Routing.UI
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Workflow.ComponentModel;
    using Obnevio.UI;
    using Obnevio.Workflow.Activities.LookupUser;
    using Obnevio.Workflow.Activities.LookupUser.UI;
    using Obnevio.Workflow.Activities.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;

    /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/Class/*'/>
    public partial class GroupDestinationTabPage : RtlUserControl
    {
        /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/RoutingTarget/*'/>
        public enum RoutingTarget
        {
            /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/RoutingTarget/MemberFolders/*'/>
            MemberFolders = 0,
            /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/RoutingTarget/GroupFolder/*'/>
            GroupFolder = 1,
            /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/RoutingTarget/FolderCollection/*'/>
            FolderCollection = 2,
            /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/RoutingTarget/SpecificFolder/*'/>
            SpecificFolder = 3,
        }

        /// <summary>
        /// Changed only through ReadOnly, whose setter then refreshes the enabled states.
        /// </summary>
        private bool readOnly = false;
        /// <summary>
        /// Set through Context; RefreshTokens reads its Instance to find the activity proxy that
        /// supplies tokens.
        /// </summary>
        private ITypeDescriptorContext context;
        /// <summary>
        /// Only affects the mouse cursor shown over the two group folder boxes.
        /// </summary>
        private bool updatingDefaultFolder = false;

        /// <summary>
        /// Initializes a new instance of the GroupDestinationTabPage class.
        /// </summary>
        public GroupDestinationTabPage()
        {
            this.InitializeComponent();
            // Both combos start on their first item, which RouteToMembersStyle maps to All; index
            // 1 maps to RoundRobin.
            this.uxRouteToMembersStyle.SelectedIndex = 0;
            this.uxRouteToMembersStyle2.SelectedIndex = 0;
            // The icon is only needed long enough to make a 32x32 bitmap. The bitmap stays with
            // uxPageIcon and is disposed in Dispose.
            using (Icon icon = new Icon(Workflow.Resources.FolderAttachment, 32, 32))
            {
                this.uxPageIcon.Image = icon.ToBitmap();
            }
            // Positions the fallback rows once here; after this the layout is redone only when
            // RightToLeft changes.
            this.UpdateLayout();
        }

        /// <summary>
        /// Raised when a token in the folder path needs validation.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Raised when the user asks to browse for a folder.
        /// </summary>
        public event EventHandler<RequestEventArgs<string, string>> ShowFolderBrowser;

        /// <summary>
        /// Raised when the routing style for group members changes.
        /// </summary>
        public event EventHandler RouteToMembersStyleChanged;

        /// <summary>
        /// Raised when the user asks to configure default folders.
        /// </summary>
        public event EventHandler ConfigureDefaultFolders;

        /// <summary>
        /// Gets or sets whether the page is read-only.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                // Assigning the current value does nothing, so the states are not rebuilt.
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    this.UpdateEnabledStates();
                }
            }
        }

        /// <summary>
        /// Gets or sets the type descriptor context of the edited activity.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context
        {
            get { return this.context; }
            set
            {
                if (this.context != value)
                {
                    this.context = value;
                    // Only an IActivityProxyEx instance reaches the folder map. Setting a null or
                    // non-proxy context leaves the map's earlier ContextActivity as it was.
                    if (this.context != null && this.context.Instance is IActivityProxyEx)
                    {
                        this.uxFolderMap.ContextActivity = (IActivityProxyEx)this.context.Instance;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets where items are routed.
        /// </summary>
        public RoutingTarget RouteTo
        {
            // Checked in a fixed order. Anything that is not members, group folder or specific
            // folder is reported as FolderCollection, so if no route button is checked the result
            // is FolderCollection.
            get
            {
                if (this.uxRouteToMembers.Checked)
                {
                    return RoutingTarget.MemberFolders;
                }
                if (this.uxRouteToGroupFolder.Checked)
                {
                    return RoutingTarget.GroupFolder;
                }
                if (this.uxRouteToFolder.Checked)
                {
                    return RoutingTarget.SpecificFolder;
                }
                return RoutingTarget.FolderCollection;
            }
            set
            {
                // The four main buttons share one parent, so checking one unchecks the others and
                // raises their CheckedChanged handlers. A value outside the four names changes
                // nothing.
                if (value == RoutingTarget.MemberFolders)
                {
                    this.uxRouteToMembers.Checked = true;
                }
                else if (value == RoutingTarget.GroupFolder)
                {
                    this.uxRouteToGroupFolder.Checked = true;
                }
                else if (value == RoutingTarget.SpecificFolder)
                {
                    this.uxRouteToFolder.Checked = true;
                }
                else if (value == RoutingTarget.FolderCollection)
                {
                    this.uxRouteToFolderCollection.Checked = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the specific folder path.
        /// </summary>
        public string SpecifiedFolder
        {
            // Raw text of the token box, which may still contain unresolved tokens.
            get { return this.uxFolder.Value; }
            set { this.uxFolder.Value = value; }
        }

        /// <summary>
        /// Gets or sets the folder collection options.
        /// </summary>
        public CustomFolderMapOptions FolderCollection
        {
            get { return this.uxFolderMap.GetValue(); }
            set
            {
                this.uxFolderMap.SetValue(value);
                // Needed because in read-only mode the map's enabled state depends on the
                // CustomMappingId just loaded.
                this.UpdateEnabledStates();
            }
        }

        /// <summary>
        /// Gets or sets how items are distributed among group members.
        /// </summary>
        public RouteToGroupMembersStyle RouteToMembersStyle
        {
            get
            {
                // The first combo counts only for the members route and the second only for the
                // folder collection route. The second combo is read whenever the collection route
                // is checked, whichever fallback button is chosen. Example: with RouteTo set to
                // GroupFolder the result is None, even if a combo shows its second item.
                if (this.uxRouteToMembers.Checked)
                {
                    if (this.uxRouteToMembersStyle.SelectedIndex == 0)
                    {
                        return RouteToGroupMembersStyle.All;
                    }
                    if (this.uxRouteToMembersStyle.SelectedIndex == 1)
                    {
                        return RouteToGroupMembersStyle.RoundRobin;
                    }
                }
                else if (this.uxRouteToFolderCollection.Checked)
                {
                    if (this.uxRouteToMembersStyle2.SelectedIndex == 0)
                    {
                        return RouteToGroupMembersStyle.All;
                    }
                    if (this.uxRouteToMembersStyle2.SelectedIndex == 1)
                    {
                        return RouteToGroupMembersStyle.RoundRobin;
                    }
                }
                return RouteToGroupMembersStyle.None;
            }
            set
            {
                // Writes both combos so they stay in step. None or any other value leaves both
                // selections unchanged.
                if (value == RouteToGroupMembersStyle.All)
                {
                    this.uxRouteToMembersStyle.SelectedIndex = 0;
                    this.uxRouteToMembersStyle2.SelectedIndex = 0;
                }
                else if (value == RouteToGroupMembersStyle.RoundRobin)
                {
                    this.uxRouteToMembersStyle.SelectedIndex = 1;
                    this.uxRouteToMembersStyle2.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the group folder is the fallback for the folder collection.
        /// </summary>
        public bool UseGroupFolderAsFallbackForFolderCollection
        {
            // True means the group folder, not member folders, is the folder collection's
            // fallback.
            get { return this.uxRouteToGroupFolder2.Checked; }
            set { this.uxRouteToGroupFolder2.Checked = value; }
        }

        /// <summary>
        /// Gets or sets the group's default folder.
        /// </summary>
        public string GroupDefaultFolder
        {
            // Reads only the first box; the setter keeps both boxes showing the same text.
            get { return this.uxGroupFolder.Text; }
            set
            {
                this.uxGroupFolder.Text = value;
                this.uxGroupFolder2.Text = value;
            }
        }

        /// <summary>
        /// Gets the control currently showing the group's default folder.
        /// </summary>
        public Control GroupDefaultFolderControl
        {
            get
            {
                // Returns the top-level box only while the group folder route is checked. For
                // every other route, member folders included, it returns the box in the fallback
                // row.
                if (this.uxRouteToGroupFolder.Checked)
                {
                    return this.uxGroupFolder;
                }
                return this.uxGroupFolder2;
            }
        }

        /// <summary>
        /// Gets or sets whether the group's default folder is being updated.
        /// </summary>
        public bool UpdatingDefaultFolder
        {
            get { return this.updatingDefaultFolder; }
            set
            {
                // Only an actual change updates the cursors; while true, both boxes show the wait
                // cursor.
                if (this.updatingDefaultFolder != value)
                {
                    this.updatingDefaultFolder = value;
                    this.uxGroupFolder.Cursor = this.updatingDefaultFolder ? Cursors.WaitCursor : Cursors.Default;
                    this.uxGroupFolder2.Cursor = this.updatingDefaultFolder ? Cursors.WaitCursor : Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Invoked when a token needs its current value.
        /// </summary>
        internal event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/LoadTokens/*'/>
        public void LoadTokens(CancelEventHandler beforeShowToken, Func<Token, object, bool> filterActivityTokens)
        {
            // Adds the handlers attached to CustomizeTokens at this moment. Handlers added to
            // CustomizeTokens afterwards are not passed on to uxFolder.
            this.uxFolder.CustomizeTokens += this.CustomizeTokens;
            // Removing before adding keeps a repeated LoadTokens call from leaving beforeShowToken
            // subscribed twice, and it stays detached while the tokens are refreshed.
            this.uxFolder.BeforeShowTokenDialog -= beforeShowToken;
            this.RefreshTokens(filterActivityTokens);
            this.uxFolder.BeforeShowTokenDialog += beforeShowToken;
        }

        /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/RefreshTokens/*'/>
        public void RefreshTokens(Func<Token, object, bool> filterActivityTokens)
        {
            // The proxy is null when there is no context or when its instance is not an
            // IActivityProxyEx.
            var proxy = this.context != null ? this.context.Instance as IActivityProxyEx : null;
            this.uxFolder.SetProxyTokens(proxy, filterActivityTokens, TokenMetaTypes.MetadataValue);
            // Reparses the text that is already present so its tokens are recognized against the
            // new token set.
            this.uxFolder.TextBox.ReparseTokens();
        }

        /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/OnLoad/*'/>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Rebuilds the states on load so that values set before the control was shown are
            // reflected.
            this.UpdateEnabledStates();
        }

        /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/OnRightToLeftChanged/*'/>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            // The fallback rows are placed by hand, so a direction change must mirror them again.
            this.UpdateLayout();
        }

        /// <summary>
        /// Runs on both check and uncheck, so switching between the members route and another route
        /// raises the style event from this handler each time.
        /// </summary>
        private void HandleRouteToMembersChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledStates();
            if (this.RouteToMembersStyleChanged != null)
                this.RouteToMembersStyleChanged(this, EventArgs.Empty);
        }

        private void HandleRouteToGroupFolderChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledStates();
        }

        private void HandleRouteToFolderChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledStates();
        }

        /// <summary>
        /// The style depends on this route too, because RouteToMembersStyle reads the second combo
        /// when it is checked.
        /// </summary>
        private void HandleRouteToFolderCollectionCheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledStates();
            if (this.RouteToMembersStyleChanged != null)
            {
                this.RouteToMembersStyleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both combos share this handler; the event carries no detail, so listeners read
        /// RouteToMembersStyle again.
        /// </summary>
        private void HandleRouteToMembersStyleSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.RouteToMembersStyleChanged != null)
            {
                this.RouteToMembersStyleChanged(this, EventArgs.Empty);
            }
        }

        /// <include file='OpenTaskPage.xml' path='OpenTaskPage/TabPanelTabPage[@name="Destination"]/HandleBrowseClick/*'/>
        private void HandleBrowseClick(object sender, EventArgs e)
        {
            // With no listener the click does nothing.
            if (this.ShowFolderBrowser != null)
            {
                // Passes the current path. A listener must set Handled to have its Value written
                // back, so cancelling a browse leaves the path as it was.
                RequestEventArgs<string, string> args =
                    new RequestEventArgs<string, string>(null, this.uxFolder.Value);
                this.ShowFolderBrowser(this, args);
                if (args.Handled)
                {
                    this.uxFolder.Value = args.Value;
                }
            }
        }

        /// <summary>
        /// All four configure links share this handler and raise the same event.
        /// </summary>
        private void HandleConfigureDefaultFoldersLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.ConfigureDefaultFolders != null)
            {
                this.ConfigureDefaultFolders(this, EventArgs.Empty);
            }
        }

        private void HandleFolderValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (this.ValidateToken != null)
            {
                // Forwards the original sender, the token box, not this page.
                this.ValidateToken(sender, e);
            }
        }

        private void HandleRouteToMembers2CheckedChanged(object sender, EventArgs e)
        {
            // The two fallback buttons are also cleared against each other here.
            if (this.uxRouteToMembers2.Checked)
            {
                this.uxRouteToGroupFolder2.Checked = false;
            }
            this.UpdateEnabledStates();
            // Raised only for the button that becomes checked, so one switch does not raise the
            // event again from the handler of the button being cleared.
            if (this.uxRouteToMembers2.Checked && this.RouteToMembersStyleChanged != null)
            {
                this.RouteToMembersStyleChanged(this, EventArgs.Empty);
            }
        }

        private void HandleRouteToGroupFolder2CheckedChanged(object sender, EventArgs e)
        {
            if (this.uxRouteToGroupFolder2.Checked)
            {
                this.uxRouteToMembers2.Checked = false;
            }
            this.UpdateEnabledStates();
            if (this.uxRouteToGroupFolder2.Checked && this.RouteToMembersStyleChanged != null)
            {
                this.RouteToMembersStyleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds every control's enabled state from readOnly and the checked buttons. Radio
        /// buttons stay disabled in read-only mode, and each detail control is enabled only while
        /// its route is checked.
        /// </summary>
        private void UpdateEnabledStates()
        {
            this.uxRouteToMembers.Enabled = !this.readOnly;
            this.uxRouteToGroupMemberContainer.Enabled = !this.readOnly && this.uxRouteToMembers.Checked;
            this.uxRouteToGroupFolder.Enabled = !this.readOnly;
            // The group folder box and the path box follow only their route, not readOnly; the
            // path box is made read-only instead.
            this.uxGroupFolder.Enabled = this.uxRouteToGroupFolder.Checked;
            this.uxConfigureGroupFolder.Enabled = !this.readOnly && this.uxRouteToGroupFolder.Checked;
            this.uxRouteToFolder.Enabled = !this.readOnly;
            this.uxFolder.Enabled = this.uxRouteToFolder.Checked;
            this.uxFolder.ReadOnly = this.readOnly;
            this.uxBrowse.Enabled = !this.readOnly && this.uxRouteToFolder.Checked;
            this.uxRouteToFolderCollection.Enabled = !this.readOnly;
            this.uxFolderMap.ReadOnly = this.ReadOnly;

            // In read-only mode the map is enabled whenever a custom mapping id exists, whatever
            // route is checked. Example: a stored mapping with the members route checked still
            // shows an enabled map. When editable, the map follows the collection route.
            if (this.ReadOnly)
            {
                this.uxFolderMap.Enabled = !String.IsNullOrEmpty(this.FolderCollection.CustomMappingId);
            }
            else
            {
                this.uxFolderMap.Enabled = this.uxRouteToFolderCollection.Checked;
            }

            // The fallback label and panel follow only the collection route, even in read-only
            // mode; the controls inside are still limited by readOnly below.
            this.uxFallbackLabel.Enabled = this.uxRouteToFolderCollection.Checked;
            this.uxFallbackToGroupFolder.Enabled = this.uxRouteToFolderCollection.Checked;
            this.uxRouteToMembers2.Enabled = !this.readOnly;
            this.uxRouteToGroupFolder2.Enabled = !this.readOnly;
            // The style combo row and the group folder link each need both an editable page and
            // their own fallback button checked.
            this.uxFallbackToUserFolders.Enabled = !this.readOnly && this.uxRouteToMembers2.Checked;
            this.uxConfigureGroupFolder2.Enabled = !this.readOnly && this.uxRouteToGroupFolder2.Checked;
        }

        /// <summary>
        /// Places the two fallback rows by hand inside uxFallbackToGroupFolder. Each detail control
        /// takes the width left after its radio button and the margins.
        /// </summary>
        private void UpdateLayout()
        {
            // Example: panel 400, radio 100, radio margins 3+3 and flow panel margins 3+3 give a
            // width of 400 - 100 - 6 - 6 = 288.
            this.uxFallbackToUserFolders.Width = this.uxFallbackToGroupFolder.Width - 
                this.uxRouteToMembers2.Width - this.uxRouteToMembers2.Margin.Horizontal - this.uxFallbackToUserFolders.Margin.Horizontal;
            if (this.RightToLeft == RightToLeft.No)
            {
                // Left to right: the row starts just after the radio's right edge plus the two
                // facing margins.
                this.uxFallbackToUserFolders.Left = this.uxRouteToMembers2.Right + this.uxRouteToMembers2.Margin.Right + this.uxFallbackToUserFolders.Margin.Left;
            }
            else
            {
                // Right to left: the radio is moved to the panel's right edge and the row is
                // placed to its left, ending at the radio's margin.
                this.uxRouteToMembers2.Left = this.uxFallbackToGroupFolder.Width - this.uxRouteToMembers2.Margin.Left - this.uxRouteToMembers2.Width;
                this.uxFallbackToUserFolders.Left = this.uxRouteToMembers2.Left - this.uxRouteToMembers2.Margin.Right
                    - this.uxFallbackToUserFolders.Margin.Left - this.uxFallbackToUserFolders.Width;
            }
            this.uxGroupFolder2.Width = this.uxFallbackToGroupFolder.Width -
                this.uxRouteToGroupFolder2.Width - this.uxRouteToGroupFolder2.Margin.Horizontal - this.uxGroupFolder2.Margin.Horizontal;
            if (this.RightToLeft == RightToLeft.No)
            {
                // The gap before the text box is taken from the style row's left margin, so both
                // rows line up.
                this.uxGroupFolder2.Left = this.uxRouteToGroupFolder2.Right + this.uxRouteToGroupFolder2.Margin.Right + this.uxFallbackToUserFolders.Margin.Left;
                // The configure link starts 3 pixels left of the text box's left edge.
                this.uxConfigureGroupFolder2.Left = this.uxGroupFolder2.Left - 3;
            }
            else
            {
                this.uxRouteToGroupFolder2.Left = this.uxFallbackToGroupFolder.Width - this.uxRouteToGroupFolder2.Margin.Left - this.uxRouteToGroupFolder2.Width;
                this.uxGroupFolder2.Left = this.uxRouteToGroupFolder2.Left - this.uxRouteToGroupFolder2.Margin.Right
                    - this.uxGroupFolder2.Margin.Left - this.uxGroupFolder2.Width;
                // Mirrored: the link's right edge sits 3 pixels past the text box's right edge.
                this.uxConfigureGroupFolder2.Left = this.uxGroupFolder2.Right - this.uxConfigureGroupFolder2.Width + 3;
            }
        }
    }

}
