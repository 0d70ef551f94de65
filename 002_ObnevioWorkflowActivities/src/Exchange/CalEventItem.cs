/*
 * Describes two iCalendar item kinds, a to-do and an event, as ExchangeItem subclasses. Each one
 * reports its item type, decides through a switch whether a given field applies, and supplies the
 * order in which its fields are listed. In each class the sort-order list holds exactly the same
 * fields that FieldIsApplicable accepts: 17 for the to-do and 23 for the event. A field added to
 * one of the two therefore has to be added to the other to keep them matching.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// The to-do kind carries due date and percent complete, but no start or end date, time zone or
    /// attendees.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class CalTodoItem : ExchangeItem
    {
        // Properties
        public override ExchangeItemType ItemType
        {
            get
            {
                return ExchangeItemType.ICalendarTodo;
            }
        }

        /// <summary>
        /// The case labels fall through to a single return of true, so a field must be listed here
        /// to apply. For example, PercentComplete gives true, while StartDate gives false for a
        /// to-do and true for an event.
        /// </summary>
        public override bool FieldIsApplicable(ExchangeItemField field)
        {
            switch (field)
            {
                case ExchangeItemField.PercentComplete:
                case ExchangeItemField.DueDate:
                case ExchangeItemField.Categories:
                case ExchangeItemField.Location:

                case ExchangeItemField.ICalOrganizer:
                case ExchangeItemField.ICalClass:
                case ExchangeItemField.ICalPriority:

                case ExchangeItemField.ICalTodoStatus:
                case ExchangeItemField.ICalSummary:
                case ExchangeItemField.ICalDescription:
                case ExchangeItemField.ICalUrl:
                case ExchangeItemField.ICalFileName:
                case ExchangeItemField.ICalComment:
                case ExchangeItemField.ICalFileAttachments:
                case ExchangeItemField.ICalFileURIAttachments:
                case ExchangeItemField.ICalServerAttachments:
                case ExchangeItemField.Advanced:
                    return true;
            }

            // Every field not named above ends here, including event-only fields such as
            // ICalMethod and ICalTransparency.
            return false;
        }

        /// <summary>
        /// A new list is built on each call, so a caller can reorder or change it without affecting
        /// later calls. The summary comes first and Advanced comes last.
        /// </summary>
        protected override List<ExchangeItemField> GetFieldSortOrder()
        {
            return new List<ExchangeItemField>()
            {
                ExchangeItemField.ICalSummary,
                ExchangeItemField.ICalOrganizer,
                ExchangeItemField.Location,

                ExchangeItemField.ICalDescription,
                ExchangeItemField.ICalTodoStatus,
                ExchangeItemField.ICalComment,

                ExchangeItemField.DueDate,
                ExchangeItemField.PercentComplete,

                ExchangeItemField.ICalFileName,
                ExchangeItemField.Categories,

                ExchangeItemField.ICalPriority,
                ExchangeItemField.ICalClass,

                ExchangeItemField.ICalUrl,

                ExchangeItemField.ICalFileAttachments,
                ExchangeItemField.ICalServerAttachments,
                ExchangeItemField.ICalFileURIAttachments,
                ExchangeItemField.Advanced

            };
        }        
    }

    /// <summary>
    /// The event kind adds start and end dates, time zone, required and optional attendees, method,
    /// event status, transparency and contact. It drops DueDate, PercentComplete and
    /// ICalTodoStatus, which belong to the to-do.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class CalEventItem : ExchangeItem
    {
        // Properties
        public override ExchangeItemType ItemType
        {
            get
            {
                return ExchangeItemType.ICalendarEvent;
            }
        }

        /// <summary>
        /// Same fall-through pattern as the to-do: a listed field returns true, and anything else
        /// reaches the false below.
        /// </summary>
        public override bool FieldIsApplicable(ExchangeItemField field)
        {
            switch (field)
            {
                case ExchangeItemField.Categories:
                case ExchangeItemField.Location:
                case ExchangeItemField.OptionalAttendees:
                case ExchangeItemField.RequiredAttendees:

                case ExchangeItemField.ICalOrganizer:
                case ExchangeItemField.ICalClass:
                case ExchangeItemField.ICalPriority:
                case ExchangeItemField.ICalEventStatus:
                case ExchangeItemField.ICalSummary:
                case ExchangeItemField.ICalDescription:
                case ExchangeItemField.ICalTransparency:
                case ExchangeItemField.ICalUrl:
                case ExchangeItemField.ICalFileName:
                case ExchangeItemField.ICalContact:
                case ExchangeItemField.ICalComment:
                case ExchangeItemField.ICalFileAttachments:
                case ExchangeItemField.ICalFileURIAttachments:
                case ExchangeItemField.ICalServerAttachments:
                case ExchangeItemField.ICalMethod:

                case ExchangeItemField.StartDate:
                case ExchangeItemField.EndDate:
                case ExchangeItemField.TimeZone:
                case ExchangeItemField.Advanced:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Timing fields follow the summary directly, then the organizer, method and attendees, and
        /// the attachment fields and Advanced close the list as they do for the to-do.
        /// </summary>
        protected override List<ExchangeItemField> GetFieldSortOrder()
        {
            return new List<ExchangeItemField>()
            {
                ExchangeItemField.ICalSummary,
                
                ExchangeItemField.StartDate,
                ExchangeItemField.EndDate,
                ExchangeItemField.TimeZone,

                ExchangeItemField.ICalOrganizer,
                ExchangeItemField.ICalMethod,
     
                ExchangeItemField.RequiredAttendees,
                ExchangeItemField.OptionalAttendees,

                ExchangeItemField.Location,
                ExchangeItemField.ICalDescription,
                ExchangeItemField.ICalComment,

                ExchangeItemField.ICalFileName,
                ExchangeItemField.Categories,

                ExchangeItemField.ICalEventStatus,
                ExchangeItemField.ICalPriority,
                ExchangeItemField.ICalTransparency,
                ExchangeItemField.ICalClass,

                ExchangeItemField.ICalContact,
                ExchangeItemField.ICalUrl,

                ExchangeItemField.ICalFileAttachments,
                ExchangeItemField.ICalServerAttachments,
                ExchangeItemField.ICalFileURIAttachments,
                ExchangeItemField.Advanced

            };
        }
    }
}
