/*
 * Edits an AdvancedSubmissionOption at design time through one multi-line token textbox. Loading
 * copies the option's Value into the textbox, and every textbox change calls Save, which replaces
 * the bound Value only when the text differs. When the textbox requests its tokens, the handler
 * builds a sorted "Variables" group from the context activity's "Fields" property. For
 * SetBPVariablesActivityProxy contexts it also adds a "Special" group holding a DB.NULL token.
 * Clicking a form token inserts it on its own line followed by "=".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.UI;
using Obnevio.UI;
using DevProject = global::Obnevio.Project.Data;

using Boolean = System.Boolean;
namespace Obnevio.Workflow.Activities.Forms.UI
{
    /// <summary>
    /// Design time control for editing the advanced submission option value
    /// </summary>
    public class AdvancedSubmissionTextboxEditControl : ActivityEditPanelControl
    {
        private System.ComponentModel.IContainer components = null;
        private TokenTextboxWithMenu uxSyntaxTextbox;

        /// <summary>
        /// Creates a new instance of AdvancedSubmissionTextboxEditControl
        /// </summary>
        public AdvancedSubmissionTextboxEditControl()
        {
            InitializeComponent();

            // Allows up to 65535 characters of typed text.
            this.uxSyntaxTextbox.TextBox.MaxLength = UInt16.MaxValue;
            this.uxSyntaxTextbox.ValueChanged += HandlePropertyValueChanged;
            this.uxSyntaxTextbox.CustomizeTokens += uxSyntaxTextbox_CustomizeTokens;
            this.uxSyntaxTextbox.TokenClicked += uxSyntaxTextbox_TokenClicked;
            this.uxSyntaxTextbox.TextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        }


        /// <summary>
        /// The advanced submission option being edited
        /// </summary>
        public AdvancedSubmissionOption Options { get { return (AdvancedSubmissionOption)Value; } }

        /// <summary>
        /// Refresh the UI
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            this.uxSyntaxTextbox.ReadOnly = this.ReadOnly;
            base.OnReadOnlyChanged();
        }
        /// <summary>
        /// Update the Control Tokens
        /// </summary>
        protected override void UpdateControlTokens()
        {
            // Proxy tokens are rebuilt from the current context activity, and the existing text is
            // then reparsed against that new token set.
            this.uxSyntaxTextbox.SetProxyTokens(this.ContextActivity);
            this.uxSyntaxTextbox.TextBox.ReparseTokens();
            base.UpdateControlTokens();
        }
        /// <summary>
        /// Focuses on editing properties.
        /// </summary>
        public override void EditProperty()
        {
            this.uxSyntaxTextbox.TextBox.Focus();
            this.uxSyntaxTextbox.TextBox.SelectAll();
        }
        /// <summary>
        /// Focuses on editing value.
        /// </summary>
        public override void EditValue()
        {
            // The first call focuses the textbox and selects all of its text; a call made while
            // the textbox already has focus moves on to the next property.
            if (!this.uxSyntaxTextbox.ContainsFocus)
            {
                this.uxSyntaxTextbox.SelectAll();
                this.uxSyntaxTextbox.Focus();
            }
            else if (this.uxSyntaxTextbox.ContainsFocus)
            {
                this.SelectNextProperty();
            }
        }

        /// <summary>
        /// Refresh the Value to be shown in the UI
        /// </summary>
        public override void RefreshValue()
        {
            base.RefreshValue();
            this.Load();
        }
        /// <summary>
        /// Load the Value to be shown in the UI
        /// </summary>
        protected override void OnLoadValue()
        {
            this.uxSyntaxTextbox.Value = this.Options.Value;
        }
        /// <summary>
        /// Save the Value entered in the UI
        /// </summary>
        protected override void OnSaveValue()
        {
            // A new option is written only when the text changed, so saving identical text leaves
            // Value untouched. Any new option has Enabled set to true, whatever the previous
            // option held.
            if (this.uxSyntaxTextbox.Value != this.Options.Value)
            {
                this.Value = new AdvancedSubmissionOption
                {
                    Value = this.uxSyntaxTextbox.Value,
                    Enabled = true
                };
            }
        }

        private void HandlePropertyValueChanged(Object sender, ChangedEventArgs<String> e)
        {
            // Saving on each change writes the option back while the user types, not only when
            // focus leaves.
            this.Save();
        }

        private void uxSyntaxTextbox_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Without an ObnevioFormFieldOptions "Fields" property the handler returns with
            // Handled left unset, so no form tokens are supplied.
            ObnevioFormFieldOptions fields = this.ContextActivity.GetProperty("Fields") as ObnevioFormFieldOptions;

            if (fields == null)
            {
                return;
            }

            TokenCollection specialCollection = null;

            bool isSetBPVariables = this.ContextActivity is SetBPVariablesActivityProxy;
            if (isSetBPVariables)
            {
                TokenData specialTokenData = new SortedTokenData(this.ContextActivity, "Special");
                specialCollection = new TokenCollection(new List<TokenData>() { specialTokenData });
                // The DB.NULL token is typed as DBNull and carries the PromptOverride meta type.
                specialTokenData.ManagedTokens.Add(new Token(ContextActivity.SafeName, "DB.NULL", typeof(DBNull), null, true, TokenMetaTypes.PromptOverride));
            }

            TokenData variablesTokenData = new SortedTokenData(this.ContextActivity, "Variables");

            TokenCollection formCollection = new TokenCollection(new List<TokenData>() { variablesTokenData });


            foreach (FormAttributeInfo attr in fields)
            {
                // Fields whose type produces no tokens get no entry in the list.
                if (attr.FieldType.ProducesNoTokens())
                {
                    continue;
                }

                string s = attr.ToString();

                string attributeName = attr.AttributeName;

                // Token names are built from the field's parents. A repeatable complex field named
                // Qty under parent Row in collection Items becomes "Items.Row.Qty". A field with
                // only a parent Row becomes "Row.Qty", and a field with no parent stays "Qty".
                if (attr.IsComplexField && attr.IsRepeatable)
                {
                    attributeName = String.Format("{0}.{1}.{2}", attr.ParentCollectionAttributeName, attr.ParentAttributeName, attr.AttributeName);
                }
                else if (!String.IsNullOrEmpty(attr.ParentAttributeName))
                {
                    attributeName = String.Format("{0}.{1}", attr.ParentAttributeName, attr.AttributeName);
                }

                Token token = new Token(this.ContextActivity.SafeName, attributeName, typeof(string), null, true);
                // The "$Forms" meta type is the marker that the TokenClicked handler looks for
                // before using its own insertion.
                token.AddCustomMetaType("$Forms");
                variablesTokenData.ManagedTokens.Add(token);
            }

            // The Special group is added ahead of the form group.
            if (specialCollection != null)
            {
                e.Value.Add(specialCollection);
            }

            e.Value.Add(formCollection);

            e.Handled = true;
        }

        private void uxSyntaxTextbox_TokenClicked(object sender, HandledEventArgs<ControlWithTokens.TokenListMenuItem> e)
        {
            // Only tokens whose program type contains "$forms", in any letter case, are handled
            // here. For all other tokens Handled stays false.
            String programTokenType = Convert.ToString(e.Value.ProgramTokenType);
            if (programTokenType != null && programTokenType.ToLowerInvariant().Contains("$forms"))
            {
                string prefix = string.Empty;
                int cursorPosition = this.uxSyntaxTextbox.TextBox.SelectionStart;

                // A newline is prepended unless the caret is at the start or just after '\n'. For
                // example, with "A=1" and the caret at 3, clicking B yields "A=1", a newline, then
                // "B=".
                if (cursorPosition > 0 && this.uxSyntaxTextbox.TextBox.Text[cursorPosition - 1] != '\n')
                {
                    prefix = System.Environment.NewLine;
                }

                ControlWithTokens.InsertTokenIntoTextBox(this.uxSyntaxTextbox.TextBox, Convert.ToString(e.Value.Value), textBefore: prefix, textAfter: "=");
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the textbox as a five-line control that accepts Return and offers the token
        /// editor. Layout and text come from the resource manager.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedSubmissionTextboxEditControl));
            this.uxSyntaxTextbox = new TokenTextboxWithMenu();
            this.SuspendLayout();
            // 
            // uxSyntaxTextbox
            // 
            this.uxSyntaxTextbox.ArrangeByTabOrder = true;
            this.uxSyntaxTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxSyntaxTextbox.CacheTokensForTextBox = false;
            resources.ApplyResources(this.uxSyntaxTextbox, "uxSyntaxTextbox");
            this.uxSyntaxTextbox.IsValidationWarning = false;
            this.uxSyntaxTextbox.LoadChildrentActivityTokens = false;
            this.uxSyntaxTextbox.MultilineCount = 5;
            this.uxSyntaxTextbox.Name = "uxSyntaxTextbox";
            this.uxSyntaxTextbox.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.TextBox | FlowPanel.AutoResize.UserControl;
            this.uxSyntaxTextbox.SupportsAcceptsReturn = true;
            this.uxSyntaxTextbox.SupportsGoToDefinition = false;
            this.uxSyntaxTextbox.SupportsTokenEditor = true;
            this.uxSyntaxTextbox.TokenMenuModifier = null;
            this.uxSyntaxTextbox.ValidationError = "";
            this.uxSyntaxTextbox.ValidationErrors = null;
            // 
            // AdvancedSubmissionTextboxEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxSyntaxTextbox);
            this.DoubleBuffered = true;
            this.Name = "AdvancedSubmissionTextboxEditControl";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Class used to implement IComparer in order to sort tokens alphabetically
        /// </summary>
        private class SortedTokenData : TokenData, IComparer<Token>
        {
            public SortedTokenData(IActivityProxyEx proxy, String displayName)
                : base(proxy, displayName)
            {
            }

            /// <summary>
            /// Returns a sorted copy, so the base token list itself keeps its original order.
            /// </summary>
            public override List<Token> GetAllTokens()
            {
                List<Token> sortedList = new List<Token>(base.GetAllTokens());
                sortedList.Sort(this);
                return sortedList;
            }

            public int Compare(Token x, Token y)
            {
#pragma warning disable LF0054 // String Comparison must use StringComparer (CA1309)
                // String.Compare without options compares FullName using the current culture's
                // rules.
                return String.Compare(x.FullName, y.FullName);
#pragma warning restore LF0054 // String Comparison must use StringComparer (CA1309)
            }
        }
    }
}
