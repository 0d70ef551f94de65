/*
 * An entry condition that checks an entry's EntryType against a set of type flags held in Value.
 * With Equals the type must be among the flags, and any other operator inverts the result. On
 * first use Value is converted to EntryTypeChoices and written back, so later calls skip the
 * parse.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryTypeCondition2 : EntryConditionBase
    {
        public EntryTypeCondition2()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Type; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            // Only Equals counts as a positive test; DoesNotEqual and every other operator act as
            // its negation.
            bool isEqual = (Operator == EntryConditionOperator.Equals);
            if (value.EntryType == EntryTypeChoices.None)
            {
                // Even if we are looking for a specific condition we got something
                // weird, so just fail out right.
                if (!isEqual)
                {
                    return true;
                }
                return false;
            }
            // This block runs only while Value is not yet the enum, so the parse happens once per
            // condition.
            if (!(Value is EntryTypeChoices))
            {
                try
                {
                    // Value may hold a single name or comma-separated flag names as text, such as
                    // "Document, Folder", and Enum.Parse combines them into one flags value.
                    Value = Enum.Parse(typeof(EntryTypeChoices), Value.ToString());
                }
                catch
                {
                    // Text that does not parse, or a null Value, becomes None, which selects no
                    // types. Equals then fails every entry, and the negated operators pass every
                    // entry.
                    Value = EntryTypeChoices.None;
                }
            }

            // The choices are a composite flag value, so split it into its single flags.
            EntryTypeChoices choices = (EntryTypeChoices)Value;
            EntryTypeChoices otherValue = value.EntryType;
            HashSet<EntryTypeChoices> checkFor = new HashSet<EntryTypeChoices>();
            foreach (EntryTypeChoices val in Enum.GetValues(typeof(EntryTypeChoices)))
            {
                if (val != EntryTypeChoices.None)
                {
                    // This checks single bits
                    if ((choices & val) == val)
                    {
                        checkFor.Add(val);
                    }
                }
            }

            bool contains = false;
            switch (otherValue)
            {
                case EntryTypeChoices.None:
                    if (!isEqual)
                    {
                        return true;
                    }
                    break;

                case EntryTypeChoices.Document:
                case EntryTypeChoices.Series:
                case EntryTypeChoices.Folder:
                    // Straight matches are straight
                    contains = checkFor.Contains(otherValue);
                    if (!isEqual)
                    {
                        return !contains;
                    }
                    return contains;

                case EntryTypeChoices.Shortcut:
                    // A generic Shortcut entry counts as selected when any shortcut kind is
                    // chosen; with Value = DocumentShortcut, a Shortcut entry passes Equals.
                    contains = checkFor.Contains(EntryTypeChoices.Shortcut) || checkFor.Contains(EntryTypeChoices.DocumentShortcut) || checkFor.Contains(EntryTypeChoices.FolderShortcut);
                    if (!isEqual)
                    {
                        return !contains;
                    }
                    return contains;

                case EntryTypeChoices.DocumentShortcut:
                    // A specific shortcut kind is selected by its own flag or by the generic
                    // Shortcut flag, but not by the other specific kind.
                    contains = checkFor.Contains(EntryTypeChoices.DocumentShortcut) || checkFor.Contains(EntryTypeChoices.Shortcut);
                    if (!isEqual)
                    {
                        return !contains;
                    }
                    return contains;

                case EntryTypeChoices.FolderShortcut:
                    contains = checkFor.Contains(EntryTypeChoices.FolderShortcut) || checkFor.Contains(EntryTypeChoices.Shortcut);
                    if (!isEqual)
                    {
                        return !contains;
                    }
                    return contains;
            }
            // Entry types outside the listed cases fail under every operator, including the
            // negated ones.
            return false;
        }
    }
}
