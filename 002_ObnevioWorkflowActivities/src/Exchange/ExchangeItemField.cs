/*
 * Defines the fields an Exchange item can carry, along with the enums that describe those fields.
 * Every ExchangeItemField member has an ExchangeItemFieldInfo attribute. That attribute pairs an
 * ExchangeItemFieldType with optional ExchangeItemFieldFlags and, for choice fields, the enum type
 * that supplies the options, such as ExchangeItemSensitivity or ExchangeTaskStatus. Every member
 * except Unknown also has an SRDisplayName key. ExchangeItemFieldType maps each field type onto a
 * shared display-name category. Importance, sensitivity and task status are option enums named
 * inside those attributes, and ExchangeItemType lists the item kinds.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    using System;

    /// <summary>
    /// Values are explicit and fall in blocks: 0–6, 100–112, 200–207, 300–321, 400–415, 501–504,
    /// 601–602, and 1000 for Unknown. Because each number is fixed, adding a member never shifts
    /// the others. Changing a number, though, changes what any stored or cast integer maps to. The
    /// gaps mean that a raw integer such as 7 or 500 is not a member, and Enum.IsDefined reports
    /// that.
    /// </summary>
    public enum ExchangeItemField
    {
        /// <summary>
        /// Text field marked Important (flag value 2). GivenName, Surname, FileAs and ICalSummary
        /// use the same combination.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemSubject_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.Important)]
        Subject = 0,
        /// <summary>
        /// The flags combine two bits: Important | NotVisibleInUI is 0x2 | 0x10 = 0x12 (18). This
        /// is the only member with a Sortable attribute, and its argument is 3.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemAssignTo_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.SmtpAddress, ExchangeItemFieldFlags.Important | ExchangeItemFieldFlags.NotVisibleInUI)]
        [Obnevio.ComponentModel.Sortable(3)]
        AssignTo = 1,
        /// <summary>
        /// The three-argument form names the enum that supplies the options and passes None for
        /// flags explicitly. Every Choice and StaticChoice member follows this pattern.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemSensitivity_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(ExchangeItemSensitivity), ExchangeItemFieldFlags.None)]
        Sensitivity = 2,
        /// <summary>
        /// The one-argument form gives only the field type, with no flags and no option enum.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemReminderMinutesBeforeStart_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Number)]
        ReminderMinutesBeforeStart = 3,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemInReplyTo_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        InReplyTo = 4,
        /// <summary>
        /// The attribute order differs from Sensitivity's, which makes no difference when the
        /// attributes are read by type.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(ExchangeItemImportance), ExchangeItemFieldFlags.None)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemImportance_Property")]
        Importance = 5,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemBodyText_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultilineText)]
        BodyText = 6,
        /// <summary>
        /// The second block starts here at 100.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemTotalWork_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Number)]
        TotalWork = 100,
        /// <summary>
        /// Options come from ExchangeTaskStatus. ICalEventStatus and ICalTodoStatus share this
        /// label key but use their own option enums.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(ExchangeTaskStatus), ExchangeItemFieldFlags.None)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemStatus_Property")]
        Status = 101,
        /// <summary>
        /// CreateModeOnly (8). ContactSubfolder (304) reuses both this label key and this flag.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.CreateModeOnly)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemSubfolder_Property")]
        Subfolder = 102,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemReminderDueBy_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.DateTime)]
        ReminderDueBy = 103,
        /// <summary>
        /// Percent type. Its category display name is Percentage.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Percent)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemPercentComplete_Property")]
        PercentComplete = 104,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemMileage_Property")]
        Mileage = 105,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Date)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemDueDate_Property")]
        DueDate = 106,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleText)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemContacts_Property")]
        Contacts = 107,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemCompanies_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleText)]
        Companies = 108,
        /// <summary>
        /// UpdateModeOnly (4), the counterpart of the CreateModeOnly bit used on Subfolder.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.DateTime, ExchangeItemFieldFlags.UpdateModeOnly)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemCompleteDate_Property")]
        CompleteDate = 109,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemBillingInformation_Property")]
        BillingInformation = 110,
        /// <summary>
        /// A Date field. Its label key is shared with StartDate (501), which is a required
        /// DateTime, so the two can only be told apart by value or type, not by label.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemStartDate_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Date)]
        Start = 111,
        /// <summary>
        /// This is the only member with an SRDescription. Its flag is UpdateModeOnlyDescriptions
        /// (0x20), a bit separate from UpdateModeOnly (0x4), so a test for UpdateModeOnly alone
        /// does not match this member.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemCategories_Property")]
        [Obnevio.Workflow.SRDescription("ExchangeItemWillReplace_Description")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleText, ExchangeItemFieldFlags.UpdateModeOnlyDescriptions)]
        Categories = 112,
        /// <summary>
        /// The third block starts here at 200.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemLocation_Property")]
        Location = 200,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.CreateModeOnly)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemSubcalendar_Property")]
        Subcalendar = 201,
        /// <summary>
        /// Options come from NoYes, where No is 0 and Yes is 1.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemAllDayEvent_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(NoYes), ExchangeItemFieldFlags.None)]
        AllDayEvent = 202,
        /// <summary>
        /// OptionalAttendees and RequiredAttendees both use MultipleSmtp, whose category display
        /// name is Email.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleSmtp)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemOptionalAttendees_Property")]
        OptionalAttendees = 203,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleSmtp)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemRequiredAttendees_Property")]
        RequiredAttendees = 204,
        /// <summary>
        /// StaticChoice over NoYes. The flags are Important | UpdateModeOnly = 2 | 4 = 6.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.StaticChoice, typeof(NoYes), ExchangeItemFieldFlags.Important | ExchangeItemFieldFlags.UpdateModeOnly)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemCancelMeeting_Property")]
        CancelMeeting = 205,
        /// <summary>
        /// Shares its label key with SendInvitationsMode (207), but each member has its own option
        /// enum. Their flags differ: UpdateModeOnly (4) here and CreateModeOnly (8) there, so a
        /// check on those bits for a given mode selects exactly one of the pair.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.StaticChoice, typeof(ExchangeAppointmentSendInvitationsModeForUpdate), ExchangeItemFieldFlags.UpdateModeOnly)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemInvitationMode_Property")]
        SendInvitationsModeUpdate = 206,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemInvitationMode_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.StaticChoice, typeof(ExchangeAppointmentSendInvitationsMode), ExchangeItemFieldFlags.CreateModeOnly)]
        SendInvitationsMode = 207,
        /// <summary>
        /// The fourth block starts here at 300.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.Important)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemGivenName_Property")]
        GivenName = 300,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.Important)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemSurname_Property")]
        Surname = 301,
        /// <summary>
        /// Address type, as with BusinessAddress.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemHomeAddress_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Address)]
        HomeAddress = 302,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemBusinessAddress_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Address)]
        BusinessAddress = 303,
        /// <summary>
        /// Has its own value, 304, but the same label key and CreateModeOnly flag as Subfolder
        /// (102).
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.CreateModeOnly)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemSubfolder_Property")]
        ContactSubfolder = 304,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemFileAs_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.Important)]
        FileAs = 305,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultilineText)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemNote_Property")]
        Note = 306,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemCompany_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        Company = 307,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemJobTitle_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        JobTitle = 308,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.SmtpAddress)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemEmailAddress_Property")]
        EmailAddress = 309,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemDepartment_Property")]
        Department = 310,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemOffice_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        Office = 311,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemProfession_Property")]
        Profession = 312,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemManagerName_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        ManagersName = 313,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemAssistantName_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        AssistantsName = 314,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemNickname_Property")]
        Nickname = 315,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemSpouse_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        Spouse = 316,
        /// <summary>
        /// Birthday and Anniversary are DateTime fields, whereas DueDate and Start use the Date
        /// type.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.DateTime)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemBirthday_Property")]
        Birthday = 317,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemAnniversary_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.DateTime)]
        Anniversary = 318,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemWorkPhone_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        WorkPhone = 319,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemCellPhone_Property")]
        CellPhone = 320,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemHomePhone_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        HomePhone = 321,
        /// <summary>
        /// The fifth block starts here at 400. This is an SmtpAddress field.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.SmtpAddress)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemOrganizer_Property")]
        ICalOrganizer = 400,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemClass_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(CalendarItemClass), ExchangeItemFieldFlags.None)]
        ICalClass = 401,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemPriority_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(CalendarItemPriority), ExchangeItemFieldFlags.None)]
        ICalPriority = 402,
        /// <summary>
        /// ICalEventStatus and ICalTodoStatus share the Status label key but draw their options
        /// from different enums.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemStatus_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(CalendarEventItemStatus), ExchangeItemFieldFlags.None)]
        ICalEventStatus = 403,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(CalendarTodoItemStatus), ExchangeItemFieldFlags.None)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemStatus_Property")]
        ICalTodoStatus = 404,
        /// <summary>
        /// From this member through ICalMethod (415), label keys use the ICalendar prefix instead
        /// of ExchangeItem.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ICalendarSummary_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text, ExchangeItemFieldFlags.Important)]
        ICalSummary = 405,
        [Obnevio.Workflow.SRDisplayName("ICalendarDescription_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultilineText)]
        ICalDescription = 406,
        [Obnevio.Workflow.SRDisplayName("ICalendarTransparency_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(CalendarItemTransparency), ExchangeItemFieldFlags.None)]
        ICalTransparency = 407,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Url)]
        [Obnevio.Workflow.SRDisplayName("ICalendarUrl_Property")]
        ICalUrl = 408,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.FileName)]
        [Obnevio.Workflow.SRDisplayName("ICalendarFileName_Property")]
        ICalFileName = 409,
        [Obnevio.Workflow.SRDisplayName("ICalendarContact_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Text)]
        ICalContact = 410,
        [Obnevio.Workflow.SRDisplayName("ICalendarComment_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultilineText)]
        ICalComment = 411,
        /// <summary>
        /// Three attachment fields follow, each with a distinct type: MultipleFile, MultipleURI and
        /// MultipleServerAttachments.
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ICalendarAttachments_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleFile)]
        ICalFileAttachments = 412,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleURI)]
        [Obnevio.Workflow.SRDisplayName("ICalendarUriAttachmens_Property")]
        ICalFileURIAttachments = 413,
        [Obnevio.Workflow.SRDisplayName("ICalendarServerAttachmens_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultipleServerAttachments)]
        ICalServerAttachments = 414,
        [Obnevio.Workflow.SRDisplayName("ICalendarMethod_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Choice, typeof(CalendarEventItemMethod), ExchangeItemFieldFlags.None)]
        ICalMethod = 415,
        /// <summary>
        /// There is no member 500. StartDate and EndDate are the only members flagged Required (1).
        /// </summary>
        [Obnevio.Workflow.SRDisplayName("ExchangeItemStartDate_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.DateTime, ExchangeItemFieldFlags.Required)]
        StartDate = 501,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.DateTime, ExchangeItemFieldFlags.Required)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemEndDate_Property")]
        EndDate = 502,
        /// <summary>
        /// Marked Important, and uses the TimeZone field type.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.TimeZone, ExchangeItemFieldFlags.Important)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemTimeZone_Property")]
        TimeZone = 503,
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultilineText)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemAdvanced_Property")]
        Advanced = 504,
        /// <summary>
        /// InternalReply (601) and ExternalReply (602) are both MultilineText fields.
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultilineText)]
        [Obnevio.Workflow.SRDisplayName("ExchangeItemInternalReply_Property")]
        InternalReply = 601,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemExternalReply_Property")]
        [ExchangeItemFieldInfo(ExchangeItemFieldType.MultilineText)]
        ExternalReply = 602,
        /// <summary>
        /// Unknown has no SRDisplayName, is marked DesignerVisible(false), and uses field type
        /// Unknown (100).
        /// </summary>
        [ExchangeItemFieldInfo(ExchangeItemFieldType.Unknown)]
        [Obnevio.ComponentModel.DesignerVisible(false)]
        Unknown = 1000
    }

    /// <summary>
    /// Every member after None is a distinct power of two, so flags combine with | and are tested
    /// with &amp;. For example, (flags &amp; Important) != 0 is true for 0x12. Test None with ==,
    /// because Enum.HasFlag(None) returns true for any value.
    /// </summary>
    [Flags]
    public enum ExchangeItemFieldFlags
    {
        None = 0,
        Required = 1,
        Important = 2,
        UpdateModeOnly = 4,
        CreateModeOnly = 8,
        /// <summary>
        /// Hex 0x10 is 16, and 0x20 is 32.
        /// </summary>
        NotVisibleInUI = 0x10,
        UpdateModeOnlyDescriptions = 0x20
    }

    /// <summary>
    /// Values are implicit from Text = 0 to MultipleURI = 18, while Unknown is pinned at 100.
    /// Inserting a member in the middle renumbers every later member. Several members share a
    /// category name: Text, MultipleText and MultilineText all show as Text, and
    /// Choice/StaticChoice, SmtpAddress/MultipleSmtp and Url/MultipleURI also share names. So the
    /// display name alone does not identify a member.
    /// </summary>
    public enum ExchangeItemFieldType
    {
        [Obnevio.Workflow.CommonWorkflowDisplayName("Text")]
        Text,
        [Obnevio.Workflow.CommonWorkflowDisplayName("DateTime")]
        DateTime,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Number")]
        Number,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Choice")]
        Choice,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Choice")]
        StaticChoice,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Text")]
        MultipleText,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Boolean")]
        Bool,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Text")]
        MultilineText,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Percentage")]
        Percent,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Email")]
        SmtpAddress,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Address")]
        Address,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Email")]
        MultipleSmtp,
        [Obnevio.Workflow.CommonWorkflowDisplayName("URL")]
        Url,
        [Obnevio.Workflow.CommonWorkflowDisplayName("TimeZone")]
        TimeZone,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Files")]
        MultipleFile,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Attachments")]
        MultipleServerAttachments,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Date")]
        Date,
        [Obnevio.Workflow.CommonWorkflowDisplayName("FileName")]
        FileName,
        [Obnevio.Workflow.CommonWorkflowDisplayName("URL")]
        MultipleURI,
        /// <summary>
        /// Kept at 100, so it stays clear of the implicit values.
        /// </summary>
        [Obnevio.Workflow.CommonWorkflowDisplayName("Unknown")]
        Unknown = 100
    }

    /// <summary>
    /// Low is 0, so default(ExchangeItemImportance) is Low, not Normal. This enum supplies the
    /// options for the Importance field.
    /// </summary>
    public enum ExchangeItemImportance
    {
        [Obnevio.Workflow.SRDisplayName("ExchangeImportance_Low")]
        Low,
        [Obnevio.Workflow.SRDisplayName("ExchangeImportance_Normal")]
        Normal,
        [Obnevio.Workflow.SRDisplayName("ExchangeImportance_High")]
        High
    }

    /// <summary>
    /// Normal is 0, so the default value is Normal. This enum supplies the options for the
    /// Sensitivity field.
    /// </summary>
    public enum ExchangeItemSensitivity
    {
        [Obnevio.Workflow.SRDisplayName("ExchangeSensitivity_Normal")]
        Normal,
        [Obnevio.Workflow.SRDisplayName("ExchangeSensitivity_Personal")]
        Personal,
        [Obnevio.Workflow.SRDisplayName("ExchangeSensitivity_Private")]
        Private,
        [Obnevio.Workflow.SRDisplayName("ExchangeSensitivity_Confidential")]
        Confidential
    }

    /// <summary>
    /// Implicit values run from Task = 0 to AutoReply = 5, so reordering the members changes their
    /// numbers.
    /// </summary>
    public enum ExchangeItemType
    {
        [Obnevio.Workflow.SRDisplayName("ExchangeItemType_Task")]
        Task,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemType_Appointment")]
        Appointment,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemType_Contact")]
        Contact,
        [Obnevio.Workflow.SRDisplayName("ICalendar_Event")]
        ICalendarEvent,
        [Obnevio.Workflow.SRDisplayName("ICalendar_Todo")]
        ICalendarTodo,
        [Obnevio.Workflow.SRDisplayName("ExchangeItemType_AutoReply")]
        AutoReply
    }

    /// <summary>
    /// NotStarted is 0 and therefore the default. This enum supplies the options for the Status
    /// field.
    /// </summary>
    public enum ExchangeTaskStatus
    {
        [Obnevio.Workflow.SRDisplayName("ExchangeStatus_NotStarted")]
        NotStarted,
        [Obnevio.Workflow.SRDisplayName("ExchangeStatus_InProgress")]
        InProgress,
        [Obnevio.Workflow.SRDisplayName("ExchangeStatus_Completed")]
        Completed,
        [Obnevio.Workflow.SRDisplayName("ExchangeStatus_WaitingOnOthers")]
        WaitingOnOthers,
        [Obnevio.Workflow.SRDisplayName("ExchangeStatus_Deferred")]
        Deferred
    }
}
