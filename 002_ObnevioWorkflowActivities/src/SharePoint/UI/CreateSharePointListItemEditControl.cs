/*
 * A WinForms rich-text edit control displays settings for creating a SharePoint list item and
 * opens a selection dialog to change them. The server is resolved by reading the context
 * activity's attached property id and looking it up among the web services held on the root
 * activity. RefreshContext uses that lookup to enable or disable editing and to choose the
 * blank-value message. WriteValueText renders the list name, an optional folder and one summary
 * line per field. ShowEditor resolves the server, auto-selecting a lone SharePoint service when
 * none is set, then writes back the dialog's options.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.Objects.SharePoint;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    public class CreateSharePointListItemEditControl : Obnevio.Workflow.UI.RichTextBoxEditControl
    {
        /// <summary>
        /// Style keys registered in InitializeWriter and referenced by WriteValueText; they must
        /// match exactly or the writer cannot find the style.
        /// </summary>
        private const string FieldNameFontKey = "FieldNameFontKey";
        private const string ListNameColorKey = "ListName";

        private System.ComponentModel.IContainer components = null;

        public CreateSharePointListItemEditControl()
        {
            InitializeComponent();
            // Initial message shown before any context arrives; RefreshContext replaces it once
            // the server can be checked.
            this.BlankValueMessage = Obnevio.Workflow.Resources.SharePointActivity_SelectServerFirst;
        }

        /// <summary>
        /// Value is cast to this type in both WriteValueText and ShowEditor.
        /// </summary>
        public override System.Type ExpectedValueType
        {
            get
            {
                return typeof(CreateSharePointListItemProxyOptions);
            }
        }

        public WorkflowWebServiceCollection WebServices
        {
            get
            {
                // Null is returned when there is no context, the instance is not an
                // IActivityProxyEx, or its root activity holds no attached properties.
                IActivityProxyEx proxy = this.Context != null ? this.Context.Instance as IActivityProxyEx : null;
                IAttachedPropertyContainer container = proxy != null ? proxy.RootActivity as IAttachedPropertyContainer : null;
                if (container != null)
                {
                    return AttachedPropertyUtils.GetWebServices(container, true);
                }

                return null;
            }
        }

        private IActivityProxyEx ContextActivity
        {
            get
            {
                if (this.Context != null)
                {
                    return this.Context.Instance as IActivityProxyEx;
                }

                return null;
            }
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // Runs after the base handler so the enabled state, message and cursors follow the new
            // context.
            this.RefreshContext();
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
            WorkflowWebService serverReference = this.GetServerReference();
            // Without a resolved server the text box is disabled, both cursors stay default and
            // the message asks for a server; with one, the hand cursor marks the control as
            // clickable.
            this.TextBox.Enabled = serverReference != null;
            this.BlankValueMessage = serverReference == null ? Obnevio.Workflow.Resources.SharePointActivity_SelectServerFirst : Obnevio.Workflow.Resources.SharePointActivity_NoFieldValuesMessage;
            this.Cursor = serverReference != null ? Cursors.Hand : Cursors.Default;
            this.TextBox.Cursor = serverReference != null ? Cursors.Hand : Cursors.Default;
        }

        protected override void InitializeWriter(Obnevio.RtfWriter writer)
        {
            base.InitializeWriter(writer);
            // Registers the blue colour and the bold copy of the text box font under the keys used
            // when writing the list name and field labels.
            writer.SetColor(ListNameColorKey, Color.Blue);
            writer.SetFont(FieldNameFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
        }

        protected override void WriteValueText(Obnevio.RtfWriter writer, out bool showBlankValueMessage)
        {
            base.WriteValueText(writer, out showBlankValueMessage);

            // An empty ListName ends rendering at once, so nothing is written and only the blank
            // message shows.
            CreateSharePointListItemProxyOptions options = (CreateSharePointListItemProxyOptions)this.Value;
            if (string.IsNullOrEmpty(options.ListName))
            {
                showBlankValueMessage = true;
                return;
            }

            writer.Add(options.ListName, ListNameColorKey, FieldNameFontKey);

            // A folder made only of whitespace is skipped, along with its label line.
            if (!string.IsNullOrWhiteSpace(options.Folder))
            {
                writer.AddLineBreak();
                writer.Add(string.Format("{0}: ", CommonWorkflowStrings.Folder), Obnevio.RtfWriter.DefaultColorKey, CreateSharePointListItemEditControl.FieldNameFontKey);
                writer.Add(options.Folder);
            }

            writer.AddLineBreak();
            writer.AddLineBreak();

            // With a list name but no fields, for example list "Tasks" and an empty FieldData, the
            // name and two line breaks are written and the blank message is still requested.
            showBlankValueMessage = options.FieldData.Count == 0;
            for (int index = 0; index < options.FieldData.Count; index++)
            {
                SharePointFieldProxyData field = options.FieldData[index];
                // Fields after the first are preceded by a break, a space in a separate font key
                // and another break; three fields produce two such separators.
                if (index > 0)
                {
                    writer.AddLineBreak();
                    writer.Add(" ", Obnevio.RtfWriter.DefaultColorKey, "MiniLineBreakFontKey");
                    writer.AddLineBreak();
                }

                writer.Add(string.Format("{0}: ", field.DisplayName), Obnevio.RtfWriter.DefaultColorKey, CreateSharePointListItemEditControl.FieldNameFontKey);

                string summary = SharePointFieldProxyData.GetSummary(field);
                writer.Add(summary);
            }
        }

        protected override void ShowEditor()
        {
            // Wait cursor is set before the server lookup and connection, which may take time.
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();

            try
            {
                WorkflowWebService server = this.GetServerReference();

                // The connection stays open only while the dialog is shown; the SharePointServer
                // built over it is used only inside this block.
                using (Obnevio.Workflow.WorkflowConnection connection = Obnevio.Workflow.WorkflowConnection.CreateDefaultConnection())
                {
                    if (server == null)
                    {
                        // With no server chosen yet, a default is picked only if the connection
                        // exposes exactly one SharePoint service.
                        server = this.SetDefaultWebService(connection);
                    }

                    if (server == null)
                    {
                        throw WER.NewException((int)WER.ErrorCode.SharePointActivity_ServerNotFound);
                    }

                    // The workflow's service entry is matched to the connection's settings by
                    // name.
                    Obnevio.Workflow.Objects.WebServiceReference reference = connection.Settings.WebServices.GetItem(server.Name);

                    SharePointServer spServer = new Obnevio.Workflow.Objects.SharePoint.SharePointServer(connection, reference);

                    using (SharePointListItemSelectionDialog dialog = new SharePointListItemSelectionDialog(this.Context))
                    {
                        dialog.Server = spServer;
                        dialog.ReadOnly = this.ReadOnly;
                        dialog.Options = (CreateSharePointListItemProxyOptions)this.Value;
                        // Value is replaced only on OK; cancelling leaves the current options
                        // unchanged.
                        if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            this.Value = dialog.Options;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Every failure, including the server-not-found exception above, is shown to the
                // user and not rethrown.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Synchronizes the root activity's web services over the given connection and counts those
        /// whose type is SharePoint, ignoring case. Only a single match is stored as the activity's
        /// attached property id and then resolved through GetServerReference; zero or several
        /// matches return null.
        /// </summary>
        private WorkflowWebService SetDefaultWebService(Obnevio.Workflow.WorkflowConnection connection)
        {
            IActivityProxyEx activity = this.ContextActivity;

            string id = null;
            int setCount = 0;
            // If the activity cannot hold a web-service property, setCount stays 0 and null is
            // returned.
            if (activity != null && activity is IAttachedPropertyActivity<WorkflowWebService>)
            {
                IAttachedPropertyContainer rootActivity = activity.RootActivity as IAttachedPropertyContainer;
                if (rootActivity != null)
                {
                    PropertyDesignerOptions options = new PropertyDesignerOptions(this);
                    options.WorkflowConnection = connection;
                    WorkflowWebServiceCollection webServices = AttachedPropertyUtils.SynchronizeWebServices(rootActivity, options, false);
                    foreach (WorkflowWebService webService in webServices)
                    {
                        // The type name is accepted with or without the trademark symbol.
                        if (string.Equals(webService.Type, "SharePoint", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(webService.Type, "SharePoint®", StringComparison.OrdinalIgnoreCase))
                        {
                            id = webService.InternalId;
                            setCount += 1;
                            // A second match already makes the choice ambiguous, so scanning
                            // stops.
                            if (setCount > 1)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if (setCount == 1)
            {
                IAttachedPropertyActivity<WorkflowWebService> propertyActivity = (IAttachedPropertyActivity<WorkflowWebService>)activity;
                // Storing the id makes later GetServerReference calls, such as those in
                // RefreshContext, find this server.
                propertyActivity.AttachedPropertyId = id;
                return this.GetServerReference();
            }

            return null;
        }

        private WorkflowWebService GetServerReference()
        {
            IAttachedPropertyActivity<WorkflowWebService> activity = (IAttachedPropertyActivity<WorkflowWebService>)this.ContextActivity;
            // A missing context activity means no server can be resolved.
            if (activity == null)
            {
                return null;
            }

            string id = activity.AttachedPropertyId;

            // Returns null when the root activity has no web-service collection, even if an id is
            // set.
            WorkflowWebServiceCollection webServices = this.WebServices;
            WorkflowWebService server = null;
            if (webServices != null)
            {
                server = webServices.GetProperty(id);
            }

            return server;
        }

        protected override void Dispose(bool disposing)
        {
            // Designer-created components are released only on explicit disposal; base cleanup
            // always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateSharePointListItemEditControl));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "CreateSharePointListItemEditControl";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
