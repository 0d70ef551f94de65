/*
 * Edits a sticky-note annotation. The note's properties come from a StickyNoteControl and its
 * position from an AnnotationPlacementControl. Load fills both from the bound AnnotationOptions,
 * and Save combines them into a fresh options object. A change in either child calls Save, which
 * assigns Value only when the result differs; OnValueChanged then reloads the children, and
 * isLoading keeps that reload from saving back. Context changes clear and reapply proxy tokens in
 * both children, and the control's height follows the bottom of the placement control.
 */
using Obnevio.RepositoryAccess;
using Obnevio.UI.EditPanel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Annotations.UI
{
    public class AddStickyNoteEditControl : EditPanelControlBase
    {
        #region Private Fields
        /// <summary>
        /// True only during Load, so child change events raised while loading do not call Save
        /// through to Value; a finally block resets it.
        /// </summary>
        private bool isLoading;
        
        private System.ComponentModel.IContainer components;
       
        private StickyNoteControl uxStickyNoteControl;
        private AnnotationPlacementControl uxLocationProperties;
       
        private System.Windows.Forms.Label uxPlacementLabel;
        private System.Windows.Forms.Label uxTextLabel;
        #endregion

        #region Constructors
        public AddStickyNoteEditControl()
        {
            InitializeComponent();

            this.uxLocationProperties.ValueChanged += HandleLocationPropertiesChanged;
            this.uxStickyNoteControl.ValueChanged += HandleStickyNoteOptionsChanged;
            this.uxLocationProperties.HeightChanged += HandleLocationPropertiesHeightChanged;
        }


        #endregion Constructors

        #region Public Properties
        public AnnotationOptions Options
        {
            get { return (AnnotationOptions)this.Value; }
        }
        #endregion Public Properties

        #region Public Methods

        public override void Load()
        {
            isLoading = true;
            try
            {
                uxLocationProperties.Value = Options.Placement;
                uxStickyNoteControl.Value = Options.Properties;
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// The type is fixed to StickyNote, and Value is replaced only when the combined options
        /// differ from the current ones.
        /// </summary>
        public override void Save()
        {
            if (!this.isLoading)
            {
                AnnotationOptions newValue = new AnnotationOptions();
                newValue.Type = AnnotationType.StickyNote;
                newValue.Placement = this.uxLocationProperties.Value;
                newValue.Properties = this.uxStickyNoteControl.Value;

                // Doesn't matter because property in hidden.
                AnnotationOptions oldOptions = (AnnotationOptions)this.Value;
                // Carried over from the current value so this field, which no child edits, cannot
                // make the comparison differ.
                newValue.Properties.SecurityType = oldOptions.Properties.SecurityType;
                if (!newValue.Equals((AnnotationOptions)this.Value))
                {
                    this.Value = newValue;
                }
            }
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
          
            // Both children lose their tokens first, so a context that is not an IActivityProxyEx
            // leaves none behind.
            this.uxLocationProperties.ClearProxyTokens();
            this.uxStickyNoteControl.ClearProxyTokens();
            if (Context != null && (Context.Instance is IActivityProxyEx))
            {
                this.uxLocationProperties.SetProxyTokens((IActivityProxyEx)Context.Instance);
                this.uxStickyNoteControl.SetProxyTokens((IActivityProxyEx)Context.Instance);
            }

        }

        /// <summary>
        /// Refreshes each child's own value and then the base, without calling Load.
        /// </summary>
        public override void RefreshValue()
        {
            uxStickyNoteControl.RefreshValue();
            uxLocationProperties.RefreshValue();
            base.RefreshValue();
        }

        public override void EditProperty()
        {
            this.uxStickyNoteControl.EditProperty();
        }

        /// <summary>
        /// Focus moves from the note control to the placement control once the note's EditValue
        /// returns false. When placement also returns false, this selects the next property. With
        /// neither child focused, editing starts in the note.
        /// </summary>
        public override void EditValue()
        {
            if (!this.uxLocationProperties.ContainsFocus && !this.uxStickyNoteControl.ContainsFocus)
            {
                this.uxStickyNoteControl.EditValue();
            }
            else if(this.uxStickyNoteControl.ContainsFocus && !this.uxStickyNoteControl.EditValue())
            {
                this.uxLocationProperties.EditValue();
            }
            else if(this.uxLocationProperties.ContainsFocus && !this.uxLocationProperties.EditValue())
            {
                this.SelectNextProperty();
            }
        }

        /// <summary>
        /// Ignores the proposed width; the height always ends at the placement control's bottom
        /// edge.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            return uxLocationProperties.Bottom;
        }
       
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxStickyNoteControl.ReadOnly = this.ReadOnly;
            this.uxLocationProperties.ReadOnly = this.ReadOnly;
        }
        #endregion Public Methods

        #region Protected Methods
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            this.RefreshContext();
            // Hides any tooltip the placement control is showing when the context changes.
            this.uxLocationProperties.HideTooltip();
        }

        /// <summary>
        /// Reloads both children from the new Value; isLoading stops their change events from
        /// saving during the reload.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }
        private void HandleStickyNoteOptionsChanged(object sender, ChangedEventArgs<AnnotationProperties> e)
        {
            Save();
        }

        private void HandleLocationPropertiesChanged(object sender, ChangedEventArgs<AnnotationPlacement> e)
        {
            Save();
        }

        /// <summary>
        /// Keeps this control's height in step with the placement control as its height changes.
        /// </summary>
        private void HandleLocationPropertiesHeightChanged(object sender, ChangedEventArgs<int> e)
        {
            this.Height = uxLocationProperties.Bottom;
        }
        #endregion Protected Methods

        /// <summary>
        /// Designer layout; the children's sizes and positions come from resources applied by
        /// ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddStickyNoteEditControl));
            this.uxStickyNoteControl = new Obnevio.Workflow.Activities.Annotations.UI.StickyNoteControl();
            this.uxLocationProperties = new Obnevio.Workflow.Activities.Annotations.UI.AnnotationPlacementControl();
            this.uxPlacementLabel = new System.Windows.Forms.Label();
            this.uxTextLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // uxStickyNoteControl
            // 
            resources.ApplyResources(this.uxStickyNoteControl, "uxStickyNoteControl");
            this.uxStickyNoteControl.Name = "uxStickyNoteControl";
            this.uxStickyNoteControl.ReadOnly = false;
            this.uxStickyNoteControl.RightToLeftLayout = false;
            // 
            // uxLocationProperties
            // 
            resources.ApplyResources(this.uxLocationProperties, "uxLocationProperties");
            this.uxLocationProperties.Name = "uxLocationProperties";
            this.uxLocationProperties.ReadOnly = false;
            this.uxLocationProperties.RightToLeftLayout = false;
            // 
            // uxPlacementLabel
            // 
            resources.ApplyResources(this.uxPlacementLabel, "uxPlacementLabel");
            this.uxPlacementLabel.Name = "uxPlacementLabel";
            // 
            // uxTextLabel
            // 
            resources.ApplyResources(this.uxTextLabel, "uxTextLabel");
            this.uxTextLabel.Name = "uxTextLabel";
            // 
            // AddStickyNoteEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxTextLabel);
            this.Controls.Add(this.uxPlacementLabel);
            this.Controls.Add(this.uxLocationProperties);
            this.Controls.Add(this.uxStickyNoteControl);
            this.DoubleBuffered = true;
            this.Name = "AddStickyNoteEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Disposes the designer container only when disposing and it exists, then defers to the
        /// base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
