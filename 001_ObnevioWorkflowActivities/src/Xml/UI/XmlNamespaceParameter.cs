/*
 * Row editor for one XML namespace, used as the value control inside
 * XmlNamespaceParametersControl. Two token text boxes hold the prefix and the namespace value.
 * Reading Value builds a new XmlNamespace from the boxes each time, and writing it fills the
 * boxes. Any text change in either box raises ValueModified, which the dialog uses to add a new
 * empty row.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Obnevio.UI;
using System.Drawing.Design;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Xml.UI
{
    public partial class XmlNamespaceParameter : UserControl, MultivaluedControlBase<XmlNamespace>.IValueControl<XmlNamespace>
    {
        #region Construction

        /// <summary>
        /// Dialog that owns the row.
        /// </summary>
        private XmlNamespaceDialog host;
        private MultivaluedItemBase<XmlNamespace> parent;

        public XmlNamespaceParameter(XmlNamespaceDialog host)
        {
            this.host = host;
            InitializeComponent();
            this.uxValue.TextBox.TextChanged += this.HandleValueChanged;
            this.uxPrefix.TextBox.TextChanged += this.HandleValueChanged;
        }

        #endregion

        #region IValueControl<XmlNamespace> Members

        public event EventHandler<ChangedEventArgs<XmlNamespace>> ValueCommitted;

        public event EventHandler ValueModified;

        public event KeyEventHandler KeyPressed;

        /// <summary>
        /// Each read returns a new object, so changing it does not change the text boxes.
        /// </summary>
        public XmlNamespace Value
        {
            get
            {
                var result = new XmlNamespace();
                result.NamespacePrefix = this.uxPrefix.TextBox.Text;
                result.NamespaceValue = this.uxValue.TextBox.Text;
                return result;
            }
            set
            {
                // A null namespace, or a null prefix or value, is shown as empty text.
                if (value == null)
                {
                    this.uxPrefix.TextBox.Text = string.Empty;
                    this.uxValue.TextBox.Text = string.Empty;
                }
                else
                {
                    this.uxPrefix.TextBox.Text = value.NamespacePrefix ?? string.Empty;
                    this.uxValue.TextBox.Text = value.NamespaceValue ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Item that holds this row inside the multivalued control; it is stored here and returned
        /// as is.
        /// </summary>
        MultivaluedItemBase<XmlNamespace> MultivaluedControlBase<XmlNamespace>.IValueControl<XmlNamespace>.Parent 
        { 
            get { return this.parent; } 
            set { this.parent = value; } 
        }

        public void SetTokens(IActivityProxyEx proxy)
        {
            // Both boxes offer the same token set from the proxy.
            this.uxPrefix.SetProxyTokens(proxy);
            this.uxValue.SetProxyTokens(proxy);
        }

        private void OnValueCommitted(XmlNamespace old, XmlNamespace current)
        {
            if (this.ValueCommitted != null) { this.ValueCommitted(this, new ChangedEventArgs<XmlNamespace>(old, current)); }
        }

        private void OnKeyPressed(KeyEventArgs e)
        {
            if (this.KeyPressed != null) { this.KeyPressed(this, e); }
        }

        #endregion

        #region Event Handslers

        /// <summary>
        /// Raised on every keystroke in either box, not only when editing is finished.
        /// </summary>
        private void HandleValueChanged(object sender, EventArgs e)
        {
            if (this.ValueModified != null) { this.ValueModified(this, e); }
        }

        #endregion
    }
}
