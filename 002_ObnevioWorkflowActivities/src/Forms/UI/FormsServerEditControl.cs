/*
 * Lets the user pick a forms web service attached to the workflow's root activity, and stores that
 * service's InternalId string as the edited value. The combo box fills lazily through its
 * delay-load event. It lists the services that pass the forms type check, then one last entry with
 * a null value that opens the service manager. Load maps the stored id back to a service and fills
 * the host and authentication labels, and Save writes the selected id back. OnValueChanged calls
 * Load, so every write to Value comes back through it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ToolTip = System.Windows.Forms.ToolTip;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Forms.UI
{
public class FormsServerEditControl : EditPanelControlBase
{
#region Private Members
/// <summary>
/// True only while Load runs; Save returns early while it is set, so selections made by Load are
/// not written back as edits.
/// </summary>
private bool isLoading;
/// <summary>
/// Set while the delay-load handler adds items, so any selection events raised during filling do
/// not reach Save.
/// </summary>
private bool isRefreshingServerList;
/// <summary>
/// When true, the selection handler skips both Save and the manager.
/// </summary>
private bool ignoreIndexChange;

private System.ComponentModel.IContainer components;
private ComboBoxEx uxServers;
private AutoSizingLabel uxAuthentication;
private FlowPanelWithLabels uxFlowPanel;
private ToolTip uxTooltip;
private AutoSizingLabel uxAuthenticationLabel;
private AutoSizingLabel uxHostName;
private Label uxHostLabel;
private FlatButton uxRefresh;
#endregion

#region Constructors
public FormsServerEditControl()
{
InitializeComponent();

// Placeholder texts shown until a value is loaded.
uxHostName.Text = Workflow.Resources.Not_Specified;
uxAuthentication.Text = Workflow.Resources.Not_Specified;
// ToBitmap returns its own bitmap, so the icon can be disposed at once; the bitmap is disposed in
// Dispose.
using (Icon refreshIcon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
{
this.uxRefresh.Image = refreshIcon.ToBitmap();
}

// Both labels share one handler, so a wrap in either one re-lays out the panel and resizes the
// control.
this.uxHostName.HeightChanged += this.HandleHostNameHeightChanged;
this.uxAuthentication.HeightChanged += this.HandleHostNameHeightChanged;
}
#endregion

#region Overrides
public override Type ExpectedValueType { get { return typeof(string); } }
#endregion

#region Properties
/// <summary>
/// Gets the selected server.
/// </summary>
/// <value>
/// The selected server.
/// </value>
public WorkflowWebService SelectedServer
{
get
{
// The manage entry wraps null, so selecting it yields null here, the same as having no selection.
Display<WorkflowWebService> selectedItem = this.uxServers.SelectedItem as Display<WorkflowWebService>;
if (null != selectedItem)
{
return selectedItem.Value;
}
return null;
}
}

/// <summary>
/// Gets the web services attached to the root activity.
/// </summary>
/// <value>
/// The attached web services.
/// </value>
public WorkflowWebServiceCollection Servers
{
get
{
// Null when there is no context, the instance is not an IActivityProxyEx, or the root is not an
// IAttachedPropertyContainer.
IActivityProxyEx contextActivity = (null != this.Context && this.Context.Instance is IActivityProxyEx) ? (IActivityProxyEx)this.Context.Instance : null;
IAttachedPropertyContainer root = (null != contextActivity) ? contextActivity.RootActivity as IAttachedPropertyContainer : null;
if (null != root)
{
return AttachedPropertyUtils.GetWebServices(root, true);
}
return null;
}
}

protected virtual string FormattedHostName
{
get
{
WorkflowWebService server = this.SelectedServer;
string hostName = null;
if (null != server)
{
hostName = server.ServiceURL;
}
if (String.IsNullOrEmpty(hostName))
{
hostName = Workflow.Resources.NotSpecified;
}
return hostName;
}
}

protected virtual string FormattedAuthentication
{
get
{
WorkflowWebService server = this.SelectedServer;
string authentication = null;
string serviceUrl = null;
if (null != server)
{
authentication = server.User;
serviceUrl = server.ServiceURL;
}
// No user and no URL gives NotSpecified; no user but a URL gives DefaultAuthentication; otherwise
// the user name is shown.
if (String.IsNullOrEmpty(authentication))
{
if (String.IsNullOrEmpty(serviceUrl))
{
authentication = Workflow.Resources.NotSpecified;
}
else
{
authentication = CommonWorkflowStrings.DefaultAuthentication;
}
}
return authentication;
}
}

/// <summary>
/// Gets the context as an IActivityProxyEx
/// </summary>
private IActivityProxyEx ContextActivity
{
get
{
if (this.Context != null && this.Context.Instance is IActivityProxyEx)
return this.Context.Instance as IActivityProxyEx;
else
return null;
}
}
#endregion //Properties

#region Methods
public override int GetHeight(int proposedWidth)
{
// The panel's preferred height at the proposed width is used, so narrower widths that wrap the
// labels give a taller result.
return this.uxFlowPanel.Top + this.uxFlowPanel.GetPreferredSize(new Size(proposedWidth, Height)).Height + this.uxFlowPanel.Margin.Bottom;
}

public override void Load()
{
isLoading = true;
try
{
string currentId = (string)this.Value;
var servers = this.Servers;
WorkflowWebService server = null;
if (null != servers)
{
server = servers.GetProperty(currentId);
}
if (null != server)
{
Display<WorkflowWebService> display = new Display<WorkflowWebService>(server);
// Selected while isLoading is true, so the Save triggered by the combo's change event writes
// nothing.
this.uxServers.SelectItem(display, true);
this.uxHostName.Text = this.FormattedHostName;
this.uxAuthentication.Text = this.FormattedAuthentication;
}
else
{
this.uxServers.SelectedItem = null;
this.uxServers.SelectedIndex = -1;
this.uxHostName.Text = Workflow.Resources.NotSpecified;
this.uxAuthentication.Text = Workflow.Resources.NotSpecified;
}
}
finally
{
// Reset in finally so that a failed lookup does not leave Save blocked.
isLoading = false;
}
}

public override void Save()
{
if (isLoading || isRefreshingServerList)
{
return;
}

WorkflowWebService server = this.SelectedServer;
string oldId = Value as string;
// No selection maps to an empty string, so oldId null and newId "" differ and Value becomes "".
string newId = (null != server) ? server.InternalId : String.Empty;

if (!String.Equals(oldId, newId))
{
Value = newId;
}
else if (null != this.Context && null != this.ContextActivity)
{
// With the id unchanged, only the property's validation errors are refreshed, and only when the
// activity is invalid.
if (!this.ContextActivity.IsValid)
{
this.ContextActivity.RefreshPropertyValidationErrors(this.Context.PropertyDescriptor.Name);
}
}
}

public override void EditProperty()
{
this.uxServers.Focus();
if (null == this.uxServers.SelectedItem)
{
// Opens the list when nothing is chosen, so the user sees the options at once.
this.uxServers.DroppedDown = true;
}
}

public override void RefreshValue()
{
this.Load();
}

protected override void OnReadOnlyChanged()
{
base.OnReadOnlyChanged();
this.uxServers.Enabled = !ReadOnly;
this.uxRefresh.Visible = !ReadOnly;
// When editable, the combo leaves room for the button. For example, width 300, button 24, button
// left margin 3 and combo right margin 3 give 270.
this.uxServers.Width = ReadOnly ? Width : Width - this.uxRefresh.Width - this.uxRefresh.Margin.Left - this.uxServers.Margin.Right;
}

protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
{
base.OnValueChanged(e);
this.Load();
}

protected override void OnContextChanged()
{
// Marks the list stale before the base handles the new context, so the next drop-down reloads from
// the new root.
this.uxServers.IsDataLoaded = false;
base.OnContextChanged();
}

private WorkflowWebServiceCollection RefreshServers(bool updateUI = true)
{
IActivityProxyEx contextActivity = (null != this.Context && this.Context.Instance is IActivityProxyEx) ? (IActivityProxyEx)this.Context.Instance : null;
IAttachedPropertyContainer root = (null != contextActivity) ? contextActivity.RootActivity as IAttachedPropertyContainer : null;

if (null != root)
{
// updateUI is false from the delay-load handler, which leaves IsDataLoaded to the combo box.
WorkflowWebServiceCollection servers = AttachedPropertyUtils.SynchronizeWebServices(root, new PropertyDesignerOptions(this), true);
if (updateUI)
{
this.uxServers.IsDataLoaded = true;
}
return servers;
}
return null;
}

private void HandleServersDelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
{
WorkflowWebServiceCollection servers = this.RefreshServers(false);

// Set after synchronizing, so only the adding of items is guarded.
isRefreshingServerList = true;

WorkflowWebServiceOptions forms = Obnevio.Workflow.ComponentModel.AttachedProperties.WorkflowWebServiceOptions.CreateForForms();
try
{
if (null != servers)
foreach (WorkflowWebService server in servers)
{
if (forms.CheckServiceType(server.Type))
{
var display = new Display<WorkflowWebService>(server);
e.Add(display);
}
}
// Appended even when servers is null, so the list always offers the manager.
e.Add(new Display<WorkflowWebService>(null, Workflow.Resources.ManageServers));
}
finally
{
isRefreshingServerList = false;
}
}

/// <summary>
/// Handles the HeightChanged event of the uxHostName control.
/// </summary>
/// <param name="sender"></param>
/// <param name="e"></param>
private void HandleHostNameHeightChanged(object sender, Obnevio.ChangedEventArgs<int> e)
{
Size proposedSize = this.uxFlowPanel.UpdateLayout();
// Unlike GetHeight, no bottom margin is added here.
Height = uxFlowPanel.Top + proposedSize.Height;
}

private void HandleServersSelectedIndexChanged(object sender, EventArgs e)
{
object selectedItem = this.uxServers.SelectedItem;
if (null == selectedItem || this.ignoreIndexChange)
{
return;
}

// The null-valued manage entry opens the manager instead of saving.
if (selectedItem is Display<WorkflowWebService> && null == (selectedItem as Display<WorkflowWebService>).Value)
{
// Handle empty
this.ManageServers();
}
else
{
// Handle normal selection 
this.Save();
}
}

private void ManageServers()
{
bool returnToPreviousSelection = false;
try
{
WorkflowWebServiceCollection previousServices = this.Servers;
// The connection lives only as long as the manager dialog.
using (WorkflowConnection workflowConnection = WorkflowConnection.CreateDefaultConnection())
{
GenericManagerOptions managerOptions = new GenericManagerOptions(false);
managerOptions.AutoAddIfEmpty = true;

PropertyDesignerOptions options = new PropertyDesignerOptions(this);
options.DesignerOptions = WorkflowWebServiceOptions.CreateForForms();
options.SelectedProperty = this.SelectedServer;
options.ReadOnly = this.ReadOnly;
options.WorkflowConnection = workflowConnection;

IActivityProxyEx contextActivity = (null != this.Context && this.Context.Instance is IActivityProxyEx) ? (IActivityProxyEx)this.Context.Instance : null;
IAttachedPropertyContainer root = (null != contextActivity) ? contextActivity.RootActivity as IAttachedPropertyContainer : null;

if (null != root)
{
WorkflowWebService newServer = AttachedPropertyUtils.ShowManager(root, ContextActivity, options,
managerOptions, previousServices) as WorkflowWebService;
// Marked stale so that services added or removed in the manager show on the next drop-down.
this.uxServers.IsDataLoaded = false;
// On cancel, or when the same id is returned, Value does not change and no change event calls
// Load. The flag makes Load run below, so the combo leaves the manage entry. A new id is set on
// Value, and OnValueChanged reloads.
if (null == newServer)
{
returnToPreviousSelection = true;
}
else if ((string)Value == newServer.InternalId)
{
this.uxServers.SelectItem(new Display<WorkflowWebService>(newServer), true);
returnToPreviousSelection = true;
}
else
{
this.Value = newServer.InternalId;
}
}
}
}
catch (Exception ex)
{
// Errors are shown to the user, and the method goes on to the reload check.
ShortErrorDialog.ShowDialog(ex, this);
}

if (returnToPreviousSelection)
{
this.Load();
}
}

private void SetServerInfo()
{
// Shows the selected server's details, or Not_Specified when nothing is selected.
WorkflowWebService server = this.SelectedServer;
if (null != server)
{
this.uxHostName.Text = this.FormattedHostName;
this.uxAuthentication.Text = this.FormattedAuthentication;
}
else
{
this.uxHostName.Text = Workflow.Resources.Not_Specified;
this.uxAuthentication.Text = Workflow.Resources.Not_Specified;
}
}

private void HandleRefreshLinkClicked(object sender, EventArgs e)
{
// Clearing IsDataLoaded makes UpdateList fetch the services again through the delay-load handler.
this.uxServers.IsDataLoaded = false;
this.uxServers.UpdateList();
}
#endregion //Methods

#region Cleanup
protected override void Dispose(bool disposing)
{
if (disposing && components != null)
{
components.Dispose();
}
// Disposes the bitmap created in the constructor.
if (this.uxRefresh.Image != null)
{
this.uxRefresh.Image.Dispose();
}
base.Dispose(disposing);
}
#endregion // Cleanup

#region Component Designer generated code
/// <summary>
/// Wires the combo's delay-load and value-changed events to the handlers above, and builds the
/// panel pairing each caption label with its value label.
/// </summary>
private void InitializeComponent()
{
this.components = new System.ComponentModel.Container();
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormsServerEditControl));
this.uxServers = new ComboBoxEx();
this.uxAuthentication = new AutoSizingLabel();
this.uxAuthenticationLabel = new AutoSizingLabel();
this.uxFlowPanel = new FlowPanelWithLabels();
this.uxHostName = new AutoSizingLabel();
this.uxHostLabel = new Label();
this.uxTooltip = new ToolTip(this.components);
this.uxRefresh = new FlatButton();
this.uxFlowPanel.SuspendLayout();
this.SuspendLayout();
// 
// uxServers
// 
resources.ApplyResources(this.uxServers, "uxServers");
this.uxServers.DropDownMaxExtraWidth = 39;
this.uxServers.DropDownStyle = ComboBoxStyle.DropDownList;
this.uxServers.DropDownWidth = 214;
this.uxServers.FormattingEnabled = true;
this.uxServers.InstructionTextColor = SystemColors.GrayText;
this.uxServers.IsDataLoaded = false;
this.uxServers.Name = "uxServers";
this.uxServers.UserDelayLoadData = null;
this.uxServers.DelayLoadData += new EventHandler<ComboBoxEx.DelayLoadEventArgs>(this.HandleServersDelayLoadData);
this.uxServers.ValueChanged += new EventHandler<ComboBoxEx.ValueChangedEventArgs>(this.HandleServersSelectedIndexChanged);
// 
// uxAuthentication
// 
resources.ApplyResources(this.uxAuthentication, "uxAuthentication");
this.uxAuthentication.AutoEllipsis = true;
this.uxAuthentication.MaximumHeight = 0;
this.uxAuthentication.Name = "uxAuthentication";
// 
// uxAuthenticationLabel
// 
resources.ApplyResources(this.uxAuthenticationLabel, "uxAuthenticationLabel");
this.uxAuthenticationLabel.MaximumHeight = 0;
this.uxAuthenticationLabel.Name = "uxAuthenticationLabel";
// 
// uxFlowPanel
// 
resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
this.uxFlowPanel.Control1 = this.uxHostName;
this.uxFlowPanel.Control2 = this.uxAuthentication;
this.uxFlowPanel.Controls.Add(this.uxHostName);
this.uxFlowPanel.Controls.Add(this.uxAuthentication);
this.uxFlowPanel.Controls.Add(this.uxHostLabel);
this.uxFlowPanel.Controls.Add(this.uxAuthenticationLabel);
this.uxFlowPanel.Label1 = this.uxHostLabel;
this.uxFlowPanel.Label2 = this.uxAuthenticationLabel;
this.uxFlowPanel.MinimumControlWidth = 0;
this.uxFlowPanel.Name = "uxFlowPanel";
this.uxFlowPanel.TabStop = false;
// 
// uxHostName
// 
resources.ApplyResources(this.uxHostName, "uxHostName");
this.uxHostName.AutoEllipsis = true;
this.uxHostName.MaximumHeight = 0;
this.uxHostName.Name = "uxHostName";
// 
// uxHostLabel
// 
resources.ApplyResources(this.uxHostLabel, "uxHostLabel");
this.uxHostLabel.Name = "uxHostLabel";
// 
// uxRefresh
// 
resources.ApplyResources(this.uxRefresh, "uxRefresh");
this.uxRefresh.DisabledAlpha = 200;
this.uxRefresh.HotColor = SystemColors.Control;
this.uxRefresh.Name = "uxRefresh";
this.uxRefresh.PressedColor = SystemColors.ControlDark;
this.uxRefresh.RightToLeftLayout = false;
this.uxRefresh.Click += new EventHandler(this.HandleRefreshLinkClicked);
// 
// FormsServerEditControl
// 
resources.ApplyResources(this, "$this");
this.AutoScaleMode = AutoScaleMode.Font;
this.Controls.Add(this.uxRefresh);
this.Controls.Add(this.uxServers);
this.Controls.Add(this.uxFlowPanel);
this.DoubleBuffered = true;
this.Name = "FormsServerEditControl";
this.uxFlowPanel.ResumeLayout(false);
this.uxFlowPanel.PerformLayout();
this.ResumeLayout(false);
}
#endregion
}
}
