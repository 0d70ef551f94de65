/*
 * Edits a fault type property through a read-only text box and a Browse button that opens
 * FaultTypeBrowseDialog. The text box's Tag holds the stored type name and its Text holds the
 * display name. Load and Save move both between the text box and a FaultTypeProperty.
 */
using System;
using System.Windows.Forms;
using Obnevio.Workflow;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.Exceptions.UI
{
    public partial class FaultTypeEditControl : EditPanelControlBase
    {
        public FaultTypeEditControl()
        {
            InitializeComponent();
        }

        public override void Load()
        {
            // Tag keeps the stored type name, which Save writes back unchanged unless Browse has
            // replaced it.
            uxValue.Tag = ((FaultTypeProperty)Value).FaultType;
            uxValue.Text = ((FaultTypeProperty)Value).FaultTypeDisplay;

            base.Load();
        }

        public override void Save()
        {
            Value = new FaultTypeProperty((string)uxValue.Tag, uxValue.Text);

            base.Save();
        }

        public override void EditProperty()
        {
            uxBrowse.PerformClick();
            base.EditProperty();
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // The text box is reloaded whenever the value changes from outside.
            Load();
        }

        private void HandleBrowseClicked(object sender, EventArgs e)
        {
            try
            {
                using (var dlg = new FaultTypeBrowseDialog())
                {
                    // The dialog opens with the current stored name.
                    dlg.TypeName = uxValue.Tag as string;
                    if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        uxValue.Tag = dlg.TypeName;
                        // If the name cannot be resolved to a Type, the new name is still kept in
                        // Tag but the old display text stays.
                        if (dlg.Type != null)
                            uxValue.Text = dlg.Type.FullName;
                        // The choice is saved as soon as the dialog closes with OK.
                        Save();
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, null, this);
            }
        }
    }
}
