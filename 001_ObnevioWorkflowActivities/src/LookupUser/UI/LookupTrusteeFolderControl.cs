/*
 * Edits the folder options of a trustee lookup activity inside a property edit panel. Two
 * checkboxes each switch on one source: a token-aware custom folder text box with a browse button,
 * and a folder map editor. Load copies the property value into the child controls, and Save builds
 * a new options object from them, storing it only when it differs. Every child edit and checkbox
 * toggle calls Save, and the isLoading flag stops Load's own control updates from saving a
 * half-loaded state. The file also holds a type converter that shows a bound property as its
 * binding, or as a fixed message when unbound.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.UI;


namespace Obnevio.Workflow.Activities.LookupUser.UI
{
	/// <summary>
	/// Implements IHeightDependsOnWidth because the wrapping instruction label makes the control's
	/// height depend on its width; see GetHeight.
	/// </summary>
	public class LookupTrusteeFolderControl : EditPanelControlBase, IHeightDependsOnWidth
	{
        public const string NewMapId = "{5EFA8547-444C-4f66-97FF-7A7AFF71DEB8}";
        public const string ManageMapId = "{6FBA96E4-458B-4f97-9338-E3C6A52ADD99}";
        /// <summary>
        /// Set in OnContextChanged from the activity proxy. It stays Both when the context instance
        /// is not a LookupTrusteeActivityProxyBase.
        /// </summary>
        private ProxyTrusteeStyle style = ProxyTrusteeStyle.Both;
        /// <summary>
        /// True while Load is copying values into the controls. Save does nothing while it is set,
        /// so CheckedChanged and ValueChanged events raised by Load do not write a partial value
        /// back.
        /// </summary>
        private bool isLoading;

        private System.ComponentModel.IContainer components = null;
        private TokenTextboxWithMenu uxCustomFolder;
        private System.Windows.Forms.CheckBox uxCustomFolderChoice;
        private System.Windows.Forms.CheckBox uxFolderMapChoice;
        private FolderMapEditControl uxFolderMap;
        private Obnevio.UI.AutoSizingLabel uxInstructions;
        private System.Windows.Forms.Button uxBrowse;

		public LookupTrusteeFolderControl()
		{
			InitializeComponent();

			// Edits in either child editor flow straight into Save.
			this.uxCustomFolder.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.CustomFolder_ValueChanged);
            this.uxFolderMap.ValueChanged += new EventHandler(HandleFolderMapChanged);
            // A change in the label's height resizes this control; see Instructions_HeightChanged.
            this.uxInstructions.HeightChanged += new EventHandler<ChangedEventArgs<int>>(Instructions_HeightChanged);
		}

		/// <summary>
		/// Loads the custom folder value.
		/// </summary>
		public override void Load()
		{
			// Skips a nested Load while one is already running.
			if (this.isLoading == false)
			{
				try
				{
					this.isLoading = true;

					LookupTrusteeProxyFolderOptions folders = (LookupTrusteeProxyFolderOptions)this.Value;

                    // The box is ticked when a folder value exists or the saved flag is set, so a
                    // value with a false flag still shows as chosen. Changing Checked runs
                    // CustomFolderChoice_CheckedChanged, which sets the enabled state; its Save
                    // returns early here.
                    this.uxCustomFolderChoice.Checked = string.IsNullOrEmpty(folders.CustomFolderValue) == false || folders.CustomFolderValueChecked;
                    this.uxCustomFolder.Value = folders.CustomFolderValue;

                    // The folder map is treated as chosen when a custom mapping id exists or its
                    // flag is set, the same way as the custom folder.
                    this.uxFolderMapChoice.Checked = string.IsNullOrEmpty(folders.FolderMapOptions.CustomMappingId) == false || folders.FolderMapChecked;
                    this.uxFolderMap.SetValue(folders.FolderMapOptions);
				}
				finally
				{
					// Reset in finally so that an exception during the cast or a child update does
					// not leave Save disabled for good.
					this.isLoading = false;
				}
			}
		}

		/// <summary>
		/// Save the value to the property
		/// </summary>
		public override void Save()
		{
			if (this.isLoading == false)
            {
                // A new object is built each time, and only checked sources copy their control
                // values, so the text of an unchecked source is not saved.
                LookupTrusteeProxyFolderOptions newValue = new LookupTrusteeProxyFolderOptions();

                newValue.CustomFolderValueChecked = this.uxCustomFolderChoice.Checked;

				if(this.uxCustomFolderChoice.Checked == true)
				{
					newValue.CustomFolderValue = uxCustomFolder.Value;
				}

                newValue.FolderMapChecked = this.uxFolderMapChoice.Checked;
                if (this.uxFolderMapChoice.Checked == true)
                {
                    newValue.FolderMapOptions = this.uxFolderMap.GetValue();
                }

                LookupTrusteeProxyFolderOptions oldValue = (LookupTrusteeProxyFolderOptions)this.Value;

                // Value is assigned only when Equals reports a difference, so an edit that leaves
                // the options the same is not stored again.
                if (newValue.Equals(oldValue) == false)
                {
                    this.Value = newValue;
                }
			}
		}

		/// <summary>
		/// This function synchronizes the control with the value of the property.
		/// </summary>
		public override void RefreshValue()
		{
			base.RefreshValue();
			// Reloads after the base refresh so the controls show the property's current value.
			Load();
		}

		/// <summary>
		/// This function is called when user clicks a property in the Property Grid.
		/// </summary>
		public override void EditProperty()
		{
            this.uxCustomFolderChoice.Focus();
		}

		/// <summary>
		/// This function is called when user attempts to edit a property using the mouse or keyboard.
		/// </summary>
		public override void EditValue()
		{
            // Handles a keyboard walk through the child controls. From the folder map checkbox it
            // goes into the map editor if checked, otherwise to the custom folder checkbox. From
            // the editor it also goes to that checkbox once the editor reports nothing more to
            // edit. From the custom folder checkbox it goes into the text box if checked,
            // otherwise to the next property. From the text box it goes to the next property. From
            // anywhere else it starts at the folder map checkbox.
            if (this.uxFolderMapChoice.Focused == true)
            {
                if (this.uxFolderMapChoice.Checked == true)
                {
                    this.uxFolderMap.EditValue();
                }
                else
                {
                    this.uxCustomFolderChoice.Focus();
                }
            }
            else if (this.uxFolderMap.ContainsFocus == true)
            {
                // A false return means the map editor had no further step to take, so focus moves
                // on.
                if(this.uxFolderMap.EditValue() == false)
                {
                    this.uxCustomFolderChoice.Focus();
                }
            }
            else if (this.uxCustomFolderChoice.Focused == true)
            {
                if (this.uxCustomFolderChoice.Checked == true)
                {
                    this.uxCustomFolder.SelectAll();
                    this.uxCustomFolder.Focus();
                }
                else
                {
                    this.SelectNextProperty();
                }
            }
            else if (this.uxCustomFolder.ContainsFocus == true)
            {
                this.SelectNextProperty();
            }
            else
            {
                this.uxFolderMapChoice.Focus();
            }
		}

		protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);

			// Reloads the controls whenever the bound property value changes.
			Load();
		}

		protected override void OnContextChanged()
		{
			base.OnContextChanged();

			if (this.Context != null)
			{
                LookupTrusteeActivityProxyBase proxy = this.Context.Instance as LookupTrusteeActivityProxyBase;
                // Falls back to Both when the instance is not a LookupTrusteeActivityProxyBase.
                style = proxy != null ? proxy.TrusteeStyle : ProxyTrusteeStyle.Both;

                // Picks the instruction text for the trustee style; Both uses the Manager
                // resource. A new text can change the label's height, which resizes the control
                // through Instructions_HeightChanged.
                if(this.style == ProxyTrusteeStyle.User)
                {
                    this.uxInstructions.Text = Resources.LookupTrusteeEC_User_FolderInstructions;
                }
                else if (this.style == ProxyTrusteeStyle.Group)
                {
                     this.uxInstructions.Text = Resources.LookupTrusteeEC_Group_FolderInstructions;
                }
                else if (this.style == ProxyTrusteeStyle.Both)
                {
                    this.uxInstructions.Text = Resources.LookupTrusteeEC_Manager_FolderInstructions;
                }
			}

            // Runs even when Context is null, so tokens left from an earlier activity are still
            // cleared.
            this.RefreshContext();
		}

		/// <summary>
		/// This function synchronizes the control with the activity context.
		/// </summary>
		public override void RefreshContext()
		{
			base.RefreshContext();

            // Tokens are cleared first and added again only when the instance implements
            // IActivityProxyEx. Without this, tokens from a previous activity would remain.
            this.uxCustomFolder.ClearProxyTokens();
            if (this.Context != null && this.Context.Instance is IActivityProxyEx)
            {
                this.uxCustomFolder.SetProxyTokens2((IActivityProxyEx)Context.Instance, true);
                this.uxFolderMap.ContextActivity = (IActivityProxyEx)this.Context.Instance;
            }
            
            // Reparses the existing text against the token set that is now current.
            this.uxCustomFolder.TextBox.ReparseTokens();
		}

        /// <summary>
        /// Adds up the stacked controls from top to bottom (instructions, custom folder checkbox,
        /// text box, folder map checkbox, folder map editor), plus the gap between each pair, which
        /// is the upper control's bottom margin plus the lower control's top margin. For example, a
        /// 30 label, margins of 3, a 17 checkbox, a 20 text box and a 100 map give 30+23+26+23+106
        /// = 208. The outer top and bottom margins are not counted.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            int h = 0;
            // With no instruction text, the label and its gap are left out and the sum starts at
            // the checkbox height.
            if (string.IsNullOrEmpty(this.uxInstructions.Text) == false)
            {
                h += this.uxInstructions.GetHeight(proposedWidth + 3);
                h += this.uxInstructions.Margin.Bottom + this.uxCustomFolderChoice.Margin.Top + this.uxCustomFolderChoice.Height;
            }
            else
            {
                h += this.uxCustomFolderChoice.Height;
            }
            h += uxCustomFolderChoice.Margin.Bottom + uxCustomFolder.Margin.Top + uxCustomFolder.Height;

            h += uxCustomFolder.Margin.Bottom + uxFolderMapChoice.Margin.Top + uxFolderMapChoice.Height;
            h += uxFolderMapChoice.Margin.Bottom + uxFolderMap.Margin.Top + uxFolderMap.Height;

            return h;
        }
        #region Event Handlers

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            // The checkboxes are disabled, while the two editors get ReadOnly instead.
            this.uxCustomFolderChoice.Enabled = !this.ReadOnly;

            this.uxCustomFolder.ReadOnly = this.ReadOnly;
            this.uxFolderMapChoice.Enabled = !this.ReadOnly;
            this.uxFolderMap.ReadOnly = this.ReadOnly;
        }

		#endregion

        #region Event Handlers

        private void CustomFolder_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // Any text change in the custom folder is saved at once.
            this.Save();
        }
        private void HandleFolderMapChanged(object sender, EventArgs e)
        {
            this.Save();
        }

		#endregion


        private void CustomFolderChoice_CheckedChanged(object sender, EventArgs e)
        {
            // The enabled state follows the checkbox here rather than in Load. During Load, Save
            // returns early, but this enabling still runs, so the controls match the loaded flags.
            this.uxCustomFolder.Enabled = this.uxCustomFolderChoice.Checked;
            this.uxBrowse.Enabled = this.uxCustomFolderChoice.Checked;
            this.Save();
        }

        private void FolderMapChoice_CheckedChanged(object sender, EventArgs e)
        {
            // As for the custom folder, the map editor is enabled to match its checkbox before the
            // flag is saved.
            this.uxFolderMap.Enabled = this.uxFolderMapChoice.Checked;
            this.Save();
        }

        /// <summary>
        /// Finds a connection profile for the folder browser. First it takes the domain of the
        /// activity's attached trustee directory, if that directory is of type Repository. With no
        /// such directory it uses the activity's own profile when the activity is an
        /// IWorkflowProfile. Otherwise it searches the workflow's profiles for a matching
        /// repository name. If all of these fail, it asks the user in a dialog.
        /// </summary>
        private void uxBrowse_Click(object sender, EventArgs e)
        {
            // A null context gives a null activity, and the later steps then skip straight to the
            // dialog.
            IActivityProxyEx activity = this.Context == null ? null : (IActivityProxyEx)this.Context.Instance;
            
            ConnectionProfile connection = null;
            string directoryRepository = null;
            if (activity != null)
            {
                IAttachedPropertyContainer root = activity.RootActivity as IAttachedPropertyContainer;
                IAttachedPropertyActivity<WorkflowTrusteeDirectory> directoryActivity = activity as IAttachedPropertyActivity<WorkflowTrusteeDirectory>;
                if (directoryActivity != null && root != null)
                {
                    WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(root);
                    if (directories != null)
                    {
                        WorkflowTrusteeDirectory directory = directories.GetProperty(directoryActivity.AttachedPropertyId);
                        if (directory != null && string.Equals(directory.DirectoryType, TrusteeDirectoryType.Repository.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            directoryRepository = directory.Domain;
                        }
                    }
                }

                if (string.IsNullOrEmpty(directoryRepository) && activity is IWorkflowProfile)
                {
                    connection = ((IConnectionProfile)activity).ConnectionProfile;
                }

                // This runs only when the repository name came from the directory, because the
                // activity's own profile is taken only when no name was found.
                if (root != null && connection == null && string.IsNullOrEmpty(directoryRepository) == false)
                {
                    WorkflowConnectionProfileCollection profiles = AttachedPropertyUtils.GetProfiles(root, false);
                    if (profiles != null)
                    {
                        // The loop does not stop at a match, so when several profiles match, the
                        // last one wins.
                        foreach (WorkflowConnectionProfile profile in profiles)
                        {
                            ConnectionProfile candidate = profile.GetProfile(null, null);
                            // The repository name is compared ignoring case.
                            if (candidate != null && string.Equals(candidate.Repository, directoryRepository, StringComparison.OrdinalIgnoreCase))
                            {
                                connection = candidate;
                            }
                        }
                    }
                }
            }

            // If the user cancels the dialog, connection stays null and no browser is shown or
            // value saved.
            if (connection == null)
            {
                using (ChooseConnectionProfileDialog dlg = new ChooseConnectionProfileDialog(activity))
                {
                    if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        connection = dlg.SelectedConnectionProfile;
                    }
                }
            }

            if(connection != null)
            {
                string path = ActivityActions.ShowFolderBrowser(connection, this.uxCustomFolder.Value, this, activity, false);
                if (string.IsNullOrEmpty(path) == false)
                {
                    // Strips the repository prefix from the chosen path; for example, repository
                    // "Repo" with path "Repo\Folder\Sub" stores "\Folder\Sub".
                    if (path.StartsWith(connection.Repository))
                    {
                        path = path.Substring(connection.Repository.Length);
                    }
                    this.uxCustomFolder.Value = path;
                }
                // Save runs whenever a connection was found, even if browsing returned no path.
                this.Save();
            }
        }

        private void Instructions_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // Recomputes the control's own height for its current width after the label re-wraps.
            this.Height = this.GetHeight(this.Width);
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LookupTrusteeFolderControl));
            this.uxCustomFolder = new TokenTextboxWithMenu();
            this.uxCustomFolderChoice = new System.Windows.Forms.CheckBox();
            this.uxFolderMapChoice = new System.Windows.Forms.CheckBox();
            this.uxFolderMap = new FolderMapEditControl();
            this.uxInstructions = new Obnevio.UI.AutoSizingLabel();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxCustomFolder
            // 
            resources.ApplyResources(this.uxCustomFolder, "uxCustomFolder");
            this.uxCustomFolder.BackColor = System.Drawing.Color.Transparent;
            this.uxCustomFolder.CacheTokensForTextBox = false;
            this.uxCustomFolder.Name = "uxCustomFolder";
            this.uxCustomFolder.RightToLeftLayout = false;
            this.uxCustomFolder.ShowTokenDialogItem = true;
            this.uxCustomFolder.SupportsGoToDefinition = false;
            this.uxCustomFolder.SupportsTokenEditor = true;
            // 
            // uxCustomFolderChoice
            // 
            resources.ApplyResources(this.uxCustomFolderChoice, "uxCustomFolderChoice");
            this.uxCustomFolderChoice.AutoEllipsis = true;
            this.uxCustomFolderChoice.Name = "uxCustomFolderChoice";
            this.uxCustomFolderChoice.UseVisualStyleBackColor = true;
            this.uxCustomFolderChoice.CheckedChanged += new System.EventHandler(this.CustomFolderChoice_CheckedChanged);
            // 
            // uxFolderMapChoice
            // 
            resources.ApplyResources(this.uxFolderMapChoice, "uxFolderMapChoice");
            this.uxFolderMapChoice.AutoEllipsis = true;
            this.uxFolderMapChoice.Name = "uxFolderMapChoice";
            this.uxFolderMapChoice.UseVisualStyleBackColor = true;
            this.uxFolderMapChoice.CheckedChanged += new System.EventHandler(this.FolderMapChoice_CheckedChanged);
            // 
            // uxFolderMap
            // 
            resources.ApplyResources(this.uxFolderMap, "uxFolderMap");
            this.uxFolderMap.Name = "uxFolderMap";
            this.uxFolderMap.RightToLeftLayout = false;
            // 
            // uxInstructions
            // 
            resources.ApplyResources(this.uxInstructions, "uxInstructions");
            this.uxInstructions.Name = "uxInstructions";
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new System.EventHandler(this.uxBrowse_Click);
            // 
            // LookupTrusteeFolderControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.uxInstructions);
            this.Controls.Add(this.uxCustomFolderChoice);
            this.Controls.Add(this.uxFolderMapChoice);
            this.Controls.Add(this.uxCustomFolder);
            this.Controls.Add(this.uxFolderMap);
            this.Name = "LookupTrusteeFolderControl";
            this.ResumeLayout(false);
        }

        #endregion
	}

    /// <summary>
    /// Shows a property as text, either as its activity binding or as a fixed message; it parses
    /// nothing back.
    /// </summary>
    internal class TrusteeListingTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context. 
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type"/> that represents the type you want to convert from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Returns false for every source type, so no text can be converted back into a value.
            return false;
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context. 
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="T:System.Type"/> that represents the type you want to convert to. </param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only string is added to what the base converter accepts.
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> to use as the current culture.</param>
        /// <param name="value">The <see cref="T:System.Object"/> to convert.</param>
        /// <param name="destinationType">The <see cref="T:System.Type"/> to convert the value parameter to.</param>
        /// <returns>
        /// An <see cref="T:System.Object"/> that represents the converted value.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // The value and culture are not used; the text comes from the binding of the property
            // being shown. For example, a binding to property "Users" of activity "A" gives
            // "(A::Users)".
            IActivityProxyEx proxy = context.Instance as IActivityProxyEx;
            if (proxy != null && proxy.IsBound(context.PropertyDescriptor.Name))
            {
                ActivityBindingProxy binding = proxy.GetBinding(context.PropertyDescriptor.Name);
                if(binding != null)
                {
                    return string.Format("({0}::{1})", binding.BoundActivity, binding.BoundProperty);
                }
            }

            // Used when the property is unbound or has no binding object.
            return Resources.ForEachUserActivity_NoListingBound;
        }
    }
}
