/*
 * A Windows Forms user control for picking one of a workflow's folder maps from a drop-down, with
 * a link that opens the folder map manager. The list is filled on demand from the folder maps
 * attached to the root of ContextActivity. Each map is shown as a Display<string> that pairs its
 * InternalId with its Name, so ContextActivity must be set before the list loads or the link is
 * clicked. SetValue and GetValue convert between that selection and CustomFolderMapOptions, and
 * the isLoading flag keeps a programmatic SetValue from raising ValueChanged. UpdateLayout places
 * the link either under the list or beside it.
 */
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.LookupUser.UI
{
    /// <summary>
    /// Implements UI object to set folder mapping options
    /// </summary>
    public partial class FolderMapEditControl : RtlUserControl
    {
        /// <summary>
        /// Raised when the user changes the value via interface on this control
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// isLoading is true only inside SetValue. While it is set, selection changes raise no
        /// ValueChanged and GetValue returns null.
        /// </summary>
        private bool showLinkBelowDropDown = true;
        private bool isLoading = false;
        private bool readOnly = false;
        private IActivityProxyEx activity;

        /// <summary>
        /// Gets or sets the flag for read only
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                // Only the drop-down is disabled and the manage link stays usable. ReadOnly is
                // also passed into the manager and designer options, so those dialogs receive the
                // flag.
                if (readOnly != value)
                {
                    readOnly = value;
                    uxFolderMaps.Enabled = !(ReadOnly);
                }
            }
        }

        /// <summary>
        /// Gets or sets the current activity object.
        /// </summary>
        /// <value>The activity.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IActivityProxyEx ContextActivity
        {
            get { return activity; }
            set { activity = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the link
        /// appears below the existing drop-down menu.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowLinkBelowDropDown
        {
            get { return showLinkBelowDropDown; }
            set
            {
                // Layout is recomputed only when the value actually changes. Until then, positions
                // come from the designer resources, except when a link resize runs UpdateLayout.
                if (showLinkBelowDropDown != value)
                {
                    showLinkBelowDropDown = value;
                    UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="FolderMapEditControl"/> class.
        /// </summary>
        public FolderMapEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the folder map control with the specified folder mapping
        /// options
        /// </summary>
        /// <param name="options">The folder mapping options.</param>
        public void SetValue(CustomFolderMapOptions options)
        {
            try
            {
                // The flag is set before the selection is touched, so the combo box's resulting
                // ValueChanged is ignored. The finally block clears it even if selecting throws.
                isLoading = true;
                if (options != null && options.CustomMappingId != null)
                {
                    // The method first tries to select an equal item. If nothing ends up selected,
                    // the saved id and name are added as a new item and selected, so the stored
                    // mapping still shows. For example, id "m1" with name "Shared" on an empty
                    // list adds and selects one item "Shared".
                    Display<string> pair = new Display<string>(options.CustomMappingId,options.CustomMappingName);
                    uxFolderMaps.SelectedItem = pair;
                    if (uxFolderMaps.SelectedItem == null)
                    {
                        uxFolderMaps.Items.Add(pair);
                        uxFolderMaps.SelectedItem = pair;
                    }
                }
                else
                {
                    // Null options or a null CustomMappingId clear the selection.
                    uxFolderMaps.SelectedItem = null;
                }
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// Gets the folder mapping options from the selected folder map.
        /// </summary>
        /// <returns>The folder mapping options, or null while loading.</returns>
        public CustomFolderMapOptions GetValue()
        {
            // With nothing selected, the result is a new options object with no id or name, not
            // null. Null comes back only while SetValue is running, such as from a handler it
            // triggers.
            if (!isLoading)
            {
                CustomFolderMapOptions options = new CustomFolderMapOptions();
                Display<string> value = uxFolderMaps.SelectedItem as Display<string>;
                if (value != null)
                {
                    options.CustomMappingId = value.Value;
                    options.CustomMappingName = value.DisplayValue;
                }
                return options;
            }
            return null;
        }

        /// <summary>
        /// Moves the focus from the folder map list to the manage link, or to the list.
        /// </summary>
        /// <returns><b>true</b> if the focus was moved otherwise <b>false</b>.</returns>
        public bool EditValue()
        {
            // Focus steps from the list to the link when the link is enabled. From the link, or
            // from the list when the link is disabled, the method returns false, meaning focus
            // cannot move further inside this control. From anywhere else, focus goes to the list.
            if (uxFolderMaps.ContainsFocus)
            {
                if (uxManageMaps.Enabled)
                {
                    uxManageMaps.Focus();
                }
                else
                {
                    return false;
                }
            }
            else if (uxManageMaps.Focused)
            {
                return false;
            }
            else
            {
                uxFolderMaps.Focus();
            }
            return true;
        }

        /// <summary>
        /// refresh the list of folder maps
        /// </summary>
        public void RefreshValue()
        {
            // This clears the combo box's loaded flag. The designer sets the box to load on demand
            // through HandleFolderMapsDelayLoadData, so the maps can be read again after the
            // manager changes them.
            this.uxFolderMaps.IsDataLoaded = false;
        }

        /// <summary>
        /// Raises OnValueChanged event
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // The event carries EventArgs.Empty, so subscribers read the new selection with
            // GetValue.
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the uxFolderMaps control
        /// and raises ValueChanged when a folder map is selected
        /// </summary>
        private void HandleFolderMapsSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Selection changes made by SetValue, and changes to no selection, are not
                // reported. Exceptions thrown by subscribers are shown in a short error dialog
                // instead of propagating.
                if (!isLoading)
                {
                    Display<string> pair = uxFolderMaps.SelectedItem as Display<string>;
                    if (pair != null)
                    {
                        OnValueChanged();
                    }
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        /// <summary>
        /// Handles the DelayLoadData event of the uxFolderMaps control
        /// It loads the folder maps of the workflow
        /// </summary>
        private void HandleFolderMapsDelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            // ContextActivity must be set here. A null folder map collection leaves the list
            // empty. Each item's value is the map's InternalId, which SetValue, GetValue and the
            // manage handler compare against.
            IAttachedPropertyContainer attachedContainer = ContextActivity.RootActivity as IAttachedPropertyContainer;
            WorkflowFolderMapCollection folderMaps = ComponentModel.AttachedProperties.AttachedPropertyUtils.GetFolderMaps(attachedContainer);
            if (folderMaps != null)
            {
                foreach (WorkflowFolderMap folderMap in folderMaps)
                {
                    Display<string> pair = new Display<string>(folderMap.InternalId, folderMap.Name);
                    e.Add(pair);
                }
            }
        }

        /// <summary>
        /// Handles EditLinkClicked event of the uxEdit LinkLabel
        /// Open folder map editor dialog to edit properties
        /// </summary>
        private void HandleEditLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The item designer opens only for the selected map, and with nothing selected the
                // click does nothing. When the activity has a connection profile, the dialog gets
                // it as both the only available profile and the selected one.
                Display<string> pair = uxFolderMaps.SelectedItem as Display<string>;
                if (pair != null)
                {
                    IAttachedPropertyContainer attachedContainer = ContextActivity.RootActivity as IAttachedPropertyContainer;
                    WorkflowFolderMapCollection folderMaps = ComponentModel.AttachedProperties.AttachedPropertyUtils.GetFolderMaps(attachedContainer);
                    WorkflowFolderMap folderMap = folderMaps.GetProperty(pair.Value);
                    ComponentModel.AttachedPropertyCollectionDesigner designer = attachedContainer.CreateDesigner(folderMaps);
                    if (designer != null)
                    {
                        ComponentModel.AttachedProperties.PropertyDesignerOptions options = new ComponentModel.AttachedProperties.PropertyDesignerOptions(this);
                        IConnectionProfile connectionProfile = ContextActivity as IConnectionProfile;
                        if (connectionProfile != null)
                        {
                            Obnevio.Connection.ConnectionProfile selectedProfile = connectionProfile.ConnectionProfile;
                            if (selectedProfile != null)
                            {
                                options.AvailableConnectionProfiles.Add(selectedProfile);
                                options.SelectedConnectionProfile = selectedProfile;
                            }
                        }
                        options.ReadOnly = ReadOnly;
                        options.ContextActivity = ContextActivity;
                        designer.EditItem(folderMap, options);
                    }
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        /// <summary>
        /// Opens the manager UI.
        /// </summary>
        /// <param name="sender">The object that generated the event.</param>
        /// <param name="e">The event to handle.</param>
        private void HandleManageMapsClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The options are built as in the edit handler, plus the current selection as the
                // preselected map and a help topic. The manager then opens over the root
                // activity's folder maps.
                IAttachedPropertyContainer attachedContainer = ContextActivity.RootActivity as IAttachedPropertyContainer;
                WorkflowFolderMapCollection folderMaps = ComponentModel.AttachedProperties.AttachedPropertyUtils.GetFolderMaps(attachedContainer);
                ComponentModel.AttachedProperties.GenericManagerOptions managerOptions = new ComponentModel.AttachedProperties.GenericManagerOptions(Obnevio.Workflow.Resources.ChooseAFolderMapMessage);
                managerOptions.Title = Obnevio.Workflow.Resources.FolderCollectionManager;
                ComponentModel.AttachedProperties.PropertyDesignerOptions options = new ComponentModel.AttachedProperties.PropertyDesignerOptions(this);
                options.ReadOnly = ReadOnly;
                options.ContextActivity = ContextActivity;
                IConnectionProfile connectionProfile = ContextActivity as IConnectionProfile;
                if (connectionProfile != null)
                {
                    Obnevio.Connection.ConnectionProfile selectedProfile = connectionProfile.ConnectionProfile;
                    if (selectedProfile != null)
                    {
                        options.AvailableConnectionProfiles.Add(selectedProfile);
                        options.SelectedConnectionProfile = selectedProfile;
                    }
                }
                Display<string> pair = uxFolderMaps.SelectedItem as Display<string>;
                if (pair != null)
                {
                    options.SelectedProperty = folderMaps.GetFolderMap(pair.Value);
                }
                options.HelpTopic = "Folder Collections";
                // When the manager returns a folder map, that map is selected afterwards. Any
                // other result leaves folderMap null.
                WorkflowFolderMap folderMap = ComponentModel.AttachedProperties.AttachedPropertyUtils.ShowManager(attachedContainer, ContextActivity, options, managerOptions, folderMaps) as WorkflowFolderMap;
                // The list is marked stale before reselecting, so maps added or renamed in the
                // manager can be picked up on the next load.
                RefreshValue();
                if (folderMap != null)
                {
                    Display<string> pProfile = new Display<string>(folderMap.InternalId, folderMap.Name);
                    uxFolderMaps.SelectItem(pProfile, true);
                }
                else if (pair != null)
                {
                    // When no map is returned, the old selection is kept only if its id still
                    // exists in the collection, so a map deleted in the manager stops showing as
                    // selected. Clearing it raises no ValueChanged, because the selection handler
                    // ignores a null item.
                    bool found = false;
                    foreach (WorkflowFolderMap folderMapRef in folderMaps)
                    {
                        if (folderMapRef.InternalId == pair.Value)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        uxFolderMaps.SelectedItem = null;
                    }
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        private void UpdateLayout()
        {
            // In below mode, the link starts at the left edge, or the right edge for right-to-left
            // layout, under the list plus both margins, and the control grows to fit it. For
            // example, list Bottom 21, margins 3 and 3 and link height 15 give y 27 and Height 42.
            if (showLinkBelowDropDown)
            {
                int x = (RightToLeft == RightToLeft.No) ? 0 : Width - this.uxManageMaps.Width;
                int y = this.uxFolderMaps.Bottom + this.uxFolderMaps.Margin.Bottom + this.uxManageMaps.Margin.Top;
                Height = y + this.uxManageMaps.Height;
                this.uxManageMaps.Location = new Point(x, y);
                this.uxFolderMaps.Width = Width;
                this.uxManageMaps.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            }
            else
            {
                // In side mode, the link is pinned to the right edge and the list shrinks by the
                // link width plus its own right margin. For example, Width 300, link width 80 and
                // margin 3 give list width 217 and link x 220. The control height then matches the
                // list bottom.
                int x = Width - this.uxManageMaps.Width;
                int y = this.uxManageMaps.Margin.Top;
                this.uxFolderMaps.Width = Width - this.uxManageMaps.Width - this.uxFolderMaps.Margin.Right;
                this.uxManageMaps.Location = new Point(x, y);
                this.Height = this.uxFolderMaps.Bottom;
                this.uxManageMaps.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            }
        }

        /// <summary>
        /// Re-running the layout whenever the link resizes keeps the list width and the link
        /// position in step with the link's new size.
        /// </summary>
        private void uxManageMaps_Resize(object sender, EventArgs e)
        {
            UpdateLayout();
        }
    }
}
