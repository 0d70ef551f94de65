/*
 * Describes the contact kind of Exchange item. It reports its type as Contact, accepts a fixed set
 * of name, address, company, phone and date fields, and gives the order those fields sort in.
 * Unlike the appointment item it never falls back to the base class, so every field outside its
 * own list is rejected. The sort order names exactly the same twenty-three fields that are
 * accepted.
 */
using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Exchange
{
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [Serializable]
    public class ExchangeContactItem : ExchangeItem
    {
        /// <summary>
        /// A closed list of twenty-three fields. Anything else, Subject included, returns false,
        /// because the base class is never consulted.
        /// </summary>
        public override bool FieldIsApplicable(ExchangeItemField field)
        {
            ExchangeItemField type = field;
            switch (type)
            {
                case ExchangeItemField.AssignTo:
                case ExchangeItemField.GivenName:
                case ExchangeItemField.Surname:
                case ExchangeItemField.HomeAddress:
                case ExchangeItemField.BusinessAddress:
                case ExchangeItemField.ContactSubfolder:
                case ExchangeItemField.FileAs:
                case ExchangeItemField.Note:
                case ExchangeItemField.Company:
                case ExchangeItemField.JobTitle:
                case ExchangeItemField.EmailAddress:
                case ExchangeItemField.Department:
                case ExchangeItemField.Office:
                case ExchangeItemField.Profession:
                case ExchangeItemField.ManagersName:
                case ExchangeItemField.AssistantsName:
                case ExchangeItemField.Nickname:
                case ExchangeItemField.Spouse:
                case ExchangeItemField.Birthday:
                case ExchangeItemField.Anniversary:
                case ExchangeItemField.WorkPhone:
                case ExchangeItemField.CellPhone:
                case ExchangeItemField.HomePhone:
                    return true;
                default:
                    return false;
            }
        }

        //// Properties

        public override ExchangeItemType ItemType 
        {
            get { return ExchangeItemType.Contact; }
        }

        //// Non-public methods

        protected override List<ExchangeItemField> GetFieldSortOrder()
        {
            // A fresh list is built on each call. FileAs comes first, then the name parts, the
            // assignee and the subfolder, then email and phones. The list holds the same
            // twenty-three fields that FieldIsApplicable accepts.
            List<ExchangeItemField> sortOrder = new List<ExchangeItemField>()
            {
                ExchangeItemField.FileAs,
                ExchangeItemField.GivenName,
                ExchangeItemField.Surname,
                ExchangeItemField.AssignTo,
                ExchangeItemField.ContactSubfolder,
                ExchangeItemField.EmailAddress,
                ExchangeItemField.WorkPhone,
                ExchangeItemField.CellPhone,
                ExchangeItemField.HomePhone,
                ExchangeItemField.Note,
                ExchangeItemField.Company,
                ExchangeItemField.JobTitle,
                ExchangeItemField.Department,
                ExchangeItemField.Profession,
                ExchangeItemField.Office,
                ExchangeItemField.BusinessAddress,
                ExchangeItemField.HomeAddress,
                ExchangeItemField.ManagersName,
                ExchangeItemField.AssistantsName,
                ExchangeItemField.Nickname,
                ExchangeItemField.Spouse,
                ExchangeItemField.Birthday,
                ExchangeItemField.Anniversary
            };

            return sortOrder;
        }
    }
}
