/*
 * Edits the nested MoveAction value with two radio buttons, Copy and Move, and a check box for the
 * delete-empty-docs flag. Load copies Value into the controls, and each user change calls Save,
 * which builds a new MoveAction from the controls and assigns it to Value. A change of Value from
 * outside reloads the controls.
 */
using System.Windows.Forms;
using Obnevio.Workflow.Activities.MovePage;

namespace Obnevio.Workflow.Activities.MovePage.UI
{
    public class MovePageActionEditControl : Obnevio.UI.EditPanel.EditPanelControlBase, Obnevio.ComponentModel.IHeightDependsOnWidth
    {
        private System.ComponentModel.IContainer components = null;
        private RadioButton uxCopyAction;
        private RadioButton uxMoveAction;
        private Obnevio.UI.AutoSizingCheckBox uxDeleteNoPage;

        public MovePageActionEditControl()
        {
            InitializeComponent();
        }

        #region EditPanelControlBase Members

        /// <summary>
        /// Set while Load writes the controls, because each Checked assignment fires a handler that
        /// calls Save. Without it, loading a Move value with the flag set would save from the Move
        /// button before the check box was updated, writing back a MoveAction without the flag.
        /// </summary>
        bool isLoading = false;
        public override void Load()
        {
            base.Load();

            isLoading = true;

            // Value must be a MoveAction here, and anything other than Move shows as Copy.
            switch (((MovePageOptions.MoveAction)Value).MovePageAction)
            {
                case MovePageAction.Move:
                    this.uxMoveAction.Checked = true;
                    break;
                default:
                case MovePageAction.Copy:
                    this.uxCopyAction.Checked = true;
                    break;
            }

            this.uxDeleteNoPage.Checked = (((MovePageOptions.MoveAction)Value).Flags & MovePageOptionFlags.DeleteEmptyDocs)
                == MovePageOptionFlags.DeleteEmptyDocs;

            isLoading = false;
        }

        public override void Save()
        {
            base.Save();

            if (!isLoading)
            {
                // A fresh object is built rather than editing the loaded one, so the value held
                // before is not changed in place. If neither button is checked, MovePageAction
                // keeps its default.
                MovePageOptions.MoveAction val = new MovePageOptions.MoveAction();
                if (this.uxCopyAction.Checked)
                {
                    val.MovePageAction = MovePageAction.Copy;
                }
                if (this.uxMoveAction.Checked)
                {
                    val.MovePageAction = MovePageAction.Move;
                }
                if (this.uxDeleteNoPage.Checked)
                {
                    val.Flags |= MovePageOptionFlags.DeleteEmptyDocs;
                }
                else
                {
                    val.Flags &= ~MovePageOptionFlags.DeleteEmptyDocs;
                }

                this.Value = val;
            }
        }

        /// <summary>
        /// The check box is the lowest control, so its top plus its wrapped height at the given
        /// width, less its left margin, is the height needed.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            return this.uxDeleteNoPage.Top + this.uxDeleteNoPage.GetHeight(proposedWidth - this.uxDeleteNoPage.Margin.Left);
        }

        #endregion

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.Enabled = !ReadOnly;
        }

        private void uxCopyAction_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.uxCopyAction.Checked)
            {
                Save();
            }
        }

        private void uxMoveAction_CheckedChanged(object sender, System.EventArgs e)
        {
            // This handler fires on both check and uncheck, so choosing Copy also disables the
            // check box. Save runs only for the newly checked button, so one radio switch saves
            // once.
            this.uxDeleteNoPage.Enabled = this.Enabled && this.uxMoveAction.Checked;

            if (this.uxMoveAction.Checked)
            {
                Save();
            }
        }

        private void uxDeleteNoPage_CheckedChanged(object sender, System.EventArgs e)
        {
            Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MovePageActionEditControl));
            this.uxCopyAction = new System.Windows.Forms.RadioButton();
            this.uxMoveAction = new System.Windows.Forms.RadioButton();
            this.uxDeleteNoPage = new Obnevio.UI.AutoSizingCheckBox();
            this.SuspendLayout();
            // 
            // uxCopyAction
            // 
            resources.ApplyResources(this.uxCopyAction, "uxCopyAction");
            this.uxCopyAction.Checked = true;
            this.uxCopyAction.Name = "uxCopyAction";
            this.uxCopyAction.TabStop = true;
            this.uxCopyAction.UseVisualStyleBackColor = true;
            this.uxCopyAction.CheckedChanged += new System.EventHandler(this.uxCopyAction_CheckedChanged);
            // 
            // uxMoveAction
            // 
            resources.ApplyResources(this.uxMoveAction, "uxMoveAction");
            this.uxMoveAction.Name = "uxMoveAction";
            this.uxMoveAction.UseVisualStyleBackColor = true;
            this.uxMoveAction.CheckedChanged += new System.EventHandler(this.uxMoveAction_CheckedChanged);
            // 
            // uxDeleteNoPage
            // 
            resources.ApplyResources(this.uxDeleteNoPage, "uxDeleteNoPage");
            this.uxDeleteNoPage.AutoEllipsis = true;
            this.uxDeleteNoPage.Name = "uxDeleteNoPage";
            this.uxDeleteNoPage.UseVisualStyleBackColor = true;
            this.uxDeleteNoPage.CheckedChanged += new System.EventHandler(this.uxDeleteNoPage_CheckedChanged);
            // 
            // MovePageActionEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxDeleteNoPage);
            this.Controls.Add(this.uxMoveAction);
            this.Controls.Add(this.uxCopyAction);
            this.Name = "MovePageActionEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
