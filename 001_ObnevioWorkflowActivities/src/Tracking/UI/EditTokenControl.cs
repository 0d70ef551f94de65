/*
 * A multi-row editor in which each row is a token text box with a menu, and those token choices
 * come from one activity. Setting Activity pushes the activity, filter and filter state into every
 * existing row and reparses the rows' text. CreateValueControl gives each new row the current
 * filter, read-only state and dialog-button options, and hooks the row's text changes to
 * CheckForDefaultItem. Delete unhooks those again. A row counts as default when its value is
 * empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Tracking.UI
{
   public class EditTokenControl : Obnevio.UI.MultivaluedControl
   {
      private IActivityProxyEx activity;
      private object tokenFilterState;
      /// <summary>
      /// The filter and its state object are passed together into each row's SetProxyTokens.
      /// Changing them reaches existing rows only on the next RefreshTokens.
      /// </summary>
      private Func<Token, object, bool> tokenFilter;
      public bool showTokenDialogButton;
      public bool readOnlyTextboxes = true;

      public EditTokenControl()
      {
         AllowReordering = false;
      }

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public Func<Token, object, bool> TokenFilter
      {
         get { return tokenFilter; }
         set { tokenFilter = value; }
      }

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public object TokenFilterUserState
      {
         get { return tokenFilterState; }
         set { tokenFilterState = value; }
      }

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public IActivityProxyEx Activity
      {
         get
         {
            return activity;
         }
         set
         {
            // The field is set before RefreshTokens runs, because that method reads it for every
            // row.
            this.activity = value;
            this.RefreshTokens();
         }
      }

      /// <summary>
      /// Determines whether the text box should be read only.
      /// </summary>
      [DefaultValue(true)]
      public bool ReadOnlyTextboxes
      {
         get { return readOnlyTextboxes; }
         set { readOnlyTextboxes = value; }
      }

      /// <summary>
      /// Determines whether the token dialog button is accessible
      /// </summary>
      [DefaultValue(false)]
      public bool ShowTokenDialogButton
      {
         get
         {
            return showTokenDialogButton;
         }
         set
         {
            showTokenDialogButton = value;
         }
      }

      public void AddItem(string tokenName)
      {
      }

      /// <summary>
      /// Clears the filter references and detaches the TextChanged handler before base removal, so
      /// the removed row stops calling CheckForDefaultItem.
      /// </summary>
      public override void Delete(Obnevio.UI.MultivaluedItem item)
      {
         TokenValueControl autocompleteControl = (TokenValueControl)item.ValueControl;
         autocompleteControl.TokenFilter = null;
         autocompleteControl.TokenFilterUserState = null;
         autocompleteControl.TextBox.TextChanged -= OnTextboxValueModified;

         base.Delete(item);
      }

      /// <summary>
      /// Each row's proxy tokens are cleared before new ones are set, so a row never keeps tokens
      /// from a previous activity.
      /// </summary>
      internal void RefreshTokens()
      {
         foreach (Obnevio.UI.MultivaluedItem item in Controls)
         {
            TokenValueControl tokenControl = (TokenValueControl)item.ValueControl;
            tokenControl.ClearProxyTokens();
            tokenControl.SetProxyTokens(activity, TokenFilter, TokenFilterUserState);
            tokenControl.TextBox.ReparseTokens();
         }
      }

      protected override Control CreateValueControl()
      {
         TokenValueControl control = new TokenValueControl();
         control.UseAsTokenSelector = true;
         control.UseAsTokenSelector = true;
         control.TokenFilter = this.tokenFilter;
         control.TokenFilterUserState = this.TokenFilterUserState;
         // The row's text box is read-only if either the whole control is or ReadOnlyTextboxes is
         // set. This overrides the read-only text box that TokenValueControl's constructor sets
         // up.
         control.TextBox.ReadOnly = ReadOnly || readOnlyTextboxes;
         control.SetProxyTokens(this.Activity, true, TokenMetaTypes.None, TokenMetaTypes.TokenTypeMask, TokenFilter, TokenFilterUserState);
         control.TextBox.TextChanged += OnTextboxValueModified;
         control.ShowTokenDialogItem = showTokenDialogButton;
         control.SupportsTokenEditor = showTokenDialogButton;
         return control;
      }

      private void OnTextboxValueModified(object sender, EventArgs e)
      {
         CheckForDefaultItem();
      }

      protected override bool IsItemValueDefault(Obnevio.UI.MultivaluedItem item)
      {
         return string.IsNullOrEmpty(item.Value);
      }

      #region Designer Code
      private void InitializeComponent()
      {
         this.SuspendLayout();
         // 
         // EditTokenControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScroll = false;
         this.Name = "EditTokenControl";
         this.ResumeLayout(false);
      }
      #endregion

      /// <summary>
      /// A control which allow users to enter text and insert tokens.
      /// </summary>
      private class TokenValueControl : Workflow.UI.TokenTextboxWithMenu, Obnevio.UI.MultivaluedControl.IValueControl
      {
         private bool readOnly;

         public TokenValueControl()
         {
            this.TextBox.ReadOnly = true;
            SupportsTokenEditor = false;
         }
         #region Interface events

         public event EventHandler<ChangedEventArgs<string>> ValueCommitted;

         public event EventHandler ValueModified;

         /// <summary>
         /// Occurs when a key is pressed
         /// </summary>
         public event KeyEventHandler KeyPressed;
         #endregion Interface events

         public Obnevio.UI.MultivaluedItem Parent { get; set; }
         /// <summary>
         /// Stores its own flag and acts only on a real change. It enables or disables the token
         /// button and raises OnReadOnlyChanged, but does not touch TextBox.ReadOnly.
         /// </summary>
         public override bool ReadOnly
         {
            get { return readOnly; }
            set
            {
               if (readOnly != value)
               {
                  readOnly = value;
                  TokenButton.Enabled = !readOnly;
                  OnReadOnlyChanged();
               }
            }
         }

         #region Value Committed events

         protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
         {
            if (ValueCommitted != null)
               ValueCommitted(this, e);
         }

         /// <summary>
         /// Every value change is reported as a commit and then as a modification, before the base
         /// handling runs.
         /// </summary>
         protected override void OnValueChanged(ChangedEventArgs<string> e)
         {
            OnValueCommitted(e);
            OnValueModified();

            base.OnValueChanged(e);
         }
         #endregion Value changed events

         #region Key Pressed events

         protected virtual void OnKeyPressed(KeyEventArgs e)
         {
            if (KeyPressed != null)
               KeyPressed(this, e);
         }

         /// <summary>
         /// Enter and Shift+Enter are offered to KeyPressed subscribers first. If one sets Handled,
         /// the key is consumed and normal dialog processing, such as a form's accept button, does
         /// not see it.
         /// </summary>
         protected override bool ProcessDialogKey(Keys keyData)
         {
            //Capture enter and shift-enter key presses
            if (keyData == (Keys.Return))
            {
               KeyEventArgs eventArgs = new KeyEventArgs(keyData);
               OnKeyPressed(eventArgs);
               if (eventArgs.Handled)
                  return true;
            }
            else if (keyData == (Keys.Shift | Keys.Back | Keys.LButton | Keys.MButton)) //Shift-enter
            {
               KeyEventArgs eventArgs = new KeyEventArgs(keyData);
               OnKeyPressed(eventArgs);
               if (eventArgs.Handled)
                  return true;
            }

            return base.ProcessDialogKey(keyData);
         }
         #endregion Key pressed condition events

         #region Value Modified Events

         protected virtual void OnValueModified()
         {
            if (ValueModified != null)
               ValueModified(this, EventArgs.Empty);
         }
         #endregion Value changed events
      }
   }
}
