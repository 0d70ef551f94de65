/*
 * Edits a LookupTrusteeProxyOptions value: the user picks a trustee directory, then either one
 * trustee found through a search dialog or a token value to search by, plus the directory property
 * to search on. Load copies the current Value into the controls, and Save builds a new options
 * object from them and assigns it back to Value. Most change handlers call Save, and
 * OnValueChanged and RefreshValue call Load, so Value and the controls stay in step. The isLoading
 * and isRefreshingList flags are shared by these paths, and Save returns early while either is
 * set. The provider combo loads its directories on demand and always ends with a sentinel item
 * that opens the directory manager instead of selecting a provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Collections;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.DirectoryServices;
using Obnevio.UI;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// An edit panel control whose height depends on its width and which also receives designer
    /// notifications through ProcessNotification.
    /// </summary>
    public class LookupTrusteeEditControl : EditPanelControlBase, IDesignerNotificationProcessor, IHeightDependsOnWidth
    {
        /// <summary>
        /// True while Load or the provider-change handler fills controls in code. Save returns at
        /// once while it is set, and the provider and lookup-format handlers skip their work, so
        /// these fills don't write a half-built value back.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// True while the provider list is being cleared and refilled, so the selection events
        /// raised by that rebuild don't reach Save.
        /// </summary>
        private bool isRefreshingList = false;

        /// <summary>
        /// Set from the proxy's TrusteeStyle in OnContextChanged. It is Both when the instance is
        /// not a LookupTrusteeActivityProxyBase. It picks the label texts, the instructions and the
        /// search mode used by the browse dialog.
        /// </summary>
        private ProxyTrusteeStyle style = ProxyTrusteeStyle.Both;

        /// <summary>
        /// Value of the Display&lt;string&gt; item appended at the end of the provider list.
        /// HandleProvidersSelectedIndexChanged compares the selected item to it to tell the
        /// manage-directories item apart from a real directory.
        /// </summary>
        private const string ManageDirectoriesId = "{F2083A8D-A924-479c-B444-E938380854CA}";

        private System.ComponentModel.IContainer components = null;
        private ComboBoxEx uxProviders;
        private System.Windows.Forms.Label uxSearchLabel;
        private ComboBoxEx uxUserLookupFormat;
        private RadioButton uxUserFromToken;
        private TokenTextboxWithMenu uxTokenUser;
        private Button uxBrowseButton;
        private LfTextBox uxSpecificUser;
        private RadioButton uxUserFromSpecificUser;
        private System.Windows.Forms.Label uxPropertyLabel;
        private AutoSizingLabel uxInstructions;
        private FlowPanelWithLabels uxFlowPanelWithLabels;

        /// <summary>
        /// Hooks up the token box so each edit saves, and the instructions label so a change in its
        /// height resizes this control. It also registers the control as a command processor with
        /// DUIManagerBase.Instance. The class implements IDesignerNotificationProcessor, and its
        /// ProcessNotification method handles attached-property and enable/disable notifications.
        /// </summary>
        public LookupTrusteeEditControl()
        {
            InitializeComponent();
            uxTokenUser.ValueChanged += new EventHandler<ChangedEventArgs<string>>(HandleTokenBoxValueChanged);
            uxInstructions.HeightChanged += new EventHandler<ChangedEventArgs<Int32>>(Instructions_HeightChanged);
            DUIManagerBase.Instance.AddCommandProcessor(this);
        }

        /// <summary>
        /// Returns null when there is no Context, no Instance, or an instance that is not an
        /// IActivityProxyEx. Load and HandleProvidersDelayLoadData reset or add nothing in that
        /// case.
        /// </summary>
        public IActivityProxyEx ContextActivity
        {
            get
            {
                if (Context != null && Context.Instance != null)
                    return Context.Instance as IActivityProxyEx;
                return null;
            }
        }

        /// <summary>
        /// Editing a property starts at the provider combo, the first step of the EditValue cycle.
        /// </summary>
        public override void EditProperty()
        {
            uxProviders.Focus();
        }

        /// <summary>
        /// Moves keyboard focus one step for each call: provider combo, then the checked radio
        /// button, then the browse button or the token box, then the lookup format, then the next
        /// property. Example in token mode: with focus in the providers combo, one call focuses
        /// uxUserFromToken, the next selects and focuses the token box, the next moves to
        /// uxUserLookupFormat, and the next calls SelectNextProperty. Focus anywhere else goes back
        /// to the providers combo.
        /// </summary>
        public override void EditValue()
        {
            if (uxProviders.ContainsFocus)
            {
                if (uxUserFromSpecificUser.Checked)
                    uxUserFromSpecificUser.Focus();
                else
                    uxUserFromToken.Focus();
            }
            else if (uxUserFromSpecificUser.Focused
                || uxUserFromToken.Focused)
            {
                if (uxUserFromSpecificUser.Checked)
                    uxBrowseButton.Focus();
                else
                {
                    // Selecting all first means that typing replaces the existing token text.
                    uxTokenUser.SelectAll();
                    uxTokenUser.Focus();
                }
            }
            else if (uxBrowseButton.Focused)
                SelectNextProperty();
            else if (uxTokenUser.ContainsFocus)
                uxUserLookupFormat.Focus();
            else if (uxUserLookupFormat.ContainsFocus)
                SelectNextProperty();
            else
                uxProviders.Focus();
        }

        /// <summary>
        /// Copies Value into the controls. It is also called from RefreshValue and OnValueChanged.
        /// </summary>
        public override void Load()
        {
            LookupTrusteeProxyOptions proxyOptions = (LookupTrusteeProxyOptions)Value;
            IActivityProxyEx context = ContextActivity;

            // Setting selections and radio states below raises the change handlers. With isLoading
            // set they don't save or reload lists, so Value is not overwritten partway through.
            isLoading = true;

            // With no options or no context, the else branch resets every control to its default
            // empty state.
            if (proxyOptions != null && context != null)
            {
                IAttachedPropertyContainer propertyContainer = context.RootActivity as IAttachedPropertyContainer;
                WorkflowTrusteeDirectoryCollection dirs = AttachedPropertyUtils.GetTrusteeDirectories(propertyContainer, true);

                WorkflowTrusteeDirectory dir = null;

                // Select the correct provider (note, this doesn't actually load lookup properties... 
                // that is done by the delay load of the Lookup combo-box after the provider is loaded).
                // Utilize the Value objects 'ProviderInternalId' to select the desired Provider
                if (!String.IsNullOrEmpty(proxyOptions.ProviderInternalId))
                    dir = dirs.GetProperty(proxyOptions.ProviderInternalId);

                // An empty or unknown ProviderInternalId leaves no provider selected.
                // UpdateControls then disables both radio buttons, the browse button and the
                // lookup format combo.
                if (dir == null)
                {
                    uxProviders.SelectedItem = null;
                }
                else
                {
                    Display<WorkflowTrusteeDirectory> disp = new Display<WorkflowTrusteeDirectory>(dir);
                    uxProviders.SelectItem(disp, true);
                }

                // Select the correct lookup property
                // Look to find lookup Formats that match the Value's 'LookupFormat'
                // If found, select that property
                WorkflowTrusteePropertyReference prop = null;
                // The format name is searched only inside the directory just found, so with no
                // directory prop stays null and the format combo is cleared.
                if (dir != null && !String.IsNullOrEmpty(proxyOptions.LookupFormat))
                    prop = dir.Properties.Find(proxyOptions.LookupFormat);

                if (prop != null)
                {
                    Display<WorkflowTrusteePropertyReference> disp = new Display<WorkflowTrusteePropertyReference>(prop, prop.PropertyDisplayName);
                    uxUserLookupFormat.SelectItem(disp, true);
                }
                else
                {                    
                    uxUserLookupFormat.SelectedItem = null;
                }

                // Select "from directory" or "from token" option using a bool from the Value object
                bool userFromDirectoryChecked = (proxyOptions.TrusteeInternalId != null && proxyOptions.TrusteeInternalId != String.Empty);
                // The radio states come from SearchForUserChecked, while which box gets filled
                // below depends only on whether TrusteeInternalId is non-empty. Example:
                // SearchForUserChecked false with an empty TrusteeInternalId checks the
                // specific-user radio but loads LookupValue into the token box.
                uxUserFromSpecificUser.Checked = !proxyOptions.SearchForUserChecked;
                uxUserFromToken.Checked = proxyOptions.SearchForUserChecked;

                if (userFromDirectoryChecked)
                {
                    // From Directory is selected
                    // Load the user that is selected
                    WorkflowTrusteeReferenceCollection trustees = AttachedPropertyUtils.GetTrustees(propertyContainer, true);
                    // Trustees are looked up by internal id in the collection attached to the root
                    // activity. HandleBrowseButtonClicked adds to that same collection.
                    WorkflowTrusteeReference trust = trustees.Find(proxyOptions.TrusteeInternalId);

                    if (trust != null)
                    {
                        // Found the user
                        uxSpecificUser.Text = trust.ToString();
                        // Save reads this Tag, not the text, to decide on directory mode. The Tag
                        // must hold the trustee reference for the trustee id to be saved.
                        uxSpecificUser.Tag = trust;
                    }
                    else
                    {
                        // Did not find the user... load his/her name only
                        uxSpecificUser.Text = proxyOptions.LookupValueDisplay;
                        // With a null Tag, a later Save takes the token branch even though the
                        // specific-user radio is checked, until the user picks a trustee again
                        // with Browse.
                        uxSpecificUser.Tag = null;
                    }

                    // Set the Token Value to Empty
                    uxTokenUser.Value = string.Empty;
                }
                else
                {
                    // From Token is Selected
                    // Set the Directory Box to Empty
                    uxSpecificUser.Text = string.Empty;
                    // Clearing the Tag keeps a stale trustee from being saved if the user later
                    // switches to the specific-user radio.
                    uxSpecificUser.Tag = null;

                    // Load the Token from the value
                    uxTokenUser.Value = proxyOptions.LookupValue;
                }
            }
            else
            {
                // Settings
                uxProviders.SelectedItem = null;
                uxUserLookupFormat.SelectedItem = null;
                // Default mode is the specific trustee, which matches the designer's initial
                // Checked state.
                uxUserFromSpecificUser.Checked = true;
                uxUserFromToken.Checked = false;
                uxSpecificUser.Text = string.Empty;
                uxTokenUser.Value = string.Empty;
            }

            // UpdateControls runs before isLoading is cleared, so any events it raises are still
            // ignored by Save.
            UpdateControls();
            isLoading = false;
        }

        /// <summary>
        /// Builds a new options object, so fields that the chosen branch doesn't set keep the new
        /// object's defaults. In directory mode LookupValue is not copied, and in token mode
        /// TrusteeInternalId and LookupValueDisplay are not copied.
        /// </summary>
        public override void Save()
        {
            // Skips the changes that Load, the provider handler or a provider-list rebuild make in
            // code.
            if (isLoading || isRefreshingList)
                return;

            LookupTrusteeProxyOptions options = new LookupTrusteeProxyOptions();

            // From Directory is selected
            if (uxUserFromSpecificUser.Checked
                && uxSpecificUser.Tag is WorkflowTrusteeReference)
            {
                // from directory
                WorkflowTrusteeReference trust = (WorkflowTrusteeReference)uxSpecificUser.Tag;

                options.LookupValueDisplay = trust.ToString();
                options.TrusteeInternalId = trust.InternalId;
            }
            else
            {
                // from token
                options.LookupValue = uxTokenUser.Value;
            }

            // UserFormat
            Display<WorkflowTrusteePropertyReference> displayProp = uxUserLookupFormat.SelectedItem as Display<WorkflowTrusteePropertyReference>;
            // With no format selected, LookupFormat and LookupFormatDisplay are left unset.
            if (displayProp != null)
            {
                options.LookupFormat = displayProp.Value.PropertyName;
                options.LookupFormatDisplay = displayProp.DisplayValue;
            }

            // Provider
            Display<WorkflowTrusteeDirectory> dir = uxProviders.SelectedItem as Display<WorkflowTrusteeDirectory>;
            // The manage-directories sentinel is a Display<string>, so it fails this cast and no
            // provider is written.
            if (dir != null)
            {
                options.ProviderNameDisplay = dir.Value.Name;
                options.ProviderInternalId = dir.Value.InternalId;
            }

            // Search for user?
            options.SearchForUserChecked = uxUserFromToken.Checked;

            Value = options;
        }

        /// <summary>
        /// Reloads the controls from Value before the base refresh runs.
        /// </summary>
        public override void RefreshValue()
        {
            Load();
            base.RefreshValue();
        }

        /// <summary>
        /// Adds up the heights and vertical margins of the stacked controls, top to bottom. The
        /// instructions label and its spacing count only when it has text. Example with no
        /// instructions, uxProviders Height 21 and Margin.Bottom 3, and the first radio Margin.Top
        /// 3 and Height 17: the first two rows give 21 + 3 + 3 + 17 = 44, and each later row adds
        /// its margins and height the same way.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            int height = 0;

            if (!String.IsNullOrEmpty(uxInstructions.Text))
            {
                // Account for instructions control
                // Need to use propsed width because control.Width may not be updated yet
                height += uxInstructions.GetHeight(proposedWidth + 3);
                height += uxInstructions.Margin.Bottom
                          + uxProviders.Margin.Top
                          + uxProviders.Height;
            }
            else
            {
                height += uxProviders.Height;
            }

            height += uxProviders.Margin.Bottom
                      + uxUserFromSpecificUser.Margin.Top
                      + uxUserFromSpecificUser.Height;
            height += uxUserFromSpecificUser.Margin.Bottom
                      + uxSpecificUser.Margin.Top
                      + uxSpecificUser.Height;
            height += uxSpecificUser.Margin.Bottom
                      + uxUserFromToken.Margin.Top
                      + uxUserFromToken.Height;
            height += uxUserFromToken.Margin.Bottom
                      + uxTokenUser.Margin.Top
                      + uxTokenUser.Height;
            height += uxTokenUser.Margin.Bottom
               + uxPropertyLabel.Margin.Top
               + uxPropertyLabel.Height;
            height += uxPropertyLabel.Margin.Bottom
                      + uxUserLookupFormat.Margin.Top
                      + uxUserLookupFormat.Height;

            return height;
        }

        /// <summary>
        /// Recomputes enabled and read-only states so they follow the new ReadOnly value.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            UpdateControls();
        }

        /// <summary>
        /// Same reference, including both null, counts as equal. Otherwise two options objects are
        /// compared on five fields. The three display-text fields are not compared, so values that
        /// differ only in display text count as equal. Any other pair of types returns false.
        /// </summary>
        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return true;

            if (oldValue is LookupTrusteeProxyOptions
                && newValue is LookupTrusteeProxyOptions)
            {
                LookupTrusteeProxyOptions oldProxyValue = (LookupTrusteeProxyOptions)oldValue;
                LookupTrusteeProxyOptions newProxyValue = (LookupTrusteeProxyOptions)newValue;
                return oldProxyValue.LookupFormat == newProxyValue.LookupFormat
                       && oldProxyValue.LookupValue == newProxyValue.LookupValue
                       && oldProxyValue.ProviderInternalId == newProxyValue.ProviderInternalId
                       && oldProxyValue.TrusteeInternalId == newProxyValue.TrusteeInternalId
                       && oldProxyValue.SearchForUserChecked == newProxyValue.SearchForUserChecked;
            }

            return false;
        }

        /// <summary>
        /// Any change to Value, including Save's own assignment when the base raises this, reloads
        /// the controls.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            Load();
        }

        /// <summary>
        /// Marks both combos as not loaded so the next drop-down calls their delay-load handlers.
        /// </summary>
        protected override void OnContextChanged()
        {
            // Initialize the combo-boxes
            // Do this by unloading them and adding a dummy 'data' item
            uxProviders.IsDataLoaded = false;
            // An empty provider list gets the manage-directories sentinel, so the combo has one
            // item before its data is loaded.
            if (uxProviders.Items.Count == 0)
                uxProviders.Items.Add(new Display<String>(ManageDirectoriesId, Resources.ManageTrusteeDirectories));

            uxUserLookupFormat.IsDataLoaded = false;

            if (Context != null)
            {
                LookupTrusteeActivityProxyBase proxy = Context.Instance as LookupTrusteeActivityProxyBase;
                // Style falls back to Both when the instance is not a
                // LookupTrusteeActivityProxyBase.
                style = proxy != null ? proxy.TrusteeStyle : ProxyTrusteeStyle.Both;

                // Setup Labels According to TrusteeStyle
                if (style == ProxyTrusteeStyle.Group)
                {
                    // Group style gets the group label texts, and User or Both gets the user
                    // texts.
                    uxUserFromSpecificUser.Text = Resources.LookupTrusteeEC_Group_Exact;
                    uxUserFromToken.Text = Resources.LookupTrusteeEC_Group_Search;
                    uxPropertyLabel.Text = Resources.LookupTrusteeEC_Group_FindBy;
                }
                else
                {
                    uxUserFromSpecificUser.Text = Resources.LookupTrusteeEC_User_Exact;
                    uxUserFromToken.Text = Resources.LookupTrusteeEC_User_Search;
                    uxPropertyLabel.Text = Resources.LookupTrusteeEC_User_FindBy;
                }

                // Set different instruction strings depending on trusteeType
                if (style == ProxyTrusteeStyle.User)
                {
                    // Instructions have three cases: User, Group, and anything else, which uses
                    // the manager text.
                    uxInstructions.Text = Resources.LookupTrusteeEC_User_Instructions;
                }
                else if (style == ProxyTrusteeStyle.Group)
                {
                    uxInstructions.Text = Resources.LookupTrusteeEC_Group_Instructions;
                }
                else
                {
                    uxInstructions.Text = Resources.LookupTrusteeEC_Manager_Instructions;
                }
            }

            // RefreshContext runs after the labels are set and before the base handler.
            RefreshContext();

            base.OnContextChanged();
        }

        /// <summary>
        /// Gives the token box the token sources of the current activity, passing two
        /// TokenMetaTypes masks built from the flags below.
        /// </summary>
        public override void RefreshContext()
        {
            base.RefreshContext();

            uxTokenUser.SetProxyTokens(ContextActivity, TokenMetaTypes.DialogBox
                                                           | TokenMetaTypes.Expression
                                                           | TokenMetaTypes.String
                                                           | TokenMetaTypes.ComboBox
                                                           | TokenMetaTypes.Workflow 
                                                           | TokenMetaTypes.CheckBox,
                                                        TokenMetaTypes.Activity
                                                           | TokenMetaTypes.Null 
                                                           | TokenMetaTypes.User);


            // Reparse the tokens in the token text boxes
            uxTokenUser.TextBox.ReparseTokens();
        }

        /// <summary>
        /// An attached-property update marks the provider list as not loaded, so the next drop-down
        /// synchronizes it again. Enabling restores Enabled only when the control is not read-only.
        /// </summary>
        public void ProcessNotification(DesignerNotification notification)
        {
            if (notification.Type == DesignerNotificationType.AttachedPropertyCollectionUpdated)
            {
                uxProviders.IsDataLoaded = false;
            }
            else if (notification.Type == DesignerNotificationType.DisableUserInterface)
            {
                Enabled = false;
            }
            else if (notification.Type == DesignerNotificationType.EnableUserInterface)
            {
                Enabled = !ReadOnly;
            }
        }

        #region user interface events

        /// <summary>
        /// Has two paths: the sentinel item opens the directory manager and rebuilds the list, and
        /// a real directory reloads the lookup-format list.
        /// </summary>
        private void HandleProvidersSelectedIndexChanged(object sender, EventArgs e)
        {
            Display<string> disp = uxProviders.SelectedItem as Display<string>;

            // Manage Trustee Directories
            if (disp != null && disp.Value == ManageDirectoriesId)
            {
                // The connection and the dialog are both disposed after the dialog closes and the
                // list is rebuilt.
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                using (TrusteeDirectoryManager managerDialog = new TrusteeDirectoryManager(connection))
                {
                    managerDialog.ShowDialog(this);

                    // Directories are synchronized again after the dialog, since the manager may
                    // have added or removed some.
                    IAttachedPropertyContainer propertyContainer = ContextActivity.RootActivity as IAttachedPropertyContainer;
                    PropertyDesignerOptions options = new PropertyDesignerOptions(this);
                    options.ContextActivity = ContextActivity;

                    // Update the collection of tree directories
                    WorkflowTrusteeDirectoryCollection syncedTreeDirs = AttachedPropertyUtils.SynchronizeTrusteeDirectories(propertyContainer, options, true);

                    // Get the current tree directory
                    WorkflowTrusteeDirectory oldCurrDir = syncedTreeDirs.GetProperty(((LookupTrusteeProxyOptions)Value).ProviderInternalId);

                    // Refresh the tree directories list
                    isRefreshingList = true;
                    // Clearing and refilling raise selection events. isRefreshingList makes Save
                    // ignore them, and finally clears the flag even if the rebuild throws.
                    try
                    {
                        uxProviders.Items.Clear();

                        // Stays -1 when the stored provider is no longer present, which leaves
                        // nothing selected.
                        int currPropIndex = -1;

                        foreach (WorkflowTrusteeDirectory walkDir in syncedTreeDirs)
                        {
                            int indexAdded = uxProviders.Items.Add(new Display<WorkflowTrusteeDirectory>(walkDir, walkDir.Name));
                            if (oldCurrDir != null
                                && walkDir.InternalId == oldCurrDir.InternalId)
                            {
                                currPropIndex = indexAdded;
                            }
                        }

                        // Add the Management Option
                        uxProviders.Items.Add(new Display<string>(ManageDirectoriesId, Resources.ManageTrusteeDirectories));

                        // Mark as refreshed
                        uxProviders.IsDataLoaded = true;
                        uxProviders.SelectedIndex = currPropIndex;
                    }
                    finally
                    {
                        isRefreshingList = false;
                    }
                }
                // Returns so the sentinel is never treated as a directory below.
                return;
            }

            // Selecting new provider
            Display<WorkflowTrusteeDirectory> newTrustDir = uxProviders.SelectedItem as Display<WorkflowTrusteeDirectory>;
            // During Load the provider is set in code and the format list is loaded on demand
            // instead, so this path is skipped.
            if (newTrustDir != null && isLoading == false)
            {
                // Keeps the format combo's ValueChanged from saving while the list is refilled.
                isLoading = true;

                // Update the combo-box with lookup properties
                Display<WorkflowTrusteePropertyReference> oldUserFormat = uxUserLookupFormat.SelectedItem as Display<WorkflowTrusteePropertyReference>;

                // The previous property name is carried over so the same property can stay
                // selected in the new directory. Example: if the old name is at index 2 in the new
                // list, index 2 is selected. If it is missing, index 0 is selected. If the list is
                // empty, nothing is selected.
                string oldLookupValue = string.Empty;
                if (oldUserFormat != null)
                    oldLookupValue = oldUserFormat.Value.PropertyName;

                uxUserLookupFormat.Items.Clear();
                // The list is filled here directly, so the delay load is turned off.
                uxUserLookupFormat.ShouldDelayLoad = false;

                int indexToSelect = -1;
                WorkflowTrusteeDirectory dir = newTrustDir.Value;
                try
                {
                    foreach (WorkflowTrusteePropertyReference prop in dir.Properties)
                    {
                        Display<WorkflowTrusteePropertyReference> dsp = new Display<WorkflowTrusteePropertyReference>(prop, prop.PropertyDisplayName);
                        int index = uxUserLookupFormat.Items.Add(dsp);
                        if (String.Equals(oldLookupValue, prop.PropertyName))
                            indexToSelect = index;
                    }

                    // Select the item that was already chosen
                    if (indexToSelect >= 0)
                        uxUserLookupFormat.SelectedIndex = indexToSelect;
                    else if (uxUserLookupFormat.Items.Count > 0)
                        uxUserLookupFormat.SelectedIndex = 0;
                }
                catch (Exception ex)
                {
                    // Errors reading the directory's properties are shown, and the method still
                    // clears isLoading and updates the controls.
                    ShortErrorDialog.ShowDialog(ex);
                }

                isLoading = false;
                UpdateControls();

                // Saves only when the provider differs from the stored one, so picking the same
                // directory again doesn't rewrite Value.
                if (((LookupTrusteeProxyOptions)Value).ProviderInternalId != dir.InternalId)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Fills the format combo on demand from the selected directory. It adds nothing when no
        /// directory is selected or while loading.
        /// </summary>
        private void HandleDelayLoadUserFormat(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            Display<WorkflowTrusteeDirectory> selectedDir = uxProviders.SelectedItem as Display<WorkflowTrusteeDirectory>;
            if (selectedDir != null && isLoading == false)
            {
                //Update the combo-box with vault usernames
                WorkflowTrusteeDirectory dir = selectedDir.Value;
                if (dir != null)
                {
                    foreach (WorkflowTrusteePropertyReference prop in dir.Properties)
                    {
                        Display<WorkflowTrusteePropertyReference> disp = new Display<WorkflowTrusteePropertyReference>(prop, prop.PropertyDisplayName);
                        e.Add(disp);
                    }
                }
            }
        }

        /// <summary>
        /// None selected counts as an empty name. Save runs only when that name differs from the
        /// stored LookupFormat.
        /// </summary>
        private void HandleUserLookupFormatChanged(object sender, EventArgs e)
        {
            Display<WorkflowTrusteePropertyReference> prop = uxUserLookupFormat.SelectedItem as Display<WorkflowTrusteePropertyReference>;
            string originalProp = prop != null ? prop.Value.PropertyName : String.Empty;

            LookupTrusteeProxyOptions originalOptions = (LookupTrusteeProxyOptions)this.Value;

            if(originalOptions.LookupFormat != originalProp)
            {
                Save();
            }
        }

        /// <summary>
        /// Only the newly checked button's handler saves, so switching modes saves once, not twice.
        /// </summary>
        private void HandleUserFromDirectoryCheckChanged(object sender, EventArgs e)
        {
            // This handler will run when either radio button is checked AND when either radio button is unchecked
            UpdateControls();

            if (uxUserFromSpecificUser.Checked)
            {
                Save();
            }
        }

        private void HandleUserFromTokenCheckedChanged(object sender, EventArgs e)
        {
            // This handler will run when either radio button is checked AND when either radio button is unchecked
            UpdateControls();

            if (uxUserFromToken.Checked)
            {
                Save();
            }
        }


        /// <summary>
        /// Each keystroke in the token box produces a new Value.
        /// </summary>
        private void HandleTokenBoxValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // The token text box saves the text as the user types it in.
            Save();
        }

        /// <summary>
        /// With no provider selected, both radio buttons, the browse button and the format combo
        /// are disabled. Example with a provider, token mode and not read-only: browse is disabled,
        /// the token box is editable and the format combo is enabled. The specific-user box stays
        /// read-only and is filled only through the browse dialog.
        /// </summary>
        private void UpdateControls()
        {
            bool hasTrusteeProvider = (uxProviders.SelectedItem != null);
            bool searchUserChecked = uxUserFromToken.Checked;

            uxProviders.Enabled = !ReadOnly;

            // Radio Buttons
            uxUserFromSpecificUser.Enabled = hasTrusteeProvider && !ReadOnly;
            uxSpecificUser.Enabled = hasTrusteeProvider;
            uxSpecificUser.ReadOnly = true;
            uxBrowseButton.Enabled = !searchUserChecked && hasTrusteeProvider && !ReadOnly;
            uxUserFromToken.Enabled = hasTrusteeProvider && !ReadOnly;
            uxTokenUser.Enabled = hasTrusteeProvider;
            uxTokenUser.ReadOnly = !searchUserChecked || ReadOnly;
            uxUserLookupFormat.Enabled = searchUserChecked && hasTrusteeProvider && !ReadOnly;
        }

        /// <summary>
        /// Fills the provider combo on demand: first the directories synchronized from the root
        /// activity, then the sentinel. With no context it adds nothing.
        /// </summary>
        private void HandleProvidersDelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            isRefreshingList = true;
            try
            {
                IActivityProxyEx context = ContextActivity;
                if (context != null)
                {
                    // Synchronize Directories List
                    PropertyDesignerOptions options = new PropertyDesignerOptions(this);
                    options.ContextActivity = context;
                    IAttachedPropertyContainer propertyContainer = context.RootActivity as IAttachedPropertyContainer;
                    WorkflowTrusteeDirectoryCollection syncedTreeDirs = AttachedPropertyUtils.SynchronizeTrusteeDirectories(propertyContainer, options, true);

                    // Add items
                    foreach (WorkflowTrusteeDirectory walkDir in syncedTreeDirs)
                    {
                        Display<WorkflowTrusteeDirectory> disp = new Display<WorkflowTrusteeDirectory>(walkDir, walkDir.Name);
                        e.Add(disp);
                    }

                    // Add the Management Option
                    e.Add(new Display<string>(ManageDirectoriesId, Resources.ManageTrusteeDirectories));
                }
            }
            finally
            {
                isRefreshingList = false;
            }
        }

        /// <summary>
        /// Opens the search dialog for the selected directory, prefilled with the current trustee
        /// text. The search mode is Groups only for Group style and Users otherwise.
        /// </summary>
        private void HandleBrowseButtonClicked(object sender, EventArgs e)
        {
            Display<WorkflowTrusteeDirectory> disp = uxProviders.SelectedItem as Display<WorkflowTrusteeDirectory>;
            if (disp != null)
            {
                try
                {
                    using (WorkflowUserSearchDialog dlg = new WorkflowUserSearchDialog())
                    {
                        TrusteeDirectory directory = ActivityActions.GetTrusteeDirectory(disp.Value);
                        dlg.AllowChanges = true;

                        // Configures the dialog's profiles for this single directory and the
                        // current activity before the provider and mode are set.
                        WorkflowUserSearchDialog.ProcessProfilesForSingleDirectoryConfiguration(dlg, directory, ContextActivity);

                        // We'll need a better way to tell if they are talking about impersonated users
                        // or not.  Right now, we are saying that impersonation is being used if its a
                        // DirectorySource Windows (i.e. AD users) and not user/group.  This isn't right
                        dlg.SelectedProvider = directory;
                        dlg.SingleProfileMode = (dlg.SelectedProvider.Settings.DirectoryType != TrusteeDirectoryType.ImpersonatedUserInfo);

                        // Set the Style Mode
                        dlg.SearchValue = uxSpecificUser.Text;
                        dlg.FolderBrowse += WorkflowUserSearchDialog.DefaultFolderBrowserHandler;
                        switch (style)
                        {
                            case ProxyTrusteeStyle.User:
                                dlg.SearchModeSetting = WorkflowUserSearchDialog.SearchMode.Users;
                                break;
                            case ProxyTrusteeStyle.Group:
                                dlg.SearchModeSetting = WorkflowUserSearchDialog.SearchMode.Groups;
                                break;
                            case ProxyTrusteeStyle.Both:
                            default:
                                dlg.SearchModeSetting = WorkflowUserSearchDialog.SearchMode.Users;
                                break;
                        }

                        // See if they pressed ok
                        if (dlg.ShowDialogRtl(this) == DialogResult.OK
                            && uxUserFromSpecificUser.Checked == true)
                        {
                            Trustee selectedUser = dlg.SelectedUser;
                            IActivityProxyEx context = ContextActivity;
                            if (context != null)
                            {
                                // Add the selected user to the dataset if it doesn't already exist
                                IAttachedPropertyContainer propertyContainer = context.RootActivity as IAttachedPropertyContainer;
                                WorkflowTrusteeReferenceCollection trustees = AttachedPropertyUtils.GetTrustees(propertyContainer, true);
                                // A trustee already in the root's collection for this provider id
                                // and directory is reused. Otherwise a new reference is created
                                // and added, so the same account is not listed twice.
                                WorkflowTrusteeReference trustee = trustees.FindByProviderId(selectedUser.Id, disp.Value.InternalId);
                                if (trustee == null)
                                {
                                    trustee = new WorkflowTrusteeReference(disp.Value, selectedUser.AccountName, selectedUser.Id, selectedUser.DisplayName, selectedUser.QualifiedName);
                                    trustees.Add(trustee);
                                }

                                // Update the user string
                                uxSpecificUser.Text = dlg.SelectedUser.ToString();
                                // Setting the Tag is what lets Save write this trustee's id in
                                // directory mode.
                                uxSpecificUser.Tag = trustee;

                                // update the display name, if its changed
                                trustee.DisplayName = dlg.SelectedUser.DisplayName;
                                trustee.AccountName = dlg.SelectedUser.AccountName;

                                // If we are changing the selected user, make sure we save, to get on the find dependencies list
                                if (((LookupTrusteeProxyOptions)Value).TrusteeInternalId != trustee.InternalId)
                                {
                                    Save();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while setting up or using the dialog is shown in an error dialog
                    // owned by this control.
                    ShortErrorDialog.ShowDialog(ex, null, this);
                }
            }
        }

        /// <summary>
        /// Uses the current Width, since the label's height has already changed.
        /// </summary>
        private void Instructions_HeightChanged(object sender, ChangedEventArgs<Int32> e)
        {
            // Grow height to avoid overlapping
            Height = GetHeight(Width);
        }

        #endregion user interface events

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer's component container along with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls, applies their resources and wires the events. The delay-load
        /// and ValueChanged events go to the two combos, CheckedChanged to both radio buttons,
        /// Click to the browse button, and the specific-user radio starts checked. The providers
        /// combo and its search label sit in a flow panel, and all other controls are added
        /// directly to this control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LookupTrusteeEditControl));
            this.uxPropertyLabel = new System.Windows.Forms.Label();
            this.uxProviders = new ComboBoxEx();
            this.uxSearchLabel = new System.Windows.Forms.Label();
            this.uxTokenUser = new TokenTextboxWithMenu();
            this.uxUserLookupFormat = new ComboBoxEx();
            this.uxUserFromToken = new RadioButton();
            this.uxBrowseButton = new Button();
            this.uxSpecificUser = new LfTextBox();
            this.uxUserFromSpecificUser = new RadioButton();
            this.uxInstructions = new AutoSizingLabel();
            this.uxFlowPanelWithLabels = new FlowPanelWithLabels();
            this.uxFlowPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxPropertyLabel
            // 
            resources.ApplyResources(this.uxPropertyLabel, "uxPropertyLabel");
            this.uxPropertyLabel.Name = "uxPropertyLabel";
            // 
            // uxProviders
            // 
            resources.ApplyResources(this.uxProviders, "uxProviders");
            this.uxProviders.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxProviders.DropDownMaxExtraWidth = 13;
            this.uxProviders.FormattingEnabled = true;
            this.uxProviders.InstructionTextColor = SystemColors.GrayText;
            this.uxProviders.IsDataLoaded = false;
            this.uxProviders.Name = "uxProviders";
            this.uxProviders.ShouldDelayLoad = true;
            this.uxProviders.ShowMessageBoxOnDelayLoadError = true;
            this.uxProviders.UserDelayLoadData = null;
            this.uxProviders.DelayLoadData += new EventHandler<ComboBoxEx.DelayLoadEventArgs>(this.HandleProvidersDelayLoadData);
            this.uxProviders.ValueChanged += new EventHandler<ComboBoxEx.ValueChangedEventArgs>(this.HandleProvidersSelectedIndexChanged);
            // 
            // uxSearchLabel
            // 
            resources.ApplyResources(this.uxSearchLabel, "uxSearchLabel");
            this.uxSearchLabel.Name = "uxSearchLabel";
            // 
            // uxTokenUser
            // 
            resources.ApplyResources(this.uxTokenUser, "uxTokenUser");
            this.uxTokenUser.BackColor = Color.Transparent;
            this.uxTokenUser.CacheTokensForTextBox = false;
            this.uxTokenUser.LoadChildrentActivityTokens = false;
            this.uxTokenUser.Name = "uxTokenUser";
            this.uxTokenUser.RightToLeftLayout = false;
            this.uxTokenUser.ShowTokenDialogItem = true;
            this.uxTokenUser.SupportsGoToDefinition = false;
            this.uxTokenUser.SupportsTokenEditor = true;
            // 
            // uxUserLookupFormat
            // 
            resources.ApplyResources(this.uxUserLookupFormat, "uxUserLookupFormat");
            this.uxUserLookupFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxUserLookupFormat.FormattingEnabled = true;
            this.uxUserLookupFormat.InstructionTextColor = SystemColors.GrayText;
            this.uxUserLookupFormat.IsDataLoaded = false;
            this.uxUserLookupFormat.Name = "uxUserLookupFormat";
            this.uxUserLookupFormat.ShouldDelayLoad = true;
            this.uxUserLookupFormat.ShowMessageBoxOnDelayLoadError = true;
            this.uxUserLookupFormat.UserDelayLoadData = null;
            this.uxUserLookupFormat.DelayLoadData += new EventHandler<ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadUserFormat);
            this.uxUserLookupFormat.ValueChanged += new EventHandler<ComboBoxEx.ValueChangedEventArgs>(this.HandleUserLookupFormatChanged);
            // 
            // uxUserFromToken
            // 
            resources.ApplyResources(this.uxUserFromToken, "uxUserFromToken");
            this.uxUserFromToken.AutoEllipsis = true;
            this.uxUserFromToken.Name = "uxUserFromToken";
            this.uxUserFromToken.UseVisualStyleBackColor = true;
            this.uxUserFromToken.CheckedChanged += new EventHandler(this.HandleUserFromTokenCheckedChanged);
            // 
            // uxBrowseButton
            // 
            resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
            this.uxBrowseButton.Name = "uxBrowseButton";
            this.uxBrowseButton.UseVisualStyleBackColor = true;
            this.uxBrowseButton.Click += new EventHandler(this.HandleBrowseButtonClicked);
            // 
            // uxSpecificUser
            // 
            resources.ApplyResources(this.uxSpecificUser, "uxSpecificUser");
            this.uxSpecificUser.Name = "uxSpecificUser";
            this.uxSpecificUser.ReadOnly = true;
            this.uxSpecificUser.UseInternalContextMenu = true;
            // 
            // uxUserFromSpecificUser
            // 
            resources.ApplyResources(this.uxUserFromSpecificUser, "uxUserFromSpecificUser");
            this.uxUserFromSpecificUser.AutoEllipsis = true;
            this.uxUserFromSpecificUser.Checked = true;
            this.uxUserFromSpecificUser.Name = "uxUserFromSpecificUser";
            this.uxUserFromSpecificUser.TabStop = true;
            this.uxUserFromSpecificUser.UseVisualStyleBackColor = true;
            this.uxUserFromSpecificUser.CheckedChanged += new EventHandler(this.HandleUserFromDirectoryCheckChanged);
            // 
            // uxInstructions
            // 
            resources.ApplyResources(this.uxInstructions, "uxInstructions");
            this.uxInstructions.MaximumHeight = 0;
            this.uxInstructions.Name = "uxInstructions";
            // 
            // uxFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels, "uxFlowPanelWithLabels");
            this.uxFlowPanelWithLabels.Control1 = this.uxProviders;
            this.uxFlowPanelWithLabels.Controls.Add(this.uxProviders);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxSearchLabel);
            this.uxFlowPanelWithLabels.Label1 = this.uxSearchLabel;
            this.uxFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxFlowPanelWithLabels.Name = "uxFlowPanelWithLabels";
            // 
            // LookupTrusteeEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxInstructions);
            this.Controls.Add(this.uxTokenUser);
            this.Controls.Add(this.uxPropertyLabel);
            this.Controls.Add(this.uxBrowseButton);
            this.Controls.Add(this.uxUserLookupFormat);
            this.Controls.Add(this.uxSpecificUser);
            this.Controls.Add(this.uxUserFromSpecificUser);
            this.Controls.Add(this.uxUserFromToken);
            this.Controls.Add(this.uxFlowPanelWithLabels);
            this.Name = "LookupTrusteeEditControl";
            this.uxFlowPanelWithLabels.ResumeLayout(false);
            this.uxFlowPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
