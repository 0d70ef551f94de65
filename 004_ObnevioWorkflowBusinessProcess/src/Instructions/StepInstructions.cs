/*
 * Holds one workflow step's instructions and reads or writes them as a single Instruction XML
 * element. The data covers the step's identity, its parent step, a reporting id, start and due
 * times, participants and message text. Times are stored in UTC and converted to local time only
 * by the DueDate getters. WriteXml and ReadXml must agree on attribute names, and ReadXml fills in
 * defaults for absent fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Instructions
{
    [ComVisible(false)]
    public class StepInstructions : IStepInstructions
    {

        // Additions to this format are fine and should be robust. Any field should be optional
        //
        // <Instruction StepId="
        // StepName="
        // StartTime="
        // ReportingId="
        // ParentStepId=" ParentStepName="
        // DueDate=">
        //      <Participants>
        //          <Participant Name=" SID=" Role=" />
        //      </Participants>
        //      <Text> The whole message </Text>
        // </Instruction>

        public const string XmlElementName = "Instruction";

        public long StepId { get; set; }

        public string StepName { get; set; }
        
        public string Text { get; set; }

        public List<StepParticipant> Participants { get; set; }

        public DateTime StartTimeUTC { get; set; }

        public DateTime? DueDateUTC { get; set; }

        /// <summary>
        /// This is the interface view of the due date; with no due date it yields default(DateTime)
        /// instead of null.
        /// </summary>
        DateTime IStepInstructions.DueDate
        {
            get
            {
                return this.DueDate.GetValueOrDefault();
            }
        }

        public DateTime? DueDate
        {
            get
            {
                if (this.DueDateUTC.HasValue)
                {
                    // The stored UTC value is converted to the machine's local time on every read.
                    return this.DueDateUTC.Value.ToLocalTime();
                }
                return null;
            }
        }
        
        public bool HasDueDate
        {
            get { return DueDateUTC.HasValue; }
        }

        public int ParticipantCount
        {
            get { return (Participants == null)? 0 : Participants.Count; }
        }

        public IStepParticipant GetParticipant(int index)
        {
            // With no list, any index returns null; otherwise the List indexer applies its own
            // bounds check.
            return (Participants == null) ? null : Participants[index];
        }

        public bool HasParentStep
        {
            // Only positive ids count as a parent. ReadXml stores -1 when the attribute is absent,
            // which reads as no parent.
            get { return ParentStepId > 0; }
        }

        public long ParentStepId { get; set; }

        public string ParentStepName { get; set; }

        public string ReportingId { get; set; }

        public void WriteXml(XmlElement parentElement)
        {
            XmlElement myElement = parentElement.AppendElement(XmlElementName);
            myElement.SetAttribute("StepId", StepId);
            myElement.SetAttribute("StepName", StepName);
            
            myElement.SetAttribute("StartTime", StartTimeUTC);

            myElement.SetAttribute("ReportingId", ReportingId);
            // Parent attributes are written only when a parent exists, the same test HasParentStep
            // uses.
            if (ParentStepId > 0)
            {
                myElement.SetAttribute("ParentStepId", ParentStepId);
                myElement.SetAttribute("ParentStepName", ParentStepName);
            }

            if (HasDueDate)
            {
                myElement.SetAttribute("DueDate", DueDateUTC.Value);
            }
            // The Participants element is always written, even with no list, so ReadXml later
            // loads an empty list instead of leaving Participants null.
            XmlElement participantsElement = myElement.AppendElement("Participants");
            if (Participants != null)
            {
                foreach (StepParticipant participant in Participants)
                {
                    XmlElement emailElement = participantsElement.AppendElement("Participant");
                    emailElement.SetAttribute("Name", participant.AccountName);
                    emailElement.SetAttribute("SID", participant.SID);
                    emailElement.SetAttribute("Role", participant.RoleName);
                }
            }

            XmlElement textElement = myElement.AppendElement("Text");
            // The message goes in as element content, so InnerText handles the XML escaping.
            textElement.InnerText = this.Text;
        }

        public void ReadXml(XmlElement instructionElement)
        {
            // A missing StepId or ParentStepId defaults to -1.
            this.StepId = instructionElement.GetAttributeAsInt64("StepId", -1);
            this.StepName = instructionElement.GetAttribute("StepName");

            this.ParentStepId = instructionElement.GetAttributeAsInt64("ParentStepId", -1);
            this.ParentStepName = instructionElement.GetAttribute("ParentStepName");
            this.ReportingId = instructionElement.GetAttribute("ReportingId");

            XmlElement participantsElement = instructionElement["Participants"];

            string startTime = instructionElement.GetAttribute("StartTime");
            if(!string.IsNullOrEmpty(startTime))
            {
                StartTimeUTC = instructionElement.GetAttributeAsInvariantDateTime("StartTime", null, true);
            }
            else
            {
                // Without a StartTime the start defaults to today's UTC date at midnight, not the
                // current moment.
                StartTimeUTC = DateTime.UtcNow.Date;
            }
            
            string dueDate = instructionElement.GetAttribute("DueDate");
            // Without a DueDate attribute, DueDateUTC keeps its previous value, so a freshly
            // created object stays with no due date.
            if (!string.IsNullOrEmpty(dueDate))
            {
                DueDateUTC = instructionElement.GetAttributeAsInvariantDateTime("DueDate", null, true);
            }
            if (participantsElement != null)
            {
                List<StepParticipant> partList = new List<StepParticipant>();
            
                // GetElementsByTagName matches descendants at any depth, not only direct children.
                foreach (XmlElement participantElement in participantsElement.GetElementsByTagName("Participant"))
                {
                    StepParticipant participant = new StepParticipant();
                    
                    participant.AccountName = participantElement.GetAttribute("Name");
                    participant.SID =  participantElement.GetAttribute("SID");
                    participant.RoleName =  participantElement.GetAttribute("Role");
                    partList.Add(participant);
                }
                // When the element is absent, Participants keeps its previous value.
                this.Participants = partList;
            }
            XmlElement textElement = instructionElement["Text"];
            if (textElement != null)
            {
                // When there is no Text element, Text keeps its previous value.
                this.Text = textElement.InnerText;
            }
        }
    }
}
