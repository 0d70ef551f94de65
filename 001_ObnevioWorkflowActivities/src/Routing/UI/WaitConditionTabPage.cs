/*
 * Provides a tab page for editing the wait condition of a routing activity, together with a
 * drop-down that chooses which routing target the condition applies to. The host sets Context and
 * Provider first; each change rebuilds the condition editor's services and factory from
 * Context.Instance and clears any condition already in the editor. The host then assigns
 * Condition, which is cloned and initialized with services built from the same context. Whenever
 * the editor's condition changes, the target drop-down is re-synchronized: it is cleared and
 * disabled while no condition exists, and it defaults to its first entry once one appears.
 * Condition and ConditionTarget are read back separately, and the condition is returned as a
 * clone.
 */
namespace Obnevio.Workflow.Activities.Routing.UI
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using Obnevio.Connection;
    using Obnevio.RepositoryAccess;
    using Obnevio.Workflow;
    using Obnevio.Workflow.Activities;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI.Conditions;
    using Obnevio.Workflow.ComponentModel.Conditions;
    using Obnevio.ComponentModel;
    using Obnevio.Collections;
    using Obnevio.UI;
    
    
    /// <summary>
    /// The user interface tab panel that allows the user to edit wait time conditions.
    /// </summary>
    public class WaitConditionTabPage : RtlUserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaitConditionTabPage"/> class.
        /// </summary>
        public WaitConditionTabPage ()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            // Overrides the designer's false so the editor may hold no condition at all, which
            // UpdateConditionTarget relies on to clear and disable the target drop-down.
            this.uxConditionEditor.AllowNullConditions = true;
            this.uxConditionEditor.CopyContext = Resources.ConditionContext_Routing;

            // The icon is disposed when the block ends, but ToBitmap produces a separate bitmap
            // that the picture box keeps; Dispose releases that bitmap.
            using (Icon icon = new Icon(Resources.conditions, 32, 32))
            {
                this.uxPageIcon.Image = icon.ToBitmap();
            }

            // Replaces the four plain resource strings added by InitializeComponent with three
            // typed items, so the ConditionTarget getter and setter can cast every entry to
            // Display.
            this.uxConditionTarget.Items.Clear();
            this.uxConditionTarget.Items.Add(new Display<RoutingActivityConditionTarget>(RoutingActivityConditionTarget.InputEntry              , AttributeHelper.GetDisplayName(RoutingActivityConditionTarget.InputEntry              )));
            this.uxConditionTarget.Items.Add(new Display<RoutingActivityConditionTarget>(RoutingActivityConditionTarget.DestinationTarget        , AttributeHelper.GetDisplayName(RoutingActivityConditionTarget.DestinationTarget        )));
            this.uxConditionTarget.Items.Add(new Display<RoutingActivityConditionTarget>(RoutingActivityConditionTarget.Destination              , AttributeHelper.GetDisplayName(RoutingActivityConditionTarget.Destination              )));

            // At construction the editor holds no condition, so this leaves the drop-down with no
            // selection and disabled.
            this.UpdateConditionTarget();

            // Context is still null here, so this has no effect until a host assigns Context.
            this.UpdateDueToContextOrProviderChange();
        }

        /// <summary>
        /// Gets a value indicating whether or not the object can be modified. Default is <c>false</c>.
        /// </summary>
        /// <value>
        /// <c>true</c> if readonly; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                // Only a real change is applied, so repeated assignments do not reset the editor
                // or re-run the drop-down update.
                if (this.readOnly != value)
                {
                    this.readOnly = value;

                    this.uxConditionEditor.ReadOnly = this.readOnly;
                    // Re-evaluated because the drop-down's Enabled state depends on both ReadOnly
                    // and the presence of a condition.
                    this.UpdateConditionTarget();
                }
            }
        }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context
        {
            get
            {
                return this.context;
            }
            set
            {
                if (this.context != value)
                {
                    this.context = value;
                    // The editor's condition is cleared as part of this call, so Context must be
                    // assigned before Condition or the assigned condition is lost.
                    this.UpdateDueToContextOrProviderChange();
                }
            }
        }

        /// <summary>
        /// Gets or sets the provider.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IServiceProvider Provider
        {
            get
            {
                return this.provider;
            }
            set
            {
                if (this.provider != value)
                {
                    this.provider = value;
                    // Like Context, changing the provider clears the editor's condition; if
                    // Context is still null, the new provider is not passed to the editor at all.
                    this.UpdateDueToContextOrProviderChange();
                }
            }
        }

        /// <summary>
        /// Gets the current connection profile in Context.Instance.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                // Returns null when no context is set or when its instance does not carry a
                // connection profile.
                if (this.context != null && this.context.Instance is IConnectionProfile)
                {
                    return ((IConnectionProfile)this.context.Instance).ConnectionProfile;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CompositeConditionEx Condition
        {
            get
            {
                CompositeConditionEx result = this.uxConditionEditor.Condition;
                if (result != null)
                {
                    // A clone is returned so that callers can change the result without altering
                    // what the editor is showing.
                    result = (CompositeConditionEx)result.Clone();
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // The caller's object is cloned before initialization, so the editor never
                    // shares or modifies the instance it was given.
                    CompositeConditionEx cond = (CompositeConditionEx)value.Clone();

                    // The container is chained to the host provider; the entries added below are
                    // built from Context.Instance. Context must therefore be non-null here, or the
                    // dereference of context.Instance fails.
                    ServiceContainer services = new ServiceContainer(this.provider);
                    services.AddService(typeof(ConnectionProfile), this.ConnectionProfile);
                    services.AddService(typeof(IConnectionProfile), this.ConnectionProfile);
                    services.AddService(typeof(ITypeDescriptorContext), this.context);
                    services.AddService(typeof(IActivityProxyEx), this.context.Instance as IActivityProxyEx);
                    services.AddService(typeof(IConditionExFactory), this.context.Instance as IConditionExFactory);

                    // Initialization receives these services before the condition reaches the
                    // editor, so the editor only ever sees a prepared condition.
                    cond.Initialize(services, true);

                    this.uxConditionEditor.Condition = cond;
                }
                else
                {
                    // A null assignment skips cloning and initialization; through
                    // ConditionChanged, it leaves the target drop-down empty and disabled.
                    this.uxConditionEditor.Condition = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the condition target.
        /// </summary>
        public RoutingActivityConditionTarget ConditionTarget
        {
            get
            {
                var item = this.uxConditionTarget.SelectedItem as Display<RoutingActivityConditionTarget>;
                if (item == null)
                {
                    // Returned when nothing is selected, which UpdateConditionTarget arranges
                    // whenever the editor has no condition.
                    return RoutingActivityConditionTarget.None;
                }
                return item.Value;
            }
            set
            {
                Display<RoutingActivityConditionTarget> item = null;

                // Linear search over the three typed items added in the constructor. A value that
                // matches none of them leaves item null and clears the selection.
                foreach (Display<RoutingActivityConditionTarget> i in this.uxConditionTarget.Items)
                {
                    if (i.Value == value)
                    {
                        item = i;
                        break;
                    }
                }

                // Only the selection changes; the drop-down's Enabled state is left as
                // UpdateConditionTarget last set it.
                this.uxConditionTarget.SelectedItem = item;
            }
        }

        /// <summary>
        /// Wired to the editor's ConditionChanged event in InitializeComponent, so every edit keeps
        /// the target drop-down consistent with the condition.
        /// </summary>
        private void HandleConditionEditorConditionChanged (object sender, EventArgs e)
        {
            this.UpdateConditionTarget();
        }

        private void UpdateConditionTarget ()
        {
            // With no condition there is nothing to target, so the selection is cleared and the
            // ConditionTarget getter yields None.
            if (this.uxConditionEditor.Condition == null)
            {
                this.uxConditionTarget.SelectedItem = null;
            }
            else if (this.uxConditionEditor.Condition != null && this.uxConditionTarget.SelectedItem == null)
            {
                // A condition that has just appeared gets the first item, InputEntry, as its
                // default target. An existing selection is kept, so a target the user already
                // chose survives later edits.
                this.uxConditionTarget.SelectedIndex = 0;
            }

            // For example, with a condition present and ReadOnly true, the drop-down keeps its
            // selection but cannot be changed.
            this.uxConditionTarget.Enabled = this.uxConditionEditor.Condition != null && !this.ReadOnly;
        }
        
        /// <summary>
        /// When <see cref="Context"/> or <see cref="Provider"/> is changed update
        /// any controls that may access those values.
        /// </summary>
        private void UpdateDueToContextOrProviderChange ()
        {
            // Nothing is configured while Context is null, which is the state during construction.
            if (this.Context != null)
            {
                ServiceContainer services = new ServiceContainer(this.Provider);
                services.AddService(typeof(ITypeDescriptorContext), this.Context);
                services.AddService(typeof(IConnectionProfile), this.Context.Instance as IConnectionProfile);
                services.AddService(typeof(IActivityProxyEx), this.Context.Instance as IActivityProxyEx);
                services.AddService(typeof(ConnectionProfile), ((IConnectionProfile)this.Context.Instance).ConnectionProfile);
                // Cleared before the provider and factory are swapped, so that no condition built
                // for the previous context stays in the editor.
                this.uxConditionEditor.Condition = null;
                this.uxConditionEditor.Provider = services;
                this.uxConditionEditor.Factory = (IConditionExFactory)this.Context.Instance;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the Form and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose (bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                // Releases the bitmap created in the constructor and then detaches it, so the
                // picture box does not keep a disposed image.
                if (this.uxPageIcon != null && this.uxPageIcon.Image != null)
                {
                    this.uxPageIcon.Image.Dispose();
                    this.uxPageIcon.Image = null;
                }
            }
            // Base disposal runs last, after the fields this class owns have been released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows.Forms Designer support.
        /// Do not change the method contents inside the source code editor.
        /// The Forms designer might not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent ()
        {
            // Control properties such as text, placement and sizes are read from this class's
            // resources rather than being set in code.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitConditionTabPage));
            this.uxPageCaption = new System.Windows.Forms.Label();
            this.uxPageIcon = new System.Windows.Forms.PictureBox();
            this.uxConditionTarget = new Obnevio.UI.LfWhiteComboBox();
            this.uxConditionEditorContainer = new Obnevio.UI.RtlPanel();
            this.uxConditionEditor = new Obnevio.Workflow.UI.Conditions.ConditionExEditor();
            this.flowPanel1 = new Obnevio.UI.FlowPanel();
            ((System.ComponentModel.ISupportInitialize)(this.uxPageIcon)).BeginInit();
            // Layout is suspended while properties are set, and resumed at the end in reverse
            // order, so that intermediate states are not laid out.
            this.uxConditionEditorContainer.SuspendLayout();
            this.flowPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxPageCaption
            // 
            resources.ApplyResources(this.uxPageCaption, "uxPageCaption");
            this.uxPageCaption.Name = "uxPageCaption";
            // 
            // uxPageIcon
            // 
            resources.ApplyResources(this.uxPageIcon, "uxPageIcon");
            this.uxPageIcon.Name = "uxPageIcon";
            this.uxPageIcon.TabStop = false;
            // 
            // uxConditionTarget
            // 
            this.uxConditionTarget.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            // DropDownList stops the user typing free text, so SelectedItem is always one of the
            // listed items or null.
            this.uxConditionTarget.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.uxConditionTarget, "uxConditionTarget");
            this.uxConditionTarget.FormattingEnabled = true;
            // These resource strings are only placeholders, because the constructor clears the
            // list and adds typed items.
            this.uxConditionTarget.Items.AddRange(new object[] {
            resources.GetString("uxConditionTarget.Items"),
            resources.GetString("uxConditionTarget.Items1"),
            resources.GetString("uxConditionTarget.Items2"),
            resources.GetString("uxConditionTarget.Items3")});
            this.uxConditionTarget.Name = "uxConditionTarget";
            // 
            // uxConditionEditorContainer
            // 
            resources.ApplyResources(this.uxConditionEditorContainer, "uxConditionEditorContainer");
            this.uxConditionEditorContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.uxConditionEditorContainer.Controls.Add(this.uxConditionEditor);
            this.uxConditionEditorContainer.Name = "uxConditionEditorContainer";
            this.uxConditionEditorContainer.RightToLeftLayout = false;
            // 
            // uxConditionEditor
            // 
            this.uxConditionEditor.AllowNullConditions = false;
            resources.ApplyResources(this.uxConditionEditor, "uxConditionEditor");
            this.uxConditionEditor.BackColor = System.Drawing.SystemColors.Control;
            this.uxConditionEditor.CenterContentPanel = false;
            this.uxConditionEditor.Condition = null;
            this.uxConditionEditor.CopyContext = null;
            this.uxConditionEditor.CornerColor = System.Drawing.Color.Transparent;
            this.uxConditionEditor.DrawRootLineNumber = false;
            this.uxConditionEditor.Factory = null;
            // Int32.MaxValue puts no practical limit on the number of conditions.
            this.uxConditionEditor.MaxConditions = Int32.MaxValue;
            this.uxConditionEditor.MaxNestingDepth = -1;
            this.uxConditionEditor.Name = "uxConditionEditor";
            this.uxConditionEditor.ReadOnly = false;
            this.uxConditionEditor.ScrollBars = ((System.Windows.Forms.ScrollBars)(System.Windows.Forms.ScrollBars.Horizontal | System.Windows.Forms.ScrollBars.Vertical));
            this.uxConditionEditor.ScrollToCenterByDefault = false;
            this.uxConditionEditor.UseArrowKeysToScroll = Obnevio.UI.ScrollUsingArrowKeys.Enabled;
            // This is the only subscription to the editor, and it drives UpdateConditionTarget.
            this.uxConditionEditor.ConditionChanged += new System.EventHandler(this.HandleConditionEditorConditionChanged);
            // 
            // flowPanel1
            // 
            resources.ApplyResources(this.flowPanel1, "flowPanel1");
            this.flowPanel1.Controls.Add(this.uxPageCaption);
            this.flowPanel1.Controls.Add(this.uxConditionTarget);
            this.flowPanel1.Name = "flowPanel1";
            // The flow panel holds the caption and the target drop-down, which are laid out as one
            // row above the editor container.
            this.flowPanel1.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LastControlVerticallyOnly;
            // 
            // WaitConditionTabPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // Controls are added in this order, and docking settings loaded from resources are
            // applied according to that order.
            this.Controls.Add(this.uxConditionEditorContainer);
            this.Controls.Add(this.uxPageIcon);
            this.Controls.Add(this.flowPanel1);
            this.Name = "WaitConditionTabPage";
            ((System.ComponentModel.ISupportInitialize)(this.uxPageIcon)).EndInit();
            this.uxConditionEditorContainer.ResumeLayout(false);
            this.flowPanel1.ResumeLayout(false);
            this.flowPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Defaults to false, so the page starts editable.
        /// </summary>
        private bool readOnly;
        /// <summary>
        /// Backing fields for Provider and Context. The setters compare against them so that only a
        /// real change triggers reconfiguration.
        /// </summary>
        private IServiceProvider provider;
        private ITypeDescriptorContext context;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label uxPageCaption;
        private PictureBox uxPageIcon;
        private Obnevio.UI.LfWhiteComboBox uxConditionTarget;
        private RtlPanel uxConditionEditorContainer;
        private ConditionExEditor uxConditionEditor;
        private FlowPanel flowPanel1;
    }
}
