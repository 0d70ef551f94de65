/*
 * A dialog that lists the token sources reachable from one activity and lets the user check which
 * of their tokens to track. On load, LoadActivities asks the activity's token service for its
 * token data, fills the left list with each source that has tokens and an owner, and selects the
 * first one. Selecting a source refills the right list with all of its tokens, checked. The OK
 * button follows whether any token is checked, and SelectedTokens reads the checked rows back once
 * the dialog closes.
 */
using Obnevio.RepositoryAccess;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Tracking.UI
{
   public partial class ActivityTokenBrowserDialog : Form
   {
      public ActivityTokenBrowserDialog()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Activity should be set before the form loads, because OnLoad reads it. The four named
      /// images preloaded here are the keys GetImageKey returns for the root activity's token
      /// groups.
      /// </summary>
      public ActivityTokenBrowserDialog(IActivityProxyEx activity) : this()
      {
         Activity = activity;

         using (Icon trackDataIcon = new Icon(Resources.trackData, 32, 32))
            uxIcon.Image = trackDataIcon.ToBitmap();

         using (Icon activityIcon = new Icon(CommonWorkflowTokens.GlobalTokens, 16, 16))
            uxImageList.Images.Add("GlobalTokens", activityIcon.ToBitmap());

         using (Icon activityIcon = new Icon(CommonWorkflowTokens.InputParameterTokens, 16, 16))
            uxImageList.Images.Add("InputParameterTokens", activityIcon.ToBitmap());

         using (Icon activityIcon = new Icon(CommonWorkflowTokens.BusinessProcessTokens, 16, 16))
            uxImageList.Images.Add("BusinessProcessTokens", activityIcon.ToBitmap());

         using (Icon activityIcon = new Icon(CommonWorkflowTokens.OutputParameterTokens, 16, 16))
            uxImageList.Images.Add("OutputParameterTokens", activityIcon.ToBitmap());
      }

      public IActivityProxyEx Activity
      {
         get { return activity; }
         set { activity = value; }
      }

      /// <summary>
      /// Builds a new list on each read from the rows that are checked at that moment; a row whose
      /// Tag is not a non-empty string is skipped.
      /// </summary>
      public System.Collections.Generic.IEnumerable<string> SelectedTokens
      {
         get
         {
            System.Collections.Generic.List<string> selectedTokens = new System.Collections.Generic.List<string>();
            foreach (ListViewItem item in uxTokens.CheckedItems)
            {
               string token = item.Tag as string;
               if (!string.IsNullOrEmpty(token))
                  selectedTokens.Add(token);
            }

            return selectedTokens;
         }
      }

      /// <summary>
      /// The icon is converted to a 32x32 bitmap and then disposed; the bitmap stays in uxIcon
      /// until it is replaced or the dialog is disposed.
      /// </summary>
      public void SetupDialogUI(Icon dialogIcon, string instructionText)
      {
         using (Icon icon = new Icon(dialogIcon, 32, 32))
            SetupDialogUI(icon.ToBitmap(), instructionText);
      }

      /// <summary>
      /// A null image keeps the current picture, and an empty text keeps the current instructions.
      /// A replaced image is disposed, so a caller must not keep using an image it passed in
      /// earlier.
      /// </summary>
      public void SetupDialogUI(Image dialogImage, string instructionText)
      {
         Image previousImage = null;
         if (dialogImage != null)
         {
            previousImage = this.uxIcon.Image;
            this.uxIcon.Image = dialogImage;
         }

         if (previousImage != null)
            previousImage.Dispose();

         if (!String.IsNullOrEmpty(instructionText))
            this.uxInstructions.Text = instructionText;
      }

      /// <summary>
      /// Both lists are cleared first, so calling this again rebuilds them instead of appending to
      /// them. Each row's Tag holds that source's whole token set, which
      /// Activities_SelectedIndexChanged reads later.
      /// </summary>
      public void LoadActivities()
      {
         uxActivities.Items.Clear();
         uxTokens.Items.Clear();

         if (activity != null)
         {
            IProxyTokenService tokenService = activity.GetTokenService();
            if (tokenService != null)
            {
               TokenCollection tokens = tokenService.RetrieveTokenDataFromContextActivity(activity);
               foreach (TokenData tokenData in tokens)
               {
                  if (tokenData.HasTokens && tokenData.Owner != null)
                  {
                     ListViewItem item = new ListViewItem(tokenData.DisplayName);
                     item.ImageKey = GetImageKey(tokenData);
                     item.Tag = tokenData.GetAllTokens();
                     uxActivities.Items.Add(item);
                  }
               }

               if (uxActivities.Items.Count > 0)
               {
                  // Selecting the first row fires Activities_SelectedIndexChanged, which fills the
                  // token list straight away.
                  uxActivities.Items[0].Selected = true;
                  uxActivities.Focus();
               }
            }
         }
      }

      protected override void OnLoad(EventArgs e)
      {
         LoadActivities();

         base.OnLoad(e);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }

            activity = null;

            if (uxIcon.Image != null)
            {
               uxIcon.Image.Dispose();
               uxIcon.Image = null;
            }

         }
         // This runs whether or not disposing is true.
         Project.LfHelpProvider.UnregisterControl(this);
         base.Dispose(disposing);
      }

      /// <summary>
      /// For the root activity, the display name picks one of the four preloaded images, and
      /// GlobalTokens is the fallback. Other owners are keyed by their type's assembly-qualified
      /// name, and the image is fetched once per type and cached in uxImageList. If no image
      /// exists, it returns null and the row shows no icon.
      /// </summary>
      private string GetImageKey(TokenData tokenData)
      {
         IActivityProxyEx activity = tokenData.Owner;
         if (activity.RootActivity == activity)
         {
            if (tokenData.DisplayName == CommonWorkflowTokens.InputParametersTokenItems)
               return "InputParameterTokens";
            if (tokenData.DisplayName == CommonWorkflowTokens.BusinessProcessTokenItems)
               return "BusinessProcessTokens";
            if (tokenData.DisplayName == CommonWorkflowTokens.OutputParametersTokenItems)
               return "OutputParameterTokens";

            return "GlobalTokens";
         }

         Type type = activity.GetType();
         if (!uxImageList.Images.ContainsKey(type.AssemblyQualifiedName))
         {
            Image image = ActivityUIFactory.GetActivityImage(type, 1.0M, false);
            if (image != null)
               uxImageList.Images.Add(type.AssemblyQualifiedName, image);
            else
               return null;
         }

         return type.AssemblyQualifiedName;
      }

      #region Events
      /// <summary>
      /// Every token starts out checked. An empty token list disables OK; otherwise enabling OK is
      /// left to Tokens_ItemChecked.
      /// </summary>
      private void Activities_SelectedIndexChanged(object sender, EventArgs e)
      {
         uxTokens.Items.Clear();

         if (uxActivities.SelectedItems.Count > 0)
         {
            System.Collections.Generic.IEnumerable<Token> tokens = (System.Collections.Generic.IEnumerable<Token>)uxActivities.SelectedItems[0].Tag;
            if (tokens != null)
            {
               foreach (Token token in tokens)
               {
                  ListViewItem item = new ListViewItem(token.Name);
                  item.Checked = true;
                  item.Tag = TokenParser.CreateToken(token.FullName, true);
                  uxTokens.Items.Add(item);
               }
            }

            if (uxTokens.Items.Count == 0)
               uxOK.Enabled = false;
            else
               uxTokens.Items[0].Selected = true;
         }
         else
         {
            uxTokens.Items.Clear();
            uxOK.Enabled = false;
         }
      }

      private void Activities_Resize(object sender, EventArgs e)
      {
         // Keeps the single column a little narrower than the list, with a floor of 50: a list 200
         // wide gives 195, and one 40 wide gives 50.
         uxActivity.Width = Math.Max(uxActivities.Width - 5, 50);
      }

      private void Tokens_ItemChecked(object sender, ItemCheckedEventArgs e)
      {
         uxOK.Enabled = (uxTokens.CheckedItems.Count > 0);
      }

      private void Tokens_Resize(object sender, EventArgs e)
      {
         uxToken.Width = Math.Max(uxTokens.Width - 5, 50);
      }

      private void Tokens_MouseLeave(object sender, EventArgs e)
      {
         Cursor = Cursors.Default;
      }
      #endregion Events

      #region Private Fields
      private IActivityProxyEx activity;
      #endregion Private Fields

      protected override void OnHelpRequested(HelpEventArgs hevent)
      {
         // Marking the event handled before showing help stops F1 from also being passed on to
         // parent controls.
         hevent.Handled = true;
         ShowHelp(false);
         base.OnHelpRequested(hevent);
      }

      private void HandleHelpClicked(object sender, EventArgs e)
      {
         ShowHelp(true);
      }

      private void ShowHelp(bool fromButton)
      {
         Project.LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, fromButton ? Project.HelpEventSource.Button : Project.HelpEventSource.Keyboard, null);
      }


   }
}
