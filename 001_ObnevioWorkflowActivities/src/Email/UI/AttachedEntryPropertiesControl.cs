/*
 * Edits, in a dialog, how an attached repository entry is exported, and asks for a password that
 * may contain tokens. The dialog picks a folder or a document control by entry type and hands it
 * the options through Load. It forwards ReadOnly and the activity taken from Context, and on OK it
 * writes the edits back with Save as it closes. The base control only raises hooks: tool tips on
 * load, width changes on resize, and read-only changes when ReadOnly is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Connection.Lfso;
using Obnevio.UI;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Email.UI
{
    /// <summary>
    /// The base of the controls that edit how an attached entry (document or folder) is exported: Load shows its
    /// options, Save writes them back; the tool tips are set up once the control is loaded, and OnWidthChanged
    /// follows its width.
    /// </summary>
    public class AttachedEntryPropertiesControl : RtlUserControl
    {
        private bool readOnly;
        /// <summary>
        /// Starts at -1, which no real width equals, so the first size change always reports a
        /// width change, with -1 as the old value.
        /// </summary>
        private int width = -1;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IActivityProxyEx ActivityProxy { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                this.readOnly = value;
                // The hook runs on every set, even when the value is unchanged.
                this.OnReadOnlyChanged();
            }
        }

        internal virtual void Load(ExportedEntryOptions properties)
        {
        }

        internal virtual void Save(ExportedEntryOptions properties)
        {
        }

        protected virtual void OnReadOnlyChanged()
        {
        }

        protected virtual void InitializeToolTips(Obnevio.UI.ToolTip toolTip)
        {
        }

        protected virtual void OnWidthChanged(ChangedEventArgs<int> e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A new tool tip is built on each load and passed to the subclass after the base load
            // has run.
            this.InitializeToolTips(new Obnevio.UI.ToolTip());
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only width changes are reported; a resize that changes only the height leaves the
            // stored width as it is. For example, going from 300 to 320 wide raises (300, 320)
            // once, and a later resize at 320 wide raises nothing.
            if (this.Width != this.width)
            {
                int old = this.width;
                this.width = this.Width;
                this.OnWidthChanged(new ChangedEventArgs<int>(old, this.width));
            }
        }
    }

    /// <summary>The properties of an attached document or folder (by the entry's type) in a dialog; OK keeps them.</summary>
    public class AttachedEntryPropertiesDialog : AbstractDialogForm
    {
        private readonly AttachedEntryPropertiesControl uxProperties;
        private ExportedEntryOptions properties;

        public AttachedEntryPropertiesDialog(LFEntryType type)
        {
            this.Type = type;
            // The control is fixed here: Folder gets the folder control and every other type gets
            // the document control. Setting Type later does not swap it.
            this.uxProperties = type == LFEntryType.Folder ? (AttachedEntryPropertiesControl)new AttachedFolderPropertiesControl() : new AttachedDocumentPropertiesControl();
            this.uxProperties.Dock = DockStyle.Fill;
            // Right-to-left flow puts the first button added, Cancel, at the far right, with OK to
            // its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            this.Controls.Add(this.uxProperties);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoSize = true;
        }

        public LFEntryType Type { get; set; }

        private ITypeDescriptorContext context;

        public ITypeDescriptorContext Context
        {
            get { return this.context; }
            set
            {
                this.context = value;
                // The control gets the context's instance as an activity, or null when there is no
                // context or the instance is not an activity.
                this.uxProperties.ActivityProxy = value == null ? null : value.Instance as IActivityProxyEx;
            }
        }

        /// <summary>The options shown (a copy is edited); after OK, the ones edited.</summary>
        public ExportedEntryOptions Properties
        {
            get { return this.properties; }
            set
            {
                // Null becomes new default options. Otherwise the result of Clone is stored and
                // loaded into the control. On OK, Save writes into that same stored object, which
                // the getter returns.
                this.properties = value == null ? new ExportedEntryOptions() : value.Clone();
                this.uxProperties.Load(this.properties);
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxProperties.ReadOnly = this.ReadOnly;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Edits are written back only when the dialog closes with OK and is not read-only, and
            // this happens before the base closing runs.
            if (this.DialogResult == DialogResult.OK && !this.ReadOnly)
                this.uxProperties.Save(this.properties);
            base.OnFormClosing(e);
        }
    }

    /// <summary>A password dialog whose password may name tokens of the activity: its token button adds the one chosen.</summary>
    public class PasswordDialogWithTokens : PasswordDialog
    {
        /// <summary>
        /// Hidden until SetProxyTokens gives an activity, because the click handler reads that
        /// activity's token service.
        /// </summary>
        private readonly Button uxTokens = new Button { Text = "%()", Dock = DockStyle.Bottom, Visible = false };
        private IActivityProxyEx activity;

        public PasswordDialogWithTokens(bool confirmPassword)
            : base(confirmPassword)
        {
            this.Controls.Add(this.uxTokens);
            this.uxTokens.Click += (s, e) =>
            {
                using (TokenBindingDialog dialog = new TokenBindingDialog(this.activity, this.activity.GetTokenService(), null, typeof(string)))
                {
                    // Only a confirmed choice with a token value is appended to the password.
                    // Cancel or a null value leaves the password unchanged.
                    if (dialog.ShowDialog(this) == DialogResult.OK && dialog.TokenValue != null)
                        this.AppendToPassword(dialog.TokenValue);
                }
            };
        }

        public void SetProxyTokens(IActivityProxyEx activity)
        {
            this.activity = activity;
            this.uxTokens.Visible = activity != null;
        }
    }
}
