/*
 * A WinForms user control that lets the user pick a cutoff instruction from a drop-down and shows
 * six of its properties in labels beneath it. The combo box loads on demand: its DelayLoadData
 * event runs a handler that opens a repository connection from the profile found through Context,
 * fills the list, refreshes an id-keyed cache and reselects the earlier choice by name. Lookup
 * lists of cycles, record locations and link types are fetched when the control becomes visible;
 * the display helpers use them to turn ids into text. A selection change rewrites the labels and
 * then raises ValueChanged. Context must be set before any repository access happens.
 */
namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    using Obnevio.Connection.Lfso.RepositoryAccess91;
    using Obnevio.Connection.Lfso;
    using Obnevio.Connection;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel;
    using Resources = Obnevio.Workflow.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    public class CutoffInstructionDropDownControl : RtlUserControl
    {
        private bool readOnly;
        /// <summary>
        /// Set in InitializeExtraData's finally block, so it becomes true after the first attempt
        /// that had a profile, even if that attempt threw; later visibility changes do not fetch
        /// again.
        /// </summary>
        private bool isRADataLoaded;

        public CutoffInstructionDropDownControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The setter swaps only the field; the ValueChanged and DelayLoadData handlers were
        /// attached in InitializeComponent to the original instance and stay there.
        /// </summary>
        public ComboBoxEx CutoffComboBox
        {
            get
            {
                return this.uxCutoffInstructionComboBox;
            }
            set
            {
                this.uxCutoffInstructionComboBox = value;
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; it is filled by the delay-load handler, keyed
        /// by Id, with a later entry for the same Id replacing the earlier one.
        /// </summary>
        public Dictionary<int, CutoffInstructionInfo> CachedRetentionSchedules
        {
            get
            {
                return this.cachedCutoffInstructions;
            }
        }

        /// <summary>
        /// Loads the three lookup lists used by the display helpers; without a profile it does
        /// nothing and leaves the flag false, so the next time the control becomes visible it tries
        /// again.
        /// </summary>
        private void InitializeExtraData()
        {
            if (this.isRADataLoaded)
            {
                return;
            }

            ConnectionProfile profile = this.Profile;
            if (profile != null)
            {
                try
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    ConnectionInfo connInfo = profile.ToConnectionInfo();
                    using (LFConnection lfConn = LFConnection.OpenConnection(connInfo))
                    {                        
                        // ToList reads each sequence fully while the connection is still open, so
                        // the lists stay usable after the using block disposes it.
                        this.calendarCycles = lfConn.Repository.GetAllCycles().ToList();
                        this.recordLocations = lfConn.Repository.GetAllRecordLocations().ToList();
                        this.linkTypes = lfConn.Repository.GetAllLinkTypes().ToList();
                    }
                    // The finally block still runs on this return, restoring the cursor and
                    // marking the load as done.
                    return;
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    this.isRADataLoaded = true;
                }
            }
        }

        public event EventHandler ValueChanged;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDataLoaded
        {
            get
            {
                // Forwarded to the combo box, which owns the loaded state of its item list.
                return this.CutoffComboBox.IsDataLoaded;
            }
            set
            {
                this.CutoffComboBox.IsDataLoaded = value;
            }
        }
        
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CutoffInstructionInfo Value
        {
            get
            {
                // The cast gives null when nothing is selected.
                return (CutoffInstructionInfo)this.uxCutoffInstructionComboBox.SelectedItem;
            }
            set
            {
                // Skips SelectItem when the value already equals the current selection.
                if (this.Value != value)
                {
                    this.uxCutoffInstructionComboBox.SelectItem(value, true);
                }
            }
        }

        /// <summary>
        /// Returns a profile only when Context.Instance implements IConnectionProfile; a null
        /// result makes the delay load cancel and GetCutoffInstructionById return null.
        /// </summary>
        private ConnectionProfile Profile
        {
            get
            {
                if (this.Context != null && this.Context.Instance is IConnectionProfile)
                {
                    IConnectionProfile instance = (IConnectionProfile)this.Context.Instance;
                    return instance.ConnectionProfile;
                }
                return null;
            }
        }
        
        public void UpdateList()
        {
            this.uxCutoffInstructionComboBox.UpdateList();
        }

        /// <summary>
        /// Opens a fresh connection per call and does not consult the cache. Every failure returns
        /// null: no profile, a failed connection, or a null repository result, whose field reads
        /// throw and are caught. Callers cannot tell these cases apart.
        /// </summary>
        public CutoffInstructionInfo GetCutoffInstructionById(Int32 id)
        {
            ConnectionProfile profile = this.Profile;
            if (profile == null)
            {
                return null;
            }
            try
            {
                ConnectionInfo connInfo = profile.ToConnectionInfo();
                using (LFConnection lfConn = LFConnection.OpenConnection(connInfo))
                {
                    LFCutoffInstructionRA cr = lfConn.Repository.GetCutoffInstructionById(id);                    
                    return new CutoffInstructionInfo
                    {
                        Id = cr.Id,
                        Name = cr.Name,
                        Description = cr.Description,                        
                        RetentionType = cr.RetentionType,
                        CalendarCycleId = cr.CalendarCycleId,
                        Interval = cr.Interval,
                        TriggerAction = cr.TriggerAction,
                        TriggerLocationId = cr.TriggerLocationId,
                        TriggerLinkTypeId = cr.TriggerLinkTypeId
                    };                    
                }
            }
            catch 
            {
                return null;
            }
        }
        
        /// <summary>
        /// Raises ValueChanged with EventArgs.Empty when there are subscribers.
        /// </summary>
        public virtual void OnValueChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, System.EventArgs.Empty);
            }
        }
        
        private void uxCutoffInstruction_ValueChanged(object sender, ComboBoxEx.ValueChangedEventArgs e)
        {
            // An item with Id 0 is treated like no selection. All six labels show the NA text, and
            // the early return means ValueChanged is not raised in this case.
            if(this.CutoffComboBox.SelectedItem == null || (this.CutoffComboBox.SelectedItem as CutoffInstructionInfo).Id == 0)
            {
                this.CutoffTypeValue.Text = Resources.Records_Management_NA;
                this.CutoffCycleValue.Text = Resources.Records_Management_NA;
                this.CutoffIntervalValue.Text = Resources.Records_Management_NA;
                this.CutoffLocationValue.Text = Resources.Records_Management_NA;
                this.CutoffLinkedActionValue.Text = Resources.Records_Management_NA;
                this.CutoffDocumentRelationshipValue.Text = Resources.Records_Management_NA;
                return;

            }
            // RetentionType and TriggerAction are shown with their plain ToString text, while the
            // other four values go through the lookup helpers.
            this.CutoffTypeValue.Text = (this.CutoffComboBox.SelectedItem as CutoffInstructionInfo).RetentionType.ToString();
            this.CutoffCycleValue.Text = GenerateCycleDisplayString(this.CutoffComboBox.SelectedItem as CutoffInstructionInfo);
            this.CutoffIntervalValue.Text = GenerateIntervalDisplayString(this.CutoffComboBox.SelectedItem as CutoffInstructionInfo);
            this.CutoffLocationValue.Text = GenerateLocationDisplayString(this.CutoffComboBox.SelectedItem as CutoffInstructionInfo);
            this.CutoffLinkedActionValue.Text = (this.CutoffComboBox.SelectedItem as CutoffInstructionInfo).TriggerAction.ToString();
            this.CutoffDocumentRelationshipValue.Text = GenerateDocumentRelationshipDisplayString(this.CutoffComboBox.SelectedItem as CutoffInstructionInfo);
            this.OnValueChanged();
        }

        /// <summary>
        /// Linear search of the cached cycles by id, formatted as "Code (Description)"; it returns
        /// NA when the lists were never loaded or no id matches.
        /// </summary>
        private string GenerateCycleDisplayString(CutoffInstructionInfo selectedItem)
        {
            if (this.calendarCycles != null)
            { 
                foreach (LFCycleRA calendarCycle in this.calendarCycles)
                {
                    if(calendarCycle.Id == selectedItem.CalendarCycleId)
                    {
                        return string.Format("{0} ({1})", calendarCycle.Code, calendarCycle.Description);
                    }
                }            
            }

            return Resources.Records_Management_NA;
        }

		private string GenerateIntervalDisplayString(CutoffInstructionInfo selectedItem)
		{
			// Negative intervals show NA; zero passes through and formats as 0 years and 0 months.
			if (selectedItem.Interval < 0)
			{
				return Resources.Records_Management_NA;
			}

			// The interval is split into whole years and leftover months, e.g. 30 gives years 2
			// and months 6, which the resource format string places into the text.
			int years = (selectedItem.Interval / 12);
			int months = (selectedItem.Interval % 12);
			return string.Format(Resources.RecordsManagement_DurationDisplay, years, months);
		}

		/// <summary>
		/// Same pattern as the cycle lookup: it matches TriggerLocationId against the cached
		/// locations and returns the location's Name, or NA.
		/// </summary>
		private string GenerateLocationDisplayString(CutoffInstructionInfo selectedItem)
        {
            if (this.recordLocations != null)
            { 
                foreach (LFRecordLocationRA recordLocation in this.recordLocations)
                {
                    if(recordLocation.Id == selectedItem.TriggerLocationId)
                    {
                        return recordLocation.Name;
                    }
                }
            }
            
            return Resources.Records_Management_NA;
        }

        /// <summary>
        /// It matches TriggerLinkTypeId against the cached link types and shows it as
        /// "SourceName:TargetName", or NA.
        /// </summary>
        private string GenerateDocumentRelationshipDisplayString(CutoffInstructionInfo selectedItem)
        {
            if (this.linkTypes != null)
            { 
                foreach (LFLinkType linkType in this.linkTypes)
                { 
                    if(linkType.Id == selectedItem.TriggerLinkTypeId)
                    {
                        return string.Format("{0}:{1}", linkType.SourceName, linkType.TargetName);
                    }
                }
            }
			
			return Resources.Records_Management_NA;
		}

        /// <summary>
        /// It fills the combo box through e.Add and refreshes the cache in the same pass. Without a
        /// profile it sets e.Cancel so the combo box gets no data. Exceptions are not caught here;
        /// they leave through the finally block after the cursor is reset.
        /// </summary>
        private void uxCutoffInstruction_DelayLoad(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            ConnectionProfile profile = this.Profile;
            if (profile != null)
            {
                try
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // The name is captured before loading, so the matching new item can be marked
                    // selected in place of the old instance.
                    string currentSelection = this.Value == null ? null : this.Value.Name;
                    ConnectionInfo connInfo = profile.ToConnectionInfo();
                    using (LFConnection lfConn = LFConnection.OpenConnection(connInfo))
                    {
                        IEnumerable<LFCutoffInstructionRA> allCutoffInstructions = lfConn.Repository.GetAllCutoffInstructions();
                        foreach (LFCutoffInstructionRA cutoffInstruction in allCutoffInstructions)
                        {
                            CutoffInstructionInfo cutoffInstructionInfo = new CutoffInstructionInfo
                                {
                                        Id = cutoffInstruction.Id,
                                        Name = cutoffInstruction.Name,
                                        Description = cutoffInstruction.Description,
                                        RetentionType = cutoffInstruction.RetentionType,
                                        CalendarCycleId = cutoffInstruction.CalendarCycleId,
                                        Interval = cutoffInstruction.Interval,
                                        TriggerAction = cutoffInstruction.TriggerAction,
                                        TriggerLocationId = cutoffInstruction.TriggerLocationId,
                                        TriggerLinkTypeId = cutoffInstruction.TriggerLinkTypeId
                                    };
                            e.Add(cutoffInstructionInfo);
                            // Add-or-replace keeps the entry current on reloads. Ids that
                            // disappear from the repository are never removed from the cache.
                            if (!this.cachedCutoffInstructions.ContainsKey(cutoffInstructionInfo.Id))
                            {
                                this.cachedCutoffInstructions.Add(cutoffInstructionInfo.Id, cutoffInstructionInfo);
                            }
                            else
                            {
                                this.cachedCutoffInstructions[cutoffInstructionInfo.Id] = cutoffInstructionInfo;
                            }

                            // String equality is ordinal. When several items share the name, the
                            // last one wins. When nothing was selected, only an item with a null
                            // Name would match.
                            if (currentSelection == cutoffInstructionInfo.Name)
                            {
                                e.SelectedItem = cutoffInstructionInfo;
                            }
                        }
                    }
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
                return;
            }
            e.Cancel = true;
        }
        
        /// <summary>
        /// This handler is attached to the control's own VisibleChanged in InitializeComponent, so
        /// the lookup lists load the first time the control is shown with a usable Context.
        /// </summary>
        private void uxCutoffInstruction_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.InitializeExtraData();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the null check is what keeps this
            // call from throwing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CutoffInstructionDropDownControl));
            this.uxCutoffInstructionComboBox = new ComboBoxEx();
            this.CutoffDocumentRelationshipValue = new LfLabel();
            this.CutoffLinkedActionValue = new LfLabel();
            this.CutoffLocationValue = new LfLabel();
            this.CutoffIntervalValue = new LfLabel();
            this.CutoffCycleValue = new LfLabel();
            this.CutoffTypeValue = new LfLabel();
            this.CutoffDocumentRelationshipLabel = new LfLabel();
            this.CutoffLinkedActionLabel = new LfLabel();
            this.CutoffLocationLabel = new LfLabel();
            this.CutoffIntervalLabel = new LfLabel();
            this.CutoffCycleLabel = new LfLabel();
            this.CutoffTypeLabel = new LfLabel();
            this.uxCILables = new FlowPanelWithLabels();
            this.uxCILables.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxCutoffInstructionComboBox
            // 
            resources.ApplyResources(this.uxCutoffInstructionComboBox, "uxCutoffInstructionComboBox");
            this.uxCutoffInstructionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxCutoffInstructionComboBox.DropDownWidth = 210;
            this.uxCutoffInstructionComboBox.FormattingEnabled = true;
            this.uxCutoffInstructionComboBox.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxCutoffInstructionComboBox.IsDataLoaded = false;
            this.uxCutoffInstructionComboBox.Name = "uxCutoffInstructionComboBox";
            this.uxCutoffInstructionComboBox.ShouldDelayLoad = true;
            this.uxCutoffInstructionComboBox.ShowMessageBoxOnDelayLoadError = true;
            this.uxCutoffInstructionComboBox.UseDisplayNameAttributeToDisplay = false;
            this.uxCutoffInstructionComboBox.UserDelayLoadData = null;
            this.uxCutoffInstructionComboBox.UseSCR149144Fix = false;
            this.uxCutoffInstructionComboBox.ValueChangedTimerTick = 1000;
            this.uxCutoffInstructionComboBox.ValueChanged += new EventHandler<ComboBoxEx.ValueChangedEventArgs>(this.uxCutoffInstruction_ValueChanged);
            this.uxCutoffInstructionComboBox.DelayLoadData += new EventHandler<ComboBoxEx.DelayLoadEventArgs>(this.uxCutoffInstruction_DelayLoad);
            // 
            // CutoffDocumentRelationshipValue
            // 
            this.CutoffDocumentRelationshipValue.AutoEllipsis = true;
            resources.ApplyResources(this.CutoffDocumentRelationshipValue, "CutoffDocumentRelationshipValue");
            this.CutoffDocumentRelationshipValue.Name = "CutoffDocumentRelationshipValue";
            // 
            // CutoffLinkedActionValue
            // 
            this.CutoffLinkedActionValue.AutoEllipsis = true;
            resources.ApplyResources(this.CutoffLinkedActionValue, "CutoffLinkedActionValue");
            this.CutoffLinkedActionValue.Name = "CutoffLinkedActionValue";
            // 
            // CutoffLocationValue
            // 
            this.CutoffLocationValue.AutoEllipsis = true;
            resources.ApplyResources(this.CutoffLocationValue, "CutoffLocationValue");
            this.CutoffLocationValue.Name = "CutoffLocationValue";
            // 
            // CutoffIntervalValue
            // 
            this.CutoffIntervalValue.AutoEllipsis = true;
            resources.ApplyResources(this.CutoffIntervalValue, "CutoffIntervalValue");
            this.CutoffIntervalValue.Name = "CutoffIntervalValue";
            // 
            // CutoffCycleValue
            // 
            this.CutoffCycleValue.AutoEllipsis = true;
            resources.ApplyResources(this.CutoffCycleValue, "CutoffCycleValue");
            this.CutoffCycleValue.Name = "CutoffCycleValue";
            // 
            // CutoffTypeValue
            // 
            this.CutoffTypeValue.AutoEllipsis = true;
            resources.ApplyResources(this.CutoffTypeValue, "CutoffTypeValue");
            this.CutoffTypeValue.Name = "CutoffTypeValue";
            // 
            // CutoffDocumentRelationshipLabel
            // 
            resources.ApplyResources(this.CutoffDocumentRelationshipLabel, "CutoffDocumentRelationshipLabel");
            this.CutoffDocumentRelationshipLabel.Name = "CutoffDocumentRelationshipLabel";
            // 
            // CutoffLinkedActionLabel
            // 
            resources.ApplyResources(this.CutoffLinkedActionLabel, "CutoffLinkedActionLabel");
            this.CutoffLinkedActionLabel.Name = "CutoffLinkedActionLabel";
            // 
            // CutoffLocationLabel
            // 
            resources.ApplyResources(this.CutoffLocationLabel, "CutoffLocationLabel");
            this.CutoffLocationLabel.Name = "CutoffLocationLabel";
            // 
            // CutoffIntervalLabel
            // 
            resources.ApplyResources(this.CutoffIntervalLabel, "CutoffIntervalLabel");
            this.CutoffIntervalLabel.Name = "CutoffIntervalLabel";
            // 
            // CutoffCycleLabel
            // 
            resources.ApplyResources(this.CutoffCycleLabel, "CutoffCycleLabel");
            this.CutoffCycleLabel.Name = "CutoffCycleLabel";
            // 
            // CutoffTypeLabel
            // 
            resources.ApplyResources(this.CutoffTypeLabel, "CutoffTypeLabel");
            this.CutoffTypeLabel.Name = "CutoffTypeLabel";
            // 
            // uxCILables
            // 
            resources.ApplyResources(this.uxCILables, "uxCILables");
            this.uxCILables.Control1 = this.CutoffTypeValue;
            this.uxCILables.Control2 = this.CutoffCycleValue;
            this.uxCILables.Control3 = this.CutoffIntervalValue;
            this.uxCILables.Control4 = this.CutoffLocationValue;
            this.uxCILables.Control5 = this.CutoffLinkedActionValue;
            this.uxCILables.Control6 = this.CutoffDocumentRelationshipValue;
            this.uxCILables.Controls.Add(this.CutoffTypeValue);
            this.uxCILables.Controls.Add(this.CutoffCycleValue);
            this.uxCILables.Controls.Add(this.CutoffIntervalValue);
            this.uxCILables.Controls.Add(this.CutoffLocationValue);
            this.uxCILables.Controls.Add(this.CutoffLinkedActionValue);
            this.uxCILables.Controls.Add(this.CutoffDocumentRelationshipValue);
            this.uxCILables.Controls.Add(this.CutoffTypeLabel);
            this.uxCILables.Controls.Add(this.CutoffCycleLabel);
            this.uxCILables.Controls.Add(this.CutoffIntervalLabel);
            this.uxCILables.Controls.Add(this.CutoffLocationLabel);
            this.uxCILables.Controls.Add(this.CutoffLinkedActionLabel);
            this.uxCILables.Controls.Add(this.CutoffDocumentRelationshipLabel);
            this.uxCILables.Label1 = this.CutoffTypeLabel;
            this.uxCILables.Label2 = this.CutoffCycleLabel;
            this.uxCILables.Label3 = this.CutoffIntervalLabel;
            this.uxCILables.Label4 = this.CutoffLocationLabel;
            this.uxCILables.Label5 = this.CutoffLinkedActionLabel;
            this.uxCILables.Label6 = this.CutoffDocumentRelationshipLabel;
            this.uxCILables.MinimumControlWidth = 0;
            this.uxCILables.Name = "uxCILables";
            // 
            // CutoffInstructionDropDownControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxCILables);
            this.Controls.Add(this.uxCutoffInstructionComboBox);
            this.Name = "CutoffInstructionDropDownControl";
            this.VisibleChanged += new EventHandler(this.uxCutoffInstruction_VisibleChanged);
            this.uxCILables.ResumeLayout(false);
            this.uxCILables.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Type valueType = typeof(CutoffInstructionInfo);

        private IContainer components;
        private LfLabel CutoffTypeLabel;
        private LfLabel CutoffCycleLabel;
        private LfLabel CutoffIntervalLabel;
        private LfLabel CutoffLocationLabel;
        private LfLabel CutoffLinkedActionLabel;
        private LfLabel CutoffDocumentRelationshipLabel;
        private LfLabel CutoffTypeValue;
        private LfLabel CutoffCycleValue;
        private LfLabel CutoffIntervalValue;
        private LfLabel CutoffLocationValue;
        private LfLabel CutoffLinkedActionValue;
        private LfLabel CutoffDocumentRelationshipValue;
        private ComboBoxEx uxCutoffInstructionComboBox;
        private FlowPanelWithLabels uxCILables;

        /// <summary>
        /// It starts empty and only the delay-load handler writes to it; CachedRetentionSchedules
        /// exposes the same instance.
        /// </summary>
        private Dictionary<int, CutoffInstructionInfo> cachedCutoffInstructions = new Dictionary<int, CutoffInstructionInfo>();
        private Label uxCutoffNameValue;
        /// <summary>
        /// These three lists are null until InitializeExtraData succeeds. The display helpers check
        /// for null and fall back to NA.
        /// </summary>
        private List<LFCycleRA> calendarCycles;
        private List<LFRecordLocationRA> recordLocations;
        private List<LFLinkType> linkTypes;
    }
}
