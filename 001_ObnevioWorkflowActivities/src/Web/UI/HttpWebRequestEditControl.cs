/*
 * Edits the HTTP request options of a workflow activity (method, URL, timeout, request body and
 * content type) and runs test requests against them. The constructor fills the method list from
 * the enum and the content-type list from a resource text, then wires every editor so that any
 * change calls Save. OnSaveValue builds a new HttpWebRequestOptions from the controls and stores
 * it only when it differs. Choosing a method shows or hides the body fields and resizes the
 * control. The test link validates the activity, may collect token and cookie values in a dialog
 * that remembers them between tests, then shows a progress dialog whose close callback re-enables
 * the link and shows the response.
 */
namespace Obnevio.Workflow.Activities.Web.UI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using Obnevio.Workflow.Activities.Web.Runtime;
    using Obnevio.Workflow.Runtime;
    using Obnevio.Workflow.UI;

    public partial class HttpWebRequestEditControl : ActivityEditPanelControl
    {
        /// <summary>
        /// Cookie header from the last accepted token dialog, passed back in as its default on the
        /// next test.
        /// </summary>
        private string testCookieHeader = string.Empty;

        /// <summary>
        /// Token test values from the last accepted token dialog; replaced as a whole when that
        /// dialog returns OK.
        /// </summary>
        private Dictionary<string, object> testTokenValues = new Dictionary<string, object>();

        /// <summary>
        /// True from the start of a test until the progress dialog closes, so OnReadOnlyChanged
        /// keeps the test link disabled during a run.
        /// </summary>
        private bool isTesting;

        private TestProgressDialog progressDialog;

        /// <summary>
        /// Whether the last accepted token dialog chose to send cookies; reused as that dialog's
        /// default.
        /// </summary>
        private bool sendTestCookies;

        public HttpWebRequestEditControl()
        {
            this.InitializeComponent();

            // add methods to method combobox
            foreach (WebRequestHttpMethod method in Enum.GetValues(typeof(WebRequestHttpMethod)))
            {
                // Each enum value is wrapped with its display name; Enum.GetValues returns them
                // sorted by underlying value, which sets the list order.
                this.uxRequestMethodComboBox.Items.Add(new Collections.Display<WebRequestHttpMethod>(method, AttributeHelper.GetDisplayName(method)));
            }

            if (this.uxRequestMethodComboBox.Items.Count > 0)
            {
                // The SelectedIndexChanged handler is already wired by InitializeComponent, so
                // this selection runs it once, and the combo box is never left without a
                // SelectedItem for the casts elsewhere.
                this.uxRequestMethodComboBox.SelectedIndex = 0;
            }

            // The MIME list is split on either newline form and blank lines are dropped; the same
            // entries feed both the drop-down and the autocomplete source.
            this.uxContentTypeCombobox.ComboBox.Items.AddRange(Resources.MimeTypes.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries));
            this.uxContentTypeCombobox.AutoCompleteCustomSource.AddRange(Resources.MimeTypes.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries));
            // DropDown style lets the user type a content type that is not in the list.
            this.uxContentTypeCombobox.ComboBox.DropDownStyle = ComboBoxStyle.DropDown;

            this.uxUrlTokenTextbox.ValueChanged += this.uxUrlTokenTextbox_OnValueChange;
            this.uxTimeoutTokenUpDown.ValueChanged += this.uxTimeoutTokenUpDown_OnValueChange;
            this.uxRequestBodyTextBox.ValueChanged += this.uxRequestBodyTextBox_OnValueChange;
            // The content type listens to its inner text box's TextChanged, so every keystroke
            // there triggers a save.
            this.uxContentTypeCombobox.ComboBox.TextBox.TextChanged += this.uxContentTypeCombobox_OnValueChange;
        }

        /// <summary>
        /// Gets a custom configuration that allows you to more easily
        /// access your custom properties than using the base ActivityConfiguration.
        /// </summary>
        private HttpWebRequestOptions Options
        {
            get
            {
                // A null Value comes back as null; a Value of another type throws
                // InvalidCastException.
                return (HttpWebRequestOptions)this.Value;
            }
        }

        /// <summary>
        /// Sets focus to the next UI control. Override to specify how this editor
        /// moves focus.
        /// </summary>
        public override void EditValue()
        {
            // Focus order is URL, method, content type, body, timeout; when the body fields are
            // hidden the method jumps straight to timeout, and timeout or any other control passes
            // on to the next property.
            if (this.uxUrlTokenTextbox.ContainsFocus)
            {
                this.uxRequestMethodComboBox.Focus();
            }
            else if (this.uxRequestMethodComboBox.ContainsFocus)
            {
                if (this.uxContentTypeCombobox.Visible)
                {
                    this.uxContentTypeCombobox.Focus();
                }
                else
                {
                    this.uxTimeoutTokenUpDown.Focus();
                }
            }
            else if (this.uxContentTypeCombobox.ContainsFocus)
            {
                this.uxRequestBodyTextBox.Focus();
            }
            else if (this.uxRequestBodyTextBox.ContainsFocus)
            {
                this.uxTimeoutTokenUpDown.Focus();
            }
            else
            {
                this.SelectNextProperty();
            }
        }

        /// <summary>
        /// Reloads the values from the Configuration object into the UI.
        /// </summary>
        public override void RefreshValue()
        {
            this.Load();
            base.RefreshValue();
        }

        /// <summary>
        /// Loads the data from the Configuration object into the UI.
        /// </summary>
        protected override void OnLoadValue()
        {
            HttpWebRequestOptions options = this.Options;

            // A fresh wrapper is assigned, so the selection is only found if Display equality
            // matches the item added in the constructor.
            this.uxRequestMethodComboBox.SelectedItem = new Collections.Display<WebRequestHttpMethod>(options.HttpMethod, AttributeHelper.GetDisplayName(options.HttpMethod));
            this.uxUrlTokenTextbox.Value = options.UrlFragment;
            this.uxTimeoutTokenUpDown.Value = options.Timeout;
            this.uxRequestBodyTextBox.Value = options.RequestBody;
            this.uxContentTypeCombobox.Value = options.RequestBodyType;

            // Must run after the method is selected, because visibility is read from the selected
            // item.
            this.UpdateRequestBodyVisible();

            base.OnLoadValue();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxRequestMethodComboBox.Enabled = !this.ReadOnly;
            this.uxUrlTokenTextbox.ReadOnly = this.ReadOnly;
            this.uxTimeoutTokenUpDown.ReadOnly = this.ReadOnly;
            this.uxRequestBodyTextBox.ReadOnly = this.ReadOnly;
            this.uxContentTypeCombobox.ReadOnly = this.ReadOnly;
            this.uxEditor.Enabled = !this.ReadOnly;
            // Leaving read-only does not re-enable the test link while a test is still running.
            this.uxTest.Enabled = !this.ReadOnly && !this.isTesting;
        }

        /// <summary>
        /// Saves the data from the UI to the Configuration object.
        /// </summary>
        protected override void OnSaveValue()
        {
            // Nothing is saved while no options object is bound.
            if (this.Value != null)
            {
                // Body and content type are copied even when hidden, so switching from Get back to
                // Post restores what was typed.
                HttpWebRequestOptions current = new HttpWebRequestOptions()
                {
                    HttpMethod = ((Collections.Display<WebRequestHttpMethod>)this.uxRequestMethodComboBox.SelectedItem).Value,
                    UrlFragment = this.uxUrlTokenTextbox.Value,
                    Timeout = this.uxTimeoutTokenUpDown.Value,
                    RequestBody = this.uxRequestBodyTextBox.Value,
                    RequestBodyType = this.uxContentTypeCombobox.Value,
                };

                // Equality check means an unchanged edit, such as retyping the same URL, keeps the
                // existing options instance.
                if (!current.Equals(this.Options))
                {
                    this.Value = current;
                }

                base.OnSaveValue();
            }
        }

        protected override void UpdateControlTokens()
        {
            // Each token control clears its old proxy tokens before loading them from the context
            // activity, then reparses its text so tokens are recognised against the new set.
            this.uxUrlTokenTextbox.ClearProxyTokens();
            this.uxUrlTokenTextbox.SetProxyTokens(this.ContextActivity);
            this.uxUrlTokenTextbox.TextBox.ReparseTokens();

            this.uxTimeoutTokenUpDown.ClearProxyTokens();
            this.uxTimeoutTokenUpDown.SetProxyTokens(this.ContextActivity);
            this.uxTimeoutTokenUpDown.TextBox.ReparseTokens();

            this.uxRequestBodyTextBox.ClearProxyTokens();
            this.uxRequestBodyTextBox.SetProxyTokens(this.ContextActivity);
            this.uxRequestBodyTextBox.TextBox.ReparseTokens();

            this.uxContentTypeCombobox.ClearProxyTokens();
            this.uxContentTypeCombobox.SetProxyTokens(this.ContextActivity);
            this.uxContentTypeCombobox.ComboBox.ReparseTokens();

            base.UpdateControlTokens();
        }

        private void UpdateHeight()
        {
            // Example: panel at Y 3, height 120, bottom margin 3 gives 126; link height 17 plus
            // top margin 3 gives 20; the control becomes 146 high with the link at Top 129.
            int height = this.uxFlowPanel.Height + this.uxFlowPanel.Location.Y + this.uxFlowPanel.Margin.Bottom;
            int testHeight = this.uxTest.Height + this.uxTest.Margin.Top;

            this.Height = height + testHeight;
            this.uxTest.Top = this.Height - this.uxTest.Height;
        }

        private void UpdateRequestBodyVisible()
        {
            Collections.Display<WebRequestHttpMethod> selected = (Collections.Display<WebRequestHttpMethod>)this.uxRequestMethodComboBox.SelectedItem;
            // Only Put, Post and Patch carry a body; for example Get hides the body, content type
            // and editor button.
            bool visible = selected.Value == WebRequestHttpMethod.Put || selected.Value == WebRequestHttpMethod.Post || selected.Value == WebRequestHttpMethod.Patch;
            this.uxRequestBodyLabel.Visible = visible;
            this.uxRequestBodyTextBox.Visible = visible;
            this.uxContentTypeLabel.Visible = visible;
            this.uxContentTypeCombobox.Visible = visible;
            this.uxEditor.Visible = visible;

            // Height is recomputed from the panel's current size after the rows change visibility.
            this.UpdateHeight();
        }

        private void uxContentTypeCombobox_OnValueChange(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxEditor_Click(object sender, EventArgs e)
        {
            using (EditorDialog dlg = new EditorDialog(this.ContextActivity))
            {
                // The dialog starts from the saved RequestBody, not the text box, and writes back
                // only on OK when the text actually changed.
                dlg.ContentBody = this.Options.RequestBody;
                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                {
                    if (!dlg.ContentBody.Equals(this.Options.RequestBody))
                    {
                        this.uxRequestBodyTextBox.Value = dlg.ContentBody;
                        this.Save();
                    }
                }
            }
        }

        private void uxRequestBodyTextBox_OnValueChange(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxRequestMethodComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Save runs before the visibility update so the newly chosen method is stored first.
            this.Save();

            this.UpdateRequestBodyVisible();
        }

        private void uxTimeoutTokenUpDown_OnValueChange(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxUrlTokenTextbox_OnValueChange(object sender, EventArgs e)
        {
            this.Save();
        }

        private void OnTestProgressDialogClose(TestProgressDialog dialog)
        {
            // Results are read before the dialog is disposed a few lines below.
            HttpWebRequestTaskResults results = dialog.Results;
            List<object> warnings = dialog.Warnings;
            string locationHeader = dialog.LocationHeader;

            // Cancel or Abort means the run was stopped, so no response dialog is shown.
            bool show = dialog.DialogResult != DialogResult.Cancel && dialog.DialogResult != DialogResult.Abort;
            dialog.Dispose();

            this.uxTest.Enabled = true;
            this.isTesting = false;

            if (show)
            {
                this.ShowTestResults(results, warnings, locationHeader);
            }
        }

        private void ShowTestProgress(HttpWebRequestActivityProxy proxy, Dictionary<string, object> tokenTestValues, bool sendCookies, string cookieHeader)
        {
            // OnTestProgressDialogClose is handed to the dialog as the step that ends the test and
            // resets isTesting.
            this.progressDialog = new TestProgressDialog(proxy, tokenTestValues, cookieHeader, sendCookies, this.OnTestProgressDialogClose);

            this.progressDialog.ShowRtl(this);
        }

        private void ShowTestResults(HttpWebRequestTaskResults results, List<object> warnings, string locationHeader)
        {
            // A null result produces no response dialog.
            if (results != null)
            {
                using (TestResponseDialog dlg = new TestResponseDialog(results, warnings, locationHeader))
                {
                    dlg.ShowDialogRtl(this);
                }
            }
        }

        private void StartTest()
        {
            // Only HttpWebRequestActivityProxy contexts can be tested; anything else does nothing.
            if (this.ContextActivity is HttpWebRequestActivityProxy)
            {
                HttpWebRequestActivityProxy ctxActivity = this.ContextActivity as HttpWebRequestActivityProxy;
                var tokens = ctxActivity.FindAllTokens();
                // The cookie section appears only when the activity names a cookie target.
                bool showCookieSection = !string.IsNullOrEmpty(ctxActivity.InputCookiesTarget);
                string cookieHeader = string.Empty;

                // The token dialog is seeded with the remembered values; cancelling it starts no
                // test and keeps the old values.
                if (tokens.Count > 0 || showCookieSection)
                {
                    using (TestTokenDialog dlg = new TestTokenDialog(tokens, showCookieSection, this.testTokenValues, this.sendTestCookies, this.testCookieHeader))
                    {
                        if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            this.uxTest.Enabled = false;
                            this.isTesting = true;

                            this.testTokenValues = dlg.TokenTestValues;
                            this.testCookieHeader = dlg.CookieHeader;
                            this.sendTestCookies = dlg.SendCookies;

                            this.ShowTestProgress(ctxActivity, this.testTokenValues, this.sendTestCookies, this.testCookieHeader);
                        }
                    }
                }
                else
                {
                    // With no tokens and no cookie target the test starts directly with empty
                    // values and no cookies, leaving the remembered values untouched.
                    this.uxTest.Enabled = false;
                    this.isTesting = true;
                    Dictionary<string, object> testValues = new Dictionary<string, object>();

                    this.ShowTestProgress(ctxActivity, testValues, false, cookieHeader);
                }

                // Clean up the temp files if we used them.
                try
                {
                    // The shared test folder is deleted recursively; any failure is only logged
                    // through DiagnosticException and never reaches the user.
                    if (!String.IsNullOrEmpty(TestProgressDialog.testFolder))
                    {
                        System.IO.Directory.Delete(TestProgressDialog.testFolder, true);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DiagnosticException(ex);
                }
            }
        }

        private void uxTest_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // An invalid activity shows its validation errors instead of starting a test.
                if (this.ContextActivity.IsValid)
                {
                    this.StartTest();
                }
                else
                {
                    using (ValidationErrorDialog dlg = new ValidationErrorDialog(this.ContextActivity))
                    {
                        dlg.ShowDialogRtl(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while starting a test is reported in a short error dialog rather
                // than propagating.
                Workflow.ShortErrorDialog.ShowDialog(ex);
            }
        }
    }
}
