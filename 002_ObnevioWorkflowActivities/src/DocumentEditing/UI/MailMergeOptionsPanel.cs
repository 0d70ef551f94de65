/*
 * A vertical list of check boxes that maps to and from a MailMergeFlags value. The constructor
 * makes one box per enum value other than None, keyed by its flag. Flags combines the checked
 * boxes into one value, or sets each box from a given value. IsReadOnly disables every box, and
 * ShowMergeDuplicateRegions hides or shows one box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    /// <summary>
    /// The options of a mail merge item: one check box per MailMergeFlags member, labelled by its
    /// MailMerge_ resource; the duplicate-regions box only where ShowMergeDuplicateRegions is set.
    /// </summary>
    public class MailMergeOptionsPanel : RtlUserControl
    {
        private readonly Dictionary<MailMergeFlags, LfCheckBox> boxes = new Dictionary<MailMergeFlags, LfCheckBox>();
        private bool isReadOnly, showMergeDuplicateRegions = true;

        public MailMergeOptionsPanel()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill, AutoSize = true, WrapContents = false };
            // Enum.GetValues returns the members sorted by value, which sets the box order.
            foreach (MailMergeFlags flag in Enum.GetValues(typeof(MailMergeFlags)))
            {
                if (flag == MailMergeFlags.None)
                    continue;
                // A flag with no matching resource gets null from GetString, so its box shows no
                // text.
                LfCheckBox box = new LfCheckBox { AutoSize = true, Text = Resources.ResourceManager.GetString("MailMerge_" + flag) };
                this.boxes.Add(flag, box);
                panel.Controls.Add(box);
            }
            this.Controls.Add(panel);
            this.AutoSize = true;
        }

        [DefaultValue(MailMergeFlags.None)]
        public MailMergeFlags Flags
        {
            get
            {
                MailMergeFlags flags = MailMergeFlags.None;
                // Checked boxes are ORed together: boxes for 1 and 4 checked give 5, and no box
                // checked gives None.
                foreach (KeyValuePair<MailMergeFlags, LfCheckBox> pair in this.boxes)
                    if (pair.Value.Checked)
                        flags |= pair.Key;
                return flags;
            }
            set
            {
                // HasFlag is true only when every bit of the box's flag is set in value, so each
                // box follows its own flag.
                foreach (KeyValuePair<MailMergeFlags, LfCheckBox> pair in this.boxes)
                    pair.Value.Checked = value.HasFlag(pair.Key);
            }
        }

        [DefaultValue(false)]
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.isReadOnly = value;
                foreach (LfCheckBox box in this.boxes.Values)
                    box.Enabled = !value;
            }
        }

        [DefaultValue(true)]
        public bool ShowMergeDuplicateRegions
        {
            get { return this.showMergeDuplicateRegions; }
            // Hiding the box does not uncheck it, so a hidden checked box still counts in Flags.
            set { this.boxes[MailMergeFlags.MergeDuplicateRegions].Visible = this.showMergeDuplicateRegions = value; }
        }
    }
}
