/*
 * Edits the server, repository, user and password of a connection and copies them to or from a
 * ConnectionProfile. At construction the server list is filled from a cache. When the server box
 * loses focus, the repository list is reloaded for that server. Until the user presses a key other
 * than Ctrl, Shift or Tab in the password box, the SecureString kept from LoadFromProfile is used
 * as the password; after that the box text is used. Validation builds a profile from the fields
 * and stores any failure text in errorDetails. Setting the result label's text then drives its
 * colour and the visibility of the details link and image, so errorDetails must be set before that
 * text changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Control for editing the server, repository and credentials of a repository connection.
    /// </summary>
    public partial class RepositoryInfoControl : Obnevio.UI.RtlUserControl
    {
        /// <summary>
        /// Failure text from the last validation; cleared on success. When it is non-empty, the
        /// result is drawn in red, the details link and image appear, and focus goes to the link.
        /// </summary>
        private string errorDetails;
        private bool readOnly;
        private bool allowWindowsAuthentication;
        /// <summary>
        /// Only used after a validation with no error details, to move the selection to the next
        /// property.
        /// </summary>
        private IPropertySelector container;
        private List<string> serverList;
        private List<string> repositoryList;
        /// <summary>
        /// Server whose repositories were last requested; RefreshRepositories does nothing while
        /// the server text still equals it.
        /// </summary>
        private string lastSelectedServer;
        /// <summary>
        /// False while the password kept from the profile is in force; true once the box text
        /// should be used instead.
        /// </summary>
        private bool hasPasswordBeenModified;
        /// <summary>
        /// Copy of the loaded profile's password, used whenever hasPasswordBeenModified is false.
        /// </summary>
        private SecureString userPassword;
        private Color errorTextColor;

        /// <summary>
        /// Fires when the value of the control has changed
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Accepts any event handler type")]
        public event EventHandler ValueChanged;

        /// <summary>
        /// Constructs a new RepositoryInfoControl
        /// </summary>
        public RepositoryInfoControl()
        {
            this.errorTextColor = Color.Red;

            serverList = new List<string>();
            repositoryList = new List<string>();
            // The designer must create the child controls before the limits and handlers below can
            // be applied to them.
            this.InitializeComponent();
            uxServer.MaxLength = 5000;
            uxRepository.MaxLength = 5000;
            uxUser.MaxLength = 5000;
            uxPassword.MaxLength = 5000;
            // Respond to changed values
            uxServer.LostFocus += new EventHandler(RefreshRepositories);
            // Two LostFocus handlers on the server box run in the order they were added: the
            // repository list is reloaded first, then ValueChanged listeners are told.
            uxServer.LostFocus += new EventHandler(cbServer_LostFocus);
            // Resetting the selection length on show and resize keeps the combo box text from
            // being left highlighted.
            uxServer.VisibleChanged += new EventHandler(cbServer_VisibleChanged);
            uxServer.Resize += new EventHandler(cbServer_Resize);
            uxRepository.LostFocus += new EventHandler(cbRepository_LostFocus);
            uxRepository.VisibleChanged += new EventHandler(cbRepository_VisibleChanged);
            uxRepository.Resize += new EventHandler(cbRepository_Resize);
            uxUser.LostFocus += new EventHandler(tbUser_LostFocus);
            uxPassword.LostFocus += new EventHandler(tbPassword_LostFocus);
            // Each key press in the password box goes through ClearPassword, which decides when
            // the kept password is dropped.
            uxPassword.KeyDown += new KeyEventHandler(ClearPassword);
            // Not forced, so the cached server list is loaded only if the box is empty, and the
            // first server is selected.
            RefreshServers(false);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can edit the settings in the control.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // The four input fields are enabled or disabled together; the validate button is
                // not changed.
                if (readOnly != value)
                {
                    readOnly = value;
                    uxServer.Enabled = !readOnly;
                    uxRepository.Enabled = !readOnly;
                    uxUser.Enabled = !readOnly;
                    uxPassword.Enabled = !readOnly;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the control should allow anonymous (Windows) authentication.
        /// </summary>
        public bool AllowWindowsAuthentication
        {
            get
            {
                return allowWindowsAuthentication;
            }
            set
            {
                // Read by Validate, where a blank user name is accepted only when this is true.
                allowWindowsAuthentication = value;
            }
        }

        /// <summary>
        /// Gets or sets the "parent" control that knows how to move the selection
        /// from one control to the next.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Internal only")]
        public IPropertySelector Container
        {
            get
            {
                return container;
            }
            set
            {
                container = value;
            }
        }

        /// <summary>
        /// Assigns the control's information into a ConnectionProfile
        /// </summary>
        /// <param name="profile">ConnectionProfile to configure</param>
        /// <returns>Success</returns>
        public bool SetConnectionProfile(ConnectionProfile profile)
        {
            if (profile == null)
            {
                throw WER.NewArgumentNullException("profile");
            }

            // Repository is set inside its own try: if the setter throws
            // ArgumentOutOfRangeException, the profile keeps its earlier repository and the other
            // fields are still copied.
            profile.Server = uxServer.Text;
            try
            {
                profile.Repository = uxRepository.Text;
            }
            catch (ArgumentOutOfRangeException)
            { }
            profile.User = uxUser.Text;
            // The typed text is written only after a key has been pressed in the password box;
            // otherwise the kept SecureString is assigned.
            if (hasPasswordBeenModified)
            {
                profile.Password = uxPassword.Text;
            }
            else
            {
                profile.AssignPassword(userPassword);
            }

            // Any non-null profile gives true.
            return true;
        }

        /// <summary>
        /// Verifies the repository settings entered by the user
        /// </summary>
        /// <returns>Whether the validator succeeded</returns>
        public bool ValidateUser()
        {
            // Performs no checks and always succeeds; real checking happens in Validate through
            // the validate button.
            return true;
        }

        /// <summary>
        /// Loads the control's information from a ConnectionProfile
        /// </summary>
        /// <param name="profile">ConnectionProfile to load</param>
        /// <param name="bNew">Indicates whether the connection is new</param>
        public void LoadFromProfile(ConnectionProfile profile, bool bNew)
        {
            if (profile == null)
            {
                // For a null profile the fields are blanked, and the blank password box is used as
                // the password rather than one kept from an earlier load.
                uxServer.Text = string.Empty;
                uxRepository.Text = string.Empty;
                uxUser.Text = string.Empty;
                uxPassword.Text = string.Empty;
                hasPasswordBeenModified = true;
                return;
            }

            uxServer.Text = profile.Server;
            // The profile's repository is added as an item so it can be shown and selected before
            // the server's list is fetched.
            uxRepository.Items.Add(profile.Repository);
            uxRepository.Text = profile.Repository;
            uxUser.Text = profile.User;
            // The password box is filled only when a user name is set; with no user it is left
            // empty.
            uxPassword.Text = string.IsNullOrEmpty(profile.User) ? string.Empty : profile.Password;
            hasPasswordBeenModified = false;
            // A clone of the profile's SecureString is kept so an unchanged password can be passed
            // back without being read from the text box.
            userPassword = profile.ToConnectionInfo().password.Clone();

            // For a new connection the box is blanked, yet hasPasswordBeenModified stays false, so
            // saving without typing still uses the kept password.
            if (bNew)
            {
                uxPassword.Text = string.Empty;
            }
        }

        /// <summary>
        ///  Reset the validation results
        /// </summary>
        public void ResetValidation()
        {
            uxValidationResult.Text = string.Empty;
        }

        /// <summary>
        /// Selects the default field
        /// </summary>
        public void SelectFirst()
        {
            this.uxServer.SelectAll();
            this.uxServer.Select();
        }

        /// <summary>
        /// Preform an edit operation (used by the carousel control when
        /// the user types a printable character).
        /// </summary>
        public void EditValue()
        {
            // Select the appropriate field, and open its dropdown if necessary
            if (uxServer.Focused)
            {
                // Opening a dropdown also adds a handler that removes itself when the list closes;
                // the server one then moves focus to the repository box.
                uxServer.DroppedDown = true;
                uxServer.DropDownClosed += new EventHandler(cbServer_DropDownClosed);
            }
            else if (uxRepository.Focused)
            {
                uxRepository.DroppedDown = true;
                uxRepository.DropDownClosed += new EventHandler(cbRepository_DropDownClosed);
            }
            else if (uxUser.Focused)
            {
                // From the user field the next edit step is the password, so its text is selected
                // for overwriting.
                uxPassword.SelectAll();
                uxPassword.Select();
            }
            else if (uxPassword.Focused)
            {
                uxValidateButton.Select();
            }
            else if (uxValidateButton.Focused)
            {
                this.btnValidate_Click(uxValidateButton, EventArgs.Empty);
            }
            else if (uxValidationDetails.Focused)
            {
                // Acts as a click on the first link of the details label, then returns focus to
                // the server box.
                ValidationDetails_LinkClicked(this.uxValidationDetails, new LinkLabelLinkClickedEventArgs(this.uxValidationDetails.Links[0], MouseButtons.Left));
                uxServer.SelectAll();
                uxServer.Select();
            }
        }

        private void cbServer_DropDownClosed(object sender, EventArgs e)
        {
            // The handler unsubscribes itself, so each EditValue call reacts to only one close.
            uxServer.DropDownClosed -= cbServer_DropDownClosed;
            uxRepository.SelectAll();
            uxRepository.Select();
        }

        private void cbRepository_DropDownClosed(object sender, EventArgs e)
        {
            uxRepository.DropDownClosed -= cbRepository_DropDownClosed;
        }

        private void cbServer_VisibleChanged(object sender, EventArgs e)
        {
            uxServer.SelectionLength = 0;
        }

        private void cbRepository_VisibleChanged(object sender, EventArgs e)
        {
            uxRepository.SelectionLength = 0;
        }

        private void cbServer_Resize(object sender, EventArgs e)
        {
            uxServer.SelectionLength = 0;
        }

        private void cbRepository_Resize(object sender, EventArgs e)
        {
            uxRepository.SelectionLength = 0;
        }

        private void RefreshServers(bool force)
        {
            // Forcing clears the items so the cache is read again; otherwise an already filled
            // list is kept.
            if (force)
            {
                uxServer.Items.Clear();
            }

            if (uxServer.Items.Count == 0)
            {
                // Populate the server combobox
                Cursor c = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                uxServer.Items.AddRange(ObnevioObjectsCollection.CachedServers.ToArray());
                uxServer.AutoCompleteSource = AutoCompleteSource.ListItems;
                uxServer.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                // The cursor saved before the wait cursor is put back once the items are added.
                Cursor.Current = c;
            }

            if (uxServer.Items.Count > 0)
                uxServer.SelectedIndex = 0;
            // The height fits every item but is capped by the space below the box, e.g. ItemHeight
            // 15 with 3 items gives 49, or 30 if only 30 pixels remain.
            uxServer.DropDownHeight = Math.Min(uxServer.ItemHeight * uxServer.Items.Count + 4, this.Height - uxServer.Bottom);
        }

        /// <summary>
        /// Refreshes the repositories list
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void RefreshRepositories(object sender, EventArgs e)
        {
            // first try to select the repository user has chosen for us
            string selectedRepository = uxRepository.Text;

            // The typed repository was captured before this point so it can be reselected after
            // the list is replaced.
            try
            {
                // Don't update if there's no server, or if the repository list is still fresh.
                if (string.IsNullOrEmpty(uxServer.Text))
                    return;
                // This early return leaves the method entirely, so selection and dropdown height
                // are also left unchanged.
                if (uxServer.Text == this.lastSelectedServer)
                    return;

                // The server is recorded before the fetch, so if the fetch fails it is not retried
                // until the server text changes.
                lastSelectedServer = uxServer.Text;

                uxRepository.Items.Clear();
                uxRepository.Items.AddRange(ObnevioObjectsCollection.GetServerRepositories(lastSelectedServer).ToArray());
                uxRepository.AutoCompleteSource = AutoCompleteSource.ListItems;
                uxRepository.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            }
            catch (Exception exception)
            {
                // Fetch failures are shown as a server connection error that names the server; the
                // method then goes on with whatever items remain.
                Exception newException = WER.NewException(WFErr.LFServerConnectionError, exception.Message);
                newException.Data["Server"] = uxServer.Text;
                Obnevio.Project.BaseProject.ShowErrorMessage(newException);
            }

            // The previously typed repository is kept when the new list contains it; otherwise the
            // first entry is chosen if there is one.
            if (uxRepository.Items.Contains(selectedRepository))
            {
                uxRepository.SelectedItem = selectedRepository; // Try to be smart and keep the current value if it exists in the list of databases
            }
            else if (uxRepository.Items.Count > 0)
            {
                uxRepository.SelectedIndex = 0;
            }
            // Math.Max keeps room for one row when the list is empty, e.g. ItemHeight 15 gives 19
            // instead of 4.
            uxRepository.DropDownHeight = Math.Min(uxRepository.ItemHeight * Math.Max(uxRepository.Items.Count, 1) + 4, this.Height - uxRepository.Bottom);
        }

        private void ClearPassword(object sender, KeyEventArgs e)
        {
            // Ctrl, Shift and Tab do not count as editing, so moving into the box or starting a
            // shortcut keeps the kept password.
            if (e.KeyCode == Keys.ControlKey
                || e.KeyCode == Keys.ShiftKey
                || e.KeyCode == Keys.Tab)
            {
                return;
            }
            // The first real key wipes the box once and switches to the typed password for
            // SetConnectionProfile and Validate.
            if (!hasPasswordBeenModified)
            {
                hasPasswordBeenModified = true;
                uxPassword.Text = string.Empty;
            }
        }

        private bool Validate()
        {
            try
            {
                // A new profile is built from the current fields, so a profile passed to
                // SetConnectionProfile is not changed here.
                ConnectionProfile profile = new ConnectionProfile();
                profile.User = uxUser.Text;
                if (hasPasswordBeenModified)
                {
                    profile.Password = uxPassword.Text;
                }
                else
                {
                    profile.AssignPassword(userPassword);
                }

                profile.Repository = uxRepository.Text;
                profile.Server = uxServer.Text;
                // This throw is caught by the general catch below, so the blank-user message ends
                // up in errorDetails as the full exception text.
                if (string.IsNullOrEmpty(profile.User) && !this.allowWindowsAuthentication)
                {
                    throw WER.NewInvalidOperationException(WFErr.BlankUserName);
                }
                ConnectionInfo info = profile.ToConnectionInfo();
                // Progress receives the validation's progress values for the progress bar.
                if (Obnevio.Connection.Lfso.LFConnection.Validate(info, Progress))
                {
                    // Clearing errorDetails on success makes the result label use the normal text
                    // colour and hides the details link.
                    this.errorDetails = string.Empty;
                    return true;
                }
            }
            catch (LFSOException exception)
            {
                // Connection errors keep only the message text for the details box.
                Exception newException = WER.NewException(WFErr.ConnectionValidationError, exception, exception.Message);
                this.errorDetails = newException.Message;
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                // E_FAIL gets a separate Windows-authentication message; other Win32 errors store
                // the full exception text.
                if (-2147467259 == exception.ErrorCode) //E_FAIL
                {
                    this.errorDetails = WER.NewException(WFErr.ConnectionValidationError_Windows, exception).Message;

                }
                else
                {
                    Exception newException =
                        WER.NewException(WFErr.ConnectionValidationError, exception, exception.Message);
                    this.errorDetails = newException.ToString();
                }
            }
            catch (Exception exception)
            {
                Exception newException = WER.NewException(WFErr.ConnectionValidationError, exception, exception.Message);
                this.errorDetails = newException.ToString();
            }
            // Reached after any caught exception or when the connection check returns false.
            return false;
        }

        private void btnValidate_Click(object sender, EventArgs e)
        {
            // Validate runs before the label text is set because ValidationResults_TextChanged
            // reads errorDetails.
            bool result = Validate();

            uxValidationResult.Text = result ? Obnevio.Connection.Properties.Resources.ValidationSuccess : Obnevio.Connection.Properties.Resources.ValidationFail;
            // With error details, focus goes to the details link and the selection is not
            // advanced.
            if (!string.IsNullOrEmpty(this.errorDetails))
            {
                this.uxValidationDetails.Select();
                return;
            }
            if (this.Container != null)
            {
                this.Container.SelectNextProperty();
            }
        }
        private void Progress(int progress)
        {
            // Called back during LFConnection.Validate with each progress value.
            uxValidateProgressBar.Value = progress;
        }

        private void cbServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A changed selection clears the result and raises ValueChanged, while typing in
            // TextUpdate below only clears the result.
            uxValidationResult.Text = string.Empty;
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void cbRepository_SelectedIndexChanged(object sender, EventArgs e)
        {
            uxValidationResult.Text = string.Empty;
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void cbServer_TextUpdate(object sender, EventArgs e)
        {
            uxValidationResult.Text = string.Empty;
        }

        private void cbRepository_TextUpdate(object sender, EventArgs e)
        {
            uxValidationResult.Text = string.Empty;
        }

        private void tbUser_TextChanged(object sender, EventArgs e)
        {
            uxValidationResult.Text = string.Empty;
        }

        private void tbPassword_TextChanged(object sender, EventArgs e)
        {
            uxValidationResult.Text = string.Empty;
        }

        private void cbServer_LostFocus(object sender, EventArgs e)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void cbRepository_LostFocus(object sender, EventArgs e)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void tbUser_LostFocus(object sender, EventArgs e)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void tbPassword_LostFocus(object sender, EventArgs e)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void ValidationResults_TextChanged(object sender, EventArgs e)
        {
            var hasError = !string.IsNullOrEmpty(this.errorDetails);
            // The result label is shown only while it has text, so clearing it after an edit also
            // hides the details link and image.
            this.uxValidationResult.Visible = !string.IsNullOrEmpty(this.uxValidationResult.Text);
            this.uxValidationResult.ForeColor = hasError ? this.errorTextColor : SystemColors.ControlText;
            this.uxValidationDetails.Visible = this.uxValidationResult.Visible ? hasError : false;
            this.uxValidationDetailsImage.Visible = this.uxValidationResult.Visible ? hasError : false;
        }

        private void ValidationDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.ShowValidationDetails();
        }

        private void ValidationDetailsImage_Click(object sender, EventArgs e)
        {
            this.ShowValidationDetails();
        }

        private void ShowValidationDetails()
        {
            // Shows the text stored by the last validation in an information box owned by this
            // control.
            Obnevio.UI.RtlMessageBox.Show(this, this.errorDetails, "Obnevio Workflow", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Processes a dialog key
        /// </summary>
        /// <param name="keyData">The key down</param>
        /// <returns>Success</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Ctrl+A is handled here for the focused field and consumed; in other controls it
            // falls through to the base class.
            if (keyData == (Keys.A | Keys.Control)) // Select All
            {
                if (uxServer.Focused)
                {
                    uxServer.SelectAll();
                    return true;
                }
                else if (uxRepository.Focused)
                {
                    uxRepository.SelectAll();
                    return true;
                }
                else if (uxUser.Focused)
                {
                    uxUser.SelectAll();
                    return true;
                }
                else if (uxPassword.Focused)
                {
                    uxPassword.SelectAll();
                    return true;
                }
            }
            else if (keyData == Keys.Delete)
            {
                // Delete is applied by hand to the two combo boxes: it removes the selection, or
                // else the character after the caret, and puts the caret back at the same place.
                if (uxServer.Focused)
                {
                    if (uxServer.SelectionLength > 0)
                    {
                        int selectionMarker = uxServer.SelectionStart;
                        uxServer.Text = uxServer.Text.Remove(uxServer.SelectionStart, uxServer.SelectionLength);
                        uxServer.SelectionStart = selectionMarker;
                    }
                    else if (uxServer.SelectionStart < uxServer.Text.Length)
                    {
                        int selectionMarker = uxServer.SelectionStart;
                        // For example "server" with the caret at 2 and no selection becomes
                        // "sever" with the caret still at 2; at the end of the text nothing is
                        // removed but the key is still consumed.
                        uxServer.Text = uxServer.Text.Remove(uxServer.SelectionStart, 1);
                        uxServer.SelectionStart = selectionMarker;
                    }
                    return true;
                }
                else if (uxRepository.Focused)
                {
                    if (uxRepository.SelectionLength > 0)
                    {
                        int selectionMarker = uxRepository.SelectionStart;
                        uxRepository.Text = uxRepository.Text.Remove(uxRepository.SelectionStart, uxRepository.SelectionLength);
                        uxRepository.SelectionStart = selectionMarker;
                    }
                    else if (uxRepository.SelectionStart < uxRepository.Text.Length)
                    {
                        int selectionMarker = uxRepository.SelectionStart;
                        uxRepository.Text = uxRepository.Text.Remove(uxRepository.SelectionStart, 1);
                        uxRepository.SelectionStart = selectionMarker;
                    }
                    return true;
                }
            }
            // Any other key, or Delete in the user or password box, gets the default handling.
            return base.ProcessDialogKey(keyData);
        }
    }
}
