/*
 * Sends an activity's web request once from a small progress form. Showing the form starts a
 * BackgroundWorker whose Send builds task options from Clone of the proxy's options, replaces each
 * token that has a test value, sends the request and returns the service. HandleCompleted then
 * copies results, warnings and the Location header into properties, sets DialogResult and closes
 * the form, and OnFormClosed hands the form to the owner's callback. EditorDialog is a separate
 * larger editor for a request body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.Web.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Web.UI
{
    /// <summary>
    /// Sends the web request of an activity as a test, in the background, with the test values in
    /// place of its tokens; the response goes to a temporary folder (testFolder). Shown modelessly:
    /// when the request ends (or the user cancels) the dialog closes and calls back its owner.
    /// </summary>
    public class TestProgressDialog : Form
    {
        /// <summary>The folder the last test wrote its response to.</summary>
        public static string testFolder;

        private readonly HttpWebRequestActivityProxy proxy;
        private readonly Dictionary<string, object> tokenTestValues;
        private readonly string cookieHeader;
        private readonly bool sendCookies;
        private readonly Action<TestProgressDialog> onClose;
        private readonly BackgroundWorker worker = new BackgroundWorker();

        public TestProgressDialog(HttpWebRequestActivityProxy proxy, Dictionary<string, object> tokenTestValues, string cookieHeader, bool sendCookies, Action<TestProgressDialog> onClose)
        {
            this.proxy = proxy;
            // A null map means no token gets replaced, so Resolve leaves every token as written.
            this.tokenTestValues = tokenTestValues ?? new Dictionary<string, object>();
            this.cookieHeader = cookieHeader;
            this.sendCookies = sendCookies;
            this.onClose = onClose;
            this.Warnings = new List<object>();
            this.Text = proxy.DisplayName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(320, 70);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            this.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Top });
            this.Controls.Add(cancel);
            this.CancelButton = cancel;
            // Send runs on a pool thread; anything it throws reaches HandleCompleted as e.Error
            // instead of escaping.
            this.worker.DoWork += (s, e) => e.Result = this.Send();
            this.worker.RunWorkerCompleted += this.HandleCompleted;
        }

        public HttpWebRequestTaskResults Results { get; private set; }

        public List<object> Warnings { get; private set; }

        public string LocationHeader { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Started here rather than in the constructor, so the request begins only once the
            // form is on screen; since this runs on the UI thread, HandleCompleted is raised on it
            // too.
            this.worker.RunWorkerAsync();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Runs however the form closed, cancel included; Results and LocationHeader stay null
            // and Warnings empty unless the request completed.
            this.onClose?.Invoke(this);
        }

        /// <summary>The request as the task would send it, with the test values for the tokens.</summary>
        private WebRequestService Send()
        {
            HttpWebRequestTaskOptions options = new HttpWebRequestTaskOptions { ProxyOptions = this.proxy.Options.Clone() };
            // A new folder per test, named WebRequestTest plus the 32 hex digits of the Guid's "N"
            // format, under the user's temp path; the static field keeps only the latest one.
            testFolder = Path.Combine(Path.GetTempPath(), "WebRequestTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(testFolder);
            options.FileDirectory = testFolder;
            HttpWebRequestOptions request = options.ProxyOptions.WebRequestOptions;
            request.UrlFragment = this.Resolve(request.UrlFragment);
            request.Timeout = this.Resolve(request.Timeout);
            if (request.HasRequestBody())
            {
                request.RequestBody = this.Resolve(request.RequestBody);
                request.RequestBodyType = this.Resolve(request.RequestBodyType);
            }
            if (options.ProxyOptions.ResultOptions.Accept == WebRequestAcceptType.Custom)
                options.ProxyOptions.ResultOptions.CustomFormat = this.Resolve(options.ProxyOptions.ResultOptions.CustomFormat);
            foreach (HttpHeader header in options.ProxyOptions.WebRequestHeaders.RequestHeaders)
                header.Value = this.Resolve(header.Value);

            // The web service named by the activity, with its base URL and account, as the task reads it.
            WorkflowWebService service = ((IAttachedPropertyContainer)this.proxy.RootActivity).GetWebServices().GetProperty(this.proxy.WebServiceId);
            options.ServerName = service.Name;
            WebServiceProperties serviceProperties = new WebServiceProperties();
            serviceProperties.LoadXml(ServerApplication.GetOptions().GetExternalObjectXml(service.Name, service.ObjectType, true), "WebService", null, null, true);
            // The header text is parsed as Set-Cookie values against the service URL, and only the
            // cookies that then apply to that URL go into the plate; a ServiceURL that is not
            // absolute makes new Uri throw, which surfaces as e.Error.
            if (this.sendCookies && !string.IsNullOrEmpty(this.cookieHeader))
            {
                CookieContainer container = new CookieContainer();
                container.SetCookies(new Uri(serviceProperties.ServiceURL), this.cookieHeader);
                options.RequestCookies = new CookiePlate(serviceProperties.ServiceURL, container.GetCookies(new Uri(serviceProperties.ServiceURL)));
            }
            options.SetWebService(serviceProperties);

            WebRequestService service2 = new WebRequestService(true) { Options = options };
            service2.SendWebRequest();
            return service2;
        }

        /// <summary>The text with each token that has a test value replaced by it.</summary>
        private string Resolve(string text)
        {
            // Example with test value Id = 7: every occurrence of the delimited Id token becomes
            // 7, since Replace covers them all; tokens without a test value stay as written, and a
            // null value becomes an empty string through Convert.ToString.
            if (string.IsNullOrEmpty(text) || !TokenParser.HasTokens(text))
                return text;
            foreach (TokenParserMatch token in TokenParser.RetrieveTokens(text))
            {
                object value;
                if (this.tokenTestValues.TryGetValue(token.TokenName, out value))
                    text = text.Replace(token.DelimitedFullTokenName, Convert.ToString(value));
            }
            return text;
        }

        private void HandleCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A disposed or cancelled form ignores the finished send.
            if (this.IsDisposed || this.DialogResult == DialogResult.Cancel)
                return;
            if (e.Error != null)
            {
                // An exception from Send is shown to the user and the dialog ends with Abort,
                // leaving Results unset.
                Workflow.ShortErrorDialog.ShowDialog(e.Error);
                this.DialogResult = DialogResult.Abort;
            }
            else
            {
                WebRequestService service = (WebRequestService)e.Result;
                this.Results = service.Results;
                this.Warnings.AddRange(service.Warnings);
                if (service.CriticalError != null)
                    this.Warnings.Add(service.CriticalError.Item1);
                this.LocationHeader = service.LocationHeader;
                this.DialogResult = DialogResult.OK;
            }
            this.Close();
        }
    }
}

namespace Obnevio.Workflow.Activities.Web.UI
{
    using Obnevio.Workflow.UI;

    /// <summary>A larger editor of a request body, its tokens those of the activity.</summary>
    public class EditorDialog : Form
    {
        private readonly TokenTextboxWithMenu uxBody = new TokenTextboxWithMenu { Dock = DockStyle.Fill };

        public EditorDialog(IActivityProxyEx activity)
        {
            this.Text = activity.DisplayName;
            this.Size = new System.Drawing.Size(600, 450);
            this.StartPosition = FormStartPosition.CenterParent;
            this.uxBody.MultilineCount = 20;
            this.uxBody.SetProxyTokens(activity);
            // RightToLeft flow puts the first added button, Cancel, at the right edge with OK to
            // its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // The Fill editor is added before the Bottom panel, so docking places the panel first
            // and the editor takes the space left over.
            this.Controls.Add(this.uxBody);
            this.Controls.Add(buttons);
            // No AcceptButton is set, so Enter does not press OK; Escape presses Cancel.
            this.CancelButton = cancel;
        }

        public string ContentBody
        {
            get { return this.uxBody.Value; }
            set { this.uxBody.Value = value; }
        }
    }
}
