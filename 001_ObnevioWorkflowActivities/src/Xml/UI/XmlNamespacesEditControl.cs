/*
 * Shows a rich-text summary of the activity's XmlNamespaceOptions and opens XmlNamespaceDialog to
 * edit them. ShowEditor passes the current options and the activity proxy to the dialog and stores
 * the result only when the user confirms with OK and the options differ. WriteValueText shows the
 * blank-value message when there are no namespaces and clearing defaults is off. Otherwise it
 * writes the clearing note and then one line per namespace.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;

namespace Obnevio.Workflow.Activities.Xml.UI
{
    /// <summary>
    /// Provides a user interface for capturing information about multiple XmlNamespace objects.
    /// </summary>
    public partial class XmlNamespacesEditControl : RichTextBoxEditControl
    {
        #region Construction and Destruction

        /// <summary>
        /// Initiailizes a new instances of XmlNamespacesEditControl.
        /// </summary>
        public XmlNamespacesEditControl()
        {
            InitializeComponent();
            this.BlankValueMessage = Resources.ReadXml_NoNamespacesBlankMessage;
        }

        #endregion

        #region Edit Control Behavior

        protected override void ShowEditor()
        {
            // Shows a wait cursor while the dialog is being built.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            this.Focus();
            try
            {
                XmlNamespaceOptions options = (XmlNamespaceOptions)this.Value;
                using (XmlNamespaceDialog dialog = new XmlNamespaceDialog(this.Context.Instance as IActivityProxyEx, options))
                {
                    dialog.ReadOnly = this.ReadOnly;
                    if (dialog.ShowDialogRtl(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        XmlNamespaceOptions updatedOptions = dialog.GetOptions();
                        // Value is replaced only when the edited options are not Equal to the
                        // current ones.
                        if (!updatedOptions.Equals(options))
                        {
                            this.Value = updatedOptions;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown in an error dialog instead of propagating out of the
                // editor.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        protected override void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            base.WriteValueText(writer, out showBlankValueMessage);
            XmlNamespaceOptions value = this.Value as XmlNamespaceOptions;
            // The blank message appears only when nothing would be written: no namespaces and
            // clearing defaults off.
            showBlankValueMessage = (value.Namespaces.Count == 0 && !value.ClearDefaultNamespaces);
            if (!showBlankValueMessage)
            {
                // The clearing note comes first, followed by an empty line before the namespace
                // list.
                if (value.ClearDefaultNamespaces)
                {
                    writer.Add(Summaries.ReadXml_ClearingNamespacesSummary);
                    writer.AddLineBreak();
                    writer.AddLineBreak();
                }
                if (value.Namespaces.Count > 0)
                {
                    writer.Add(Summaries.ReadXml_NamespacesLabel);
                    writer.AddLineBreak();
                }
                foreach(var ns in value.Namespaces)
                {
                    // Each namespace is written as an indented "prefix: value" line, for example
                    // prefix "x" and value "urn:a" give "  x: urn:a".
                    writer.Add(String.Format("  {0}: {1}", ns.NamespacePrefix, ns.NamespaceValue));
                    writer.AddLineBreak();
                }
            }
        }

        #endregion
    }
}
