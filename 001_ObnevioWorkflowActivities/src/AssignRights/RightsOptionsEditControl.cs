/*
 * Property edit panel for assign-rights options. It shows a button list with a bold "Required"
 * group holding the trustee and an "Optional" group holding allowed rights, denied rights and
 * scope. Each button carries the matching summary from the current options. Clicking any button,
 * or editing the property or value, opens a dialog on a clone of the options. Value is replaced
 * only on OK, when not read-only, and only if something actually changed. Each Value change
 * reloads the summaries, and the panel's height follows the list's preferred height.
 */
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.AssignRights
{
    /// <summary>
    /// UI Edit control class of AssignRights activity
    /// </summary>
    public partial class RightsOptionsEditControl : EditPanelControlBase
    {
        private Label requiredLabel;private Label optionalLabel;
        /// <summary>
        /// The two labels must exist before CreateButtons runs, because it adds them into the list
        /// as group headers.
        /// </summary>
        public RightsOptionsEditControl()
        {
            this.InitializeComponent();

            // initialize ButtonListBox
            this.buttonListBox1.Margin = new Padding(0, 0, 0, 0);
            this.buttonListBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonListBox1.ButtonPadding = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.buttonListBox1.PreferredHeightChanged += new System.EventHandler(buttonListBox1_PreferredHeightChanged);
            this.buttonListBox1.Location = new System.Drawing.Point(0, 0);

            // Create the Required label
            requiredLabel = new Label();
            requiredLabel.Font = new System.Drawing.Font(this.Font, FontStyle.Bold);
            requiredLabel.Text = Resources.RoutingOptionsEditor_Required;
            requiredLabel.Margin = new Padding(0,0,0,3);
            requiredLabel.AutoSize = false;
            // With AutoSize off, the height is set by hand to the preferred height for the bold
            // font.
            requiredLabel.Height = requiredLabel.PreferredHeight;
            
            // Create the Optional label
            optionalLabel = new Label();
            optionalLabel.Font = new System.Drawing.Font(this.Font, FontStyle.Bold);
            optionalLabel.Text = Resources.RoutingOptionsEditor_Optional;
            optionalLabel.Margin = new Padding(0, 3, 0, 3);
            optionalLabel.AutoSize = false;
            optionalLabel.Height = requiredLabel.PreferredHeight;

            this.CreateButtons();
        }

        public override void Load()
        {
            base.Load();
            this.UpdateButtonDescriptions();
        }

        public override void Save()
        {
        }

        /// <summary>
        /// Every value change, including the one ShowEditor makes by assigning Value, reloads so
        /// the button summaries match the new options.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }

        public override void EditProperty()
        {
            ShowEditor();
        }
        /// <summary>
        /// Moves to the next property only when the dialog returns OK. EditProperty, by contrast,
        /// ignores the result.
        /// </summary>
        public override void EditValue()
        {
            if (ShowEditor() == DialogResult.OK)
            {
                SelectNextProperty();
            }
        }

        public override void RefreshValue()
        {
            base.RefreshValue();
            this.UpdateButtonDescriptions();
        }

        /// <summary>
        /// Clears the list, then adds the headers and buttons in display order. The button keys
        /// "Trustee", "Allowed Rights", "Denied Rights" and "Scope" must match the dictionary keys
        /// in UpdateButtonDescriptions, or those buttons get no summary. Each icon is disposed
        /// after ToBitmap, which returns a separate bitmap.
        /// </summary>
        private void CreateButtons()
        {
            // Clear the buttons
            buttonListBox1.Controls.Clear();

            Size iconSize = new Size(32, 32);
            Padding optionPadding = new Padding(12, 0, 0, 0);

            // Required group
            buttonListBox1.Controls.Add(requiredLabel);

            using (Icon icon = new Icon(Resources.userGroup, iconSize))
            {
                buttonListBox1.AddButton("Trustee", CommonWorkflowStrings.Trustee, icon.ToBitmap(), new MouseEventHandler(EditButton_Click), optionPadding);
            }
            
            // Optional group
            buttonListBox1.Controls.Add(optionalLabel);
            
            using (Icon icon = new Icon(Resources.entryAllowed, iconSize))
            {
                buttonListBox1.AddButton("Allowed Rights", CommonWorkflowStrings.AccessRights, icon.ToBitmap(), new MouseEventHandler(EditButton_Click), optionPadding);
            }
            
            using (Icon icon = new Icon(Resources.entryDenied, iconSize))
            {
                buttonListBox1.AddButton("Denied Rights", CommonWorkflowStrings.AccessRights, icon.ToBitmap(), new MouseEventHandler(EditButton_Click), optionPadding);
            }
            
            using (Icon icon = new Icon(Resources.OPTDOCRE, iconSize))
            {
                buttonListBox1.AddButton("Scope", CommonWorkflowStrings.Scope, icon.ToBitmap(), new MouseEventHandler(EditButton_Click), optionPadding);
            }
        }

        /// <summary>
        /// The cast assumes Value holds AssignRightsOptions. When Value is null, the existing
        /// descriptions are left as they are.
        /// </summary>
        private void UpdateButtonDescriptions()
        {
            AssignRightsOptions options = (AssignRightsOptions)this.Value;

            if (options != null)
            {
                System.Collections.Generic.Dictionary<string, string> descriptions = new System.Collections.Generic.Dictionary<string, string>();
                descriptions.Add("Trustee", options.TrusteeSummary);
                descriptions.Add("Allowed Rights", options.AllowedAccessRightsSummary);
                descriptions.Add("Denied Rights", options.DeniedAccessRightsSummary);
                descriptions.Add("Scope", options.ScopeSummary);

                buttonListBox1.SetButtonDescriptions(descriptions);
            }
        }
        
        /// <summary>
        /// Shows the editor dialog for the rights object
        /// </summary>
        /// <returns>The dialog's dialog result</returns>
        private DialogResult ShowEditor()
        {
            // The dialog is disposed when this block ends, whatever the result.
            using (RightsActivityDialog dialog = new RightsActivityDialog(this.Context, this.Provider))
            {
                // Cannot set object directly; instead, create a copy because the user could hit Cancel.
                AssignRightsOptions modifiedOptions = (AssignRightsOptions)this.Value;
                dialog.Options = modifiedOptions.Clone();
                // Set ReadOnly flag, which will be used to show Ok / Cancel buttons. 
                dialog.ReadOnly = this.ReadOnly;

                DialogResult result = dialog.ShowDialogRtl(this);

                // Edits are kept only on OK and only when the panel is not read-only. HasSameValue
                // compares the original options with the edited clone, so an OK with no changes
                // leaves Value unassigned.
                if (result == DialogResult.OK && !this.ReadOnly)
                {
                    AssignRightsOptions options = dialog.Options;
                    if (!modifiedOptions.HasSameValue(options))
                        this.Value = options;
                }

                return result;
            }
        }

        #region Events
        private void EditButton_Click(object sender, MouseEventArgs e)
        {
            ShowEditor();
        }

        /// <summary>
        /// Keeps the panel exactly as tall as the list wants to be, so it grows and shrinks with
        /// the list.
        /// </summary>
        private void buttonListBox1_PreferredHeightChanged(object sender, EventArgs e)
        {
            this.Height = buttonListBox1.PreferredHeight;
        }
        #endregion Events
    }
}
