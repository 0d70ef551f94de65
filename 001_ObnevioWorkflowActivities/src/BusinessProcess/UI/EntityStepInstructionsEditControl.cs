using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    /// <summary>
    /// Edit control for entering in instructions for an entity step
    /// </summary>
    public partial class EntityStepInstructionsEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl
    {
        /// <summary>
        /// Whether the DueDate start condition token is selected 
        /// </summary>
        private bool dueDateIsEnabled = true;
        private Obnevio.UI.ToolTip uxToolTip;

        /// <summary>
        /// Constructor
        /// </summary>
        public EntityStepInstructionsEditControl()
        {
            InitializeComponent();

            // init for input events
            uxResolution.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.HandleValueChanged);
            uxInstructions.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.HandleValueChanged);

            // provide a token filter
            this.uxInstructions.TokenFilter = this.FilterInstructionTokens;
            uxInstructions.TokenFilterAppliesToTokenDialog = true;
            this.uxResolution.TokenFilter = this.FilterResolutionTokens;
            uxResolution.TokenFilterAppliesToTokenDialog = true;
            this.uxOverdueResolution.TokenFilter = FilterResolutionTokens;
            uxOverdueResolution.TokenFilterAppliesToTokenDialog = true;
            uxOverdueResolution.ValueChanged +=
                new EventHandler<ChangedEventArgs<string>>(this.HandleValueChanged);
            // Resolution text can reference tokens from child activities; instructions cannot.
            this.uxResolution.LoadChildrentActivityTokens = true;
            this.uxOverdueResolution.LoadChildrentActivityTokens = true;

            uxResolutionContainer.HeightChanged += ResolutionContainer_HeightChanged;

            this.InitializeToolTip();

        }

        /// <summary>
        /// Filter out the activity tokens that we do not want to use in the instructions
        /// </summary>
        public bool FilterInstructionTokens(Token token, object state)
        {
            // Tokens from other activities always pass; tokens of this step itself pass only when
            // IncludeSelfToken allows them.
            return token.ActivityName != ContextActivity.SafeName || IncludeSelfToken(token, true);
        }

        /// <summary>
        /// Filter out the activity tokens that we do not want to use in the resolution
        /// </summary>
        public bool FilterResolutionTokens(Token token, object state)
        {
            // Same rule as the instructions filter, but the self-token check uses the resolution
            // rules.
            return token.ActivityName != ContextActivity.SafeName || IncludeSelfToken(token, false);
        }

        /// <summary>
        /// Determines if the token should be included
        /// </summary>
        public static bool IncludeSelfToken(Token token, bool forInstructions)
        {
            // Instructions may reference only the step's own due date token; resolutions may use
            // every own token except the resolution token itself.
            if (forInstructions)
            {
                return token.Name == Obnevio.Workflow.Resources.DueDateToken;
            }
            else
            {
                return token.Name != Obnevio.Workflow.Resources.ResolutionToken;
            }
        }

        /// <summary> 
        /// Overloading the Context property so we can listen to its changes
        /// The property grid changes the context and then invokes OnContextChanged
        /// </summary>
        public override ITypeDescriptorContext Context
        {
            get
            {
                return base.Context;
            }
            set
            {
                // Unhook from the old proxy before replacing the context, so a control reused for
                // another activity does not keep reacting to the previous one's DueDate changes.
                if (Context != null && Context.Instance is IActivityProxyEx)
                {
                    ((IActivityProxyEx)Context.Instance).PropertyChanged -= EntityStepInstructionsEditControl_PropertyChanged;
                }
                base.Context = value;
                // Subscribe only when the new instance is an IActivityProxyEx; other instances
                // give no DueDate notifications.
                if (Context != null && Context.Instance is IActivityProxyEx)
                {
                    ((IActivityProxyEx)Context.Instance).PropertyChanged += EntityStepInstructionsEditControl_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Edit the property and give focus to the edit control
        /// </summary>
        public override void EditProperty()
        {
            base.EditProperty();

            this.uxInstructions.SelectAll();
            this.uxInstructions.Focus();
        }

        /// <summary>
        /// Updates the display to match the datamodel
        /// </summary>
        public override void RefreshValue()
        {
            this.Load();
            base.RefreshValue();
        }

        /// <summary>
        /// Reloads the Value and the description from the datamodel
        /// Called when the activity is reset or after the Load method call.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            RefreshContext();

            // Sync the overdue section with the current due date setting, since PropertyChanged
            // only reports later changes.
            if (Context != null && Context.Instance is EntityStepActivityProxy)
            {
                DueDateOptions options = ((EntityStepActivityProxy)Context.Instance).DueDate;
                DueDateIsEnabled = options.Enabled;
            }
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            this.InitializeToolTip();
        }

        /// <summary>
        /// Updates the token menus for the entry boxes on the editor
        /// </summary>
        protected override void UpdateControlTokens()
        {

            this.uxInstructions.ClearProxyTokens();
            uxResolution.ClearProxyTokens();
            uxOverdueResolution.ClearProxyTokens();

            this.uxInstructions.SetProxyTokens2(this.ContextActivity, true);
            uxResolution.SetProxyTokens2(this.ContextActivity, true);
            uxOverdueResolution.SetProxyTokens2(ContextActivity, true);

            // reparse the tokens to remove any tokens that appear on the expressions textbox prefix
            this.uxInstructions.TextBox.ReparseTokens();
            this.uxResolution.TextBox.ReparseTokens();
            this.uxOverdueResolution.TextBox.ReparseTokens();
        }

        /// <summary>
        /// Saves the data to the datamodel
        /// </summary>
        protected override void OnSaveValue()
        {

            // Value is replaced only when the text differs, so a save with nothing changed does
            // not raise a change on the datamodel.
            EntityStepIntructionOptions oldOptions = (EntityStepIntructionOptions)this.Value;
            EntityStepIntructionOptions newOptions =
                new EntityStepIntructionOptions(
                    this.uxInstructions.Value,
                    this.uxResolution.Value,
                    this.uxOverdueResolution.Value);
            if (!oldOptions.Equals(newOptions))
            {
                Value = newOptions;
            }
        }

        /// <summary>
        /// Updates the control from the given value
        /// </summary>
        protected override void OnLoadValue()
        {
            EntityStepIntructionOptions options = (EntityStepIntructionOptions)this.Value;
            this.uxInstructions.Value = options.Instructions;

            this.uxResolution.Value = options.Resolution;
            this.uxOverdueResolution.Value = options.OverDueResolution;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxResolution.ReadOnly = ReadOnly;
            this.uxInstructions.ReadOnly = ReadOnly;
            this.uxOverdueResolution.ReadOnly = ReadOnly;
        }
        
        private void HandleValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // Every edit in any of the three boxes saves at once.
            this.Save();
        }

        private void EntityStepInstructionsEditControl_PropertyChanged(object sender, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            // The overdue resolution section follows the step's DueDate option as it changes
            // elsewhere in the property grid.
            if (e.PropertyName == "DueDate")
            {
                ChangedEventArgs<object> args = e;

                DueDateOptions options = (DueDateOptions)args.NewValue;
                DueDateIsEnabled = options.Enabled;
            }
        }

        private void ResolutionContainer_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // The control's height tracks the bottom of the resolution container, so showing or
            // hiding the overdue section resizes the whole panel.
            this.Height = this.uxResolutionContainer.Bottom;
        }

        private void InitializeToolTip()
        {
            // The tooltip is rebuilt whenever right-to-left changes because its direction is fixed
            // at construction; the old one is disposed first so its handles are not left behind.
            if (uxToolTip != null)
            {
                uxToolTip.RemoveAll();
                uxToolTip.Dispose();
                uxToolTip = null;
            }

            this.uxToolTip = new Obnevio.UI.ToolTip(this.RightToLeft == RightToLeft.Yes);
            this.uxToolTip.MaxWidth = 250;
            this.uxToolTip.AutoPopDelay = 5000;

            this.uxToolTip.SetToolTip(this.uxInstructionsLabel, Resources.EntityStepActivity_InstructionsToolTip);
            this.uxToolTip.SetToolTip(this.uxResolutionLabel, Resources.EntityStepActivity_ResolutionToolTip);
        }

        /// <summary>
        /// Shows or hides the components that require a DueDate
        /// </summary>
        private bool DueDateIsEnabled
        {
            get
            {
                return dueDateIsEnabled;
            }
            set
            {
                // Only a real change touches layout, so repeated notifications with the same value
                // cost nothing.
                if(dueDateIsEnabled != value)
                {
                    dueDateIsEnabled = value;

                    // Change the visibility of the components for the overdue section
                    this.uxResolutionContainer.SuspendLayout();

                    // Change the visibility of the section that appears only when a DueDate is defined
                    uxBeforeDueDate.Visible = dueDateIsEnabled;
                    uxOverdueResolution.Visible = dueDateIsEnabled;
                    uxAfterDueDate.Visible = dueDateIsEnabled;

                    this.uxResolutionContainer.ResumeLayout();

                    // Change the control's width a little, to trigger any layout changes
                    this.uxResolutionContainer.Width = this.Width + 3;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (uxToolTip != null)
                {
                    uxToolTip.RemoveAll();
                    uxToolTip.Dispose();
                    uxToolTip = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
