using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using System.ComponentModel;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// Provides business process data.
    /// </summary>
    public class BusinessProcessDataReport : XmlDocumentBaseWithCache
    {
        #region Properties
        /// <summary>
        /// Report items.
        /// </summary>
        public List<BusinessProcessDataReportItem> ReportItems
        {
            get { return reportItems; }
        }

        /// <summary>
        /// Status report.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> StatusReport
        {
            get { return statusReportMap; }
        }

        /// <summary>
        /// Participant report.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, ParticipantStepReportItem> ParticipantReport
        {
            get { return participantReportMap; }
        }

        /// <summary>
        /// Step report.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, StepCountInfo> StepReport
        {
            get { return stepReportMap; }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Writes Start Element
        /// </summary>
        /// <param name="reportWriter">Report writer.</param>
        /// <param name="workflowId">Workflow ID.</param>
        public static void WriteStartElement(XmlWriter reportWriter, int workflowId)
        {
            reportWriter.WriteStartElement("BusinessProcessReport");
            XmlUtility.WriteAttributeString(reportWriter, "WorkflowID", workflowId);
            // The generation time is taken in UTC at write time.
            XmlUtility.WriteAttributeString(reportWriter, "GenerationTime", DateTime.UtcNow);
        }

        #endregion

        /// <summary>
        /// Not supported.
        /// </summary>
        protected override void ProcessMessagesToCache(Dictionary<string, long> messageCache, XmlElement messageCacheElement, long messageNumberSeed)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        protected override void ConstructXmlDocument(XmlDocument document)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the report items and builds the participant, step and status reports.
        /// </summary>
        /// <param name="document">The report document.</param>
        protected override void ParseDocument(XmlDocument document)
        {
            XmlElement root = document["BusinessProcessReport"];
            if (root != null)
            {
                // Read cache
                XmlElement cacheElement = root["Cache"];
                Dictionary<long, string> cache = new Dictionary<long, string>();
                // The cache must be read before the items because item attributes hold numeric IDs
                // into it.
                ReadMessageCache(cacheElement, cache);

                // Read messages
                XmlNodeList reportItemElements = root.GetElementsByTagName("I");
                foreach (XmlElement reportItemElement in reportItemElements)
                {
                    if (reportItemElement.ParentNode == cacheElement)
                        continue;
                    // Read attributes
                    BusinessProcessDataReportItem item = new BusinessProcessDataReportItem();
                    // The Guid constructor throws when IId is missing or malformed, which aborts
                    // the whole parse.
                    item.InstanceId = new Guid(reportItemElement.GetAttribute("IId"));
                    item.InstanceStartDate = XmlUtility.GetAttributeAsDateTime(reportItemElement, "IStart");
                    item.InstanceEndDate = XmlUtility.GetAttributeAsNullableDateTime(reportItemElement, "IEnd");
                    // These attributes hold cache IDs written by CacheAttribute and are resolved
                    // back to text here.
                    item.InstanceStatus = GetCachedAttribute(reportItemElement, cache, "IStatus", "IStatus");
                    item.InstanceName = GetCachedAttribute(reportItemElement, cache, "IName", "IName");
                    item.InstanceAvgDurationMS = XmlUtility.GetAttributeAsInt64(reportItemElement, "AvgIDur");
                    item.StepReportID = GetCachedAttribute(reportItemElement, cache, "SReport", "SReport");
                    item.StepName = GetCachedAttribute(reportItemElement, cache, "SName", "SName");
                    item.StepStartDate = XmlUtility.GetAttributeAsDateTime(reportItemElement, "SStart");
                    item.StepEndDate = XmlUtility.GetAttributeAsNullableDateTime(reportItemElement, "SEnd");
                    item.StepAvgDurationMS = XmlUtility.GetAttributeAsInt64(reportItemElement, "AvgSDur");
                    item.StepDueDate = XmlUtility.GetAttributeAsNullableDateTime(reportItemElement, "SDue");
                    // SIns and SRes are written as cache IDs by WriteDatabaseMessage and are
                    // resolved back to text here.
                    item.Instructions = GetCachedAttribute(reportItemElement, cache, "SIns", "SIns");
                    item.Resolution = GetCachedAttribute(reportItemElement, cache, "SRes", "SRes");
                    item.ParticipantID = XmlUtility.GetAttributeAsNullableInt64(reportItemElement, "PID");
                    item.ParticipantStartTime = XmlUtility.GetAttributeAsNullableDateTime(reportItemElement, "PStart");
                    item.ParticipantEndTime = XmlUtility.GetAttributeAsNullableDateTime(reportItemElement, "PEnd");
                    item.DelegatedFrom = XmlUtility.GetAttributeAsNullableInt64(reportItemElement, "DelFrom");
                    item.DelegatedTo = XmlUtility.GetAttributeAsNullableInt64(reportItemElement, "DelTo");
                    item.AccountName = GetCachedAttribute(reportItemElement, cache, "Account", "Account");
                    item.DisplayName = GetCachedAttribute(reportItemElement, cache, "Name", "Name");
                    item.Email = GetCachedAttribute(reportItemElement, cache, "Email", "Email");
                    item.RoleName = GetCachedAttribute(reportItemElement, cache, "Role", "Role");
                    reportItems.Add(item);

                    // Create participant report
                    string participantKey = string.Format("|{0}||{1}|", item.AccountName, item.RoleName);
                    ParticipantStepReportItem participantItem;
                    if (!participantReportMap.TryGetValue(participantKey, out participantItem))
                    {
                        participantItem = new ParticipantStepReportItem(item);
                        participantReportMap[participantKey] = participantItem;
                    }
                    participantItem.AddStep(item);

                    // Create step report
                    StepCountInfo countItem;
                    // A null StepReportID would throw ArgumentNullException here.
                    if (!stepReportMap.TryGetValue(item.StepReportID, out countItem))
                    {
                        countItem = new StepCountInfo(item.StepReportID);
                        stepReportMap[item.StepReportID] = countItem;
                    }
                    countItem.AddStep(item);

                    // A null status is mapped to empty before the status count, because a null
                    // dictionary key would throw. The participant and step reports above still saw
                    // the null.
                    if (item.InstanceStatus == null)
                    {
                        item.InstanceStatus = String.Empty;
                    }

                    int count;
                    if (!statusReportMap.TryGetValue(item.InstanceStatus, out count))
                        count = 0;
                    // The pre-increment stores the new count, for example 0 then 1 on the first
                    // occurrence.
                    statusReportMap[item.InstanceStatus] = ++count;
                }
            }
        }

        /// <summary>
        /// Writes a database message for an instance's business item data.
        /// </summary>
        /// <param name="writer">Report writer.</param>
        /// <param name="cache">Message cache.</param>
        /// <param name="item">Report item to write.</param>
        public static void WriteDatabaseMessage(XmlWriter writer, Dictionary<string, long> cache, BusinessProcessDataReportItem item)
        {
            // Write attributes
            writer.WriteStartElement("I");
            XmlUtility.WriteAttributeString(writer, "IId", item.InstanceId);
            XmlUtility.WriteAttributeStringPrecise(writer, "IStart", item.InstanceStartDate);
            if (item.InstanceEndDate.HasValue)
                XmlUtility.WriteAttributeStringPrecise(writer, "IEnd", item.InstanceEndDate.Value);
            CacheAttribute(writer, cache, "IStatus", item.InstanceStatus);
            CacheAttribute(writer, cache, "IName", item.InstanceName);
            XmlUtility.WriteAttributeString(writer, "AvgIDur", item.InstanceAvgDurationMS);
            CacheAttribute(writer, cache, "SReport", item.StepReportID);
            CacheAttribute(writer, cache, "SName", item.StepName);
            // Precise timestamps are needed because the step start time links a step to its
            // participant rows.
            XmlUtility.WriteAttributeStringPrecise(writer, "SStart", item.StepStartDate); //Must be stored precisely to map step to participant
            if (item.StepEndDate.HasValue)
                XmlUtility.WriteAttributeStringPrecise(writer, "SEnd", item.StepEndDate.Value);
            XmlUtility.WriteAttributeString(writer, "AvgSDur", item.StepAvgDurationMS);
            if (item.StepDueDate.HasValue)
                XmlUtility.WriteAttributeStringPrecise(writer, "SDue", item.StepDueDate.Value);
            CacheAttribute(writer, cache, "SIns", item.Instructions);
            CacheAttribute(writer, cache, "SRes", item.Resolution);
            // PID is written without a HasValue check, unlike the other nullable fields.
            XmlUtility.WriteAttributeString(writer, "PID", item.ParticipantID);
            if (item.ParticipantStartTime.HasValue)
                XmlUtility.WriteAttributeStringPrecise(writer, "PStart", item.ParticipantStartTime.Value);
            if (item.ParticipantEndTime.HasValue)
                XmlUtility.WriteAttributeStringPrecise(writer, "PEnd", item.ParticipantEndTime.Value);
            if (item.DelegatedFrom.HasValue)
                XmlUtility.WriteAttributeString(writer, "DelFrom", item.DelegatedFrom.Value);
            if (item.DelegatedTo.HasValue)
                XmlUtility.WriteAttributeString(writer, "DelTo", item.DelegatedTo.Value);
            CacheAttribute(writer, cache, "Account", item.AccountName);
            CacheAttribute(writer, cache, "Name", item.DisplayName);
            CacheAttribute(writer, cache, "Email", item.Email);
            CacheAttribute(writer, cache, "Role", item.RoleName);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes message cache to the writer.
        /// </summary>
        /// <param name="writer">Report writer.</param>
        /// <param name="cache">Message cache.</param>
        public static void WriteMessageCache(XmlWriter writer, Dictionary<string, long> cache)
        {
            writer.WriteStartElement("Cache");
            // Each entry maps a cache ID back to its message text. The reader rebuilds the reverse
            // map from these entries.
            foreach (KeyValuePair<string, long> kvp in cache)
            {
                writer.WriteStartElement("I");
                XmlUtility.WriteAttributeString(writer, "ID", kvp.Value);
                writer.WriteAttributeString("MSG", kvp.Key);
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // Cache
        }

        /// <summary>
        /// Writes cached attribute value.
        /// </summary>
        /// <param name="writer">Report writer.</param>
        /// <param name="cache">Message cache.</param>
        /// <param name="name">Attribute name.</param>
        /// <param name="value">Attribute value.</param>
        private static void CacheAttribute(XmlWriter writer, Dictionary<string, long> cache, string name, string value)
        {
            long cachedValue;
            // Null and empty text are looked up under the same empty key.
            if (!cache.TryGetValue(String.IsNullOrEmpty(value) ? String.Empty : value, out cachedValue))
            {
                // IDs start at 2, as the reader keeps 1 for the empty string, and increase with the
                // dictionary size, for example the third distinct value gets 4.
                cachedValue = cache.Count + 2;
                // This stores under the same key used by the lookup above.
                cache[String.IsNullOrEmpty(value) ? String.Empty : value] = cachedValue;
            }
            XmlUtility.WriteAttributeString(writer, name, cachedValue);
        }

        private List<BusinessProcessDataReportItem> reportItems = new List<BusinessProcessDataReportItem>();
        //Key is AccountName + RoleName
        private Dictionary<string, ParticipantStepReportItem> participantReportMap = new Dictionary<string, ParticipantStepReportItem>();
        //Key is StepReportID.
        private Dictionary<string, StepCountInfo> stepReportMap = new Dictionary<string, StepCountInfo>();
        //Key is InstanceStatus.
        private Dictionary<string, int> statusReportMap = new Dictionary<string, int>();
    }

    /// <summary>
    /// Business process report item.
    /// </summary>
    public class BusinessProcessDataReportItem
    {
        /// <summary>
        /// Instance ID.
        /// </summary>
        public Guid InstanceId 
        { 
            get;
            set;
        }
        /// <summary>
        /// Instance start date.
        /// </summary>
        public DateTime InstanceStartDate
        {
            get;
            set;
        }
        /// <summary>
        /// Instance end date.
        /// </summary>
        public DateTime? InstanceEndDate
        {
            get;
            set;
        }
        /// <summary>
        /// Instance status.
        /// </summary>
        public string InstanceStatus
        {
            get;
            set;
        }
        /// <summary>
        /// Instance name.
        /// </summary>
        public string InstanceName
        {
            get;
            set;
        }
        /// <summary>
        /// Instance average duration.
        /// </summary>
        public long InstanceAvgDurationMS
        {
            get;
            set;
        }

        /// <summary>
        /// Step report ID.
        /// </summary>
        public string StepReportID
        {
            get;
            set;
        }

        /// <summary>
        /// Step name.
        /// </summary>
        public string StepName
        {
            get;
            set;
        }

        /// <summary>
        /// Step start date.
        /// </summary>
        public DateTime StepStartDate
        {
            get;
            set;
        }

        /// <summary>
        /// Step end date.
        /// </summary>
        public DateTime? StepEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// Step average duration.
        /// </summary>
        public long StepAvgDurationMS
        {
            get;
            set;
        }

        /// <summary>
        /// Step due date.
        /// </summary>
        public DateTime? StepDueDate
        {
            get;
            set;
        }

        /// <summary>
        /// Step instructions.
        /// </summary>
        public string Instructions
        {
            get;
            set;
        }

        /// <summary>
        /// Step resolution.
        /// </summary>
        public string Resolution
        {
            get;
            set;
        }

        /// <summary>
        /// Step participant ID.
        /// </summary>
        public long? ParticipantID
        {
            get;
            set;
        }
      
        /// <summary>
        /// Participant start time.
        /// </summary>
        public DateTime? ParticipantStartTime
        {
            get;
            set;
        }

        /// <summary>
        /// Participant end time.
        /// </summary>
        public DateTime? ParticipantEndTime
        {
            get;
            set;
        }

        /// <summary>
        /// User ID of delegating user.
        /// </summary>
        public long? DelegatedFrom
        {
            get;
            set;
        }
        /// <summary>
        /// User ID of delegated user.
        /// </summary>
        public long? DelegatedTo
        {
            get;
            set;
        }
        /// <summary>
        /// Participant account name.
        /// </summary>
        public string AccountName
        {
            get;
            set;
        }
        /// <summary>
        /// Participant display name.
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }
        /// <summary>
        /// Participant email.
        /// </summary>
        public string Email
        {
            get;
            set;
        }
        /// <summary>
        /// Participant role.
        /// </summary>
        public string RoleName
        {
            get;
            set;
        }
    }
}
