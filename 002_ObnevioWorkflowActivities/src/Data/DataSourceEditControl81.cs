/*
 * Edits a string property of a workflow activity by letting the user pick one of the root
 * activity's data sources from a drop-down, and shows that source's type, host and authentication
 * summary below it. Load reads the property value and selects the matching source. Selection
 * changes call Save, which writes the chosen source's InternalId back, and then refresh the
 * summary labels. The drop-down list is filled lazily from the root activity. It always ends with
 * a manage entry whose value is null, and choosing it opens the data source manager dialog. The
 * isLoading, isRefreshingDataSourceList and ignoreIndexChange flags stop these paths from
 * triggering each other while a step is still running.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using Obnevio.UI;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.AttachedProperties.Design;
using Microsoft.Win32;

namespace Obnevio.Workflow.Activities.Data
{
    public class DataSourceEditControl81 : Obnevio.UI.EditPanel.EditPanelControlBase
    {
        #region Private Data

        /// <summary>
        /// True only while Load runs, so that selection changes made by Load do not write a value
        /// back through Save.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Metadata of the selected source, read by the Formatted* properties. It is reset to null
        /// when the context changes or the selection is cleared.
        /// </summary>
        private WorkflowDataSourceInfo sourceInfo;
		/// <summary>
		/// True while the delay-load handler fills the drop-down, so Save ignores any selection
		/// events raised during the fill.
		/// </summary>
		private bool isRefreshingDataSourceList = false;
        /// <summary>
        /// Last item selected through the drop-down, used to restore the selection when the manager
        /// dialog closes without naming a source.
        /// </summary>
        private Display<WorkflowDataSource> lastSelectedDataSource;
        /// <summary>
        /// Set by ManageDataSources so that the selection changes it makes itself are ignored by
        /// the selection handler.
        /// </summary>
        private bool ignoreIndexChange;

        #endregion

        #region Designer Fields

        private System.ComponentModel.IContainer components;
        private Obnevio.UI.ComboBoxEx uxDataSources;
        private Obnevio.UI.AutoSizingLabel uxAuthentication;
        private Obnevio.UI.AutoSizingLabel uxHostName;
        private Obnevio.UI.AutoSizingLabel uxSourceType;
        private System.Windows.Forms.Label uxHostLabel;
        private System.Windows.Forms.Label uxTypeLabel;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel;
        private System.Windows.Forms.ToolTip uxTooltip;
        private Obnevio.UI.AutoSizingLabel uxAuthenticationLabel;
        private Obnevio.UI.FlatButton uxRefresh;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts every summary label as not specified until a source is loaded. The refresh icon
        /// is converted to a 16x16 bitmap, and the icon is disposed at once. The bitmap stays with
        /// the button and is disposed in Dispose.
        /// </summary>
        public DataSourceEditControl81()
        {
            InitializeComponent();
            uxHostName.Text = Obnevio.Workflow.Resources.Not_Specified;
            uxSourceType.Text = Obnevio.Workflow.Resources.Not_Specified;
            uxAuthentication.Text = Obnevio.Workflow.Resources.Not_Specified;
            using (Icon iconImage = new Icon(Obnevio.Workflow.CommonWorkflowIcons.Refresh, 16, 16))
            {
                this.uxRefresh.Image = iconImage.ToBitmap();
            }

            // All three value labels share one handler, so a change in any of their heights relays
            // out the panel and resizes this control.
            this.uxHostName.HeightChanged += HandleHostNameHeightChanged;
            this.uxSourceType.HeightChanged += HandleHostNameHeightChanged;
            this.uxAuthentication.HeightChanged += HandleHostNameHeightChanged;
        }

        #endregion

        #region EditPanelControlBase Overrides

        public override Type ExpectedValueType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Null when nothing is selected, and also when the manage entry is selected, because that
        /// entry wraps a null value.
        /// </summary>
        public WorkflowDataSource SelectedDataSource
        {
            get
            {
                if (this.uxDataSources.SelectedItem is Display<WorkflowDataSource>)
                {
                    return ((Display<WorkflowDataSource>)uxDataSources.SelectedItem).Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Null unless the context instance is an IActivityProxyEx whose root activity is an
        /// IAttachedPropertyContainer. Unlike RefreshDataSources, this reads the sources with
        /// GetDataSources and does not synchronize them.
        /// </summary>
        public WorkflowDataSourceCollection DataSourcesContainer
        {
            get
            {
                IActivityProxyEx instance = Context != null && Context.Instance is IActivityProxyEx ? (IActivityProxyEx)Context.Instance : null;
                IAttachedPropertyContainer root = instance?.RootActivity as IAttachedPropertyContainer;
                if (root != null)
                {
                    return root.GetDataSources();
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the text contained in the Source Type label
        /// </summary>
        protected virtual string FormattedSourceType
        {
            get
            {
                // A new summary provider is built from the current sourceInfo on each read. A null
                // or empty source falls back to the not specified text, so a blank string never
                // reaches the label.
                WorkflowDataSourceInfoSummaryProvider summaryProvider = new WorkflowDataSourceInfoSummaryProvider(SourceInformation);
                string source = summaryProvider.Source;
                if (String.IsNullOrEmpty(source))
                {
                    source = Resources.NotSpecified;
                }
                return source;
            }
        }

        /// <summary>
        /// Gets the text contained in the Host Name label
        /// </summary>
        protected virtual string FormattedHostName
        {
            get
            {
                // Same pattern as FormattedSourceType. For example, an empty host string comes
                // back as Resources.NotSpecified.
                WorkflowDataSourceInfoSummaryProvider summaryProvider = new WorkflowDataSourceInfoSummaryProvider(SourceInformation);
                string host = summaryProvider.Host;
                if (String.IsNullOrEmpty(host))
                {
                    host = Resources.NotSpecified;
                }
                return host;
            }
        }

        /// <summary>
        /// Gets the text contained in the Authentication Type label
        /// </summary>
        protected virtual string FormattedAuthentication
        {
            get
            {
                WorkflowDataSourceInfoSummaryProvider summaryProvider = new WorkflowDataSourceInfoSummaryProvider(SourceInformation);
                string authentication = summaryProvider.Authentication;
                if (String.IsNullOrEmpty(authentication))
                {
                    authentication = Resources.NotSpecified;
                }
                return authentication;
            }
        }

        /// <summary>
        /// Gets the source information containing metadata for a data source
        /// </summary>
        private WorkflowDataSourceInfo SourceInformation
        {
            get
            {
                return sourceInfo;
            }
        }

        /// <summary>
        /// Gets the activity whose property is being edited
        /// </summary>
        private IActivityProxyEx ContextActivity
        {
            get
            {
                if (Context != null && Context.Instance is IActivityProxyEx)
                {
                    return Context.Instance as IActivityProxyEx;
                }

                return null;
            }
        }

        /// <summary>
        /// Height is the flow panel's top offset plus its preferred height at the proposed width,
        /// the same sum HandleHostNameHeightChanged applies to Height.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            return uxFlowPanel.Top + uxFlowPanel.GetPreferredSize(new Size(proposedWidth, Height)).Height;
        }

        public override void Load()
        {
            isLoading = true;
            try
            {
                // The property value is used as the lookup key into the collection. A null
                // collection or an unknown key leads to the empty state below.
                string sourceName = (string)Value;
                WorkflowDataSourceCollection dataSources = DataSourcesContainer;
                WorkflowDataSource dataSource = null;
                if (dataSources != null)
                {
                    dataSource = dataSources.GetProperty(sourceName);
                }

                if (dataSource != null)
                {
                    var item = new Display<WorkflowDataSource>(dataSource);
                    // Assigning sourceInfo before reading the Formatted* properties is required,
                    // because they build their text from it.
                    uxDataSources.SelectItem(item);
                    this.sourceInfo = item.Value.Info;
                    uxHostName.Text = FormattedHostName;
                    // The host caption reads Provider when the info has the IsProvider flag, and
                    // Database otherwise.
                    uxHostLabel.Text = SourceInformation.HasFlag(WorkflowDataSourceInfoFlags.IsProvider) ? 
                        Resources.Provider : Resources.Database;
                    uxSourceType.Text = FormattedSourceType;
                    uxAuthentication.Text = FormattedAuthentication;
                }
                else
                {
                    // Both SelectedItem and SelectedIndex are cleared, and the host caption is
                    // reset to Database, so no text from an earlier source stays visible.
                    uxDataSources.SelectedItem = null;
                    uxDataSources.SelectedIndex = -1;
                    uxHostLabel.Text = Resources.Database;
                    uxHostName.Text = Resources.NotSpecified;
                    uxSourceType.Text = Resources.NotSpecified;
                    uxAuthentication.Text = Resources.NotSpecified;
                }
            }
            finally
            {
                // The finally block clears the flag even if a lookup throws, so later Saves are
                // not suppressed for good.
                isLoading = false;
            }
        }

        /// <summary>
        /// Does nothing during Load or while the list is being filled. Otherwise it writes the
        /// selected source's InternalId, or an empty string when nothing real is selected. Value is
        /// assigned only when the text actually differs.
        /// </summary>
        public override void Save()
        {
            if (isLoading || isRefreshingDataSourceList)
            {
                return;
            }

            WorkflowDataSource dataSource = this.SelectedDataSource;
            string currentText = Value as string;
            string newText = dataSource != null ? dataSource.InternalId : String.Empty;
            if (!String.Equals(currentText, newText))
            {
                Value = newText;
            }
        }

        public override void EditProperty()
        {
            // Set focus on the combo box and pop it open if no value is selected
            this.uxDataSources.Focus();
            if (this.uxDataSources.SelectedItem == null)
            {
                this.uxDataSources.DroppedDown = true;
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxDataSources.Enabled = !ReadOnly;
            uxRefresh.Visible = !ReadOnly;
            // Read-only mode hides the refresh button, so the combo box stretches to the button's
            // right edge. Otherwise it stops 6 pixels short of the button. For example, with Left
            // 0 and the button spanning 200 to 224, the width is 224 in read-only mode and 194
            // otherwise.
            uxDataSources.Width = ReadOnly ? uxRefresh.Right - uxDataSources.Left : uxRefresh.Left - uxDataSources.Left - 6;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Any external change to the value reloads the selection and the labels.
            Load();
        }

        protected override void OnContextChanged()
        {
            // Marking the list as not loaded makes the next drop-down fetch the sources again for
            // the new context instead of reusing the old list.
            sourceInfo = null;
            uxDataSources.IsDataLoaded = false;
            base.OnContextChanged();
        }

        /// <summary>
        /// Synchronizes the data sources on the root activity and returns them, or null when no
        /// suitable root exists. With updateUI false the combo's loaded flag is left untouched,
        /// which the delay-load handler relies on.
        /// </summary>
        private WorkflowDataSourceCollection RefreshDataSources(bool updateUI = true)
        {
            IActivityProxyEx instance = Context != null && Context.Instance is IActivityProxyEx ? (IActivityProxyEx)Context.Instance : null;
            IAttachedPropertyContainer root = instance?.RootActivity as IAttachedPropertyContainer;
            if (root != null)
            {
                var currentDataSources = root.SynchronizeDataSources(options: new PropertyDesignerOptions(this));
                if (updateUI)
                {
                    uxDataSources.IsDataLoaded = true;
                }

                return currentDataSources;
            }

            return null;
        }

        private void HandleDataSourcesDelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            WorkflowDataSourceCollection sources = RefreshDataSources(false);
            // The flag is raised only after the sources have been fetched, and it covers just the
            // adding of items.
            isRefreshingDataSourceList = true;
            try
            {
                if (sources != null)
                {
                    foreach (var source in sources)
                    {
                        var displaySource = new Display<WorkflowDataSource>(source);
                        e.Add(displaySource);
                    }
                }

                //append manage command at the end
                e.Add(new Display<WorkflowDataSource>(null, Resources.ManageCommand));
            }
            finally
            {
                isRefreshingDataSourceList = false;
            }
        }

        private void HandleHostNameHeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // UpdateLayout returns the panel's new size, so the control grows or shrinks to fit
            // labels that wrapped or unwrapped.
            Size size = uxFlowPanel.UpdateLayout();
            Height = uxFlowPanel.Top + size.Height;
        }

        private void HandleDataSourcesSelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = uxDataSources.SelectedItem;
            // Selections made inside ManageDataSources are ignored here, which keeps the dialog
            // from being opened again while it is handled.
            if (selectedItem == null || ignoreIndexChange)
            {
                return;
            }

            if (selectedItem is Display<WorkflowDataSource> && ((Display<WorkflowDataSource>)selectedItem).Value is null )
            {
                // After the dialog closes the combo holds a real source or nothing, so Save then
                // writes that source's id or an empty string.
                ManageDataSources();
                Save();
            }
            else
            {
                Save(); 
            }

            // Records whatever is selected now, which may be a source the dialog just selected.
            lastSelectedDataSource = (uxDataSources.SelectedItem == null) ? null : uxDataSources.SelectedItem as Display<WorkflowDataSource> ;
            //Set the source info from the selected data source
            this.SetDataSourceInfo();
        }

        private void ManageDataSources()
        {
            try
            {
                //Prevent reentrancy if the uxDataSources_SelectedIndexChanged fires while we're in
                //the middle of processing it:
                this.ignoreIndexChange = true;

                // The default connection and the dialog are both disposed once the selection has
                // been worked out.
                using (WorkflowConnection currentConnection = WorkflowConnection.CreateDefaultConnection())
                {
                    using (var manager = new DataSourceManagerDialog(currentConnection))
                    {
                        // The suggested name is built from the
                        // Workflow.Resources.DataSourceAutoName format and the activity's display
                        // name.
                        manager.SuggestedNewDataSourceName = string.Format(Workflow.Resources.DataSourceAutoName, ContextActivity.DisplayName);
                        manager.ShowDialog(this);
                        //refresh drop down list and select newly added or updated data source
                        uxDataSources.SelectedItem = null;
                        uxDataSources.IsDataLoaded = false;
                        uxDataSources.UpdateList();
                        string newOrUpdatedDSName = manager.SelectedDataSource;
                        if (!string.IsNullOrEmpty(newOrUpdatedDSName))
                        {
                            IActivityProxyEx instance = Context != null && Context.Instance is IActivityProxyEx ? (IActivityProxyEx)Context.Instance : null;
                            IAttachedPropertyContainer root = instance?.RootActivity as IAttachedPropertyContainer;
                            if (root != null)
                            {
                                // The sources are synchronized again so that a source created in
                                // the dialog can be found by name. The match ignores case, and the
                                // first match wins.
                                WorkflowDataSourceCollection dataSources = root.SynchronizeDataSources(options: new PropertyDesignerOptions(this));
                                WorkflowDataSource wds = null;
                                foreach (WorkflowDataSource ds in dataSources)
                                {
                                    if (string.Equals(ds.Name, newOrUpdatedDSName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        wds = ds;
                                        break;
                                    }
                                }
                                //if found new or updated data source with same name, select accordingly
                                if (wds != null)
                                {
                                    Display<WorkflowDataSource> dDS = new Display<WorkflowDataSource>(wds, wds.Name);
                                    uxDataSources.SelectItem(dDS);
                                }
                            }
                        }
                        else
                        {
                            //if no data source is selected, select the last selected
                            //if we can't find the last selected in combobox, then unselect dsName
                            if (lastSelectedDataSource != null)
                            {
                                bool foundLastSelectedDataSource = false;
                                // Each combo item is compared with the remembered item through
                                // IComparable. If none compares equal, the selection is cleared.
                                foreach (IComparable ind in uxDataSources.Items)
                                {
                                    if (ind.CompareTo(lastSelectedDataSource) == 0)
                                    {
                                        uxDataSources.SelectItem (lastSelectedDataSource, false);
                                        foundLastSelectedDataSource = true;
                                        break;
                                    }
                                }
                                if (!foundLastSelectedDataSource)
                                {
                                    uxDataSources.SelectedItem = null;
                                }
                            }

                        }
                        // Keeps lastSelectedDataSource consistent with the combo, so a later
                        // restore does not pick an item that has been dropped.
                        if (uxDataSources.SelectedItem == null)
                        {
                            lastSelectedDataSource = null;
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure in the dialog or the reload is shown to the user instead of
                // propagating, and the finally block below re-enables the selection handler.
                ShortErrorDialog.ShowDialog(exception, this);
            }
            finally
            {
                this.ignoreIndexChange = false;
            }
        }

        /// <summary>
        /// Sets the source information based on the Data Source selected
        /// </summary>
        private void SetDataSourceInfo()
        {
            // Mirrors the labelling done in Load, but works from the live combo selection rather
            // than the stored property value.
            WorkflowDataSource selectedDataSource = this.SelectedDataSource;
            if (selectedDataSource != null)
            {
                this.sourceInfo = selectedDataSource.Info;
                uxHostName.Text = FormattedHostName;
                uxHostLabel.Text = SourceInformation.HasFlag(WorkflowDataSourceInfoFlags.IsProvider) ? Resources.Provider : Resources.Database;
                uxSourceType.Text = FormattedSourceType;
                uxAuthentication.Text = FormattedAuthentication;
            }
            else
            {
                this.sourceInfo = null;
                uxHostName.Text = Resources.Not_Specified;
                uxSourceType.Text = Resources.Not_Specified;
                uxAuthentication.Text = Resources.Not_Specified;
            }
        }

        #endregion

        #region Private Methods
        private void HandleRefreshLinkClicked(object sender, EventArgs e)
        {
            // Only marks the list as stale. The sources are fetched again the next time the
            // drop-down asks for its data.
            uxDataSources.IsDataLoaded = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The button's image is the bitmap created in the constructor, which this control
            // disposes itself.
            if (uxRefresh.Image!=null)
            {
                uxRefresh.Image.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The combo's ValueChanged event is routed to HandleDataSourcesSelectedIndexChanged, and
        /// DelayLoadData to the lazy fill handler. The flow panel pairs each caption label with its
        /// value label. The refresh button's Click handler only marks the list as stale.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSourceEditControl81));
            this.uxDataSources = new Obnevio.UI.ComboBoxEx();
            this.uxAuthentication = new Obnevio.UI.AutoSizingLabel();
            this.uxHostName = new Obnevio.UI.AutoSizingLabel();
            this.uxSourceType = new Obnevio.UI.AutoSizingLabel();
            this.uxAuthenticationLabel = new Obnevio.UI.AutoSizingLabel();
            this.uxHostLabel = new System.Windows.Forms.Label();
            this.uxTypeLabel = new System.Windows.Forms.Label();
            this.uxFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.uxRefresh = new Obnevio.UI.FlatButton();
            this.uxFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxDataSources
            // 
            resources.ApplyResources(this.uxDataSources, "uxDataSources");
            this.uxDataSources.DropDownMaxExtraWidth = 39;
            this.uxDataSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxDataSources.DropDownWidth = 214;
            this.uxDataSources.FormattingEnabled = true;
            this.uxDataSources.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxDataSources.IsDataLoaded = false;
            this.uxDataSources.Name = "uxDataSources";
            this.uxDataSources.UserDelayLoadData = null;
            this.uxDataSources.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleDataSourcesDelayLoadData);
            this.uxDataSources.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleDataSourcesSelectedIndexChanged);
            // 
            // uxAuthentication
            // 
            resources.ApplyResources(this.uxAuthentication, "uxAuthentication");
            this.uxAuthentication.AutoEllipsis = true;
            this.uxAuthentication.MaximumHeight = 0;
            this.uxAuthentication.Name = "uxAuthentication";
            // 
            // uxHostName
            // 
            resources.ApplyResources(this.uxHostName, "uxHostName");
            this.uxHostName.AutoEllipsis = true;
            this.uxHostName.MaximumHeight = 0;
            this.uxHostName.Name = "uxHostName";
            // 
            // uxSourceType
            // 
            resources.ApplyResources(this.uxSourceType, "uxSourceType");
            this.uxSourceType.AutoEllipsis = true;
            this.uxSourceType.MaximumHeight = 0;
            this.uxSourceType.Name = "uxSourceType";
            // 
            // uxAuthenticationLabel
            // 
            resources.ApplyResources(this.uxAuthenticationLabel, "uxAuthenticationLabel");
            this.uxAuthenticationLabel.MaximumHeight = 0;
            this.uxAuthenticationLabel.Name = "uxAuthenticationLabel";
            // 
            // uxHostLabel
            // 
            resources.ApplyResources(this.uxHostLabel, "uxHostLabel");
            this.uxHostLabel.Name = "uxHostLabel";
            // 
            // uxTypeLabel
            // 
            resources.ApplyResources(this.uxTypeLabel, "uxTypeLabel");
            this.uxTypeLabel.Name = "uxTypeLabel";
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.Control1 = this.uxSourceType;
            this.uxFlowPanel.Control2 = this.uxHostName;
            this.uxFlowPanel.Control3 = this.uxAuthentication;
            this.uxFlowPanel.Controls.Add(this.uxSourceType);
            this.uxFlowPanel.Controls.Add(this.uxHostName);
            this.uxFlowPanel.Controls.Add(this.uxAuthentication);
            this.uxFlowPanel.Controls.Add(this.uxTypeLabel);
            this.uxFlowPanel.Controls.Add(this.uxHostLabel);
            this.uxFlowPanel.Controls.Add(this.uxAuthenticationLabel);
            this.uxFlowPanel.Label1 = this.uxTypeLabel;
            this.uxFlowPanel.Label2 = this.uxHostLabel;
            this.uxFlowPanel.Label3 = this.uxAuthenticationLabel;
            this.uxFlowPanel.MinimumControlWidth = 0;
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxRefresh
            // 
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.BorderColor = System.Drawing.Color.Black;
            this.uxRefresh.DisabledAlpha = ((byte)(200));
            this.uxRefresh.DisabledImage = null;
            this.uxRefresh.DisabledStyle = Obnevio.UI.FlatButton.DisabledDrawStyle.Alpha;
            this.uxRefresh.DrawBorder = true;
            this.uxRefresh.HotColor = System.Drawing.SystemColors.Control;
            this.uxRefresh.Image = null;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.PressedColor = System.Drawing.SystemColors.ControlDark;
            this.uxRefresh.RightToLeftLayout = false;
            this.uxRefresh.StretchImage = false;
            this.uxRefresh.TreatDoubleClicksAsTwoSingleClicks = true;
            this.uxRefresh.Click += new System.EventHandler(this.HandleRefreshLinkClicked);
            // 
            // DataSourceEditControl81
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxDataSources);
            this.Controls.Add(this.uxFlowPanel);
            this.Name = "DataSourceEditControl81";
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
