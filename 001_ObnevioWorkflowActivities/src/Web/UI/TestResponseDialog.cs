/*
 * Shows the outcome of a test HTTP request in a dialog: status, description, content length,
 * redirect target, body text, headers, cookies and warnings. The constructor fills the controls
 * first. It then works out which of the three lower grids have data and how tall their labels are,
 * and hides the empty grids. The upper panel fits the body box between the label flow panel and
 * the open link. The lower panel splits its height among the visible grids. Resize handlers on
 * both split panels and on the label flow panel re-run these layouts, and panel 2 layout can
 * trigger panel 1 layout.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Web.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Web.UI
{
    public partial class TestResponseDialog : AbstractDialogForm
    {
        /// <summary>
        /// Count of grids (headers, cookies, warnings) that have data, from 0 to 3; it is the
        /// divisor in CalculatePanel2Sizes and is only incremented, by CalculateUIValues from the
        /// constructor.
        /// </summary>
        int numberPanelsVisible;
        /// <summary>
        /// Label heights include the label's margins and are 0 when that section is hidden, so
        /// CalculatePanel2Sizes can subtract all three without checking visibility.
        /// </summary>
        int cookiesLabelHeight;
        int headerLabelHeight;
        int warningsLabelHeight;
        bool hasCookies;
        bool hasHeaders;
        bool hasWarnings;

        /// <summary>
        /// Path of the file holding the response body; the open link copies it to an .html file and
        /// launches that.
        /// </summary>
        string contentFile = string.Empty;

        #region Constructors and Destructors

        public TestResponseDialog(HttpWebRequestTaskResults results, 
									List<object> warnings,
									string locationHeader)
        {
            this.InitializeComponent();

			// CalculateUIValues reads warnings.Count, so a null list is replaced with an empty
			// one.
			if (warnings == null)
			{
				warnings = new List<object>();
			}

			DisplayResults(results, locationHeader);
			DisplayWarnings(warnings);
            CalculateUIValues(results, warnings);
            UpdateUI();

            // Resize handlers are attached only after the initial sizing, so the layout changes
            // made above do not run them.
            this.uxSplitContainer.Panel2.Resize += new EventHandler(this.uxSplitContainerPanel2_Resize);
            this.uxSplitContainer.Panel1.Resize += new EventHandler(this.uxSplitContainerPanel1_Resize);
			
        }
		#endregion Constructors and Destructors
        

		#region Public functions

		public void DisplayResults(HttpWebRequestTaskResults results, string locationHeader)
		{
			// With null results no fields are filled and the open link stays as designed.
			if (results != null)
			{
				this.uxContentLength.Text = results.ContentLength.ToString();
				this.uxResponseDesc.Text = results.ResponseDescription;
				this.uxResponseStatus.Text = results.ResponseStatus.ToString();
				this.contentFile = results.ContentFile;

                // Statuses 300 to 399 count as redirects, e.g. 302 shows locationHeader while 200
                // hides both redirect controls.
                bool redirect = results.ResponseStatus >= 300 && results.ResponseStatus < 400;

                this.uxRedirect.Visible = redirect;
                this.uxRedirectLabel.Visible = redirect;
                if (redirect)
                {
                    this.uxRedirect.Text = locationHeader;
                }
				string content = string.Empty;
				// The body is read back from the file as UTF-8; a missing or unreadable file
				// throws out of the constructor.
				using (Stream stream = File.OpenRead(results.ContentFile)) 
				{
					using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8))
					{
						content = sr.ReadToEnd();
					}
				}

                // Each LF not preceded by CR becomes Environment.NewLine, e.g. "a\nb\r\nc" becomes
                // "a\r\nb\r\nc" on Windows, so a multiline text box breaks lines; existing CRLF
                // pairs are left alone.
                Regex r = new Regex(@"(?<!\r)\n");
                this.uxContent.Text = r.Replace(content, Environment.NewLine);

                this.uxOpenLink.Enabled = !string.IsNullOrEmpty(content);

				if (results.ResponseHeaders != null)
				{
					foreach (var responseHeader in results.ResponseHeaders)
					{
						this.uxHeaders.Rows.Add(new string[] { responseHeader.Name, responseHeader.Value });
					}

				}
				if (results.ResponseCookies != null)
				{
					// Cookies are rebuilt into a CookieContainer and read back for the plate's
					// URL; an invalid URL makes new Uri throw.
					CookiePlate cookiePlate = results.ResponseCookies;
					var cookieContainer = cookiePlate.ToCookieContainer();
					var cookies = cookieContainer.GetCookies(new Uri(cookiePlate.URL));

					if (cookieContainer != null)
					{

					foreach (System.Net.Cookie cookie in cookies)
					{
						this.uxCookies.Rows.Add(new string[] { cookie.Name, cookie.Value });
					}
				}
				}
			}
		}
		#endregion Public functions

		#region Overrides

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

		}

        /// <summary>
        /// Close the dialog when hitting ESC key.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Divides panel 2 among the visible grids, e.g. height 303 with header and cookie labels
        /// of 20 each and two grids visible gives (303-20-20-0-3)/2 = 130 per grid before margins.
        /// Hidden grids are sized too but not shown. With no grid visible, the splitter is pushed
        /// to the container height so panel 2 collapses.
        /// </summary>
        private void CalculatePanel2Sizes()
        {
            int height = 0;

            if (numberPanelsVisible > 0)
            {
                height = (this.uxSplitContainer.Panel2.Height - headerLabelHeight - cookiesLabelHeight - warningsLabelHeight - 3) / numberPanelsVisible;

                this.uxHeaders.Height = height - this.uxHeaders.Margin.Bottom - this.uxHeaders.Margin.Top;
                this.uxCookies.Height = height - this.uxCookies.Margin.Bottom - this.uxContent.Margin.Top;
                this.uxWarnings.Height = height - this.uxWarnings.Margin.Bottom - this.uxWarnings.Margin.Bottom;
                
            }
            else
            {
                this.uxSplitContainer.SplitterDistance = this.uxSplitContainer.Height;
            }
        }

        /// <summary>
        /// Sets the three visibility flags, the visible count and the label heights from the data
        /// that was passed in.
        /// </summary>
        private void CalculateUIValues(HttpWebRequestTaskResults results, List<object> warnings)
        {
            hasWarnings = warnings.Count > 0;
            hasHeaders = (results != null && results.ResponseHeaders != null && results.ResponseHeaders.Count > 0);
            hasCookies = ((results != null) && (results.ResponseCookies != null) && (results.ResponseCookies.ToCookieContainer().Count > 0));
            if (hasHeaders)
            {
                numberPanelsVisible++;
            }

            if (hasCookies)
            {
                numberPanelsVisible++;
            }

            if (hasWarnings)
            {
                numberPanelsVisible++;
            }

            this.headerLabelHeight = (hasHeaders) ? (this.uxHeaderLabel.Height + this.uxHeaderLabel.Margin.Top + this.uxHeaderLabel.Margin.Bottom) : 0;
            this.cookiesLabelHeight = (hasCookies) ? (this.uxCookiesLabel.Height + this.uxCookiesLabel.Margin.Top + this.uxCookiesLabel.Margin.Bottom) : 0;
            this.warningsLabelHeight = (hasWarnings) ? (this.uxWarningsLabel.Height + this.uxWarningsLabel.Margin.Top + this.uxWarningsLabel.Margin.Bottom) : 0;

            // With nothing to show, the minimum size is dropped, the background is matched and the
            // splitter is fixed, so panel 2 can collapse and cannot be dragged open.
            if (numberPanelsVisible == 0)
            {
                this.uxSplitContainer.Panel2MinSize = 0;
                this.uxSplitContainer.BackColor = System.Drawing.SystemColors.Control;
                this.uxSplitContainer.IsSplitterFixed = true;
            }
        }

		/// <summary>
		/// Strings are shown as they are and exceptions by their Message; warnings of any other
		/// type are skipped.
		/// </summary>
		private void DisplayWarnings(List<object> warnings)
		{
			if (warnings != null)
			{
				foreach (var warning in warnings)
				{
					if (warning is string)
					{
						this.uxWarnings.Rows.Add(new object[] { warning });
					}
					else if (warning is Exception)
					{
						Exception e = warning as Exception;
						this.uxWarnings.Rows.Add(new object[] { e.Message });
					}
					
				}
			}
		}

        /// <summary>
        /// Places the body box just below the label flow panel and sizes it from SplitterDistance,
        /// minus the flow panel, the open link and their margins.
        /// </summary>
        private void OnPanel1Resize()
        {
            this.uxContent.Top = this.uxFlowPanelWithLabels.Bottom + this.uxFlowPanelWithLabels.Margin.Bottom + this.uxContent.Margin.Top;

            // math = splitContainerHeight - uxFlowLabels.Height - margins around flowlabels -  uxOpenLink.height - uxOpenLink margins - uxContent margins
            int height = this.uxSplitContainer.SplitterDistance - this.uxFlowPanelWithLabels.Height - this.uxFlowPanelWithLabels.Top - this.uxFlowPanelWithLabels.Margin.Bottom - this.uxOpenLink.Height - this.uxOpenLink.Margin.Top - this.uxOpenLink.Margin.Bottom - this.uxContent.Margin.Top - this.uxContent.Margin.Bottom;
            this.uxContent.Height = height;

            // check to see if we are overlapping with uxOpenLabel.
            int spacing = this.uxOpenLink.Margin.Top + this.uxContent.Margin.Bottom;
            // If the computed height still runs past the open link, it is cut to end a margin
            // above it, clamped at 0.
            if (this.uxContent.Bottom > this.uxOpenLink.Top)
            {
                int newHeight = this.uxOpenLink.Top - spacing - this.uxContent.Top;
                
                // just to make sure we are not getting a negative number...
                if (newHeight < 0)
                {
                    newHeight = 0;
                }

                this.uxContent.Height = newHeight;
            }

            // Matching the headers grid width keeps both panels aligned.
            this.uxContent.Width = this.uxHeaders.Width;
        }

        /// <summary>
        /// After the grids are re-divided, panel 1 is re-laid out when the body box reaches into
        /// the margin above the open link.
        /// </summary>
        private void OnPanel2Resize()
        {
            CalculatePanel2Sizes();
            if (this.uxContent.Bottom > (this.uxOpenLink.Top - this.uxContent.Margin.Bottom - this.uxOpenLink.Margin.Top))
            {
                OnPanel1Resize();
            }

        }
        #endregion Overrides

        /// <summary>
        /// Each grid is shown or hidden together with its label, and the sizing then uses those
        /// flags.
        /// </summary>
        private void UpdateUI()
        {
            this.uxWarnings.Visible = hasWarnings;
            this.uxWarningsLabel.Visible = hasWarnings;

            this.uxHeaders.Visible = hasHeaders;
            this.uxHeaderLabel.Visible = hasHeaders;

            this.uxCookies.Visible = hasCookies;
            this.uxCookiesLabel.Visible = hasCookies;

            CalculatePanel2Sizes();
        }

        #region UI Event Handlers
        private void uxOpenLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The body file gets an .html extension, e.g. resp.tmp becomes resp.html, so the
                // shell opens it with the default HTML handler. A file already at that path is
                // opened as it is, without copying.
                string fileToOpen = Path.ChangeExtension(contentFile, ".html");
                if (!File.Exists(fileToOpen))
                {
                    File.Copy(contentFile, fileToOpen);
                }
                Process.Start(fileToOpen);
            }
            catch (Exception ex)
            {
                // Failures to copy or launch are passed to WfLog and do not reach the user.
                WfLog.HandleExceptionDontCare(ex);
            }

        }
        /// <summary>
        /// Recalculate size.
        /// </summary>
        private void uxSplitContainerPanel1_Resize(object sender, EventArgs e)
        {
            OnPanel1Resize();
        }

        private void uxSplitContainerPanel2_Resize(object sender, EventArgs e)
        {
            OnPanel2Resize();
        }

        /// <summary>
        /// A change in the label flow panel's height moves the top of the body box, so panel 1 is
        /// laid out again.
        /// </summary>
        private void uxFlowPanelWithLabels_Resize(object sender, EventArgs e)
        {
            OnPanel1Resize();
        }

        private void uxRedirect_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Uri target;
                // Only absolute http or https targets are launched; other Location text is ignored
                // when clicked.
                if (Uri.TryCreate(this.uxRedirect.Text, UriKind.Absolute, out target) &&
                    (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(target.AbsoluteUri);
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleExceptionDontCare(ex);
            }
        }
		#endregion UI Event Handlers
    }
}
