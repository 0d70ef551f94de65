/*
 * Decides whether an entry type, given as the name of an EntryTypeChoices value, is among the
 * flags selected in Choices. It saves and loads that selection, together with the Enabled switch,
 * as XML attributes. A disabled condition accepts every value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryTypeCondition : ConditionBase
    {
        public EntryTypeChoices Choices { get; set; }

        public override bool EvaluteAgainst(string value, bool ignoreCase)
        {
            if (!Enabled)
            {
                return true;
            }

            // A null type name fails here instead of reaching Enum.Parse.
            if (value == null)
            {
                return false;
            }

            // Get the value of the entry
            EntryTypeChoices choice = (EntryTypeChoices)Enum.Parse(typeof(EntryTypeChoices), value, ignoreCase);

            // Build up the list of choices
            HashSet<EntryTypeChoices> checkFor = new HashSet<EntryTypeChoices>();
            // Every non-None member whose bits are all set in Choices is collected; for example,
            // Choices = Document | Folder yields Document and Folder.
            foreach (EntryTypeChoices val in Enum.GetValues(typeof(EntryTypeChoices)))
            {
                if (val != EntryTypeChoices.None)
                {
                    // This checks single bits
                    if ((Choices & val) == val)
                    {
                        checkFor.Add(val);
                    }
                }
            }

            // An empty checkFor, as with Choices = None, makes every case below return false.
            switch (choice)
            {
                case EntryTypeChoices.None:
                    return false;

                case EntryTypeChoices.Document:
                case EntryTypeChoices.Series:
                case EntryTypeChoices.Folder:
                    return checkFor.Contains(choice);
                // A plain Shortcut entry matches if any shortcut kind was selected. The specific
                // shortcut kinds below are matched by their own flag or by the general Shortcut
                // choice.
                case EntryTypeChoices.Shortcut:
                    return checkFor.Contains(EntryTypeChoices.Shortcut) ||
                           checkFor.Contains(EntryTypeChoices.DocumentShortcut) ||
                           checkFor.Contains(EntryTypeChoices.FolderShortcut);

                case EntryTypeChoices.DocumentShortcut:
                    return checkFor.Contains(EntryTypeChoices.DocumentShortcut) ||
                           checkFor.Contains(EntryTypeChoices.Shortcut);

                case EntryTypeChoices.FolderShortcut:
                    return checkFor.Contains(EntryTypeChoices.FolderShortcut) ||
                           checkFor.Contains(EntryTypeChoices.Shortcut);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both attributes are written even when the condition is disabled, unlike in
        /// StringCondition, so a reload restores the Enabled flag exactly as it was saved.
        /// </summary>
        internal void SaveXml(XmlElement parentElement, IServiceProvider provider, string name)
        {
            XmlElement element = parentElement.AppendElement(name);
            element.SetAttribute("Choices", Choices.ToString());
            element.SetAttribute("Enabled", this.Enabled.ToString());
        }

        internal void ReadXml(XmlElement myElement, IServiceProvider provider)
        {
            if (myElement != null)
            {
                this.Choices = myElement.GetAttributeAsEnum<EntryTypeChoices>("Choices", EntryTypeChoices.None);
                // An element without an Enabled attribute counts as enabled, and one without
                // Choices selects None, which then matches no type.
                Enabled = myElement.GetAttributeAsBoolean("Enabled", true);
            }
            else
            {
                // When no saved element exists, the condition is switched off and Choices keeps
                // its current value.
                Enabled = false;
            }
        }
    }
}
