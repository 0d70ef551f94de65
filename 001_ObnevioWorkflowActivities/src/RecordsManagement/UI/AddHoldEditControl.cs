/*
 * Edits the hold reason and due date of an add-hold activity and saves every change through the
 * parent editor. Picking a reason runs uxAddHold_HoldChanged, which looks the reason up in the
 * picker's Holds table. For a known reason it locks the token button and copies that hold's date
 * into the due-date box. Any due-date text change calls Save on the parent, reached through Host.
 * The due-date box drops every typed character except backspace, so its text comes from the token
 * menu or from code.
 */
namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    using System;
    using System.Windows.Forms;
    using Obnevio.Connection.Lfso.RepositoryAccess91;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.Runtime;

    ///<summary>
    /// User control for editing <see cref="AddHoldActivity" />.
    ///</summary>
    public class AddHoldEditControl : RtlUserControl
    {
        System.ComponentModel.IContainer components;
        Label uxAddHoldReasonLabel;
        Label uxAddHoldDueDateLabel;
        TokenTextBox uxTokenAddHoldDueDate;
        Obnevio.Workflow.UI.ControlWithTokensMenu uxTokenAddHoldDueDateContainer;
        FlowPanelWithLabels flowPanelWithLabels;
        HoldReasonPicker uxTokenAddHoldReason;
        /// <summary>
        /// Last hold reason handled by uxAddHold_HoldChanged; it starts empty, so a first change to
        /// an empty value is ignored.
        /// </summary>
        string previousHoldReason = string.Empty;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public AddHoldEditControl()
        {
            InitializeComponent();

            this.uxTokenAddHoldDueDate.ToggleTokenEditorEnabled = true;
            // Every due-date text change, whether from a token, a backspace or
            // uxAddHold_HoldChanged, is saved through the parent editor.
            this.uxTokenAddHoldDueDate.TextChanged += new EventHandler(this.AddHold_DueDateChanged);
            // Tokens for the box are taken from the container's token list each time they are
            // needed rather than cached, since CacheTokens is false.
            this.uxTokenAddHoldDueDate.ResolveTokens += new EventHandler<TokenTextBox.ResolveTokensEventArgs>(this.DueDate_ResolveTokens);
        }

        /// <summary>
        /// Gets the control for selecting a hold reason.
        /// </summary>
        public HoldReasonPicker AddHoldReasonPicker
        {
            get { return this.uxTokenAddHoldReason; }
        }

        /// <summary>
        /// Gets the control for editing the add hold due date.
        /// </summary>
        public TokenTextBox AddHoldDueDateBox
        {
            get { return this.uxTokenAddHoldDueDate; }
        }

        /// <summary>
        /// Gets the control containing <see cref="AddHoldDueDateBox"/>.
        /// </summary>
        public Obnevio.Workflow.UI.ControlWithTokensMenu AddHoldDueDateBoxContainer
        {
            get { return this.uxTokenAddHoldDueDateContainer; }
        }

        /// <summary>
        /// Assumes the parent control is a RecordsManagementEditControl; the cast throws for any
        /// other parent type, so this control must sit inside one before its handlers run.
        /// </summary>
        private RecordsManagementEditControl Host
        {
            get { return (RecordsManagementEditControl)this.Parent; }
        }

        private void uxAddHold_HoldChanged(object sender, EventArgs e)
        {
            string newHoldReason = this.AddHoldReasonPicker.HoldReasonTextBox.Value;
            // Repeated events with an unchanged value return early, so Save is not called again
            // for the same reason.
            if (newHoldReason == this.previousHoldReason)
            {
                return;
            }
            this.previousHoldReason = newHoldReason;

            // The token button is re-enabled first, so an empty reason or one missing from Holds
            // leaves tokens available for the due date.
            this.AddHoldDueDateBoxContainer.TokenButton.Enabled = true;
            if (!string.IsNullOrEmpty(newHoldReason) && this.AddHoldReasonPicker.Holds.ContainsKey(newHoldReason))
            {
                // A known reason brings its own due date, so tokens are turned off. A Holds entry
                // that is a short date string is copied into the box, while an entry equal to
                // DateTime.MaxValue's short date string clears the box instead.
                this.AddHoldDueDateBoxContainer.TokenButton.Enabled = false;
                
                if (this.AddHoldReasonPicker.Holds[newHoldReason] == DateTime.MaxValue.ToShortDateString())
                {
                    this.AddHoldDueDateBox.Text = string.Empty;
                }
                else
                {
                    this.AddHoldDueDateBox.Text = this.AddHoldReasonPicker.Holds[newHoldReason];
                }
            }

            // Setting Text above raises TextChanged when the text actually changes, so a known
            // reason can lead to a second Save through AddHold_DueDateChanged.
            this.Host.Save();
        }

        void AddHold_DueDateChanged(object sender, EventArgs e)
        {
            this.Host.Save();
        }

        void DueDate_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = this.uxTokenAddHoldDueDateContainer.AllTokens;
        }

        void uxTokenAddHoldDueDateContainer_ShowingMenu(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Selects the whole due-date text whenever the token menu opens.
            this.uxTokenAddHoldDueDate.SelectAll();
        }

        void uxTokenAddHoldDueDate_KeyPress(object sender, KeyPressEventArgs e)
        {
            const int BACKSPACE_CHAR = 8;
            // Every character except backspace (8) is marked handled and never reaches the box, so
            // backspace is the only key that can still remove text.
            if (e.KeyChar != BACKSPACE_CHAR)
            {
                e.Handled = true; //Disable typing. Only allow to be formatted for DateTime or as a token
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool",
            Justification = "dispose is intended to mean the bool.")]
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
        /// flowPanelWithLabels pairs the reason label with the picker and the due-date label with
        /// the token container, which hosts the due-date box as its input control. The picker's
        /// ValueChanged, the container's ShowingMenu and the box's KeyPress are wired here;
        /// TextChanged and ResolveTokens are wired in the constructor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.Windows.Forms.Button.add_Click(System.EventHandler)",
            Justification = "Won't fix due to legacy Workflow Designer activity code.")]
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(AddHoldEditControl));
            this.flowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxTokenAddHoldReason = new Obnevio.Workflow.Activities.RecordsManagement.UI.HoldReasonPicker();
            this.uxTokenAddHoldDueDateContainer = new Obnevio.Workflow.UI.ControlWithTokensMenu();
            this.uxTokenAddHoldDueDate = new Obnevio.UI.TokenTextBox();
            this.uxAddHoldReasonLabel = new System.Windows.Forms.Label();
            this.uxAddHoldDueDateLabel = new System.Windows.Forms.Label();
            this.flowPanelWithLabels.SuspendLayout();
            this.uxTokenAddHoldDueDateContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowPanelWithLabels
            // 
            resources.ApplyResources(this.flowPanelWithLabels, "flowPanelWithLabels");
            this.flowPanelWithLabels.Control1 = this.uxTokenAddHoldReason;
            this.flowPanelWithLabels.Control2 = this.uxTokenAddHoldDueDateContainer;
            this.flowPanelWithLabels.Controls.Add(this.uxTokenAddHoldDueDateContainer);
            this.flowPanelWithLabels.Controls.Add(this.uxTokenAddHoldReason);
            this.flowPanelWithLabels.Controls.Add(this.uxAddHoldReasonLabel);
            this.flowPanelWithLabels.Controls.Add(this.uxAddHoldDueDateLabel);
            this.flowPanelWithLabels.Label1 = this.uxAddHoldReasonLabel;
            this.flowPanelWithLabels.Label2 = this.uxAddHoldDueDateLabel;
            this.flowPanelWithLabels.MinimumControlWidth = 0;
            this.flowPanelWithLabels.Name = "flowPanelWithLabels";
            // 
            // uxTokenAddHoldReason
            // 
            resources.ApplyResources(this.uxTokenAddHoldReason, "uxTokenAddHoldReason");
            this.uxTokenAddHoldReason.Name = "uxTokenAddHoldReason";
            this.uxTokenAddHoldReason.ValueChanged += this.uxAddHold_HoldChanged;
            // 
            // uxTokenAddHoldDueDateContainer
            // 
            resources.ApplyResources(this.uxTokenAddHoldDueDateContainer, "uxTokenAddHoldDueDateContainer");
            this.uxTokenAddHoldDueDateContainer.ArrangeByTabOrder = true;
            this.uxTokenAddHoldDueDateContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxTokenAddHoldDueDateContainer.Controls.Add(this.uxTokenAddHoldDueDate);
            this.uxTokenAddHoldDueDateContainer.InputControl = this.uxTokenAddHoldDueDate;
            this.uxTokenAddHoldDueDateContainer.IsValidationWarning = false;
            this.uxTokenAddHoldDueDateContainer.LoadChildrentActivityTokens = false;
            this.uxTokenAddHoldDueDateContainer.Name = "uxTokenAddHoldDueDateContainer";
            this.uxTokenAddHoldDueDateContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Stretch;
            this.uxTokenAddHoldDueDateContainer.ShowTokenDialogItem = true;
            this.uxTokenAddHoldDueDateContainer.TokenMenuModifier = null;
            this.uxTokenAddHoldDueDateContainer.ValidationError = "";
            this.uxTokenAddHoldDueDateContainer.ValidationErrors = null;
            this.uxTokenAddHoldDueDateContainer.ShowingMenu += this.uxTokenAddHoldDueDateContainer_ShowingMenu;
            // 
            // uxTokenAddHoldDueDate
            // 
            this.uxTokenAddHoldDueDate.AllowDrop = true;
            resources.ApplyResources(this.uxTokenAddHoldDueDate, "uxTokenAddHoldDueDate");
            this.uxTokenAddHoldDueDate.CacheTokens = false;
            this.uxTokenAddHoldDueDate.CaptionText = null;
            this.uxTokenAddHoldDueDate.Name = "uxTokenAddHoldDueDate";
            this.uxTokenAddHoldDueDate.SupportsGoToDefinition = false;
            this.uxTokenAddHoldDueDate.SupportsTokenEditor = true;
            this.uxTokenAddHoldDueDate.UseInternalContextMenu = true;
            this.uxTokenAddHoldDueDate.KeyPress += this.uxTokenAddHoldDueDate_KeyPress;
            // 
            // uxAddHoldReasonLabel
            // 
            resources.ApplyResources(this.uxAddHoldReasonLabel, "uxAddHoldReasonLabel");
            this.uxAddHoldReasonLabel.Name = "uxAddHoldReasonLabel";
            // 
            // uxAddHoldDueDateLabel
            // 
            resources.ApplyResources(this.uxAddHoldDueDateLabel, "uxAddHoldDueDateLabel");
            this.uxAddHoldDueDateLabel.Name = "uxAddHoldDueDateLabel";
            // 
            // AddHoldEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowPanelWithLabels);
            this.Name = "AddHoldEditControl";
            this.flowPanelWithLabels.ResumeLayout(false);
            this.flowPanelWithLabels.PerformLayout();
            this.uxTokenAddHoldDueDateContainer.ResumeLayout(false);
            this.uxTokenAddHoldDueDateContainer.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
