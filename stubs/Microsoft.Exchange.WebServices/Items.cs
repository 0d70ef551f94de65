// Stands in for the Exchange Web Services Managed API's items (Microsoft.Exchange.WebServices.Data): appointments,
// contacts and tasks with the properties the Exchange activities set, saved into, bound from, updated in and
// deleted from the folder-kept mail store of ExchangeService. A meeting saved or updated with invitations puts a
// copy into each attendee's Inbox (and the organizer's Sent Items when asked); cancelling it sends cancellations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum Sensitivity { Normal, Personal, Private, Confidential }

    public enum Importance { Low, Normal, High }

    public enum TaskStatus { NotStarted, InProgress, Completed, WaitingOnOthers, Deferred }

    public enum BodyType { HTML, Text }

    public enum DeleteMode { HardDelete, SoftDelete, MoveToDeletedItems }

    public enum ConflictResolutionMode { NeverOverwrite, AutoResolve, AlwaysOverwrite }

    public enum SendInvitationsMode { SendToNone, SendOnlyToAll, SendToAllAndSaveCopy }

    public enum SendInvitationsOrCancellationsMode { SendToNone, SendOnlyToAll, SendOnlyToChanged, SendToAllAndSaveCopy, SendToChangedAndSaveCopy }

    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }

    public enum PhoneNumberKey { BusinessPhone, HomePhone, MobilePhone }

    public enum PhysicalAddressKey { Business, Home, Other }

    /// <summary>An item's body; setting its type changes the item it came from.</summary>
    public class MessageBody
    {
        private readonly Item owner;
        private readonly string text;
        private BodyType bodyType;

        public MessageBody(string text)
        {
            this.text = text;
        }

        internal MessageBody(Item owner)
        {
            this.owner = owner;
            text = owner.Get("Body");
            bodyType = owner.GetEnum<BodyType>("BodyType");
        }

        public string Text => text;

        public BodyType BodyType
        {
            get => bodyType;
            set
            {
                bodyType = value;
                owner?.Set("BodyType", value.ToString());
            }
        }

        public static implicit operator MessageBody(string text) => new MessageBody(text);
    }

    public class StringList : List<string>
    {
        public StringList(IEnumerable<string> strings) : base(strings) { }
    }

    public class AttendeeCollection
    {
        private readonly Item owner;
        private readonly string name;

        internal AttendeeCollection(Item owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public int Count => owner.GetList(name).Count;

        public void Add(string smtpAddress)
        {
            // Returns nothing here, whereas the library's Add returns the new Attendee.
            owner.SetList(name, owner.GetList(name).Concat(new[] { smtpAddress }));
        }

        internal IList<string> Addresses => owner.GetList(name);
    }

    /// <summary>The keyed values of an item (e-mail addresses, phone numbers) stored under one name each.</summary>
    public class KeyedStrings<TKey>
    {
        private readonly Item owner;
        private readonly string name;

        internal KeyedStrings(Item owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public string this[TKey key]
        {
            get => owner.Get(name + "." + key);
            set => owner.Set(name + "." + key, value);
        }
    }

    public class PhysicalAddressEntry
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private Item owner;
        private string prefix;

        internal PhysicalAddressEntry Bind(Item item, string name)
        {
            owner = item;
            prefix = name;
            foreach (KeyValuePair<string, string> value in values) owner.Set(prefix + value.Key, value.Value);
            owner.Set(prefix, string.Empty);
            return this;
        }

        private string Get(string part) => owner != null ? owner.Get(prefix + "." + part) : values.TryGetValue("." + part, out string v) ? v : null;

        private void Set(string part, string value)
        {
            if (owner != null) owner.Set(prefix + "." + part, value);
            else values["." + part] = value;
        }

        public string Street { get => Get("Street"); set => Set("Street", value); }

        public string City { get => Get("City"); set => Set("City", value); }

        public string State { get => Get("State"); set => Set("State", value); }

        public string PostalCode { get => Get("PostalCode"); set => Set("PostalCode", value); }

        public string CountryOrRegion { get => Get("CountryOrRegion"); set => Set("CountryOrRegion", value); }
    }

    public class PhysicalAddressDictionary
    {
        private readonly Item owner;

        internal PhysicalAddressDictionary(Item owner)
        {
            this.owner = owner;
        }

        public bool Contains(PhysicalAddressKey key) => owner.Get("PhysicalAddresses." + key) != null;

        public PhysicalAddressEntry this[PhysicalAddressKey key]
        {
            get => Contains(key) ? new PhysicalAddressEntry().Bind(owner, "PhysicalAddresses." + key) : null;
            set => value.Bind(owner, "PhysicalAddresses." + key);
        }
    }

    /// <summary>An item: its properties by name as invariant text, kept in one file of the store.</summary>
    public abstract class Item
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        protected Item(ExchangeService service)
        {
            Service = service;
        }

        internal ExchangeService Service { get; }

        public ItemId Id { get; private set; }

        internal abstract WellKnownFolderName DefaultFolder { get; }

        internal string Get(string name) => properties.TryGetValue(name, out string value) ? value : null;

        internal void Set(string name, string value)
        {
            if (value == null) properties.Remove(name);
            else properties[name] = value;
        }

        internal T GetEnum<T>(string name) where T : struct => Get(name) == null ? default(T) : (T)Enum.Parse(typeof(T), Get(name));

        internal DateTime? GetDate(string name) => Get(name) == null ? (DateTime?)null : DateTime.Parse(Get(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

        internal void SetDate(string name, DateTime? value) => Set(name, value?.ToString("o", CultureInfo.InvariantCulture));

        internal int? GetInt(string name) => Get(name) == null ? (int?)null : int.Parse(Get(name), CultureInfo.InvariantCulture);

        internal void SetValue(string name, IConvertible value) => Set(name, value?.ToString(CultureInfo.InvariantCulture));

        internal IList<string> GetList(string name) => Get(name) == null ? new List<string>() : Get(name).Split('\n').ToList();

        internal void SetList(string name, IEnumerable<string> values) => Set(name, values == null ? null : string.Join("\n", values));

        public string Subject { get => Get("Subject"); set => Set("Subject", value); }

        public string InReplyTo { get => Get("InReplyTo"); set => Set("InReplyTo", value); }

        public Sensitivity Sensitivity { get => GetEnum<Sensitivity>("Sensitivity"); set => Set("Sensitivity", value.ToString()); }

        public Importance Importance { get => Get("Importance") == null ? Importance.Normal : GetEnum<Importance>("Importance"); set => Set("Importance", value.ToString()); }

        public MessageBody Body
        {
            get => new MessageBody(this);
            set
            {
                Set("Body", value?.Text);
                Set("BodyType", value?.BodyType.ToString());
            }
        }

        public StringList Categories
        {
            get => new StringList(GetList("Categories"));
            set => SetList("Categories", value);
        }

        public static Item Bind(ExchangeService service, ItemId id)
        {
            string file = File(service, id.UniqueId);
            if (!System.IO.File.Exists(file))
            {
                throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
            }
            XElement stored = XElement.Load(file);
            Item item;
            switch ((string)stored.Attribute("Class"))
            {
                case nameof(Appointment): item = new Appointment(service); break;
                case nameof(Contact): item = new Contact(service); break;
                default: item = new Task(service); break;
            }
            foreach (XElement property in stored.Elements("P"))
            {
                item.properties[(string)property.Attribute("n")] = property.Value;
            }
            item.Id = id;
            return item;
        }

        internal static T Bind<T>(ExchangeService service, ItemId id) where T : Item
        {
            return Bind(service, id) as T ?? throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The item is not a " + typeof(T).Name + ".");
        }

        private static string File(ExchangeService service, string uniqueId) => service.Full(uniqueId + ".xml");

        public void Save() => Save(DefaultFolder);

        /// <summary>
        /// An item that already has an Id gets a fresh Id and a second file here, and the first
        /// file stays in place. The library throws ServiceLocalException for such an item and
        /// expects Update instead.
        /// </summary>
        public void Save(FolderId parentFolderId)
        {
            string folder = Folder.Bind(Service, parentFolderId).Id.UniqueId;
            Id = new ItemId(Path.Combine(folder, Guid.NewGuid().ToString("N")));
            Write();
        }

        /// <summary>
        /// The conflict mode is ignored and every property is rewritten, so no change-key conflict
        /// is ever raised. The library can report such a conflict.
        /// </summary>
        public void Update(ConflictResolutionMode conflictResolutionMode)
        {
            if (Id == null)
            {
                throw new ServiceLocalException("This operation can't be performed because this service object doesn't have an Id.");
            }
            if (!System.IO.File.Exists(File(Service, Id.UniqueId)))
            {
                throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
            }
            Write();
        }

        public void Delete(DeleteMode deleteMode)
        {
            // An item never saved has a null Id and fails here with a NullReferenceException,
            // where the library throws ServiceLocalException.
            string file = File(Service, Id.UniqueId);
            if (deleteMode != DeleteMode.HardDelete)
            {
                // Soft deletes keep the item where it can be recovered; moves keep it in Deleted Items.
                string mailbox = Id.UniqueId.Split(Path.DirectorySeparatorChar, '/')[0];
                var target = new Folder(Path.Combine(mailbox, (deleteMode == DeleteMode.SoftDelete ? WellKnownFolderName.RecoverableItemsDeletions : WellKnownFolderName.DeletedItems).ToString()));
                Directory.CreateDirectory(Service.Full(target.Id.UniqueId));
                System.IO.File.Copy(file, File(Service, Path.Combine(target.Id.UniqueId, Path.GetFileName(Id.UniqueId))), true);
            }
            System.IO.File.Delete(file);
        }

        internal void Write()
        {
            new XElement("Item", new XAttribute("Class", GetType().Name),
                properties.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => new XElement("P", new XAttribute("n", p.Key), p.Value))).Save(File(Service, Id.UniqueId));
        }

        /// <summary>A copy of this item, as a message of the given kind, into a mailbox's folder.</summary>
        internal void Deliver(string mailbox, WellKnownFolderName folder, string messageClass)
        {
            var copy = (Item)MemberwiseClone();
            copy.properties.Clear();
            foreach (KeyValuePair<string, string> property in properties) copy.properties[property.Key] = property.Value;
            copy.Set("MessageClass", messageClass);
            copy.Save(new FolderId(folder, new Mailbox(mailbox)));
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service) { }

        internal override WellKnownFolderName DefaultFolder => WellKnownFolderName.Calendar;

        public static new Appointment Bind(ExchangeService service, ItemId id) => Bind<Appointment>(service, id);

        public DateTime Start { get => GetDate("Start") ?? default(DateTime); set => SetDate("Start", value); }

        public DateTime End { get => GetDate("End") ?? default(DateTime); set => SetDate("End", value); }

        public TimeZoneInfo StartTimeZone { get => Zone("StartTimeZone"); set => Set("StartTimeZone", value?.Id); }

        public TimeZoneInfo EndTimeZone { get => Zone("EndTimeZone"); set => Set("EndTimeZone", value?.Id); }

        private TimeZoneInfo Zone(string name) => Get(name) == null ? null : TimeZoneInfo.FindSystemTimeZoneById(Get(name));

        public string Location { get => Get("Location"); set => Set("Location", value); }

        public bool IsAllDayEvent { get => Get("IsAllDayEvent") == "True"; set => SetValue("IsAllDayEvent", value); }

        public bool IsReminderSet { get => Get("IsReminderSet") == "True"; set => SetValue("IsReminderSet", value); }

        public int ReminderMinutesBeforeStart { get => GetInt("ReminderMinutesBeforeStart") ?? 0; set => SetValue("ReminderMinutesBeforeStart", value); }

        public AttendeeCollection RequiredAttendees => new AttendeeCollection(this, "RequiredAttendees");

        public AttendeeCollection OptionalAttendees => new AttendeeCollection(this, "OptionalAttendees");

        public bool IsCancelled => Get("IsCancelled") == "True";

        private IEnumerable<string> Attendees => RequiredAttendees.Addresses.Concat(OptionalAttendees.Addresses);

        public void Save(SendInvitationsMode sendInvitationsMode) => Save(DefaultFolder, sendInvitationsMode);

        public void Save(FolderId destinationFolderId, SendInvitationsMode sendInvitationsMode)
        {
            Save(destinationFolderId);
            Set("Sent", string.Join("\n", Attendees));
            Write();
            if (sendInvitationsMode != SendInvitationsMode.SendToNone)
            {
                Invite(Attendees, sendInvitationsMode == SendInvitationsMode.SendToAllAndSaveCopy);
            }
        }

        public void Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode)
        {
            List<string> invited = GetList("Sent").ToList();
            Update(conflictResolutionMode);
            bool changedOnly = sendInvitationsOrCancellationsMode == SendInvitationsOrCancellationsMode.SendOnlyToChanged
                || sendInvitationsOrCancellationsMode == SendInvitationsOrCancellationsMode.SendToChangedAndSaveCopy;
            if (sendInvitationsOrCancellationsMode != SendInvitationsOrCancellationsMode.SendToNone)
            {
                Invite(Attendees.Where(a => !changedOnly || !invited.Contains(a, StringComparer.OrdinalIgnoreCase)),
                    sendInvitationsOrCancellationsMode == SendInvitationsOrCancellationsMode.SendToAllAndSaveCopy || sendInvitationsOrCancellationsMode == SendInvitationsOrCancellationsMode.SendToChangedAndSaveCopy);
            }
            SetList("Sent", invited.Union(Attendees, StringComparer.OrdinalIgnoreCase));
            Write();
        }

        /// <summary>Sends each attendee a cancellation and removes the meeting from the calendar.</summary>
        public void CancelMeeting()
        {
            // Returns nothing here, whereas the library's CancelMeeting returns
            // CalendarActionResults.
            SetValue("IsCancelled", true);
            foreach (string attendee in Attendees) Deliver(attendee, WellKnownFolderName.Inbox, "IPM.Schedule.Meeting.Canceled");
            Delete(DeleteMode.MoveToDeletedItems);
        }

        private void Invite(IEnumerable<string> attendees, bool saveCopy)
        {
            foreach (string attendee in attendees.ToList()) Deliver(attendee, WellKnownFolderName.Inbox, "IPM.Schedule.Meeting.Request");
            if (saveCopy) Deliver(Service.CurrentMailbox, WellKnownFolderName.SentItems, "IPM.Schedule.Meeting.Request");
        }
    }

    public class Contact : Item
    {
        public Contact(ExchangeService service) : base(service) { }

        internal override WellKnownFolderName DefaultFolder => WellKnownFolderName.Contacts;

        public static new Contact Bind(ExchangeService service, ItemId id) => Bind<Contact>(service, id);

        public string FileAs { get => Get("FileAs"); set => Set("FileAs", value); }

        public string GivenName { get => Get("GivenName"); set => Set("GivenName", value); }

        public string Surname { get => Get("Surname"); set => Set("Surname", value); }

        public string NickName { get => Get("NickName"); set => Set("NickName", value); }

        public string CompanyName { get => Get("CompanyName"); set => Set("CompanyName", value); }

        public string JobTitle { get => Get("JobTitle"); set => Set("JobTitle", value); }

        public string Department { get => Get("Department"); set => Set("Department", value); }

        public string OfficeLocation { get => Get("OfficeLocation"); set => Set("OfficeLocation", value); }

        public string Profession { get => Get("Profession"); set => Set("Profession", value); }

        public string Manager { get => Get("Manager"); set => Set("Manager", value); }

        public string AssistantName { get => Get("AssistantName"); set => Set("AssistantName", value); }

        public string SpouseName { get => Get("SpouseName"); set => Set("SpouseName", value); }

        public DateTime? Birthday { get => GetDate("Birthday"); set => SetDate("Birthday", value); }

        public DateTime? WeddingAnniversary { get => GetDate("WeddingAnniversary"); set => SetDate("WeddingAnniversary", value); }

        /// <summary>
        /// Values here are plain strings, whereas the library's e-mail address dictionary indexer
        /// gives EmailAddress objects.
        /// </summary>
        public KeyedStrings<EmailAddressKey> EmailAddresses => new KeyedStrings<EmailAddressKey>(this, "EmailAddresses");

        public KeyedStrings<PhoneNumberKey> PhoneNumbers => new KeyedStrings<PhoneNumberKey>(this, "PhoneNumbers");

        public PhysicalAddressDictionary PhysicalAddresses => new PhysicalAddressDictionary(this);
    }

    public class Task : Item
    {
        public Task(ExchangeService service) : base(service) { }

        internal override WellKnownFolderName DefaultFolder => WellKnownFolderName.Tasks;

        public static new Task Bind(ExchangeService service, ItemId id) => Bind<Task>(service, id);

        public DateTime? StartDate { get => GetDate("StartDate"); set => SetDate("StartDate", value); }

        public DateTime? DueDate { get => GetDate("DueDate"); set => SetDate("DueDate", value); }

        public DateTime? CompleteDate { get => GetDate("CompleteDate"); set => SetDate("CompleteDate", value); }

        public string BillingInformation { get => Get("BillingInformation"); set => Set("BillingInformation", value); }

        public string Mileage { get => Get("Mileage"); set => Set("Mileage", value); }

        public StringList Companies { get => new StringList(GetList("Companies")); set => SetList("Companies", value); }

        public StringList Contacts { get => new StringList(GetList("Contacts")); set => SetList("Contacts", value); }

        public int? TotalWork { get => GetInt("TotalWork"); set => SetValue("TotalWork", value); }

        public TaskStatus Status { get => GetEnum<TaskStatus>("Status"); set => Set("Status", value.ToString()); }

        public double PercentComplete { get => Get("PercentComplete") == null ? 0 : double.Parse(Get("PercentComplete"), CultureInfo.InvariantCulture); set => SetValue("PercentComplete", value); }

        public bool IsReminderSet { get => Get("IsReminderSet") == "True"; set => SetValue("IsReminderSet", value); }

        public DateTime ReminderDueBy { get => GetDate("ReminderDueBy") ?? default(DateTime); set => SetDate("ReminderDueBy", value); }

        public int ReminderMinutesBeforeStart { get => GetInt("ReminderMinutesBeforeStart") ?? 0; set => SetValue("ReminderMinutesBeforeStart", value); }
    }
}
