/*
 * Edits a TestParameters object for a script test run in a modal Windows Forms dialog: run
 * identity and timeout, the starting and bound entry values with a connection profile, and a grid
 * of tokens. The caller hands over the activity proxy with SetProxy, fills the controls with
 * SetTestParametersToUI, and after the dialog closes copies the edits back with
 * UpdateTestParametersFromUI. When a profile is selected, that copy also opens a repository
 * connection and GetEntries resolves the typed entry values into entry records. RefreshProfiles
 * reads the cachedParameters field stored by SetTestParametersToUI to reselect the saved profile.
 * Cells in the type column hold Display<TestTokenType> objects through a private combo box column
 * subclass.
 */
namespace Obnevio.Workflow.Activities.Scripting.UI
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  using Obnevio.Collections;
  using Obnevio.Connection;
  using Obnevio.Connection.Lfso;
  using Obnevio.Project;
  using Obnevio.UI;
  using Obnevio.Workflow.Activities.Scripting.Design;
  using Obnevio.Workflow.Actions;
  using Obnevio.Workflow.ComponentModel;
  using Obnevio.Workflow.ComponentModel.AttachedProperties;

  /// <summary>
  /// This form allows test parameters to manipulated and modified
  /// </summary>
  public class ScriptParameterDialog : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button uxOK;
    private System.Windows.Forms.Button uxCancel;
    private System.Windows.Forms.Button uxHelp;
    private System.Windows.Forms.PictureBox uxDialogIcon;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TabControl tabControl1;
    private RtlTabPage tabPage1;
    private RtlTabPage tabPage2;
    private RtlTabPage tabPage3;
    private System.Windows.Forms.Label label2;
    private LfTextBox uxInitiator;
    private System.Windows.Forms.Label label4;
    private LfTextBox uxInstanceId;
    private System.Windows.Forms.Button uxGenerateInstanceId;
    private System.Windows.Forms.CheckBox uxShowDesignTimeMessageBoxes;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Button uxManageProfiles;
    private LfWhiteComboBox uxProfiles;
    private RtlGroupBox groupBox2;
    private System.Windows.Forms.Label uxBoundValueLabel;
    private LfTextBox uxBoundValue;
    private System.Windows.Forms.CheckBox uxSameAsStartEntry;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.DataGridView uxTokenGrid;
    private System.Windows.Forms.Label label6;
    private LfTextBox uxStartingEntryValue;
    private System.Windows.Forms.DataGridViewCheckBoxColumn uxTokenEnabledColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn uxTokenNameColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn uxTokenValueColumn;
    private DataGridViewComboBoxValueColumn uxTokenTypeColumn;
    /// <summary>
    /// Parameters last shown in the UI; RefreshProfiles compares their profile id to reselect the
    /// saved profile after the list is rebuilt.
    /// </summary>
    private TestParameters cachedParameters;
    /// <summary>
    /// Source of the root activity whose attached properties hold the profile collection; while
    /// null, profiles are not listed or managed and the entry browser does not open.
    /// </summary>
    private IActivityProxyEx contextProxy;
    private System.Windows.Forms.CheckBox uxLimitScriptExecution;
    private System.Windows.Forms.NumericUpDown uxScriptTimeout;
    private System.Windows.Forms.Button uxBrowseButton;
    private string helpTopic = "Running a Script";

    /// <summary>
    /// Initializes a new instance of the <see cref="ScriptParameterDialog"/> class.
    /// </summary>
    public ScriptParameterDialog()
    {
      this.InitializeComponent();

      this.uxTokenEnabledColumn.HeaderText = string.Empty;
      // One Display item per enum value, so the combo list always covers every token type.
      foreach (TestTokenType temp in Enum.GetValues(typeof(TestTokenType)))
      {
        this.uxTokenTypeColumn.Items.Add(this.CreateTokenTypeItem(temp));
      }
      //setting valuetype so empty cells return Obnevio.Collections.Display<TestTokenType> for Value and not "".
      this.uxTokenTypeColumn.ValueType = typeof(Display<TestTokenType>);

      //Setting defaults for new empty row 0
      if (this.uxTokenGrid.Rows.Count > 0)
      {
        // Row 0 is the grid's empty new-row placeholder, which exists before any UserAddedRow
        // event, so it gets the same defaults as HandleTokenGridCellValueAdded: enabled, and of
        // type String.
        this.uxTokenGrid.Rows[0].Cells[0].Value = true;
        this.uxTokenGrid.Rows[0].Cells[3].Value = CreateTokenTypeItem(TestTokenType.String);
      }

      // ToBitmap yields a separate bitmap, so the icon can be disposed right after.
      using (var icon = new Icon(Resources.ScriptParametersIcon, new Size(32, 32)))
      {
        uxDialogIcon.Image = icon.ToBitmap();
      }
    }

    /// <summary>
    /// Sets the proxy in context of this dialog.
    /// </summary>
    /// <param name="proxy">The proxy.</param>
    public void SetProxy(IActivityProxyEx proxy)
    {
      this.contextProxy = proxy;
      this.RefreshProfiles();
    }

    /// <summary>
    /// Sets test = parameters to UI.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    public void SetTestParametersToUI(TestParameters parameters)
    {
      this.cachedParameters = parameters;
      this.uxInitiator.Text = parameters.Initiator;
      this.uxInstanceId.Text = parameters.InstanceId.ToString();
      this.uxShowDesignTimeMessageBoxes.Checked = parameters.ShowDesignMessageBoxes;

      this.uxStartingEntryValue.Text = parameters.StartingEntryValue;
      this.uxBoundValue.Text = parameters.BoundEntryValue;
      this.uxSameAsStartEntry.Checked = parameters.BoundEntryIsSameAsStarting;
      this.uxStartingEntryValue.Text = parameters.StartingEntryValue;
      // Keeps the bound value box in step with the checkbox here, because HandleSameAsEntryChecked
      // runs only when Checked actually changes.
      this.uxBoundValue.Enabled = !this.uxSameAsStartEntry.Checked;
      this.uxBoundValue.Text = parameters.BoundEntryValue;

      // Rebuilt after cachedParameters is set so the saved profile id can be matched.
      this.RefreshProfiles();

      // default timeout form value is 30 sec
      this.uxLimitScriptExecution.Checked = parameters.ScriptExecutionTimeout != TimeSpan.Zero;
      this.uxScriptTimeout.Value = this.uxLimitScriptExecution.Checked ? (int)parameters.ScriptExecutionTimeout.TotalSeconds : 30;

      foreach (TestToken token in parameters.Tokens)
      {
        object value = token.Value;
        // Array values are shown as one string joined with "; ", with null items dropped; for
        // example {"a", null, "b"} becomes "a; b". UpdateTestParametersFromUI splits such text
        // back into an array.
        if (token.Value is Array)
        {
          List<string> stringValues = new List<string>();
          foreach (object item in (Array)token.Value)
          {
            if (item != null)
            {
              stringValues.Add(item.ToString());
            }
          }

          value = string.Join("; ", stringValues);
        }
        
        // Cell order must match the column order of enabled, name, value and type, because the
        // rest of the class reads cells by indexes 0 to 3.
        this.uxTokenGrid.Rows.Add(new object[] { token.Enabled, token.Name, value, this.CreateTokenTypeItem(token.Type) });
      }
    }

    /// <summary>
    /// Updates the test parameters from UI.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    public void UpdateTestParametersFromUI(TestParameters parameters)
    {
      try
      {
        // The wait cursor covers the connection work below and is restored in the finally block
        // even when a step throws.
        Cursor.Current = Cursors.WaitCursor;
        parameters.Initiator = this.uxInitiator.Text;
        // Throws FormatException if the text is not a GUID. The box is read-only and is filled
        // only from an existing or a newly generated Guid.
        parameters.InstanceId = new Guid(this.uxInstanceId.Text);
        parameters.ShowDesignMessageBoxes = this.uxShowDesignTimeMessageBoxes.Checked;
        parameters.BoundEntryIsSameAsStarting = this.uxSameAsStartEntry.Checked;
        parameters.StartingEntryValue = this.uxStartingEntryValue.Text;
        parameters.BoundEntryValue = this.uxBoundValue.Text;

        // Cleared first so that, with no profile selected, the result carries no profile.
        parameters.Profile = null;

        if (this.uxLimitScriptExecution.Checked)
        {
          parameters.ScriptExecutionTimeout = TimeSpan.FromSeconds((double)this.uxScriptTimeout.Value);
        }
        else
        {
          parameters.ScriptExecutionTimeout = TimeSpan.Zero;
        }            

        WorkflowConnectionProfile wcp = this.uxProfiles.SelectedItem as WorkflowConnectionProfile;
        if (wcp != null)
        {
          parameters.Profile = new ObnevioTaskProfile();
          parameters.Profile.ProfileId = wcp.ProfileId;
          parameters.Profile.Profile = wcp.GetProfile(null, null);
          try
          {
            // Opened only to resolve the entry values. Failures are reported in a message box and
            // the method goes on to rebuild the tokens. Without a selected profile, GetEntries is
            // not called, so StartingEntry and BoundEntry are left as they were.
            using (LFConnection connection = LFConnection.OpenConnection(parameters.Profile.Profile.ToConnectionInfo()))
            {
              connection.TerminateOnClose = true;
              this.GetEntries(parameters, connection);
            }
          }
          catch (Exception ex)
          {
            RtlMessageBox.ShowError(this, ex.Message, this.Text);
          }
        }

        // Tokens are rebuilt from the grid rows, skipping the empty placeholder row.
        parameters.Tokens.Clear();
        foreach (DataGridViewRow row in this.uxTokenGrid.Rows)
        {
          if (!row.IsNewRow)
          {
            TestToken token = new TestToken();
            // The enabled cell is set to true on every new row, so this unboxing has a value to
            // read.
            token.Enabled = (bool)row.Cells[0].Value;
            token.Name = (string)row.Cells[1].Value;
            token.Value = row.Cells[2].Value;
            // A missing type falls back to Object.
            Display<TestTokenType> display = row.Cells[3].Value as Display<TestTokenType>;
            if (display != null)
            {
              token.Type = display.Value;
            }
            else
            {
              token.Type = TestTokenType.Object;
            }

            // sanity check for one type of test value against a wrong token type. we will convert the value back.
            if (token.Value is string && token.Type != TestTokenType.String)
            {
              token.ConvertValue();
            }
            else if (token.Value != null && !(token.Value is string) && token.Type == TestTokenType.String)
            {
              token.Value = Convert.ToString(token.Value);
            }

            //if token value contains multiple values (represented by Strings with a ';' in between them),
            //parse multiple values and store in an Array.
            if (token.Value is string)
            {
              string tokenValue = (string)token.Value;
              if (!string.IsNullOrEmpty(tokenValue))
              {
                string[] split = tokenValue.Split(new string[] { "; ", ";" }, StringSplitOptions.None);
                if (split.Length > 1)
                {
                  // we have multiple values. Need split
                  token.Value = split;
                }
              }
            }

            parameters.Tokens.Add(token);
          }
        }
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Fills StartingEntry and BoundEntry from their text values over an open connection. Empty or
    /// unresolved values give an empty ObnevioTaskEntry rather than null.
    /// </summary>
    private void GetEntries(TestParameters parameters, LFConnection connection)
    { 
      // Get info about starting entry value
      if (!String.IsNullOrEmpty(parameters.StartingEntryValue))
      {
        int id = 0;
        ILFEntry starting = null;
        // An id value is looked up by id first, then by path -- we do support numerical path starting with id.
        // Any other value is looked up by path.
        if ((int.TryParse(parameters.StartingEntryValue, out id) && connection.Repository.TryGetEntryById(id, out starting)) || connection.Repository.TryGetEntryByPath(parameters.StartingEntryValue, out starting))
        {
          parameters.StartingEntry = new ObnevioTaskEntry();
          parameters.StartingEntry.EntryGuid = starting.EntryGUID;
          parameters.StartingEntry.FullPath = starting.FullPath;
          parameters.StartingEntry.Id = starting.ID;
          // The server and repository come from the connection, not from the entry.
          parameters.StartingEntry.Repository = connection.DatabaseName;
          parameters.StartingEntry.Server = connection.ServerName;
        }
        else
        {
          // we can't find the entry by ID or path. Create an empty entry
          parameters.StartingEntry = new ObnevioTaskEntry();
        }
      }
      else
      {
        parameters.StartingEntry = new ObnevioTaskEntry();
      }

      // Get info about bound entry value
      if (parameters.BoundEntryIsSameAsStarting)
      {
        // When "same as starting" is checked, BoundEntryValue is ignored and the bound entry is a
        // clone of the starting entry, whether or not that one was resolved.
        parameters.BoundEntry = parameters.StartingEntry.Clone();
        return;
      }
      else if (!String.IsNullOrEmpty(parameters.BoundEntryValue))
      {
        int id = 0;
        ILFEntry bound = null;
        // An id value is looked up by id first, then by path -- we do support numerical path starting with id.
        // Any other value is looked up by path.
        if ((int.TryParse(parameters.BoundEntryValue, out id) && connection.Repository.TryGetEntryById(id, out bound)) || connection.Repository.TryGetEntryByPath(parameters.BoundEntryValue, out bound))
        {
          parameters.BoundEntry = new ObnevioTaskEntry();
          parameters.BoundEntry.EntryGuid = bound.EntryGUID;
          parameters.BoundEntry.FullPath = bound.FullPath;
          parameters.BoundEntry.Id = bound.ID;
          parameters.BoundEntry.Repository = connection.DatabaseName;
          parameters.BoundEntry.Server = connection.ServerName;
          return;
        }
        else
        {
          // We can't find the object by id or path -- so create an empty entry
          parameters.BoundEntry = new ObnevioTaskEntry();
          return;
        }
      }
      else
      {
        parameters.BoundEntry = new ObnevioTaskEntry();
      }
    }

    private void HandleGenerateInstanceIdClicked(object sender, EventArgs e)
    {
      this.uxInstanceId.Text = Guid.NewGuid().ToString();
    }

    private void HandleSameAsEntryChecked(object sender, EventArgs e)
    {
      bool enabled = !this.uxSameAsStartEntry.Checked;
      this.uxBoundValueLabel.Enabled = enabled;
      this.uxBoundValue.Enabled = enabled;
    }

    /// <summary>
    /// Opens the attached property designer for the workflow's profile collection, owned by the
    /// parent form, then rebuilds the list so that added, removed or renamed profiles appear.
    /// </summary>
    private void HandleManageProfilesClicked(object sender, EventArgs e)
    {
      if (this.contextProxy != null)
      {
        // A null root activity casts to null and is stopped by the check below.
        IAttachedPropertyContainer container = (IAttachedPropertyContainer)this.contextProxy.RootActivity;
        if (container != null)
        {
          WorkflowConnectionProfileCollection collection = AttachedPropertyUtils.GetProfiles(container);
          AttachedPropertyCollectionDesigner designer = container.CreateDesigner(collection);
          if (designer != null)
          {
            designer.Manage(new PropertyDesignerOptions(this.ParentForm));
            this.RefreshProfiles();
          }
        }
      }
    }

    /// <summary>
    /// Clears the profile list and refills it from the root activity's "ProfileCollection" attached
    /// property. The entry whose ProfileId matches the cached parameters is selected; if none
    /// matches, the selection is cleared.
    /// </summary>
    private void RefreshProfiles()
    {
      WorkflowConnectionProfile selected = null;
      this.uxProfiles.Items.Clear();
      if (this.contextProxy != null)
      {
        IAttachedPropertyContainer container = (IAttachedPropertyContainer)this.contextProxy.RootActivity;
        if (container != null)
        {
          WorkflowConnectionProfileCollection profiles = (WorkflowConnectionProfileCollection)container.GetAttachedPropertyContainer("ProfileCollection");
          if (profiles != null)
          {
            foreach (WorkflowConnectionProfile profile in profiles)
            {
              // look for previously selected profile by id
              if (this.cachedParameters.Profile != null && this.cachedParameters.Profile.ProfileId == profile.ProfileId)
              {
                selected = profile;
              }

              this.uxProfiles.Items.Add(profile);
            }

            this.uxProfiles.SelectedItem = selected;
          }
        }
      }
    }

    private void HandleTokenGridCellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // A negative row index is the header row. Only changes in the type column matter here.
      if (e.RowIndex >= 0 && e.ColumnIndex == this.uxTokenTypeColumn.Index)
      {
        Display<TestTokenType> type = this.uxTokenGrid[e.ColumnIndex, e.RowIndex].Value as Display<TestTokenType>;
        if (type != null)
        {
          DataGridViewCell valueCell = this.uxTokenGrid[this.uxTokenValueColumn.Index, e.RowIndex];
          // Object tokens cannot be typed as text, so their value cell is made read-only; any
          // other type unlocks it again.
          valueCell.ReadOnly = (type.Value == TestTokenType.Object);
        }
      }
    }

    /// <summary>
    /// Gives each new placeholder row the same defaults as row 0 gets in the constructor.
    /// </summary>
    private void HandleTokenGridCellValueAdded(object sender, DataGridViewRowEventArgs e)
    {
      e.Row.Cells[0].Value = true;
      e.Row.Cells[3].Value = CreateTokenTypeItem(TestTokenType.String);
    }

    /// <summary>
    /// Shows the conversion error and rolls back the edit, so the bad value never reaches a token.
    /// </summary>
    private void HandleTokenGridDataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      try
      {
        RtlMessageBox.ShowError(this, e.Exception.Message, this.Text);
        this.uxTokenGrid.CancelEdit();
      }
      catch
      {   // we don't want to surface exceptions while an exception is being reported. Let it go unhandled in framework.
      }
    }

    /// <summary>
    /// Pairs the enum value with its display name. ParseFormattedValue matches combo text against
    /// this display name.
    /// </summary>
    private Display<TestTokenType> CreateTokenTypeItem(TestTokenType tokenType)
    {
      return new Display<TestTokenType>(tokenType, AttributeHelper.GetEnumDisplayName(tokenType));
    }

    private void HandleScriptExecutionChecked(object sender, EventArgs e)
    {
      this.uxScriptTimeout.Enabled = this.uxLimitScriptExecution.Checked;
    }

    /// <summary>
    /// F1 help is marked as coming from Other, while the Help button passes HelpButton. Setting
    /// Handled keeps the base handler from treating the request as unhandled.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      hevent.Handled = true;
      this.ShowHelp(false);
      base.OnHelpRequested(hevent);
    }

    private void HandleHelpClicked(object sender, EventArgs e)
    {
      this.ShowHelp(true);
    }

    private void ShowHelp(bool fromButton)
    {
      LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.Other, null);
    }

    /// <summary>
    /// The browser uses the selected profile (null when none is selected) and starts from an empty
    /// path. Its result replaces the starting entry text only when it differs.
    /// </summary>
    private void uxBrowseButton_Click(object sender, EventArgs e)
    {
      // show the entry picker
      if (this.contextProxy != null)
      {
        string path = ActivityActions.ShowEntryBrowser(this.GetConnectionProfile(), string.Empty, this, this.contextProxy, true);
        if (path != this.uxStartingEntryValue.Text)
        {
          this.uxStartingEntryValue.Text = path;
        }
      }
    }

    private ConnectionProfile GetConnectionProfile()
    {
      WorkflowConnectionProfile wcp = this.uxProfiles.SelectedItem as WorkflowConnectionProfile;
      if (wcp != null)
      {
        return wcp.GetProfile(null, null);
      }

      return null;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the three tabs and wires the handlers. The column order set here fixes the cell
    /// indexes used elsewhere, and the timeout box is limited to 1 to 3600 seconds. OK and Cancel
    /// close the dialog through their DialogResult.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptParameterDialog));
      this.uxOK = new System.Windows.Forms.Button();
      this.uxCancel = new System.Windows.Forms.Button();
      this.uxHelp = new System.Windows.Forms.Button();
      this.uxDialogIcon = new System.Windows.Forms.PictureBox();
      this.label1 = new System.Windows.Forms.Label();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new RtlTabPage();
      this.uxScriptTimeout = new System.Windows.Forms.NumericUpDown();
      this.uxLimitScriptExecution = new System.Windows.Forms.CheckBox();
      this.uxShowDesignTimeMessageBoxes = new System.Windows.Forms.CheckBox();
      this.uxGenerateInstanceId = new System.Windows.Forms.Button();
      this.uxInstanceId = new LfTextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.uxInitiator = new LfTextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.tabPage2 = new RtlTabPage();
      this.uxBrowseButton = new System.Windows.Forms.Button();
      this.label6 = new System.Windows.Forms.Label();
      this.uxStartingEntryValue = new LfTextBox();
      this.groupBox2 = new RtlGroupBox();
      this.uxSameAsStartEntry = new System.Windows.Forms.CheckBox();
      this.uxBoundValueLabel = new System.Windows.Forms.Label();
      this.uxBoundValue = new LfTextBox();
      this.uxManageProfiles = new System.Windows.Forms.Button();
      this.uxProfiles = new LfWhiteComboBox();
      this.label5 = new System.Windows.Forms.Label();
      this.tabPage3 = new RtlTabPage();
      this.uxTokenGrid = new System.Windows.Forms.DataGridView();
      this.uxTokenEnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.uxTokenNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.uxTokenValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.uxTokenTypeColumn = new DataGridViewComboBoxValueColumn();
      this.label8 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)this.uxDialogIcon).BeginInit();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)this.uxScriptTimeout).BeginInit();
      this.tabPage2.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.tabPage3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)this.uxTokenGrid).BeginInit();
      this.SuspendLayout();

      resources.ApplyResources(this.uxOK, "uxOK");
      this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.uxOK.Name = "uxOK";
      this.uxOK.UseVisualStyleBackColor = true;

      resources.ApplyResources(this.uxCancel, "uxCancel");
      this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.uxCancel.Name = "uxCancel";
      this.uxCancel.UseVisualStyleBackColor = true;

      resources.ApplyResources(this.uxHelp, "uxHelp");
      this.uxHelp.Name = "uxHelp";
      this.uxHelp.UseVisualStyleBackColor = true;
      this.uxHelp.Click += new System.EventHandler(this.HandleHelpClicked);

      resources.ApplyResources(this.uxDialogIcon, "uxDialogIcon");
      this.uxDialogIcon.Name = "uxDialogIcon";
      this.uxDialogIcon.TabStop = false;

      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";

      resources.ApplyResources(this.tabControl1, "tabControl1");
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Controls.Add(this.tabPage3);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;

      this.tabPage1.Controls.Add(this.uxScriptTimeout);
      this.tabPage1.Controls.Add(this.uxLimitScriptExecution);
      this.tabPage1.Controls.Add(this.uxShowDesignTimeMessageBoxes);
      this.tabPage1.Controls.Add(this.uxGenerateInstanceId);
      this.tabPage1.Controls.Add(this.uxInstanceId);
      this.tabPage1.Controls.Add(this.label4);
      this.tabPage1.Controls.Add(this.uxInitiator);
      this.tabPage1.Controls.Add(this.label2);
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.RightToLeftLayout = false;
      this.tabPage1.UseVisualStyleBackColor = true;

      resources.ApplyResources(this.uxScriptTimeout, "uxScriptTimeout");
      this.uxScriptTimeout.Maximum = new decimal(new int[] { 3600, 0, 0, 0 });
      this.uxScriptTimeout.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      this.uxScriptTimeout.Name = "uxScriptTimeout";
      this.uxScriptTimeout.Value = new decimal(new int[] { 1, 0, 0, 0 });

      resources.ApplyResources(this.uxLimitScriptExecution, "uxLimitScriptExecution");
      this.uxLimitScriptExecution.Name = "uxLimitScriptExecution";
      this.uxLimitScriptExecution.UseVisualStyleBackColor = true;
      this.uxLimitScriptExecution.CheckedChanged += new System.EventHandler(this.HandleScriptExecutionChecked);

      resources.ApplyResources(this.uxShowDesignTimeMessageBoxes, "uxShowDesignTimeMessageBoxes");
      this.uxShowDesignTimeMessageBoxes.Name = "uxShowDesignTimeMessageBoxes";
      this.uxShowDesignTimeMessageBoxes.UseVisualStyleBackColor = true;

      resources.ApplyResources(this.uxGenerateInstanceId, "uxGenerateInstanceId");
      this.uxGenerateInstanceId.Name = "uxGenerateInstanceId";
      this.uxGenerateInstanceId.UseVisualStyleBackColor = true;
      this.uxGenerateInstanceId.Click += new System.EventHandler(this.HandleGenerateInstanceIdClicked);

      resources.ApplyResources(this.uxInstanceId, "uxInstanceId");
      this.uxInstanceId.Name = "uxInstanceId";
      this.uxInstanceId.ReadOnly = true;
      this.uxInstanceId.UseInternalContextMenu = true;

      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";

      resources.ApplyResources(this.uxInitiator, "uxInitiator");
      this.uxInitiator.Name = "uxInitiator";
      this.uxInitiator.UseInternalContextMenu = true;

      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";

      this.tabPage2.Controls.Add(this.uxBrowseButton);
      this.tabPage2.Controls.Add(this.label6);
      this.tabPage2.Controls.Add(this.uxStartingEntryValue);
      this.tabPage2.Controls.Add(this.groupBox2);
      this.tabPage2.Controls.Add(this.uxManageProfiles);
      this.tabPage2.Controls.Add(this.uxProfiles);
      this.tabPage2.Controls.Add(this.label5);
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.RightToLeftLayout = false;
      this.tabPage2.UseVisualStyleBackColor = true;

      resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
      this.uxBrowseButton.Name = "uxBrowseButton";
      this.uxBrowseButton.UseVisualStyleBackColor = true;
      this.uxBrowseButton.Click += new System.EventHandler(this.uxBrowseButton_Click);

      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";

      resources.ApplyResources(this.uxStartingEntryValue, "uxStartingEntryValue");
      this.uxStartingEntryValue.Name = "uxStartingEntryValue";
      this.uxStartingEntryValue.UseInternalContextMenu = true;

      this.groupBox2.Controls.Add(this.uxSameAsStartEntry);
      this.groupBox2.Controls.Add(this.uxBoundValueLabel);
      this.groupBox2.Controls.Add(this.uxBoundValue);
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.RightToLeftLayout = false;
      this.groupBox2.TabStop = false;

      resources.ApplyResources(this.uxSameAsStartEntry, "uxSameAsStartEntry");
      this.uxSameAsStartEntry.Checked = true;
      this.uxSameAsStartEntry.CheckState = System.Windows.Forms.CheckState.Checked;
      this.uxSameAsStartEntry.Name = "uxSameAsStartEntry";
      this.uxSameAsStartEntry.UseVisualStyleBackColor = true;
      this.uxSameAsStartEntry.CheckedChanged += new System.EventHandler(this.HandleSameAsEntryChecked);

      resources.ApplyResources(this.uxBoundValueLabel, "uxBoundValueLabel");
      this.uxBoundValueLabel.Name = "uxBoundValueLabel";

      resources.ApplyResources(this.uxBoundValue, "uxBoundValue");
      this.uxBoundValue.Name = "uxBoundValue";
      this.uxBoundValue.UseInternalContextMenu = true;

      resources.ApplyResources(this.uxManageProfiles, "uxManageProfiles");
      this.uxManageProfiles.Name = "uxManageProfiles";
      this.uxManageProfiles.UseVisualStyleBackColor = true;
      this.uxManageProfiles.Click += new System.EventHandler(this.HandleManageProfilesClicked);

      this.uxProfiles.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.uxProfiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.uxProfiles.FormattingEnabled = true;
      resources.ApplyResources(this.uxProfiles, "uxProfiles");
      this.uxProfiles.Name = "uxProfiles";

      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";

      this.tabPage3.Controls.Add(this.uxTokenGrid);
      this.tabPage3.Controls.Add(this.label8);
      resources.ApplyResources(this.tabPage3, "tabPage3");
      this.tabPage3.Name = "tabPage3";
      this.tabPage3.RightToLeftLayout = false;
      this.tabPage3.UseVisualStyleBackColor = true;

      resources.ApplyResources(this.uxTokenGrid, "uxTokenGrid");
      this.uxTokenGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.uxTokenGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.uxTokenEnabledColumn,
        this.uxTokenNameColumn,
        this.uxTokenValueColumn,
        this.uxTokenTypeColumn });
      this.uxTokenGrid.Name = "uxTokenGrid";
      this.uxTokenGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.HandleTokenGridCellValueChanged);
      this.uxTokenGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.HandleTokenGridDataError);
      this.uxTokenGrid.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.HandleTokenGridCellValueAdded);

      this.uxTokenEnabledColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      resources.ApplyResources(this.uxTokenEnabledColumn, "uxTokenEnabledColumn");
      this.uxTokenEnabledColumn.Name = "uxTokenEnabledColumn";

      resources.ApplyResources(this.uxTokenNameColumn, "uxTokenNameColumn");
      this.uxTokenNameColumn.Name = "uxTokenNameColumn";

      resources.ApplyResources(this.uxTokenValueColumn, "uxTokenValueColumn");
      this.uxTokenValueColumn.Name = "uxTokenValueColumn";

      this.uxTokenTypeColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
      resources.ApplyResources(this.uxTokenTypeColumn, "uxTokenTypeColumn");
      this.uxTokenTypeColumn.Name = "uxTokenTypeColumn";

      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";

      this.AcceptButton = this.uxOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.uxCancel;
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.uxDialogIcon);
      this.Controls.Add(this.uxHelp);
      this.Controls.Add(this.uxCancel);
      this.Controls.Add(this.uxOK);
      this.DoubleBuffered = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ScriptParameterDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)this.uxDialogIcon).EndInit();
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)this.uxScriptTimeout).EndInit();
      this.tabPage2.ResumeLayout(false);
      this.tabPage2.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.tabPage3.ResumeLayout(false);
      this.tabPage3.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)this.uxTokenGrid).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Custom combobox cell used specifically used for a combobox cell which takes in Display values and returns them as objects
    /// for formatted values.
    /// </summary>
    private class DataGridViewComboBoxValueCell : DataGridViewComboBoxCell
    {
      /// <summary>
      /// Turns the shown text back into a cell value by finding the item whose DisplayValue equals
      /// it. Unmatched text gives null, which UpdateTestParametersFromUI treats as Object.
      /// </summary>
      public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
      {
        // Each item is cast to Display<TestTokenType>; the constructor adds only items of that
        // type.
        foreach (Display<TestTokenType> item in this.Items)
        {
          if (string.Equals(item.DisplayValue, formattedValue as string))
          {
            return item;
          }
        }
        
        return null;
      }

      protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
      {
        // The shown text is the value's own ToString, and a null value shows as an empty string.
        return Convert.ToString(value);
      }
    }

    /// <summary>
    /// Custom Combobox column whose cells are <see cref="DataGridViewComboBoxValueCell"/> instances.
    /// </summary>
    private class DataGridViewComboBoxValueColumn : DataGridViewComboBoxColumn
    {
      public DataGridViewComboBoxValueColumn()
      {
        // Every cell in this column is created from this template, so the parse and format
        // overrides apply to all rows.
        this.CellTemplate = new DataGridViewComboBoxValueCell();
      }
    }
  }
}
