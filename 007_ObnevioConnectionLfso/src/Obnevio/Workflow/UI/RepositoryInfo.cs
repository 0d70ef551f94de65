/*
 * A user control that gathers the server, repository, user name and password for a connection
 * profile, checks them against the server on request, and reports through two events whether the
 * entries have been validated and whether the required fields are filled. The server list comes
 * from a cache when the control is built. The repository list is reloaded when the server box
 * loses focus or a profile with a server is loaded. LoadFromProfile fills the fields and
 * SetConnectionProfile writes them back. Any edit or selection change made outside loading clears
 * the validated state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    public partial class RepositoryInfo : RtlUserControl
    {
        /// <summary>
        /// Backing field for HasBeenValidated. Change it through the property so that
        /// HasBeenValidatedChanged is raised.
        /// </summary>
        bool hasBeenValidated = false;
        /// <summary>
        /// When true, HandleTextChanged no longer requires a user name for HasNecessaryInfo.
        /// </summary>
        bool allowWindowsAuthentication = false;
        List<string> serverList = new List<string>();
        List<string> repositoryList = new List<string>();
        /// <summary>
        /// The server whose repositories were loaded last. RefreshRepositories does nothing while
        /// the server text still equals it.
        /// </summary>
        string lastSelectedServer;
        /// <summary>
        /// While false, the password saved from the loaded profile (userPassword) is used and the
        /// password box text is ignored. The first key pressed in the box, other than Ctrl, Shift
        /// or Tab, sets it to true.
        /// </summary>
        bool hasPasswordBeenModified = false;
        Obnevio.SecureString userPassword = null;

        /// <summary>
        /// True while LoadFromProfile fills the controls, so the change handlers leave
        /// HasBeenValidated as it is.
        /// </summary>
        bool loading = false;

        public RepositoryInfo()
        {
            InitializeComponent();

            // The repositories are reloaded when the user leaves the server box, not on every
            // keystroke.
            this.cbServer.LostFocus += new EventHandler(RefreshRepositories);
            this.tbPassword.KeyDown += new KeyEventHandler(ClearPassword);
            // With false, the combo is filled only if it is still empty.
            RefreshServers(false);
        }

        public bool Loading
        {
            get
            {
                return this.loading;
            }
            set
            {
                this.loading = value;
            }
        }

        public bool AllowWindowsAuthentication
        {
            get
            {
                return this.allowWindowsAuthentication;
            }
            set
            {
                this.allowWindowsAuthentication = value;
            }
        }

        /// <summary>
        /// Copies the control values into profile and always returns true; a null profile throws.
        /// The password is the typed text if the user edited it, and otherwise the saved secure
        /// password.
        /// </summary>
        public bool SetConnectionProfile(ConnectionProfile profile)
        {
            if (profile == null)
            {
                throw WER.NewArgumentNullException("profile");
            }
            profile.Server = RepositoryInfo.GetComboText(this.cbServer);
            profile.Repository = RepositoryInfo.GetComboText(this.cbRepository);
            profile.User = this.tbUser.Text;
            if (hasPasswordBeenModified)
            {
                profile.Password = this.tbPassword.Text;
            }
            else
            {
                profile.AssignPassword(userPassword);
            }
            return true;
        }

        /// <summary>
        /// With bNew set, the password box is emptied and the validated state is cleared after
        /// loading.
        /// </summary>
        public void LoadFromProfile(ConnectionProfile profile, bool bNew)
        {
            if (profile == null)
            {
                throw WER.NewArgumentNullException("profile");
            }
            try
            {
                this.loading = true;
                this.cbServer.Text = profile.Server;
                this.cbRepository.Text = profile.Repository;
                this.tbUser.Text = profile.User;
                this.tbPassword.Text = profile.Password;
                this.hasPasswordBeenModified = false;
                // A clone of the profile's password is kept. SetConnectionProfile and ValidateInfo
                // use it until the user types in the password box.
                this.userPassword = profile.ToConnectionInfo().password.Clone();

                if (!string.IsNullOrEmpty(profile.Server))
                {
                    // This runs while loading is still true, so the combo changes it causes do not
                    // clear validation.
                    RefreshRepositories(this, EventArgs.Empty);
                }

                if (bNew)
                {
                    // Only the visible box is emptied. hasPasswordBeenModified stays false, so the
                    // saved userPassword is still what gets sent.
                    this.tbPassword.Text = string.Empty;
                }
            }
            finally
            {
                this.loading = false;
            }

            if (bNew)
            {
                // Reached only for new profiles. It raises HasBeenValidatedChanged if the state
                // was true.
                this.HasBeenValidated = false;
            }
        }

        /// <summary>
        /// With force, the list is cleared and refilled from the cache. Without it, the list is
        /// filled only when empty. A wait cursor is shown during the fill.
        /// </summary>
        private void RefreshServers(bool force)
        {
            if (force)
            {
                this.cbServer.Items.Clear();
            }

            if (cbServer.Items.Count == 0)
            {
                Cursor cursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                this.cbServer.Items.AddRange(ObnevioObjectsCollection.CachedServers.ToArray());
                this.cbServer.AutoCompleteSource = AutoCompleteSource.ListItems;
                this.cbServer.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                Cursor.Current = cursor;
            }
        }

        /// <summary>
        /// Example: repositories for server "A" are loaded and the user tabs through the server box
        /// without changing it, so nothing is reloaded. If the text becomes "B", the repository
        /// list is cleared and refilled for "B". Errors are shown to the user, not thrown.
        /// </summary>
        private void RefreshRepositories(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(this.cbServer.Text))
                {
                    return;
                }
                
                if (this.cbServer.Text == lastSelectedServer)
                {
                    return;
                }

                lastSelectedServer = this.cbServer.Text;
                this.cbRepository.Items.Clear();
                this.cbRepository.Items.AddRange(
                    ObnevioObjectsCollection.GetServerRepositories(lastSelectedServer).ToArray());
                this.cbRepository.AutoCompleteSource = AutoCompleteSource.ListItems;
                this.cbRepository.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            }
            catch (Exception ex)
            {
                Exception newEx = WER.NewException(WFErr.LFServerConnectionError, ex.Message);
                BaseProject.ShowErrorMessage(newEx);
            }
        }

        /// <summary>
        /// Tab and the modifier keys are ignored, so moving into the box keeps the loaded password.
        /// Any other key empties the box once. KeyDown comes before the character is entered, so
        /// the typed character lands in the empty box.
        /// </summary>
        private void ClearPassword(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.Tab)
            {
                return;
            }
            if (hasPasswordBeenModified == false && !hasPasswordBeenModified)
            {
                hasPasswordBeenModified = true;
                this.tbPassword.Text = string.Empty;
            }
        }

        private void btnValidate_Click(object sender, EventArgs e)
        {
            ValidateInfo();
        }

        /// <summary>
        /// Builds a temporary profile from the controls, with Windows authentication turned off,
        /// and sets HasBeenValidated from LFConnection.Validate, which reports progress through
        /// Progress. Every failure shows a message box, reports the error and leaves the state
        /// false. The progress bar is hidden and the cursor restored in all cases.
        /// </summary>
        public void ValidateInfo()
        {
            this.uxValidateLabel.Visible = false;
            this.pbValidate.Visible = true;
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ConnectionProfile profile = new ConnectionProfile();
                profile.User = this.tbUser.Text;
                if (hasPasswordBeenModified)
                {
                    profile.Password = this.tbPassword.Text;
                }
                else
                {
                    profile.AssignPassword(userPassword);
                }
                // Reads the combo text directly, unlike SetConnectionProfile, which goes through
                // GetComboText.
                profile.Repository = this.cbRepository.Text;
                profile.Server = this.cbServer.Text;
                ConnectionInfo connInfo = profile.ToConnectionInfo("Obnevio Workflow", true);
                connInfo.WindowsAuthentication = false;

                this.HasBeenValidated = LFConnection.Validate(connInfo, this.Progress);
            }
            catch (LFSOException ex)
            {
                Exception newEx = WER.NewException(WFErr.ConnectionValidationError, ex, ex.Message);
                RtlMessageBox.ShowError(this, newEx.Message, "Obnevio Workflow");
                BaseProject.ShowErrorMessage(newEx, true);
                this.HasBeenValidated = false;
            }
            catch (Win32Exception ex)
            {
                // This one error code gets the Windows-specific validation error; every other
                // Win32 error gets the general one.
                if (ex.ErrorCode == -2147467259)
                {
                    Exception newEx = WER.NewException(WFErr.ConnectionValidationError_Windows, ex);
                    RtlMessageBox.ShowError(this, newEx.Message, "Obnevio Workflow");
                    BaseProject.ShowErrorMessage(newEx, true);
                }
                else
                {
                    Exception newEx = WER.NewException(WFErr.ConnectionValidationError, ex, ex.Message);
                    RtlMessageBox.ShowError(this, newEx.Message, "Obnevio Workflow");
                    BaseProject.ShowErrorMessage(newEx, true);
                }
                this.HasBeenValidated = false;
            }
            catch (Exception ex)
            {
                this.HasBeenValidated = false;
                Exception newEx = WER.NewException(WFErr.ConnectionValidationError, ex, ex.Message);
                RtlMessageBox.ShowError(this, newEx.Message, "Obnevio Workflow");
                BaseProject.ShowErrorMessage(newEx, true);
            }
            finally
            {
                this.pbValidate.Visible = false;
                Cursor.Current = cursor;
            }
        }

        /// <summary>
        /// The progress bar throws if the value is outside its Minimum to Maximum range.
        /// </summary>
        private void Progress(int progress)
        {
            this.pbValidate.Value = progress;
        }

        /// <summary>
        /// The setter raises HasBeenValidatedChanged only when the value actually changes.
        /// </summary>
        public bool HasBeenValidated
        {
            get
            {
                return this.hasBeenValidated;
            }
            set
            {
                if (this.hasBeenValidated != value)
                {
                    this.hasBeenValidated = value;
                    OnHasBeenValidatedChanged();
                }
            }
        }
        public event EventHandler HasBeenValidatedChanged;
        protected void OnHasBeenValidatedChanged()
        {
            if (HasBeenValidatedChanged != null)
            {
                HasBeenValidatedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Example: with allowWindowsAuthentication false, server "S", repository "R" and an empty
        /// user name, the result is false; typing a user name makes it true and raises
        /// HasNecessaryInfoChanged.
        /// </summary>
        private void HandleTextChanged(object sender, EventArgs e)
        {
            if (!this.loading)
            {
                this.HasBeenValidated = false;
            }
            if (!this.allowWindowsAuthentication)
            {
                HasNecessaryInfo = !string.IsNullOrEmpty(this.cbServer.Text) && !string.IsNullOrEmpty(this.cbRepository.Text) && !string.IsNullOrEmpty(this.tbUser.Text);
            }
            else
            {
                HasNecessaryInfo = !string.IsNullOrEmpty(this.cbServer.Text) && !string.IsNullOrEmpty(this.cbRepository.Text);
            }
        }

        private void HandleSelectionChanged(object sender, EventArgs e)
        {
            if (!this.loading)
            {
                this.HasBeenValidated = false;
            }
        }

        /// <summary>
        /// Enter starts validation only when the entries are not yet validated, the option is on
        /// and all required fields are filled. Returning true consumes the key. Otherwise the key
        /// gets the default dialog handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (HasBeenValidated == false && ValidateOnPressingEnter && HasNecessaryInfo)
                {
                    ValidateInfo();
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        private bool validateOnPressingEnter = true;
        public bool ValidateOnPressingEnter
        {
            get
            {
                return this.validateOnPressingEnter;
            }
            set
            {
                this.validateOnPressingEnter = value;
            }
        }

        /// <summary>
        /// Backing field for HasNecessaryInfo. Only HandleTextChanged updates it, so it is current
        /// only after a text change.
        /// </summary>
        private bool hasNecssaryInfo = false;
        public event EventHandler HasNecessaryInfoChanged;
        public bool HasNecessaryInfo
        {
            get
            {
                return this.hasNecssaryInfo;
            }
            set
            {
                if (this.hasNecssaryInfo != value)
                {
                    this.hasNecssaryInfo = value;
                    if (this.HasNecessaryInfoChanged != null)
                    {
                        this.HasNecessaryInfoChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the combo text. If that throws, it tries once more, and if the second read also
        /// throws it returns an empty string.
        /// </summary>
        private static string GetComboText(ComboBox comboBox)
        {
            try
            {
                return comboBox.Text;
            }
            catch
            {
                try
                {
                    return comboBox.Text;
                }
                catch
                {
                }
            }

            return string.Empty;
        }
    }
}
