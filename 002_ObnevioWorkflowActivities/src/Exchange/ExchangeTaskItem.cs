/*
 * The task item of the Exchange activities. It reports its type as Task, widens the set of
 * applicable fields, and gives the order in which its fields are listed. Fields named in the
 * switch are applicable here; all others are left to the base item.
 */
using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Exchange task item: the task fields (the 100s of ExchangeItemField) on top of the common ones.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class ExchangeTaskItem : ExchangeItem
    {
        public override ExchangeItemType ItemType
        {
            get { return ExchangeItemType.Task; }
        }

        public override bool FieldIsApplicable(ExchangeItemField field)
        {
            switch (field)
            {
                case ExchangeItemField.Status:
                case ExchangeItemField.Subfolder:
                case ExchangeItemField.ReminderDueBy:
                case ExchangeItemField.PercentComplete:
                case ExchangeItemField.Mileage:
                case ExchangeItemField.DueDate:
                case ExchangeItemField.Contacts:
                case ExchangeItemField.Companies:
                case ExchangeItemField.CompleteDate:
                case ExchangeItemField.BillingInformation:
                case ExchangeItemField.Start:
                case ExchangeItemField.Categories:
                    return true;
                // Any field not named above, such as Subject or AssignTo, gets the base item's
                // answer.
                default:
                    return base.FieldIsApplicable(field);
            }
        }

        protected override List<ExchangeItemField> GetFieldSortOrder()
        {
            // A new list is built on each call, so a caller may change it without affecting later
            // results. Several listed fields, such as AssignTo, TotalWork and Importance, are not
            // in the switch above and depend on the base item for applicability.
            return new List<ExchangeItemField>()
            {
                ExchangeItemField.Subject,
                ExchangeItemField.AssignTo,
                ExchangeItemField.Start,
                ExchangeItemField.DueDate,
                ExchangeItemField.Status,
                ExchangeItemField.PercentComplete,
                ExchangeItemField.ReminderDueBy,
                ExchangeItemField.ReminderMinutesBeforeStart,
                ExchangeItemField.Subfolder,
                ExchangeItemField.BodyText,
                ExchangeItemField.Categories,
                ExchangeItemField.Contacts,
                ExchangeItemField.Companies,
                ExchangeItemField.CompleteDate,
                ExchangeItemField.TotalWork,
                ExchangeItemField.Mileage,
                ExchangeItemField.BillingInformation,
                ExchangeItemField.InReplyTo,
                ExchangeItemField.Importance,
                ExchangeItemField.Sensitivity
            };
        }
    }
}
