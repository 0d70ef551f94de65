/*
 * Shows a drop-down of retention schedules read from the repository, with a panel of labels
 * describing the selected schedule. The combo box loads its items lazily through its DelayLoadData
 * event. That handler opens a connection from the profile exposed by Context.Instance, fills the
 * list, refreshes CachedRetentionSchedules and reselects the previous Value by name. Selecting an
 * item, by the user or through the Value setter, runs updateRSDetails, which fills the detail
 * labels and raises ValueChanged. GetRSById reads one schedule on demand over its own connection
 * and does not touch the cache.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Connection.Lfso.RepositoryAccess91;
using Obnevio.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    public partial class RetentionScheduleDropDownControl : FlowPanelWithLabels
    {
        private bool readOnly;
        /// <summary>
        /// Keyed by schedule Id and filled only by the delay-load handler; a later load overwrites
        /// entries with the same Id, so each Id holds the most recently loaded schedule.
        /// </summary>
        private Dictionary<int, RetentionScheduleInfo> cachedRetentionSchedules = new Dictionary<int, RetentionScheduleInfo>();
        private Type valueType = typeof(RetentionScheduleInfo);

        public RetentionScheduleDropDownControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Default edit control used to edit the values of objects of type <see cref="RetentionScheduleInfo"/>.
        /// </summary>
        public ComboBoxEx RetentionScheduleComboBox
        {
            get { return this.uxRetentionScheduleComboBox; }
            set { this.uxRetentionScheduleComboBox = value; }
        }

        /// <summary>
        /// Raised when the <see cref="Value"/> is changed
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// The <see cref="ITypeDescriptorContext"/> assigned by the associated <see cref="UITypeEditor"/>.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the retention schedules has been loaded into the combo.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDataLoaded
        {
            get
            {
                // Delegates to the combo box, so setting this to false lets the combo box decide
                // when to raise DelayLoadData again.
                return this.RetentionScheduleComboBox.IsDataLoaded;
            }
            set
            {
                this.RetentionScheduleComboBox.IsDataLoaded = value;
            }
        }

        /// <summary>
        /// Gets or sets the Type of value supported by the edit control.  Defaults to RetentionScheduleInfo.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Type ValueType
        {
            get
            {
                return valueType;
            }
            set
            {
                valueType = value;
            }
        }


        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RetentionScheduleInfo Value
        {
            // The selected combo item cast to RetentionScheduleInfo; null when nothing is
            // selected.
            get { return ((RetentionScheduleInfo)this.RetentionScheduleComboBox.SelectedItem); }
            set
            {
                // Skips the reselect and the detail refresh when the value matches the current
                // selection. Otherwise the labels are rebuilt, which also raises ValueChanged if
                // the new schedule has a non-zero Id.
                if (this.Value != value)
                {
                    this.uxRetentionScheduleComboBox.SelectItem(value, true);
                    updateRSDetails();
                }
            }
        }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                if (readOnly != value)
                {
                    this.readOnly = value;
                }
            }
        }
        private ConnectionProfile Profile
        {
            get
            {
                // Yields a profile only when Context has been assigned and its Instance implements
                // IConnectionProfile. In every other case it yields null, and callers then skip
                // any repository access.
                return this.Context != null && this.Context.Instance is Workflow.ComponentModel.IConnectionProfile
                    ? ((Workflow.ComponentModel.IConnectionProfile)this.Context.Instance).ConnectionProfile
                    : null;
            }
        }

        /// <summary>
        /// Raises ValueChanged with empty arguments; it is reached through updateRSDetails only
        /// when a schedule with a non-zero Id is selected.
        /// </summary>
        public virtual void OnValueChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, System.EventArgs.Empty);
            }
        }

        public Dictionary<int, RetentionScheduleInfo> CachedRetentionSchedules
        {
            get { return this.cachedRetentionSchedules; }
        }
        /// <summary>
        /// Returns null when no profile is available or when any step throws, such as opening the
        /// connection or looking up the Id. Callers therefore cannot tell an unknown Id from a
        /// failed connection.
        /// </summary>
        public RetentionScheduleInfo GetRSById(int id)
        {
            ConnectionProfile profile = this.Profile;
            if (profile == null)
            {
                return null;
            }
            try
            {
                ConnectionInfo connInfo = profile.ToConnectionInfo();
                // The connection is opened per call and disposed when the block exits, including
                // on the early return.
                using (LFConnection lfc = LFConnection.OpenConnection(connInfo))
                {
                    LFRetentionScheduleRA rs = lfc.Repository.GetRetentionScheduleById(id);
                    RetentionScheduleInfo retRs = new RetentionScheduleInfo()
                    {
                        Id = rs.Id,
                        Name = rs.Name,
                        Type = rs.Type,
                        RetainFor = rs.GetHoldMonths(rs.Info),
                        Location = rs.GetLocation(rs.Info),
                        KeepMetadata = rs.GetMetaDataInfo(rs.Info),
                        AltEvent = rs.GetAltEvent(rs.Info),
                        AltSchedule = rs.GetAltSchedule(rs.Info)
                    };
                    return retRs;
                }
            }
            catch
            {
                return null;
            }
        } // GetRsById

        private void uxRetentionSchedule_ValueChanged(object sender, ComboBoxEx.ValueChangedEventArgs e)
        {
            updateRSDetails();
        }

        private void updateRSDetails()
        {
            // Treats no selection and an Id of 0 alike, showing the not-available text in all six
            // labels and raising no ValueChanged.
            if (((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem) == null || ((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem).Id == 0)
            {
                this.uxRSTypeValue.Text = Workflow.Resources.Records_Management_NA;
                this.uxRSRetainForValue.Text = Workflow.Resources.Records_Management_NA;
                this.uxRSLocationValue.Text = Workflow.Resources.Records_Management_NA;
                this.uxRSKeepMetadataValue.Text = Workflow.Resources.Records_Management_NA;
                this.uxRSAltEventValue.Text = Workflow.Resources.Records_Management_NA;
                this.uxRSAltScheduleValue.Text = Workflow.Resources.Records_Management_NA;
            }
            else
            {
                this.uxRSTypeValue.Text = convertString(((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem).Type);
                // A negative month count is turned into the not-available text by
                // GenerateRetainForString rather than into a duration.
                this.uxRSRetainForValue.Text = GenerateRetainForString(((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem).RetainFor) ?? "N/A";
                this.uxRSLocationValue.Text = convertString(((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem).Location);
                this.uxRSKeepMetadataValue.Text = GenerateKeepMetadataString(((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem).KeepMetadata) ?? "N/A";
                this.uxRSAltEventValue.Text = convertString(((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem).AltEvent);
                this.uxRSAltScheduleValue.Text = convertString(((RetentionScheduleInfo)RetentionScheduleComboBox.SelectedItem).AltSchedule);

                // Raised only from this branch, so moving to an empty or zero-Id selection
                // refreshes the labels silently.
                this.OnValueChanged();
            }
        } // updateRSDetails

        /// <summary>
        /// Null and empty strings both map to the resource not-available text; any other string is
        /// shown unchanged.
        /// </summary>
        private string convertString(string data) // this is a helper function to convert null or empty strings to N/A
        {
            if (string.IsNullOrEmpty(data))
            {
                return Workflow.Resources.Records_Management_NA;
            }
            return data;
        } // convertString
        
        /// <summary>
        /// Creates a new <see cref="RetentionScheduleInfo"/> object from all the Retention Schedules
        /// </summary>
        private void uxRetentionSchedule_DelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            ConnectionProfile profile = this.Profile;
            // Without a profile the load is cancelled, so the combo box stays empty.
            if(profile != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // The name of the current selection is captured before the list is refilled,
                    // so the same schedule can be reselected afterwards.
                    string existingRSTypeValue = this.Value == null ? null : this.Value.Name;

                    ConnectionInfo connInfo = profile.ToConnectionInfo();
                    using (LFConnection lfc = LFConnection.OpenConnection(connInfo))
                    {
                        LFRetentionScheduleRA[] rsArr = lfc.Repository.GetAllRetentionSchedules();
                        foreach (LFRetentionScheduleRA rs in rsArr)
                        {
                            RetentionScheduleInfo retRs = new RetentionScheduleInfo()
                            {
                                Id = rs.Id,
                                Name = rs.Name,
                                Type = rs.Type,
                                RetainFor = rs.GetHoldMonths(rs.Info),
                                Location = rs.GetLocation(rs.Info),
                                KeepMetadata = rs.GetMetaDataInfo(rs.Info),
                                AltEvent = rs.GetAltEvent(rs.Info),
                                AltSchedule = rs.GetAltSchedule(rs.Info)
                            };
                            e.Add(retRs);

                            // Adds new Ids and replaces existing ones, so repeated loads never
                            // throw on a duplicate key.
                            if (!cachedRetentionSchedules.ContainsKey(retRs.Id))
                            {
                                cachedRetentionSchedules.Add(retRs.Id, retRs);
                            }
                            else
                            {
                                cachedRetentionSchedules[retRs.Id] = retRs;
                            } // cacheRetentionSchedule
                            // Matching is by Name, not Id. If several schedules share the name,
                            // the last one in the repository's order becomes the selected item.
                            if (existingRSTypeValue == retRs.Name)
                            {
                                e.SelectedItem = retRs;
                            }
                        }
                    }
                }
                finally
                {
                    // Restores the cursor even when the repository call throws; the exception
                    // itself is not caught here.
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Splits a month count into whole years and leftover months for the duration format. For
        /// example, 30 gives 30 / 12 = 2 years and 30 % 12 = 6 months; 0 gives 0 and 0.
        /// </summary>
        private string GenerateRetainForString(int months)
        {
            if (months < 0)
            {
                return Workflow.Resources.Records_Management_NA;
            }
            else
            {
                int years = months / 12;
                int monthsLeftover = months % 12;
                return string.Format(Workflow.Resources.RecordsManagement_DurationDisplay, years, monthsLeftover);
            }
        }

        /// <summary>
        /// Maps true, false and null to the Yes, No and not-available resource strings.
        /// </summary>
        private string GenerateKeepMetadataString(bool? keepMetadata)
        {
            // True - Yes; False - No; null - N/A
            if (keepMetadata == null)
            {
                return Workflow.Resources.Records_Management_NA;
            }
            if (keepMetadata == true)
            {
                return Workflow.Resources.RecordsManagement_Yes;
            }
            if(keepMetadata == false)
            {
                return Workflow.Resources.RecordsManagement_No;
            }
            return Workflow.Resources.Records_Management_NA;
        }
    }
}
