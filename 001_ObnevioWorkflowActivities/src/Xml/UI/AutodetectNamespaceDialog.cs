/*
 * Dialog that scans pasted or loaded XML text for prefixed namespace declarations and adds new
 * ones to a namespace list supplied by the caller. The caller assigns Namespaces, which keeps that
 * list by reference and shows it. Detect adds matches straight into it, so after OK the caller's
 * own list already holds the additions. ReplaceExistingChecked is only exposed for the caller to
 * read. Namespaces must be assigned before the dialog is shown or Detect is clicked, because the
 * list is enumerated both when the dialog is shown and on every Detect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Xml.UI
{
    public partial class AutodetectNamespaceDialog : Obnevio.UI.AbstractDialogForm
    {
        List<XmlNamespace> namespaces;

        public AutodetectNamespaceDialog()
        {
            InitializeComponent();
        }


        public bool ReplaceExistingChecked
        {
            get
            {
                return uxReplaceExisting.Checked;
            }
        }

        public List<XmlNamespace> Namespaces
        {
            get
            {
                return namespaces;
            }
            set
            {
                // The list is not copied; later additions by Detect are visible to whoever passed
                // it in.
                namespaces = value;

                RefreshDetectedList();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            RefreshDetectedList();
        }




        private void uxBrowse_Click(object sender, EventArgs e)
        {

            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "All files (*.*)|*.*|txt files (*.txt)|*.txt|XML Files (*.xml)|*.xml|HTML Files (*.htm)|*.htm";
                // FilterIndex is 1-based, so 3 selects the XML entry of the filter string.
                openFileDialog.FilterIndex = 3; //by default xml files are shown

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        using (Stream fileStream = openFileDialog.OpenFile())
                        {
                            if (fileStream != null)
                            {
                                StreamReader reader = new StreamReader(fileStream);
                                // The whole file replaces the textbox content; it is only scanned
                                // when Detect is clicked.
                                uxTextbox.Text = reader.ReadToEnd();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ShortErrorDialog.ShowDialog(exc, this);
                    }
                }
            }
        }

        private void uxOK_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception exc)
            {
                ShortErrorDialog.ShowDialog(exc, this);
            }
        }

        private void uxDetect_Click(object sender, EventArgs e)
        {
            try
            {
                // Detect throws when nothing new is found; the catch below shows that message to
                // the user.
                Detect();

                RefreshDetectedList();
            }
            catch (Exception exc)
            {
                ShortErrorDialog.ShowDialog(exc, this);
            }
        }

        private List<XmlNamespace> GetNamespacesFromText()
        {

            List<XmlNamespace> detectedNamespaces = new List<XmlNamespace>();

            // Matches only prefixed declarations with double quotes inside a tag: <root
            // xmlns:a="urn:x"> yields prefix "a" and value "urn:x". A default xmlns="..." has no
            // prefix and is not matched.
            MatchCollection matches = Regex.Matches(uxTextbox.Text, @"(?<=<[^>]*)xmlns:(\w+)=""([^""]+)""(?=[^>]*>)");

            foreach (Match match in matches)
            {
                if (match.Groups.Count == 3)
                {
                    XmlNamespace newItem = new XmlNamespace() { NamespacePrefix = match.Groups[1].Value, NamespaceValue = match.Groups[2].Value };

                    // New matches are compared only with the existing list, not with earlier
                    // matches from the same text.
                    if (!namespaces.Any(existingItem => existingItem.Equals(newItem)))
                    {
                        detectedNamespaces.Add(newItem);
                    }
                }


            }
            return detectedNamespaces;
        }

        private void RefreshDetectedList()
        {
            uxDetected.Clear();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (var namespaceItem in namespaces)
            {
                // Each namespace is shown on its own line as "prefix: value".
                sb.AppendLine(string.Format("{0}: {1}", namespaceItem.NamespacePrefix, namespaceItem.NamespaceValue));
            }
            uxDetected.Text = sb.ToString();
        }

        private void Detect()
        {
            List<XmlNamespace> detectedNamespaces = new List<XmlNamespace>();

            detectedNamespaces = GetNamespacesFromText();

            if (detectedNamespaces.Count == 0)
            {
                throw new Exception(Resources.ReadXml_NoNewNamespacesFound);
            }

            // Mutates the list given through Namespaces, not a copy.
            namespaces.AddRange(detectedNamespaces);

        }

    }
}
