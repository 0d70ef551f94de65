using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.Instances
{
    /// <summary>
    /// The report of one workflow instance as the workflow server makes it (its GenerateInstanceReport
    /// operation): an XML document of the instance, its business process, its activities with their
    /// messages, its parameters and the instances it invoked.
    /// </summary>
    public class InstanceReport
    {
        private readonly XDocument document;
        private Dictionary<string, XElement> activityMap;

        private InstanceReport(XDocument document)
        {
            this.document = document;
        }

        /// <summary>Has the server make the report of the instance.</summary>
        public static InstanceReport CreateReport(WorkflowConnection connection, Guid instanceId, InstanceReportOptions options)
        {
            OperationCommand command = new OperationCommand(KnownOperation.GenerateInstanceReport);
            command.SetParameter(ParameterSet.IdParameter, instanceId);
            command.SetParameter("Value", options.ToOptionData());
            OperationResult result = connection.ExecuteCommand(command);
            byte[] content = connection.Transfer(new ItemData { TransferId = result.PendingDownload.Value }).Content;
            return new InstanceReport(XDocument.Parse(Encoding.UTF8.GetString(content)));
        }

        /// <summary>Maps the report's activities by the names the tracking recorded them under.</summary>
        public void GenerateActivityReportMap()
        {
            this.activityMap = new Dictionary<string, XElement>();
            foreach (XElement activity in this.Activities)
            {
                this.activityMap[(string)activity.Attribute("Name") ?? string.Empty] = activity;
            }
        }

        /// <summary>Writes the report's XML to the file.</summary>
        public void Save(string fileName)
        {
            this.document.Save(fileName);
        }

        /// <summary>How long each activity ran (its end less its start), by the name the report shows; activities still running are left out.</summary>
        public List<KeyValuePair<string, TimeSpan>> GetActivityDurationChartPoints()
        {
            if (this.activityMap == null)
            {
                this.GenerateActivityReportMap();
            }
            List<KeyValuePair<string, TimeSpan>> points = new List<KeyValuePair<string, TimeSpan>>();
            foreach (XElement activity in this.activityMap.Values)
            {
                DateTime? start = (DateTime?)activity.Attribute("Start");
                DateTime? end = (DateTime?)activity.Attribute("End");
                if (start.HasValue && end.HasValue)
                {
                    points.Add(new KeyValuePair<string, TimeSpan>((string)activity.Attribute("ReportName") ?? (string)activity.Attribute("Name"), end.Value - start.Value));
                }
            }
            return points;
        }

        /// <summary>The messages the activities logged, in the order of the activities.</summary>
        public List<XElement> GetInstanceMessages()
        {
            return this.Activities.SelectMany(activity => activity.Elements("Message")).ToList();
        }

        /// <summary>The entries the activities' messages name.</summary>
        public List<XElement> GetInstanceEntries()
        {
            return this.GetInstanceMessages().SelectMany(message => message.Elements("Entry")).ToList();
        }

        private IEnumerable<XElement> Activities
        {
            get
            {
                XElement activities = this.document.Root.Element("Activities");
                return activities == null ? Enumerable.Empty<XElement>() : activities.Elements("Activity");
            }
        }
    }
}
