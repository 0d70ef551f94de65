/*
 * Edits a PrimaryTokenTypeOption through a drop-down of every PrimaryTokenType value, saving each
 * user choice at once. Load shows the stored type, or CaselessStringToken when there is no option.
 * Save replaces the value only when the type differs, and every value change reloads the display.
 */
using System;
using System.Windows.Forms;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities.ForEach;

namespace Obnevio.Workflow.UI.Controls
{
    /// <summary>
    /// Edits a PrimaryTokenTypeOption: a drop-down list of the token types; a choice is saved at once.
    /// </summary>
    public class PrimaryTokenTypeEditControl : EditPanelControlBase
    {
        /// <summary>Set while Load selects the stored type, so the selection handler does not save it back.</summary>
        private bool loading;

        private ComboBox uxTokenType;

        public PrimaryTokenTypeEditControl()
        {
            this.uxTokenType = new ComboBox();
            this.uxTokenType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxTokenType.Dock = DockStyle.Top;
            // Items are the enum values themselves, so Save can cast SelectedItem straight back.
            foreach (PrimaryTokenType type in Enum.GetValues(typeof(PrimaryTokenType)))
            {
                this.uxTokenType.Items.Add(type);
            }
            this.uxTokenType.SelectedIndexChanged += this.HandleTokenTypeChanged;
            this.Controls.Add(this.uxTokenType);
            this.Height = this.uxTokenType.Height;
        }

        public override void Load()
        {
            this.loading = true;
            try
            {
                PrimaryTokenTypeOption option = this.Value as PrimaryTokenTypeOption;
                // Showing the default does not store it: the value stays without an option until
                // the user picks a type.
                this.uxTokenType.SelectedItem = option != null ? option.TokenType : PrimaryTokenType.CaselessStringToken;
            }
            finally
            {
                this.loading = false;
            }
        }

        public override void Save()
        {
            PrimaryTokenTypeOption option = this.Value as PrimaryTokenTypeOption;
            PrimaryTokenType selected = (PrimaryTokenType)this.uxTokenType.SelectedItem;
            // A new option is created only when the type changes, so choosing the type already
            // shown raises no value change.
            if (option == null || option.TokenType != selected)
            {
                this.Value = new PrimaryTokenTypeOption(selected);
            }
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Save ends by setting Value, which comes back here. Load then sets the loading flag,
            // so the reselection does not save again.
            this.Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxTokenType.Enabled = !this.ReadOnly;
        }

        private void HandleTokenTypeChanged(object sender, EventArgs e)
        {
            // Ignores the events raised while Load selects, and any cleared selection.
            if (!this.loading && this.uxTokenType.SelectedItem != null)
            {
                this.Save();
            }
        }
    }
}
