using System;
using System.Windows.Forms;

namespace Obnevio.UI.ControlHost
{
    /// <summary>A control that a GenericControlHost shows in a drop-down, editing one value.</summary>
    public interface IControlHostControl<TControl, TValue>
    {
        TValue Value { get; set; }
    }

    /// <summary>
    /// The base of a control shown in a drop-down: its accept and cancel buttons (and Enter,
    /// Escape) ask the drop-down to close, with OK or Cancel.
    /// </summary>
    public class GenericControlBase : UserControl
    {
        private Button acceptButton, cancelButton;

        /// <summary>Raised when the control asks to be closed, with the result.</summary>
        public event EventHandler<EventArgs<DialogResult>> CloseRequested;

        public Button AcceptButton
        {
            get { return this.acceptButton; }
            set
            {
                if (this.acceptButton != null) this.acceptButton.Click -= this.HandleAccept;
                this.acceptButton = value;
                if (value != null) value.Click += this.HandleAccept;
            }
        }

        public Button CancelButton
        {
            get { return this.cancelButton; }
            set
            {
                if (this.cancelButton != null) this.cancelButton.Click -= this.HandleCancel;
                this.cancelButton = value;
                if (value != null) value.Click += this.HandleCancel;
            }
        }

        /// <summary>Called each time the drop-down opens.</summary>
        public virtual void Initialize()
        {
        }

        protected void RequestClose(DialogResult result)
        {
            this.CloseRequested?.Invoke(this, new EventArgs<DialogResult>(result));
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.RequestClose(DialogResult.Cancel);
                return true;
            }
            if (keyData == Keys.Enter && this.acceptButton != null && !(this.ActiveControl is TextBoxBase && ((TextBoxBase)this.ActiveControl).Multiline))
            {
                this.RequestClose(DialogResult.OK);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void HandleAccept(object sender, EventArgs e)
        {
            this.RequestClose(DialogResult.OK);
        }

        private void HandleCancel(object sender, EventArgs e)
        {
            this.RequestClose(DialogResult.Cancel);
        }
    }

    /// <summary>Shows a GenericControlBase as the only item of a context menu and gives its value.</summary>
    public class GenericControlHost<TControl, TValue> : ToolStripControlHost
        where TControl : GenericControlBase, IControlHostControl<TControl, TValue>, new()
    {
        public GenericControlHost() : base(new TControl())
        {
            this.AutoSize = false;
            this.Size = this.Control.Size;
            this.HostedControl.CloseRequested += (s, e) => this.OnBeforeCloseByRequest?.Invoke(this, e);
        }

        /// <summary>Raised when the hosted control asks to be closed; the handler closes the menu.</summary>
        public event EventHandler<EventArgs<DialogResult>> OnBeforeCloseByRequest;

        public TControl HostedControl
        {
            get { return (TControl)this.Control; }
        }

        public TValue Value
        {
            get { return this.HostedControl.Value; }
            set { this.HostedControl.Value = value; }
        }

        /// <summary>Makes this host the only item of the menu; the control is initialized each time the menu opens.</summary>
        public void SetContextMenu(ContextMenuStrip menu)
        {
            menu.Items.Clear();
            menu.Items.Add(this);
            menu.Opened += (s, e) => this.HostedControl.Initialize();
        }
    }
}
