/*
 * Collects workflow status report items and tallies them, either by parsing an XML file written
 * with the static stream helpers or through direct calls to AddWorkflowStatusItem. Each item
 * updates a total per status, a total per initiator and status, and a list of raw items.
 * Initiators get sequential indices in order of first appearance, and both the initiator chart and
 * the items refer to initiators by that index. The stream helpers must be called in order:
 * CreateWriteStream opens the root element, WriteItemToStream writes each item, and
 * CloseWriteStream ends the root. Building XML from this document throws, so it can only be
 * parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.ComponentModel.Objects {
  /// <summary>
  /// Holds the workflow status report data in a comfortable data structure.
  /// </summary>
  public class WorkflowStatusReportDataDocument : XmlDocumentBase {
    private StatusReport statusReport = new StatusReport();
    private InitiatorReport initiatorReport = new InitiatorReport();

    private List<string> initiators = new List<string>();
    /// <summary>
    /// Maps an initiator name to its position in initiators. Matching ignores case, so "Bob" and
    /// "bob" share one index, and the spelling seen first is the one kept.
    /// </summary>
    private Dictionary<string, int> initiatorMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    private List<WorkflowInitiatorStatusReportItem> reportItems = new List<WorkflowInitiatorStatusReportItem>();

    /// <summary>
    /// The timestamp of the last generation time.
    /// </summary>
    public DateTime GenerationTime { get; set; }

    /// <summary>
    /// An array of the initiators
    /// </summary>
    public string[] Initiators {
      // A new array is built on each call, so changing it cannot disturb the index order that
      // report items and the initiator chart depend on.
      get { return initiators.ToArray(); }
    }

    /// <summary>
    /// Return the status report
    /// </summary>
    public StatusReport StatusChart {
      get { return statusReport; }
    }

    /// <summary>
    /// Return the initiator report
    /// </summary>
    public InitiatorReport InitiatorChart {
      get { return initiatorReport; }
    }

    /// <summary>
    /// Returns all status report items
    /// </summary>
    public IEnumerable<WorkflowInitiatorStatusReportItem> ReportItems {
      get { return reportItems; }
    }



    /// <summary>
    /// Creates an XML write stream for a status report
    /// </summary>
    public static XmlWriter CreateWriteStream(Stream fileStream) {

      // Create an xml writer
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      // With character checking off, the writer does not reject characters that are invalid in
      // XML, such as those in user names.
      settings.CheckCharacters = false;
      XmlWriter writer = XmlWriter.Create(fileStream, settings);

      // Create a root element
      writer.WriteStartElement("StatusReport");

      return writer;
    }

    /// <summary>
    /// Closes the open status report stream
    /// </summary>
    public static void CloseWriteStream(XmlWriter writer) {
      // Only ends the StatusReport root element; the caller still owns the writer and the stream
      // and must flush and dispose them.
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes an entry to the specified stream
    /// </summary>
    public static void WriteItemToStream(XmlWriter reportWriter, int workflowId, int status, string user, DateTime date,
      int instances) {
      reportWriter.WriteStartElement("Item");
      XmlUtility.WriteAttributeString(reportWriter, "WF", workflowId);
      XmlUtility.WriteAttributeString(reportWriter, "Status", status);
      reportWriter.WriteAttributeString("User", user);
      XmlUtility.WriteAttributeString(reportWriter, "Time", date);
      XmlUtility.WriteAttributeString(reportWriter, "Count", instances);
      reportWriter.WriteEndElement();
    }



    /// <summary>
    /// Constructing the status report document is not supported.
    /// </summary>
    protected override void ConstructXmlDocument(XmlDocument document) {
      throw WER.NewNotImplementedException();
    }

    /// <summary>
    /// Parses the status report items.
    /// </summary>
    protected override void ParseDocument(XmlDocument document) {
      // The document must have a StatusReport root; otherwise the indexer returns null and this
      // line throws.
      foreach (XmlElement itemElement in document["StatusReport"].GetElementsByTagName("Item")) {
        int workflowId =XmlUtility.GetAttributeAsInt32(itemElement, "WF");
        int status = XmlUtility.GetAttributeAsInt32(itemElement, "Status");
        string user = itemElement.GetAttribute("User");
        // Times are read as UTC and then converted to local time before being stored, so every
        // item date is in local time.
        DateTime date = XmlUtility.GetAttributeAsDateTime(itemElement, "Time", DateTimeStyles.AssumeUniversal, null);
        int instances = XmlUtility.GetAttributeAsInt32(itemElement, "Count");
        AddWorkflowStatusItem(workflowId, status, user, instances, date.ToLocalTime());
      }
    }

    /// <summary>
    /// For example, adding ("bob", status 2, 3 instances) and then ("Bob", status 2, 4 instances)
    /// gives both items index 0, StatusChart[2] = 7, InitiatorChart[0][2] = 7, and two entries in
    /// ReportItems.
    /// </summary>
    public void AddWorkflowStatusItem(int workflowId, int status, string user, int instances, DateTime dateTime) {
      int initiatorIndex;
      if (!initiatorMap.TryGetValue(user, out initiatorIndex)) {
        initiators.Add(user);
        initiatorIndex = initiators.Count - 1;
        initiatorMap[user] = initiatorIndex;
      }

      statusReport.AddInstances(status, instances);
      initiatorReport.AddInitiatorInstances(initiatorIndex, status, instances);
      reportItems.Add(new WorkflowInitiatorStatusReportItem() {
        Count = instances,
        Initiator = initiatorIndex,
        Date = dateTime,
        Status = status
      });
    }

    /// <summary>
    /// Keyed by initiator index; each value holds that initiator's instance totals by status,
    /// created on the first item for that initiator.
    /// </summary>
    public class InitiatorReport : Dictionary<int, InitiatorStatusItem> {

      public void AddInitiatorInstances(int initiatorIndex, int status, int instances) {
        InitiatorStatusItem statusRange;
        if (!TryGetValue(initiatorIndex, out statusRange)) {
          statusRange = new InitiatorStatusItem();
          this[initiatorIndex] = statusRange;
        }
        statusRange.AddInstances(status, instances);
      }
    }

    public class InitiatorStatusItem : StatusReport {

    }

    public class StatusReport : Dictionary<int, int> {

      /// <summary>
      /// Adds to the running total for a status, starting from zero; adding 2 and then 3 for status
      /// 4 leaves this[4] = 5.
      /// </summary>
      public void AddInstances(int status, int amountOfInstances) {
        int curInstances;
        if (!TryGetValue(status, out curInstances))
          curInstances = 0;
        curInstances += amountOfInstances;
        this[status] = curInstances;
      }
    }

    /// <summary>
    /// Because this is a struct, iterating ReportItems yields copies, so setting properties on them
    /// leaves the stored items unchanged.
    /// </summary>
    public struct WorkflowInitiatorStatusReportItem {
      public int Initiator { get; set; }

      public int Status { get; set; }

      public int Count { get; set; }

      public DateTime Date { get; set; }
    }
  }
}
