using Obnevio.Project;

namespace Obnevio.Workflow.Activities.Email
{
    partial class EmailAddressBrowser
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label uxSearchLabel;
        private Obnevio.UI.LfTextBox uxSearchValue;
        private System.Windows.Forms.ColumnHeader DisplayNameColumn;
        private System.Windows.Forms.ColumnHeader EmailAddressColumn;
        private System.Windows.Forms.Button uxInsertIntoToAddresses;
        private System.Windows.Forms.Button uxInsertIntoCCAddresses;
        private Obnevio.Workflow.Activities.Email.UI.EmailAddressBox uxCCAddresses;
        private System.Windows.Forms.Button uxOk;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.Workflow.Activities.Email.UI.EmailAddressBox uxBCCAddresses;
        private System.Windows.Forms.Button uxInsertIntoBCCAddresses;
        private Obnevio.UI.LfWhiteComboBox uxAddressBook;
        private Obnevio.Workflow.Activities.Email.UI.EmailAddressBox uxToAddresses;
        private System.Windows.Forms.ColumnHeader AccountColumn;
        private System.Windows.Forms.Button uxSearch;
        private System.Windows.Forms.Label uxAddressBookLabel;
        private Obnevio.UI.LfListView uxTrustees;

        protected override void Dispose(bool disposing)
        {
            LfHelpProvider.UnregisterControl(this);
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailAddressBrowser));
            this.uxAddressBookLabel = new System.Windows.Forms.Label();
            this.uxSearchLabel = new System.Windows.Forms.Label();
            this.uxSearchValue = new Obnevio.UI.LfTextBox();
            this.uxTrustees = new Obnevio.UI.LfListView();
            this.DisplayNameColumn = new System.Windows.Forms.ColumnHeader();
            this.EmailAddressColumn = new System.Windows.Forms.ColumnHeader();
            this.AccountColumn = new System.Windows.Forms.ColumnHeader();
            this.uxInsertIntoToAddresses = new System.Windows.Forms.Button();
            this.uxInsertIntoCCAddresses = new System.Windows.Forms.Button();
            this.uxOk = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxInsertIntoBCCAddresses = new System.Windows.Forms.Button();
            this.uxAddressBook = new Obnevio.UI.LfWhiteComboBox();
            this.uxBCCAddresses = new Obnevio.Workflow.Activities.Email.UI.EmailAddressBox();
            this.uxCCAddresses = new Obnevio.Workflow.Activities.Email.UI.EmailAddressBox();
            this.uxToAddresses = new Obnevio.Workflow.Activities.Email.UI.EmailAddressBox();
            this.uxSearch = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxAddressBookLabel
            // 
            resources.ApplyResources(this.uxAddressBookLabel, "uxAddressBookLabel");
            this.uxAddressBookLabel.Name = "uxAddressBookLabel";
            // 
            // uxSearchLabel
            // 
            resources.ApplyResources(this.uxSearchLabel, "uxSearchLabel");
            this.uxSearchLabel.Name = "uxSearchLabel";
            // 
            // uxSearchValue
            // 
            resources.ApplyResources(this.uxSearchValue, "uxSearchValue");
            this.uxSearchValue.Name = "uxSearchValue";
            this.uxSearchValue.UseInternalContextMenu = true;
            this.uxSearchValue.TextChanged += new System.EventHandler(this.SearchBox_TextChanged);
            // 
            // uxTrustees
            // 
            this.uxTrustees.AllowColumnReorder = true;
            resources.ApplyResources(this.uxTrustees, "uxTrustees");
            this.uxTrustees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DisplayNameColumn,
            this.EmailAddressColumn,
            this.AccountColumn});
            this.uxTrustees.FullRowSelect = true;
            this.uxTrustees.HideSelection = false;
            this.uxTrustees.Name = "uxTrustees";
            this.uxTrustees.ReadOnly = false;
            this.uxTrustees.UseCompatibleStateImageBehavior = false;
            this.uxTrustees.View = System.Windows.Forms.View.Details;
            this.uxTrustees.ItemActivate += new System.EventHandler(this.lvItems_ItemActivate);
            // 
            // DisplayNameColumn
            // 
            resources.ApplyResources(this.DisplayNameColumn, "DisplayNameColumn");
            // 
            // EmailAddressColumn
            // 
            resources.ApplyResources(this.EmailAddressColumn, "EmailAddressColumn");
            // 
            // AccountColumn
            // 
            resources.ApplyResources(this.AccountColumn, "AccountColumn");
            // 
            // uxInsertIntoToAddresses
            // 
            resources.ApplyResources(this.uxInsertIntoToAddresses, "uxInsertIntoToAddresses");
            this.uxInsertIntoToAddresses.Name = "uxInsertIntoToAddresses";
            this.uxInsertIntoToAddresses.UseVisualStyleBackColor = true;
            this.uxInsertIntoToAddresses.Click += new System.EventHandler(this.ToButton_Click);
            // 
            // uxInsertIntoCCAddresses
            // 
            resources.ApplyResources(this.uxInsertIntoCCAddresses, "uxInsertIntoCCAddresses");
            this.uxInsertIntoCCAddresses.Name = "uxInsertIntoCCAddresses";
            this.uxInsertIntoCCAddresses.UseVisualStyleBackColor = true;
            this.uxInsertIntoCCAddresses.Click += new System.EventHandler(this.CCButton_Click);
            // 
            // uxOk
            // 
            resources.ApplyResources(this.uxOk, "uxOk");
            this.uxOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOk.Name = "uxOk";
            this.uxOk.UseVisualStyleBackColor = true;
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
            this.uxHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // uxInsertIntoBCCAddresses
            // 
            resources.ApplyResources(this.uxInsertIntoBCCAddresses, "uxInsertIntoBCCAddresses");
            this.uxInsertIntoBCCAddresses.Name = "uxInsertIntoBCCAddresses";
            this.uxInsertIntoBCCAddresses.UseVisualStyleBackColor = true;
            this.uxInsertIntoBCCAddresses.Click += new System.EventHandler(this.BCCButton_Click);
            // 
            // uxAddressBook
            // 
            resources.ApplyResources(this.uxAddressBook, "uxAddressBook");
            this.uxAddressBook.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxAddressBook.FormattingEnabled = true;
            this.uxAddressBook.Name = "uxAddressBook";
            this.uxAddressBook.SelectedIndexChanged += new System.EventHandler(this.SelectedProviderChanged);
            // 
            // uxBCCAddresses
            // 
            this.uxBCCAddresses.AllowDrop = true;
            resources.ApplyResources(this.uxBCCAddresses, "uxBCCAddresses");
            this.uxBCCAddresses.BackColor = System.Drawing.Color.Transparent;
            this.uxBCCAddresses.CacheTokensForTextBox = false;
            this.uxBCCAddresses.Name = "uxBCCAddresses";
            this.uxBCCAddresses.RightToLeftLayout = false;
            this.uxBCCAddresses.ShowTokenDialogItem = true;
            this.uxBCCAddresses.SupportsGoToDefinition = false;
            this.uxBCCAddresses.SupportsTokenEditor = true;
            this.uxBCCAddresses.ValidateToken += new System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            this.uxBCCAddresses.ShowTokenDialogEvent += new System.ComponentModel.HandledEventHandler(this.HandleShowTokenDialogEvent);
            // 
            // uxCCAddresses
            // 
            this.uxCCAddresses.AllowDrop = true;
            resources.ApplyResources(this.uxCCAddresses, "uxCCAddresses");
            this.uxCCAddresses.BackColor = System.Drawing.Color.Transparent;
            this.uxCCAddresses.CacheTokensForTextBox = false;
            this.uxCCAddresses.Name = "uxCCAddresses";
            this.uxCCAddresses.RightToLeftLayout = false;
            this.uxCCAddresses.ShowTokenDialogItem = true;
            this.uxCCAddresses.SupportsGoToDefinition = false;
            this.uxCCAddresses.SupportsTokenEditor = true;
            this.uxCCAddresses.ValidateToken += new System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            this.uxCCAddresses.ShowTokenDialogEvent += new System.ComponentModel.HandledEventHandler(this.HandleShowTokenDialogEvent);
            // 
            // uxToAddresses
            // 
            this.uxToAddresses.AllowDrop = true;
            resources.ApplyResources(this.uxToAddresses, "uxToAddresses");
            this.uxToAddresses.BackColor = System.Drawing.Color.Transparent;
            this.uxToAddresses.CacheTokensForTextBox = false;
            this.uxToAddresses.Name = "uxToAddresses";
            this.uxToAddresses.RightToLeftLayout = false;
            this.uxToAddresses.ShowTokenDialogItem = true;
            this.uxToAddresses.SupportsGoToDefinition = false;
            this.uxToAddresses.SupportsTokenEditor = true;
            this.uxToAddresses.ValidateToken += new System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            this.uxToAddresses.ShowTokenDialogEvent += new System.ComponentModel.HandledEventHandler(this.HandleShowTokenDialogEvent);
            // 
            // uxSearch
            // 
            resources.ApplyResources(this.uxSearch, "uxSearch");
            this.uxSearch.Name = "uxSearch";
            this.uxSearch.UseVisualStyleBackColor = true;
            this.uxSearch.Click += new System.EventHandler(this.uxFind_Click);
            // 
            // EmailAddressBrowser
            // 
            this.AcceptButton = this.uxOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxSearch);
            this.Controls.Add(this.uxBCCAddresses);
            this.Controls.Add(this.uxCCAddresses);
            this.Controls.Add(this.uxToAddresses);
            this.Controls.Add(this.uxAddressBook);
            this.Controls.Add(this.uxAddressBookLabel);
            this.Controls.Add(this.uxInsertIntoBCCAddresses);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxTrustees);
            this.Controls.Add(this.uxSearchLabel);
            this.Controls.Add(this.uxSearchValue);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOk);
            this.Controls.Add(this.uxInsertIntoCCAddresses);
            this.Controls.Add(this.uxInsertIntoToAddresses);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmailAddressBrowser";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
