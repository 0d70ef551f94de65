/*
 * Property editor that lets the user pick a SharePoint server connection from the web services
 * attached to the workflow's root activity. It stores the chosen server's InternalId string as the
 * edited value. Load maps the current Value back to a combo item and fills the host and
 * authentication labels. Save writes the selected server's id back, and any value change reloads
 * the control. The combo list fills lazily from freshly synchronized services, showing
 * SharePoint-type ones plus a manage entry that opens the server manager instead of saving. The
 * isLoading and isRefreshingServerList flags stop Save from running while the control changes the
 * selection itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Collections;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities.SharePoint;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    public partial class SharePointServerEditControl : EditPanelControlBase
    {
        /// <summary>
        /// True only while Load runs. Selection changes made by Load reach Save through the combo's
        /// ValueChanged handler, and this flag makes Save ignore them.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// True while the delay-load handler adds items to the combo. Save does nothing during that
        /// window.
        /// </summary>
        private bool isRefreshingServerList;
        private bool ignoreIndexChange;

        /// <summary>
        /// The icon is converted to a 16x16 bitmap and then disposed. The bitmap stays on uxRefresh
        /// until the control's Dispose releases it. Both labels share one height handler, so
        /// wrapping host or user text resizes the whole control.
        /// </summary>
        public SharePointServerEditControl() : base()
        {
            this.InitializeComponent();
            this.uxHostName.Text = Resources.Not_Specified;
            this.uxAuthentication.Text = Resources.Not_Specified;

            using (Icon icon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
            {
                this.uxRefresh.Image = icon.ToBitmap();
            }

            this.uxHostName.HeightChanged += this.HandleHostNameHeightChanged;
            this.uxAuthentication.HeightChanged += this.HandleHostNameHeightChanged;
        }

        /// <summary>
        /// The edited value is the server's InternalId string, not the WorkflowWebService object.
        /// </summary>
        public override Type ExpectedValueType => typeof(string);

        /// <summary>
        /// Null when nothing is selected, and also when the manage entry is selected, because that
        /// entry wraps a null value.
        /// </summary>
        public WorkflowWebService SelectedServer
        {
            get
            {
                return ((this.uxServers.SelectedItem as Display<WorkflowWebService>)?.Value);
            }
        }

        /// <summary>
        /// Returns null when there is no Context, when its instance is not an IActivityProxyEx, or
        /// when its root activity is not an IAttachedPropertyContainer. Unlike RefreshServers, it
        /// reads the attached services without synchronizing them.
        /// </summary>
        public WorkflowWebServiceCollection Servers
        {
            get
            {
                IActivityProxyEx proxy = this.Context != null && this.Context.Instance is IActivityProxyEx
                                             ? (IActivityProxyEx)this.Context.Instance
                                             : null;
                IAttachedPropertyContainer parent = proxy?.RootActivity as IAttachedPropertyContainer;
                return parent != null ? AttachedPropertyUtils.GetWebServices(parent, true) : null;
            }
        }

        /// <summary>
        /// Falls back to the not-specified text when no server is selected or when its ServiceURL
        /// is null or empty.
        /// </summary>
        protected virtual string FormattedHostName
        {
            get
            {
                WorkflowWebService server = this.SelectedServer;
                string uri = null;
                if (server != null)
                {
                    uri = server.ServiceURL;
                }

                if (string.IsNullOrEmpty(uri))
                {
                    uri = Resources.NotSpecified;
                }

                return uri;
            }
        }

        /// <summary>
        /// Shows the server's User when it is set. With no user, a server that has a ServiceURL
        /// shows the default-authentication text, and a server without one shows not-specified. For
        /// example, User empty and ServiceURL set gives DefaultAuthentication.
        /// </summary>
        protected virtual string FormattedAuthentication
        {
            get
            {
                WorkflowWebService server = this.SelectedServer;
                string user = null;
                string uri = null;

                if (server != null)
                {
                    user = server.User;
                    uri = server.ServiceURL;
                }

                if (string.IsNullOrEmpty(user))
                {
                    user = string.IsNullOrEmpty(uri) ? Resources.NotSpecified : CommonWorkflowStrings.DefaultAuthentication;
                }

                return user;
            }
        }

        private IActivityProxyEx ContextActivity => this.Context != null && this.Context.Instance is IActivityProxyEx ? this.Context.Instance as IActivityProxyEx : null;

        #region EditPanelControlBase Methods

        /// <summary>
        /// The height is the panel's top, plus its preferred height at the proposed width, plus its
        /// bottom margin. It therefore grows as the labels wrap at narrower widths.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            return this.uxFlowPanel.Top + this.uxFlowPanel.GetPreferredSize(new Size(proposedWidth, this.Height)).Height + this.uxFlowPanel.Margin.Bottom;
        }

        public override void Load()
        {
            // The finally block clears the flag even if the lookup throws, so Save is not left
            // permanently disabled.
            this.isLoading = true;
            try
            {
                string id = (string)this.Value;
                WorkflowWebServiceCollection allWebServices = this.Servers;
                WorkflowWebService service = null;
                if (allWebServices != null)
                {
                    service = allWebServices.GetProperty(id);
                }

                // If there is no services collection or GetProperty finds nothing for the id, the
                // selection is cleared and both labels show not-specified.
                if (service != null)
                {
                    Display<WorkflowWebService> item = new Display<WorkflowWebService>(service);
                    this.uxServers.SelectItem(item, true);

                    // let's update things in case it's a different server
                    this.uxHostName.Text = this.FormattedHostName;
                    this.uxAuthentication.Text = this.FormattedAuthentication;
                }
                else
                {
                    this.uxServers.SelectedItem = null;
                    this.uxServers.SelectedIndex = -1;
                    this.uxHostName.Text = Resources.NotSpecified;
                    this.uxAuthentication.Text = Resources.NotSpecified;
                }
            }
            finally
            {
                this.isLoading = false;
            }
        }

        public override void Save()
        {
            // Ignored while Load or the delay-load handler is running. With no selected server the
            // new id is an empty string, so a null Value compared with "" counts as a change and
            // becomes "".
            if (!this.isLoading && !this.isRefreshingServerList)
            {
                WorkflowWebService server = this.SelectedServer;

                string oldId = this.Value as string;
                string newId = server != null ? server.InternalId : string.Empty;
                if (!string.Equals(oldId, newId))
                {
                    // we only need to update if we've changed the connection
                    this.Value = newId;
                }
                else if (this.Context != null && this.ContextActivity != null && !ContextActivity.IsValid)
                {
                    // The id is unchanged, but the activity reports itself invalid. Only this
                    // property's validation errors are recomputed, and Value is not rewritten.
                    this.ContextActivity.RefreshPropertyValidationErrors(Context.PropertyDescriptor.Name);
                }
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // In read-only mode the refresh button is hidden and the combo widens to the button's
            // right edge. Otherwise the combo stops 6 pixels left of the button.
            this.uxServers.Enabled = !this.ReadOnly;
            this.uxRefresh.Visible = !this.ReadOnly;
            this.uxServers.Width = this.ReadOnly ? (this.uxRefresh.Right - this.uxServers.Left) : (this.uxRefresh.Left - this.uxServers.Left - 6);
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Any value change reloads the selection and labels from the new id. This includes
            // changes made by Save and by ManageSharePointServers.
            this.Load();
        }

        protected override void OnContextChanged()
        {
            // The combo is marked unloaded before the base handler runs, so its items are rebuilt
            // for the new context's servers.
            this.uxServers.IsDataLoaded = false;
            base.OnContextChanged();
        }
        #endregion

        #region Refresh Methods

        /// <summary>
        /// Synchronizes the root container's web services and returns them. It returns null when no
        /// root container is reachable. updateUI marks the combo as loaded, and the delay-load
        /// handler passes false.
        /// </summary>
        private WorkflowWebServiceCollection RefreshServers(bool updateUI = true)
        {
            IActivityProxyEx proxy = this.Context != null && this.Context.Instance is IActivityProxyEx
                                             ? (IActivityProxyEx)this.Context.Instance
                                             : null;
            IAttachedPropertyContainer parent = proxy?.RootActivity as IAttachedPropertyContainer;

            if (parent != null)
            {
                var servers = AttachedPropertyUtils.SynchronizeWebServices(parent, new PropertyDesignerOptions(this), true);
                if (updateUI)
                {
                    this.uxServers.IsDataLoaded = true;
                }
                return servers;
            }

            return null;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Lists each synchronized server whose type passes the SharePoint service-type check. It
        /// then always appends one manage entry with a null value, even when there are no servers.
        /// </summary>
        private void HandleServersDelayLoadData(object sender, Obnevio.UI.ComboBoxEx.DelayLoadEventArgs e)
        {
            WorkflowWebServiceOptions serviceOptions = WorkflowWebServiceOptions.CreateForSharePoint();
            // RefreshServers returns null when there is no root container; then only the manage
            // link is listed.
            var synchronizedWebServices = this.RefreshServers(false);
            this.isRefreshingServerList = true;
            try
            {
                foreach (var server in synchronizedWebServices ?? new WorkflowWebServiceCollection())
                {
                    if (serviceOptions.CheckServiceType(server.Type))
                    {
                        var displayedServer = new Display<WorkflowWebService>(server);
                        e.Add(displayedServer);
                    }
                }

                // add in a manage link
                e.Add(new Display<WorkflowWebService>(null, Resources.ManageSharePointServers));
            }
            finally
            {
                this.isRefreshingServerList = false;
            }
        }

        private void HandleHostNameHeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // Both label HeightChanged events land here. The panel lays out again, and the
            // control's height becomes the panel top plus the panel's required height.
            Size requiredSize = this.uxFlowPanel.UpdateLayout();
            this.Height = this.uxFlowPanel.Top + requiredSize.Height;
        }

        private void HandleServersSelectedIndexChanged(object sender, EventArgs e)
        {
            object selectedItem = this.uxServers.SelectedItem;

            // A null selection returns without saving. The manage entry is routed to the manager,
            // so its null value never reaches Save.
            if (selectedItem == null || this.ignoreIndexChange)
            {
                return;
            }

            if (selectedItem is Display<WorkflowWebService> webService && webService.Value == null)
            {
                //Link clicked, manage SharePoint Servers.
                this.ManageSharePointServers();
                return;
            }

            this.Save();
        }

        /// <summary>
        /// Opens the SharePoint server manager with the current selection and read-only state. If
        /// it returns the server already stored, that server is reselected and the control reloads.
        /// A different server is written to Value, and the value-change handler reloads. A null
        /// result reloads the stored selection, which replaces the manage entry in the combo.
        /// Exceptions are shown in a short error dialog.
        /// </summary>
        private void ManageSharePointServers()
        {
            bool updateControl = false;

            try
            {
                WorkflowWebServiceCollection servers = this.Servers;
                using WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection();
                var genericManagerOptions = new GenericManagerOptions(false) { AutoAddIfEmpty = true };

                PropertyDesignerOptions options = new PropertyDesignerOptions(this);
                options.SelectedProperty = this.SelectedServer;
                options.DesignerOptions = WorkflowWebServiceOptions.CreateForSharePoint();
                options.ReadOnly = this.ReadOnly;
                options.WorkflowConnection = connection;

                IActivityProxyEx proxy = this.Context != null && this.Context.Instance is IActivityProxyEx
                                                 ? (IActivityProxyEx)this.Context.Instance
                                                 : null;
                IAttachedPropertyContainer parent = proxy?.RootActivity as IAttachedPropertyContainer;

                if (parent != null)
                {
                    var selectedServer = AttachedPropertyUtils.ShowManager(parent, this.ContextActivity, options, genericManagerOptions, servers) as WorkflowWebService;
                    // Marks the list unloaded so it is rebuilt with any servers added or removed
                    // in the manager.
                    this.uxServers.IsDataLoaded = false;
                    if (selectedServer != null)
                    {
                        if ((string)this.Value == selectedServer.InternalId)
                        {
                            // if the pointers are the same, we need to do a refresh
                            this.uxServers.SelectItem(new Display<WorkflowWebService>(selectedServer), true);
                            updateControl = true;
                        }
                        else
                        {
                            // otherwise, responding to the Value change will refresh the control
                            this.Value = selectedServer.InternalId;
                        }
                    }
                    else
                    {
                        updateControl = true;
                    }

                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }

            if (updateControl)
            {
                this.Load();
            }
        }

        private void SetServerInfo()
        {
            WorkflowWebService server = this.SelectedServer;
            if (server != null)
            {
                this.uxHostName.Text = this.FormattedHostName;
                this.uxAuthentication.Text = this.FormattedAuthentication;
            }
            else
            {
                this.uxHostName.Text = Resources.Not_Specified;
                this.uxAuthentication.Text = Resources.Not_Specified;
            }
        }

        private void HandleRefreshLinkClicked(object sender, EventArgs e)
        {
            // Clearing IsDataLoaded before UpdateList makes the combo rebuild its list from
            // freshly synchronized servers instead of keeping the cached items.
            this.uxServers.IsDataLoaded = false;
            this.uxServers.UpdateList();
        }
        #endregion
    }

}
