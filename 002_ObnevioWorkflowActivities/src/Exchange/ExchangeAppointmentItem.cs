/*
 * Describes the appointment kind of Exchange item. It reports its type as Appointment, adds
 * calendar and meeting fields to the set it accepts, and gives the order its fields sort in.
 * Fields outside its own list are judged by the base ExchangeItem, so an appointment accepts
 * whatever the base accepts plus these.
 */
using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Exchange
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class ExchangeAppointmentItem : ExchangeItem
    {
        //// Properties

        public override ExchangeItemType ItemType
        {
            get { return ExchangeItemType.Appointment; }
        }

        //// Methods

        public override bool FieldIsApplicable(ExchangeItemField field)
        {
            // Twelve appointment-specific fields are always accepted; any other field gets the
            // base class's answer.
            switch (field)
            {
                case ExchangeItemField.Categories:
                case ExchangeItemField.Location:
                case ExchangeItemField.Subcalendar:
                case ExchangeItemField.AllDayEvent:
                case ExchangeItemField.OptionalAttendees:
                case ExchangeItemField.RequiredAttendees:
                case ExchangeItemField.CancelMeeting:
                case ExchangeItemField.SendInvitationsModeUpdate:
                case ExchangeItemField.SendInvitationsMode:
                case ExchangeItemField.StartDate:
                case ExchangeItemField.EndDate:
                case ExchangeItemField.TimeZone:
                    return true;
                default:
                    return base.FieldIsApplicable(field);
            }
        }

        //// Non-public methods

        protected override List<ExchangeItemField> GetFieldSortOrder()
        {
            // A new list is built on each call, so a caller can change it freely. Subject and
            // AssignTo lead, followed by the dates and time zone. Several entries, such as
            // Subject, BodyText and Importance, are not in the switch above and count as
            // applicable only if the base accepts them.
            List<ExchangeItemField> sortOrder = new List<ExchangeItemField>()
            {
                ExchangeItemField.Subject ,
                ExchangeItemField.AssignTo ,
                ExchangeItemField.StartDate ,
                ExchangeItemField.EndDate ,
                ExchangeItemField.TimeZone ,
                ExchangeItemField.ReminderMinutesBeforeStart ,
                ExchangeItemField.Subcalendar ,
                ExchangeItemField.Location ,             
                ExchangeItemField.RequiredAttendees ,             
                ExchangeItemField.OptionalAttendees ,    
                ExchangeItemField.Categories ,                 
                ExchangeItemField.BodyText ,                 
                ExchangeItemField.AllDayEvent ,      
                ExchangeItemField.InReplyTo ,  
                ExchangeItemField.Importance ,
                ExchangeItemField.Sensitivity ,
                ExchangeItemField.SendInvitationsModeUpdate,
                ExchangeItemField.SendInvitationsMode,
                ExchangeItemField.TotalWork
            };

            return sortOrder;
        }
    }
}
