/*
 * Dialog for editing XmlNamespaceOptions: the namespace list is shown as editable rows, and the
 * clear-defaults checkbox maps to ClearDefaultNamespaces. LoadOptions fills the rows and
 * GetOptions builds a fresh options object from them. Each row raises ValueModified on typing,
 * which makes CheckForDefaultItem keep one empty row at the bottom to type into. The autodetect
 * link merges detected namespaces into the current ones and reloads the dialog.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Xml.UI
{
    /// <summary>
    /// Provides a parameter dialog to capture namespace information for the ReadXml activity.
    /// </summary>
    public partial class XmlNamespaceDialog : Obnevio.UI.AbstractDialogForm
    {
        #region Fields

        /// <summary>
        /// Activity proxy whose tokens are offered in every row's text boxes.
        /// </summary>
        private IActivityProxyEx proxy;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of XmlNamespaceDialog
        /// </summary>
        public XmlNamespaceDialog(IActivityProxyEx proxy, XmlNamespaceOptions options)
        {
            this.InitializeComponent();
            // The proxy must be stored before LoadOptions, because AddNamespaceItem hands it to
            // each row it creates.
            this.proxy = proxy;
            this.LoadOptions(options);
            this.uxNamespaces.SetHost(this);
        }

        public IActivityProxyEx Proxy { get { return proxy; } }

        #endregion

        /// <summary>
        /// Loads the specified namespace definitions into the control.
        /// </summary>
        /// <param name="options">The namespace definitions to load into the control.</param>
        public void LoadOptions(XmlNamespaceOptions options)
        {
            this.uxNamespaces.ClearItems();
            this.uxClearDefaultsCheckbox.Checked = options.ClearDefaultNamespaces;
            // With no namespaces, one empty row is added so there is still a row to type into.
            if (options.Namespaces.Count == 0)
            {
                AddNamespaceItem();
            }
            else
            {
                foreach (var item in options.Namespaces)
                {
                    this.AddNamespaceItem(item);
                }
            }
            // After loading, an empty row is appended when the last row has content; for example
            // two loaded namespaces end up as three rows, the last one empty.
            this.CheckForDefaultItem();
        }

        /// <summary>
        /// Gets the current namespace definitions in the control.
        /// </summary>
        /// <returns>The current namespace definitions.</returns>
        public XmlNamespaceOptions GetOptions()
        {
            XmlNamespaceOptions result = new XmlNamespaceOptions();
            // Builds a new collection from the row values, so the returned options share no list
            // with the dialog.
            result.Namespaces = new XmlNamespaceCollection(from value in this.uxNamespaces.Values select value);
            result.ClearDefaultNamespaces = this.uxClearDefaultsCheckbox.Checked;
            return result;
        }

        protected override void OnReadOnlyChanged()
        {
            this.uxNamespaces.ReadOnly = true;
        }

        #region Tokens

        public void SetTokens(IActivityProxyEx proxy)
        {
            // Passes the proxy's tokens to every existing row.
            foreach(var item in this.uxNamespaces.GetValueControls())
            {
                item.SetTokens(proxy);
            }
        }

        #endregion

        #region Add New Behavior

        private void HandleValueModified(object sender, EventArgs e)
        {
            this.CheckForDefaultItem();
        }

        private void CheckForDefaultItem()
        {
            // Only the bottom row is checked; once it has a prefix or a value, a new empty row is
            // added below it and scrolled into view. Nothing is added when there are no rows or
            // the dialog is read-only.
            var allItems = this.uxNamespaces.GetValueControls();
            if (allItems.Count > 0 && !this.ReadOnly)
            {
                XmlNamespaceParameter item = allItems[allItems.Count - 1];
                if (!this.IsItemValueDefault(item))
                {
                    var control = this.AddNamespaceItem();
                    this.ScrollControlIntoView(control);
                }
            }
        }

        private bool IsItemValueDefault(XmlNamespaceParameter item)
        {
            return string.IsNullOrEmpty(item.Value.NamespacePrefix) && string.IsNullOrEmpty(item.Value.NamespaceValue);
        }

        private Obnevio.UI.MultivaluedItemBase<XmlNamespace> AddNamespaceItem(XmlNamespace xmlNamespace = null)
        {
            // A missing namespace is replaced by an empty one, which yields a blank row.
            if (xmlNamespace == null) { xmlNamespace = new XmlNamespace(); }
            var control = this.uxNamespaces.AddNew(xmlNamespace);
            var param = control.ValueControl as XmlNamespaceParameter;
            if (param != null)
            {
                param.SetTokens(this.proxy);
                // Each row added here reports its edits so the trailing empty row can be kept in
                // place.
                param.ValueModified += this.HandleValueModified;
            }
            return control;
        }

        #endregion

        private void uxAutodetectLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (AutodetectNamespaceDialog dialog = new AutodetectNamespaceDialog())
            {
                // The detection dialog starts from clones of the current namespaces, so changes
                // made there do not touch the options until OK is pressed.
                XmlNamespaceOptions options = this.GetOptions();
                dialog.Namespaces = new System.Collections.Generic.List<XmlNamespace>();
                options.Namespaces.ForEach((item) => { dialog.Namespaces.Add(item.Clone()); });
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // With replace checked the current namespaces are dropped first; otherwise
                    // detected ones are merged, and only those not Equal to an existing entry are
                    // added, so existing {a} plus detected {a, b} gives {a, b}.
                    if (dialog.ReplaceExistingChecked)
                    {
                        options.Namespaces.Clear();
                    }
                    foreach (XmlNamespace item in dialog.Namespaces)
                    {
                        bool any = options.Namespaces.Any((existing) => { return existing.Equals(item); });
                        if (!any)
                        {
                            options.Namespaces.Add(item);
                        }
                    }
                    // Reloading rebuilds all rows, keeping the current checkbox state.
                    this.LoadOptions(options);
                }
            }
        }

        private void uxNamespaces_ItemAdded(object sender, Obnevio.UI.AddedItemEventArgs<XmlNamespace> e)
        {
            // Rows added by the control itself also get the proxy's tokens.
            if (e.Control != null)
            {
                XmlNamespaceParameter valueControl = e.Control.ValueControl as XmlNamespaceParameter;
                if (valueControl != null)
                {
                    valueControl.SetTokens(proxy);
                }
            }
        }
    }
}
